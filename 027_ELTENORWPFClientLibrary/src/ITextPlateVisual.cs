/*
 * Declares an alignment flag enum and a text plate visual that uses it on each axis, with style
 * keys for border and text and sizes governing opacity.
 */
using System;
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Centre is zero, meaning no bits are set. The other values are single bits and can be
    /// combined, so Below | Edge = 2 + 8 = 10.
    /// </summary>
    [Flags]
    public enum PlateVisualAlignment
    {
        Centre = 0,
        Above = 1,
        Below = 2,
        Auto = 4,
        Edge = 8,
    }

    public interface ITextPlateVisual: IPlateVisual
    {
        Point Position { get; set; }

        string Text { get; set; }
        double TextAngle { get; set; }
        PlateVisualAlignment AlignX { get; set; }
        PlateVisualAlignment AlignY { get; set; }
        string BorderStyleResourceKey { get; set; }
        string TextStyleResourceKey { get; set; }
        double OpaqueSize { get; set; }
        double TransparentSize { get; set; }
        double OpacityWidth { get; set; }
        double OpacityHeight { get; set; }
    }
}
