using System;
using System.Windows;
using LorreTra.LorreTraProvider;
using ELTENOR.Platform;

namespace LorreTra.LorreTraProviderConfigUI.WPF
{
    /// <summary>
    /// This adapts the platform's config UI contract. A provider that is not a
    /// LorreTraPlatformProvider becomes null here, and the view model constructor throws.
    /// </summary>
    public class LorreTraConfigUI : IProviderConfigUI
    {
        // Return type of provider this config UI can handle
        public Type PlatformProviderType => typeof(LorreTraPlatformProvider);

        // Show provider config
        public bool EditProviderConfig(IPlatformProvider provider, object parent)
        {
            // Show config window
            var window = new LorreTraConfigWindow(provider as LorreTraPlatformProvider) { Owner = parent as Window };
            var result = window.ShowDialog();
            
            // A null DialogResult counts as not saved.
            return result.GetValueOrDefault();
        }
    }
}
