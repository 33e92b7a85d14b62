using System;

namespace ELTENOR.Platform
{
    /// <summary>
    /// A configuration editor for a platform provider, loaded from a *ProviderConfigUI plug-in.
    /// </summary>
    public interface IProviderConfigUI
    {
        /// <summary>
        /// Gets the type of the provider this editor configures.
        /// </summary>
        Type PlatformProviderType { get; }

        /// <summary>
        /// Edits the configuration of <paramref name="provider"/>.
        /// </summary>
        /// <returns>True if the configuration was changed.</returns>
        bool EditProviderConfig(IPlatformProvider provider, object parent);
    }
}
