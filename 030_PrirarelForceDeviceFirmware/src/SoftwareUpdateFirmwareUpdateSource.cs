/*
 * Queries a software-update web API for the latest firmware of a device type and turns the JSON
 * reply into a FirmwareUpdateInfo. The request goes to ApiUri plus a fixed endpoint and an app id
 * built from the device type, sent through an HttpClient from the injected factory. The reply is
 * deserialised into SoftwareUpdateDto, whose version string is parsed and cut to major and minor.
 * A missing client, a failed status, a null reply or any exception all end in null rather than an
 * error.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Prirarel.ForceDevice.Sdk;
using Newtonsoft.Json;

namespace Prirarel.ForceDevice.Firmware
{
    public class SoftwareUpdateDto
    {
        public string AppId { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Release dates are read and written as year-month-day only.
        /// </summary>
        [JsonConverter(typeof(IsoDateConverter))]
        public DateTime ReleaseDate { get; set; }

        /// <summary>
        /// Null values are left out when serialising.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ReleaseInfo { get; set; }

        public string DownloadUrl { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ReleaseNotesUrl { get; set; }

        /// <summary>
        /// This is true for any non-empty Version string, even one that AsVersion cannot parse.
        /// </summary>
        [JsonIgnore]
        public bool IsSet { get { return !String.IsNullOrEmpty(Version); } }

        [JsonIgnore]
        public System.Version AsVersion { 
            get {
                System.Version v;
                // TryParse needs at least major.minor, so a bare "3" or non-numeric text gives
                // null.
                return System.Version.TryParse(Version, out v) ? v : null;
            }
        }

        /// <summary>
        /// An unparsable argument throws ArgumentException, and an unset own version returns false.
        /// Parts compare numerically, so "1.10" is later than "1.9".
        /// </summary>
        public bool IsLaterThan(string version)
        {
            System.Version v;
            if(!System.Version.TryParse(version, out v))
                throw new ArgumentException("Invalid version specified");

            return IsSet && AsVersion > v;
        }
    }

    internal class IsoDateConverter : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        public IsoDateConverter()
        {
            DateTimeFormat = "yyyy-MM-dd";
        }
    }

    public class SoftwareUpdateFirmwareUpdateSource : IFirmwareUpdateSource
    {
        private const string SOFTWARE_UPDATE_ENDPOINT = "/api/v1/softwareupdate";

        private string ApiUri { get; }
        private IFirmwareUpdateClientFactory FirmwareUpdateClientFactory { get; }

        public SoftwareUpdateFirmwareUpdateSource(string apiUri, IFirmwareUpdateClientFactory firmwareUpdateClientFactory)
        {
            if (String.IsNullOrWhiteSpace(apiUri)) throw new ArgumentNullException(nameof(apiUri));

            ApiUri = apiUri;
            FirmwareUpdateClientFactory = firmwareUpdateClientFactory ?? throw new ArgumentNullException(nameof(firmwareUpdateClientFactory));
        }

        public async Task<IFirmwareUpdateInfo> GetFirmwareUpdateAsync(DeviceType deviceType, VersionNumber currentVersion)
        {
            try
            {
                using (HttpClient client = await FirmwareUpdateClientFactory.CreateHttpClientAsync().ConfigureAwait(false))
                {
                    // The id is "FW" followed by the device type's string form, and it is
                    // URL-encoded into the path.
                    string softwareAppId = $"FW{deviceType}";

                    var request = new HttpRequestMessage(HttpMethod.Get, new Uri(ApiUri + SOFTWARE_UPDATE_ENDPOINT + "/" + WebUtility.UrlEncode(softwareAppId)));
                    using (request)
                    {
                        // A null client ends the check with null; the enclosing using accepts a
                        // null client.
                        if (client == null)
                            return null;

                        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                        // A non-success status is treated as "no update" rather than as an error.
                        if (!response.IsSuccessStatusCode)
                            return null;

                        string responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var dto = JsonConvert.DeserializeObject<SoftwareUpdateDto>(responseContent);
                        if (dto == null)
                            return null;

                        // Only major and minor are kept. If Version doesn't parse, AsVersion is
                        // null, and the resulting exception is caught below and turned into null.
                        var updateVersion = new VersionNumber("FW", dto.AsVersion.Major, dto.AsVersion.Minor);
                        // DownloadUrl is passed through as is, and IsUpdateAvailable later decides
                        // whether it counts as an update.
                        var updateInfo = new FirmwareUpdateInfo(deviceType, currentVersion, updateVersion, downloadUri: dto.DownloadUrl);
                        return updateInfo;
                    }
                }
            }
            catch (Exception)
            {
                // Every exception, network failures included, is swallowed, so a failed check
                // looks the same as no update.
                return null;
            }
        }
    }
}
