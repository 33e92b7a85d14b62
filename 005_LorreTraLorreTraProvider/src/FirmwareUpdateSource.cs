/*
 * Exposes the provider's firmware source to the platform. Update lookups go to a
 * SoftwareUpdateFirmwareUpdateSource built from the provider's ApiUri. That inner source gets this
 * object as its client factory, so the HTTP clients it uses come from the provider's
 * CreateHttpClientAsync.
 */
using ELTENOR.Platform;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Firmware;
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProvider
{
    #region Class Definition

    /*
        class: FirmwareUpdateSource
    */

    public class FirmwareUpdateSource : IFirmwareUpdateSource, IFirmwareUpdateClientFactory
    {
        #region Constructors

        public FirmwareUpdateSource(IProviderFirmwareSource providerFirmwareSource)
        {
            ProviderFirmwareSource = providerFirmwareSource ?? throw new ArgumentNullException(nameof(providerFirmwareSource));
            // Runs after ProviderFirmwareSource is set, because the inner source is handed this
            // object and may ask it for clients. Those requests read ProviderFirmwareSource, so
            // swapping the two lines would leave it null.
            SoftwareUpdateFirmwareUpdateSource = new SoftwareUpdateFirmwareUpdateSource(providerFirmwareSource.ApiUri, this);
        }

        #endregion

        #region Properties

        private IProviderFirmwareSource ProviderFirmwareSource { get; }

        private IFirmwareUpdateSource SoftwareUpdateFirmwareUpdateSource { get; }

        #endregion

        #region Methods

        public async Task<IFirmwareUpdateInfo> GetFirmwareUpdateAsync(DeviceType deviceType, VersionNumber currentVersion)
        {
            return await SoftwareUpdateFirmwareUpdateSource.GetFirmwareUpdateAsync(deviceType, currentVersion).ConfigureAwait(false);
        }

        public async Task<HttpClient> CreateHttpClientAsync()
        {
            return await ProviderFirmwareSource.CreateHttpClientAsync().ConfigureAwait(false);
        }

        #endregion
    }

    #endregion
}
