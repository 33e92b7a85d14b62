/*
 * Circle shape at a settable position, with separate fixed and zoomed radius values.
 */
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public interface ICirclePlateVisual: IShapePlateVisual
    {
        double FixedRadius { get; set; }
        double ZoomedRadius { get; set; }
        Point Position { get; set; }
    }
}
