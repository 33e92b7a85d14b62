using System;
using System.Windows;

namespace LorreTra.LorreTraProviderConfigUI.WPF
{
	/// <summary>
	/// Useful WPF UI helpers specific to the Config UI
	/// </summary>
	public class UIHelper
	{
		private Window _owner;

		public UIHelper(Window owner)
		{
			_owner = owner ?? throw new ArgumentNullException(nameof(owner));
		}

		/// <summary>
		/// Show an error message from the config UI. Typically reports exceptions thrown from operations
		/// on the UI thread that can't be propagated by MVVM data binding...
		/// </summary>
		/// <param name="messageText"></param>
		public void ShowErrorMessage(string messageText, string caption = null)
		{
			// A null caption falls back to the standard error title; the owner window keeps the
			// box modal to that window.
			MessageBox.Show(_owner, messageText, caption ?? Properties.Resources.TITLE_CONFIG_ERROR,
				MessageBoxButton.OK, MessageBoxImage.Error);
		}
	} // UIHelper
}
