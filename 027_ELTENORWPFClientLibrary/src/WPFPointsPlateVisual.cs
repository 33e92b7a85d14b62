/*
 * Base for visuals drawn from a required callback that supplies points. PointsChanged raises
 * Redraw, so a caller can signal that the callback's output changed even though no property did.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public abstract class WPFPointsPlateVisual : WPFShapePlateVisual,IPointsPlateVisual
    {
        #region Public Properties

        public Func<IEnumerable<Point>> GetPoints { get; }

        #endregion

        #region Constructors

        public WPFPointsPlateVisual(Func<IEnumerable<Point>> getPoints)
        {
            GetPoints = getPoints ?? throw new ArgumentNullException(nameof(getPoints));
        }

        #endregion
        
        #region IPointsPlateVisual Members

        public void PointsChanged()
        {
            DoRedraw();
        }

        #endregion
    }
}
