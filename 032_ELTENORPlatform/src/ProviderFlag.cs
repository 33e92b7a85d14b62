using System;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Licence bits of the providers (IPlatformProvider.ProviderFlags); a provider is loaded only
    /// when the activation flags hold all of its bits.
    /// </summary>
    [Flags]
    public enum ProviderFlag : ushort
    {
        /// <summary>
        /// Embedded (driver based) force plates.
        /// </summary>
        Embedded = 0x02,
    }
}
