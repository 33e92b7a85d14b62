/*
 * Plate visual that holds an array of child visuals under one position.
 */
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public interface IGroupPlateVisual: IPlateVisual
    {
        Point Position { get; set; }
        IPlateVisual[] Children { get; set; }
    }
}
