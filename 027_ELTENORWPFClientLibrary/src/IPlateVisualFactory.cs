/*
 * Creates each kind of plate visual. Most come back bare, to be set through their setters. The
 * XAML, path and axis visuals take their fixed values here, which match read-only members such as
 * Xaml, IsClosed and IsYAxis. Path points come from a callback.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public interface IPlateVisualFactory
    {
        IXamlPlateVisual CreateXaml(string xaml, Rect area);
        ICirclePlateVisual CreateCircle();
        IEllipsePlateVisual CreateEllipse();
        IRectanglePlateVisual CreateRectangle();
        IPathPlateVisual CreatePath(Func<IEnumerable<Point>> getPoints, bool isClosed, bool isFilled, bool isSmoothJoin);
        IGroupPlateVisual CreateGroup();
        IAxisTicksPlateVisual CreateAxisTicks(bool isYAxis);
        IAxisTextPlateVisual CreateAxisText(bool isYAxis, bool isOriginSide = false, bool isKeepInView = false);
        ITextPlateVisual CreateText();
    }
}
