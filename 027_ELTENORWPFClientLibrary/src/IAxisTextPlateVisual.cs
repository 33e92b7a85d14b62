/*
 * Axis visual with a text style key and two read-only placement flags.
 */
namespace ELTENOR.WPFClientLibrary
{
    public interface IAxisTextPlateVisual: IAxisPlateVisual
    {
        string StyleResourceKey { get; set; }
        bool IsOriginSide { get; }
        bool IsKeepInView { get; }
    }
}
