using System;
using Prirarel.ForceDevice.Sdk;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prirarel.ForceDevice.Firmware
{
    /// <summary>
    /// Wraps another source and keeps its answers per device type and current version. Entries
    /// older than MaxAge are ignored but never removed.
    /// </summary>
    public class CachedFirmwareUpdateSourceProxy : IFirmwareUpdateSource
    {
        private IFirmwareUpdateSource ProxiedSource { get; }
        private TimeSpan MaxAge { get; }

        private object Locker { get; }
        /// <summary>
        /// The outer key is the device type and the inner key is the current version asked about.
        /// Each entry keeps the UTC time its answer was fetched from the proxied source.
        /// </summary>
        private Dictionary<DeviceType, Dictionary<VersionNumber, (IFirmwareUpdateInfo info, DateTime created)>> Cache { get; }

        public CachedFirmwareUpdateSourceProxy(IFirmwareUpdateSource proxiedSource, TimeSpan maxAge)
        {
            ProxiedSource = proxiedSource ?? throw new ArgumentNullException(nameof(proxiedSource));
            MaxAge = maxAge;

            Locker = new object();
            Cache = new Dictionary<DeviceType, Dictionary<VersionNumber, (IFirmwareUpdateInfo info, DateTime created)>>();
        }

        public async Task<IFirmwareUpdateInfo> GetFirmwareUpdateAsync(DeviceType deviceType, VersionNumber currentVersion)
        {
            // see if a specific version lookup has been cached
            (IFirmwareUpdateInfo info, bool found) = GetCachedInfo(deviceType, currentVersion);
            if(found) return info;

            // see if any latest version found in the cache will work with the current version
            (IFirmwareUpdateInfo latestInfo, DateTime latestCreated) = GetFirstCached(deviceType);
            if(latestInfo != null)
            {
                // return a new firmware update info with the current version and update info from the cache
                var genInfo = new FirmwareUpdateInfo(deviceType, currentVersion, latestInfo.UpdateVersion, latestInfo.DownloadUri);
                // Stores the original fetch time rather than now, so a derived entry expires
                // together with the answer it was built from.
                SetCachedInfo(deviceType, currentVersion, genInfo, latestCreated);
                return genInfo;
            }

            // The proxied call runs outside the lock, so two concurrent misses may both fetch and
            // the later one stays cached.
            IFirmwareUpdateInfo sourceInfo = await ProxiedSource.GetFirmwareUpdateAsync(deviceType, currentVersion);
            // A null answer is cached too, so that exact version is not asked again until MaxAge
            // passes.
            SetCachedInfo(deviceType, currentVersion, sourceInfo, DateTime.UtcNow);
            return sourceInfo;
        }

        private bool IsValid(DateTime createdUTC)
        {
            DateTime now = DateTime.UtcNow;
            // With MaxAge of 60 minutes, an entry created at 10:00 UTC counts until just before
            // 11:00.
            DateTime expire = createdUTC + MaxAge;
            return (now < expire);
        }

        private (IFirmwareUpdateInfo, bool) GetCachedInfo(DeviceType deviceType, VersionNumber currentVersion)
        {
            lock (Locker)
            {
                // get cached versions for the given device type
                if(!Cache.TryGetValue(deviceType, out Dictionary<VersionNumber, (IFirmwareUpdateInfo info, DateTime created)> versions))
                    return (null, false);
                if(versions == null)
                    return (null, false);

                // see if the specific current version has been cached, and whether it has expired
                if(versions.TryGetValue(currentVersion, out (IFirmwareUpdateInfo info, DateTime created) sourceInfo))
                    if(IsValid(sourceInfo.created))
                        return (sourceInfo.info, true);

                // nothing is cached that fits these parameters
                return (null, false);
            }
        }

        private (IFirmwareUpdateInfo info, DateTime created) GetFirstCached(DeviceType deviceType)
        {
            lock (Locker)
            {
                // get cached versions for the given device type
                if(!Cache.TryGetValue(deviceType, out Dictionary<VersionNumber, (IFirmwareUpdateInfo info, DateTime created)> versions))
                    return (null, DateTime.MinValue);
                if(versions == null)
                    return (null, DateTime.MinValue);

                // return any non-expired cached firmware update information
                return versions.Values
                    .Where(v => IsValid(v.created))
                    .FirstOrDefault();
            }
        }

        private void SetCachedInfo(DeviceType deviceType, VersionNumber currentVersion, IFirmwareUpdateInfo info, DateTime createdUTC)
        {
            lock (Locker)
            {
                // On a miss TryGetValue leaves versions null, so the check below creates the inner
                // map.
                Cache.TryGetValue(deviceType, out Dictionary<VersionNumber, (IFirmwareUpdateInfo info, DateTime created)> versions);
                if(versions == null)
                {
                    versions = new Dictionary<VersionNumber, (IFirmwareUpdateInfo info, DateTime created)>();
                    Cache[deviceType] = versions;
                }

                // set the specific caching for the device type and current version
                versions[currentVersion] = (info, createdUTC);
            }
        }
    }
}
