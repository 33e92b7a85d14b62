namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Whatever a dialog is shown for; OwnerWindow.Get finds the window that owns the dialog.
    /// </summary>
    public interface IOwner
    {
    }
}
