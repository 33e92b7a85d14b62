/*
 * Shared styling for shape visuals: fill and stroke each take a brush resource key or an explicit
 * nullable colour, plus stroke thickness and dash pattern.
 */
using System.Windows.Media;

namespace ELTENOR.WPFClientLibrary
{
    public interface IShapePlateVisual: IPlateVisual
    {
        string FillBrushResourceKey { get; set; }
        Color? FillColour { get; set; }

        string StrokeBrushResourceKey { get; set; }
        Color? StrokeColour { get; set; }

        double StrokeThickness { get; set; }
        double[] StrokeDashArray { get; set; }
    }
}
