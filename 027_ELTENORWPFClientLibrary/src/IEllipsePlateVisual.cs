/*
 * Ellipse shape defined by a position, a rotation angle, and minor and major radii.
 */
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public interface IEllipsePlateVisual: IShapePlateVisual
    {
        double Angle { get; set; }
        double MinorRadius { get; set; }
        double MajorRadius { get; set; }
        Point Position { get; set; }
    }
}
