/*
 * Holds the current update source, wrapped in a one-hour cache, and forwards update checks to it;
 * with no source set, checks return null.
 */
using System;
using Prirarel.ForceDevice.Sdk;
using System.Threading.Tasks;

namespace Prirarel.ForceDevice.Firmware
{
    public class FirmwareUpdateService : IFirmwareUpdateService
    {
        private IFirmwareUpdateSource _source;

        // is the HTTP server available to check for, then be updated with, firmware updates?
        public bool IsFirmwareUpdateCheckAvailable => _source != null;

        public void SetSource(IFirmwareUpdateSource source)
        {
            // Each call builds a new cache proxy, so replacing the source also drops earlier
            // cached results, and passing null clears it.
            _source = (source != null) ? new CachedFirmwareUpdateSourceProxy(source, TimeSpan.FromMinutes(60)) : null;
        }

        public async Task<IFirmwareUpdateInfo> GetFirmwareUpdateAsync(DeviceType deviceType, VersionNumber currentVersion)
        {
            // Reading the field once means a concurrent SetSource(null) between the check and the
            // call can't cause a null dereference.
            IFirmwareUpdateSource source = _source; // shortcut..

            if (source == null)
                return null;

            return await source.GetFirmwareUpdateAsync(deviceType, currentVersion).ConfigureAwait(false);
        }
    }
}
