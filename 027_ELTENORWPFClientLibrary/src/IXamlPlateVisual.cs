/*
 * Plate visual built from a XAML string and an area, both read-only.
 */
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public interface IXamlPlateVisual: IPlateVisual
    {
        string Xaml { get; }
        Rect Area { get; }
    }
}
