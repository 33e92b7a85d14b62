/*
 * Plate visual laid out along one axis, chosen at creation by the read-only IsYAxis. The text and
 * tick visuals extend it.
 */
using System.Windows;

using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public interface IAxisPlateVisual: IPlateVisual
    {
        Point Position { get; set; }
        bool IsYAxis { get; }
        ValueRange Range { get; set; }
        double Spacing { get; set; }
        ValueRange FixedLength { get; set; }
        ValueRange ZoomedLength { get; set; }
        bool IsShowZero { get; set; }
        double ExtraPeriodFactor { get; }
    }
}
