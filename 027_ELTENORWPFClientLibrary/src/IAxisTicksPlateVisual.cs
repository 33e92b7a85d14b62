/*
 * Axis tick visual styled by a brush resource key or a nullable colour.
 */
using System.Windows.Media;

namespace ELTENOR.WPFClientLibrary
{
    public interface IAxisTicksPlateVisual: IAxisPlateVisual
    {
        string BrushResourceKey { get; set; }
        Color? Colour { get; set; }
        double TickThickness { get; set; }
    }
}
