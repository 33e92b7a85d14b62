/*
 * Internal enumeration of four scale item kinds, with Unity as zero.
 */
namespace ELTENOR.WPFClientLibrary
{
    internal enum ScaleItemType
    {
        Unity,
        Half,
        Double,
        FD4000
    }
}
