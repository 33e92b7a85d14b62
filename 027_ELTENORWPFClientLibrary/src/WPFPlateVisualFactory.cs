/*
 * Provides one shared factory through Instance that creates the WPF implementation for each plate
 * visual interface. The constructor is private, so callers use Instance. Each Create call returns
 * a new, unshared object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public class WPFPlateVisualFactory : IPlateVisualFactory
    {
        #region Private Constructors

        private WPFPlateVisualFactory()
        {
        }

        #endregion

        #region IPlateVisualFactory Members

        /// <summary>
        /// The markup is only parsed when the visual's Visual is first read; a load failure then
        /// gives a null Visual rather than an exception here.
        /// </summary>
        public IXamlPlateVisual CreateXaml(string xaml, Rect area)
        {
            return new XamlPlateVisual(xaml, area);
        }

        public ICirclePlateVisual CreateCircle()
        {
            return new CirclePlateVisual();
        }

        public IEllipsePlateVisual CreateEllipse()
        {
            return new EllipsePlateVisual();
        }

        public IRectanglePlateVisual CreateRectangle()
        {
            return new RectanglePlateVisual();
        }

        /// <summary>
        /// A null getPoints makes the WPFPointsPlateVisual constructor throw ArgumentNullException.
        /// </summary>
        public IPathPlateVisual CreatePath(Func<IEnumerable<Point>> getPoints, bool isClosed, bool isFilled, bool isSmoothJoin)
        {
            return new PathPlateVisual(getPoints,isClosed,isFilled,isSmoothJoin);
        }

        public IGroupPlateVisual CreateGroup()
        {
            return new GroupPlateVisual();
        }

        public IAxisTicksPlateVisual CreateAxisTicks(bool isYAxis)
        {
            return new AxisTicksPlateVisual(isYAxis);
        }

        public IAxisTextPlateVisual CreateAxisText(bool isYAxis, bool isOriginSide, bool isKeepInView)
        {
            return new AxisTextPlateVisual(isYAxis, isOriginSide, isKeepInView);
        }

        public ITextPlateVisual CreateText()
        {
            return new TextPlateVisual();
        }

        /// <summary>
        /// Created once, when the type is first used.
        /// </summary>
        public static IPlateVisualFactory Instance { get; } = new WPFPlateVisualFactory();

        #endregion
    }
}
