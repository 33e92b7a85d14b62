/*
 * MathUtils wraps LINQ Min, Max and Average behind params arrays. MultiStageProgress maps each
 * stage's 0..1 progress into that stage's slice of an overall 0..1 value and forwards it to a
 * parent IProgress. The caller moves between stages by calling AdvanceStage.
 */
using System;
using System.Linq;


namespace ELTENOR.Library
{
    public static class MathUtils
    {
        /// <summary>
        /// An empty array makes LINQ throw InvalidOperationException, as it does for the Average
        /// overloads.
        /// </summary>
        public static T Min<T>(params T[] array) where T : struct
        {
            return array.Min();
        }

        public static T Max<T>(params T[] array) where T : struct
        {
            return array.Max();
        }

        public static double Average(params int[] array)
        {
            return array.Average();
        }

        public static double Average(params double[] array)
        {
            return array.Average();
        }
    }


    public class MultiStageProgress : IProgress
    {
        private IProgress _parentProgress;
        private int _totalStages;
        public int TotalStages
        {
            get => _totalStages;
            private set => _totalStages = value;
        }

        public int Stage { get; set; }


        public MultiStageProgress(int totalStages, IProgress parentProgress)
        {
            TotalStages = totalStages;
            _parentProgress = parentProgress;
            Stage = 0;
        }


        public void UpdateProgress(double progress, string status)
        {
            if(_parentProgress != null && TotalStages > 0)
            {
                // E.g. with 4 stages, Stage 1 and progress 0.5 this gives 1/4 + 0.5/4 = 0.375.
                // Capping progress at 1 keeps it out of the next stage's slice, and with no parent
                // or no stages the update is dropped.
                double p = (double)Stage /(double)TotalStages + Math.Min(progress, 1.0) / TotalStages;
                _parentProgress.UpdateProgress(p, status);
            }
        }


        public int AdvanceStage()
        {
            int stage = Stage + 1;
            Stage = stage;
            return stage;
        }
    }
}
