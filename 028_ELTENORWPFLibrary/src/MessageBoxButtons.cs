/*
 * Button sets that are passed as the mode of IMessageBoxService.Show.
 */
namespace ELTENOR.WPFLibrary
{
    public enum MessageBoxButtons
    {
        OK,
        OKCancel,
        OKAbort,
        YesNo,
        YesNoCancel
    }
}
