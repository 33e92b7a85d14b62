/*
 * Draws an open or closed polyline from points supplied by a callback. Each UpdatePosition calls
 * the callback again, maps every point through zoom and inversion, and replaces the Path's data
 * with one PathFigure of straight segments. The closed, filled and smooth-join flags are fixed at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ELTENOR.WPFClientLibrary
{
    public class PathPlateVisual : WPFPointsPlateVisual, IPathPlateVisual
    {
        #region Public Properties

        public bool IsClosed { get; }

        public bool IsFilled { get; }

        public bool IsSmoothJoin { get; }

        #endregion

        #region Constructors

        public PathPlateVisual(Func<IEnumerable<Point>> getPoints, bool isClosed, bool isFilled, bool isSmoothJoin)
            : base(getPoints)
        {
            IsClosed = isClosed;
            IsFilled = isFilled;
            IsSmoothJoin = isSmoothJoin;
        }

        #endregion
        
        #region Overrides

        protected override object GetVisual()
        {
            return new Path();
        }

        public override void UpdatePosition(double zoom)
        {
            if (!(Visual is Path path))
            {
                return;
            }

            // If the callback returns null, points stays null and the count is 0.
            var points = GetPoints()?.Select(p => CalcPos(zoom, p))?.ToArray();
            var pointsCount = points?.Length ?? 0;
            // With fewer than two points there is nothing to draw, so any earlier geometry is
            // cleared rather than left showing old points.
            if (pointsCount < 2)
            {
                path.Data = null;
                return;
            }

            var isSmoothJoin = IsSmoothJoin;
            // Example: four points give a start at the first point and three segments to the rest;
            // IsClosed adds the edge back to the start.
            var segments = new PathSegmentCollection(pointsCount - 1);
            for (var i = 1; i < pointsCount; i++)
            {
                segments.Add(new LineSegment(points[i], true) {IsSmoothJoin = isSmoothJoin});
            }

            var figure = new PathFigure
            {
                StartPoint = points[0],
                Segments = segments,
                IsClosed = IsClosed,
                IsFilled = IsFilled
            };
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            path.Data = geometry;
        }

        #endregion
    }
}
