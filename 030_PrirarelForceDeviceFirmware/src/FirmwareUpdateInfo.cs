/*
 * Immutable result of an update check for one device type, plus a comparer that treats two results
 * as equal when all four stored values match.
 */
using System.Collections.Generic;
using System.Net.Http;
using Prirarel.ForceDevice.Sdk;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace Prirarel.ForceDevice.Firmware
{
    public class FirmwareUpdateInfo : IFirmwareUpdateInfo
    {
        public DeviceType DeviceType { get; }

        public VersionNumber CurrentVersion { get; }
        public VersionNumber UpdateVersion { get; }

        public string DownloadUri { get; }

        /// <summary>
        /// An update counts only when the offered version is strictly newer and a non-blank
        /// download address exists, so an equal version or a blank URI gives false.
        /// </summary>
        public bool IsUpdateAvailable => UpdateVersion > CurrentVersion && !string.IsNullOrWhiteSpace(DownloadUri);

        // version update string/transition can be displayed when there is a valid update available
        private string CurrentVersionString => CurrentVersion.IsZero ? "?" : CurrentVersion.ToMajorMinorString();
        /// <summary>
        /// Shows the current version alone, or "current → update" when an update is available. A
        /// zero current version is shown as "?".
        /// </summary>
        public string VersionTransition => IsUpdateAvailable ? CurrentVersionString + " → " + UpdateVersion.ToMajorMinorString() : CurrentVersionString;

        public FirmwareUpdateInfo(DeviceType deviceType, VersionNumber currentVersion, VersionNumber updateVersion, string downloadUri)
        {
            DeviceType = deviceType;

            CurrentVersion = currentVersion;
            UpdateVersion = updateVersion;

            DownloadUri = downloadUri;
        }
    }

    public class FirmwareUpdateInfoEqualityComparer : IEqualityComparer<IFirmwareUpdateInfo>
    {
        public bool Equals(IFirmwareUpdateInfo x, IFirmwareUpdateInfo y)
        {
            // Two nulls compare equal, and one null against a value compares unequal.
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;

            return x.DeviceType == y.DeviceType &&
                   x.CurrentVersion == y.CurrentVersion && 
                   x.UpdateVersion == y.UpdateVersion && 
                   x.DownloadUri == y.DownloadUri;
        }

        public int GetHashCode(IFirmwareUpdateInfo obj)
        {
            if (obj == null) return 0;

            // XOR of the field hashes keeps equal objects hashing equally. A null DownloadUri
            // contributes 0, matching Equals, where two null URIs compare equal.
            return (obj.DeviceType.GetHashCode() ^
                    obj.CurrentVersion.GetHashCode() ^
                    obj.UpdateVersion.GetHashCode() ^
                    (obj.DownloadUri?.GetHashCode() ?? 0));
        }
    }
}
