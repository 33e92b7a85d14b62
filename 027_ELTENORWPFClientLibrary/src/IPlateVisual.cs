/*
 * Common contract for plate items: Visual exposes the drawable object, UpdatePosition and
 * UpdateArea take the current zoom, and a Redraw event is raised to holders.
 */
using System;

namespace ELTENOR.WPFClientLibrary
{
    public interface IPlateVisual
    {
        event EventHandler<EventArgs> Redraw;

        object Visual { get; }

        void UpdatePosition(double zoom);
        void UpdateArea(double left, double top, double right, double bottom, double zoom, double zoomReset);

        bool IsInvertX { get; set; }
        bool IsInvertY { get; set; }
        bool IsVisible { get; set; }
        double Opacity { get; set; }
    }
}
