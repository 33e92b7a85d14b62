/*
 * Shows an owned modal error box with an OK button; the caption defaults to a resource title.
 */
using System.Windows;

namespace LorreTra.IxtaLinProvider
{
	static class IxtaLinUIHelper
	{
		public static void ShowErrorMessage(Window owner, string messageText, string caption = null)
		{
			MessageBox.Show(owner, messageText, caption ?? Properties.Resources.TITLE_CONFIG_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}
}
