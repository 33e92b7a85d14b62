/*
 * Contracts for update checking: a factory that supplies the HttpClient used to reach the server,
 * the shape of a check result, and the service that callers give a source and then query.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Sdk;

namespace Prirarel.ForceDevice.Firmware
{
    public interface IFirmwareUpdateClientFactory
    {
        Task<HttpClient> CreateHttpClientAsync();
    }

    public interface IFirmwareUpdateInfo
    {
        DeviceType DeviceType { get; }

        VersionNumber CurrentVersion { get; }
        VersionNumber UpdateVersion { get; }

        bool IsUpdateAvailable { get; }

        string DownloadUri { get; }
        string VersionTransition { get; }
    }

    public interface IFirmwareUpdateService
    {
        bool IsFirmwareUpdateCheckAvailable { get; }

        void SetSource(IFirmwareUpdateSource source);

        Task<IFirmwareUpdateInfo> GetFirmwareUpdateAsync(DeviceType deviceType, VersionNumber currentVersion);
    }
}
