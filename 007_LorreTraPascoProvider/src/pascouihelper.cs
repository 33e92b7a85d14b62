using System;
using System.Windows;
using LorreTra.PascoProvider.Properties;

namespace LorreTra.PascoProvider
{
    // UI helper for the Pasco provider platform configuration window
    public class PascoUIHelper
    {
        public PascoUIHelper(Window owner)
        {
            // The owner is required so error boxes are always parented to the dialog.
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }

        // Show error message on screen
        public void ShowErrorMessage(string messageText, string caption = null)
        {
            // A null caption falls back to the generic error title.
            MessageBox.Show(_owner, 
                messageText, 
                caption ?? Resources.TITLE_CONFIG_ERROR, 
                MessageBoxButton.OK, 
                MessageBoxImage.Error);
        }
        
        // FIELDS

        private Window _owner;
    }
}
