/*
 * Shape plate visual whose geometry is one settable Rect area.
 */
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public interface IRectanglePlateVisual: IShapePlateVisual
    {
        Rect Area { get; set; }
    }
}
