using System.Collections.Generic;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.WPFClientLibrary
{
    public partial class PlateCOPViewModel
    {
        // PlateCOPRangeVisual
        private partial class PlateCOPRangeVisual
        {
            /// <summary>
            /// Lays the display points out as sections: one block per fade grade, counted back
            /// from the newest point, and within each block one section per run of set data of
            /// each shown foot. The group's children are replaced by the sections' visuals, the
            /// faintest grade first so the newest points are drawn on top.
            /// </summary>
            public void PointsChanged()
            {
                ReuseSecns();
                var visuals = new List<IPlateVisual>();
                var fadeGrades = Range.IsFade ? Range.FadeGrades : 1;
                for (var grade = 0; grade < fadeGrades; grade++)
                {
                    var (points, first, count, total) = GetCOPPoints(Range.IsFade ? grade : -1, grade == fadeGrades - 1);
                    if (points == null || first < 0)
                    {
                        break;
                    }
                    // The first marker belongs to the oldest point shown, the last marker to the
                    // newest one.
                    var isFirstPoint = first == 0;
                    var isLastPoint = first + count == total;
                    var gradeVisuals = new List<IPlateVisual>();
                    if (ViewModel.IsShowLeft)
                    {
                        AddSecns(gradeVisuals, points, grade, ExtractRanges(first, count, LeftData, isFirstPoint, isLastPoint), true);
                    }
                    if (ViewModel.IsShowRight)
                    {
                        AddSecns(gradeVisuals, points, grade, ExtractRanges(first, count, RightData, isFirstPoint, isLastPoint), false);
                    }
                    visuals.InsertRange(0, gradeVisuals);
                    if (first == 0)
                    {
                        break;
                    }
                }
                PurgeUnusedSecns();
                _groupVisual?.SetGroupChildren(visuals.ToArray());
            }

            private void AddSecns(List<IPlateVisual> visuals, ISampleList<COPPoint> points, int grade,
                List<(int, int, bool, bool)> runs, bool isLeft)
            {
                foreach (var (start, length, isFirstPoint, isLastPoint) in runs)
                {
                    visuals.AddRange(CreateSecn().UpdateDisplayPoints(points, grade, start, length, isFirstPoint, isLastPoint, isLeft));
                }
            }
        }
    }
}
