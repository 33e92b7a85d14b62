/*
 * Shape that reads its points through the GetPoints callback, which is fixed at creation.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public interface IPointsPlateVisual: IShapePlateVisual
    {
        Func<IEnumerable<Point>> GetPoints { get; }

        void PointsChanged();
    }
}
