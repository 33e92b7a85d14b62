/*
 * Loads API configuration for each environment from a JSON endpoint, keeps it in memory and saves
 * it through ISettings. Each configuration is a list of regions, each with its own service base
 * addresses. Construction first restores the last saved configuration, then Initialise starts
 * background fetches and keeps their tasks. EnsureConfigAsync either awaits a matching unfinished
 * fetch or starts a new one. The lookup methods read only the two shared dictionaries: one keyed
 * by location, and one keyed by a "CODE:location" string for each region. A failed fetch keeps any
 * earlier configuration for that location.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using Newtonsoft.Json;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using JetBrains.Annotations;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Services
{
   public class ApiConfigService : IApiConfigService
   {
      private readonly ELTENOR.Library.TraceSource Trace = ApiTrace.Source;
      private readonly ISettings               _settings;

      /// <summary>
      /// Setting that holds a config address to use in place of the fixed ones.
      /// </summary>
      public const string CONFIG_URI_SETTING = "ApiConfigUri";

      /// <summary>
      /// These are the fetches started by Initialise, kept so that EnsureConfigAsync can await one
      /// still running instead of sending a second request.
      /// </summary>
      private Task _productionSetupTask;
      private Task _stagingSetupTask;
      private Task _devSetupTask;

      /// <summary>
      /// _config holds the whole configuration for each location, and _regionConfig indexes the
      /// same region objects by RegionKey. ReadCachedConfig replaces both together, and each fetch
      /// updates both.
      /// </summary>
      private ConcurrentDictionary<ClientLocationType, ApiConfig> _config       = new ConcurrentDictionary<ClientLocationType, ApiConfig>();
      private ConcurrentDictionary<string, ApiRegionConfig>       _regionConfig = new ConcurrentDictionary<string, ApiRegionConfig>();

      public ApiConfigService([NotNull] ISettings settings)
      {
         _settings = settings  ?? throw new ArgumentNullException(nameof(settings));
         // A null location makes Initialise fetch all three environments.
         Initialise(null);
      }

      public ApiConfigService([NotNull] ISettings settings, ClientLocationType initialLocation)
      {
         _settings = settings  ?? throw new ArgumentNullException(nameof(settings));
         Initialise(initialLocation);
      }

      public ApiRegionConfig[] GetConfigForAllRegions(ClientLocationType locationType)
      {
         // A location that has not been loaded yields an empty array, never null.
         _config.TryGetValue(locationType, out ApiConfig config);
         return config?.Regions ?? new ApiRegionConfig[0];
      }

      public ApiRegionConfig GetConfigForRegion([NotNull] string regionCode, ClientLocationType locationType)
      {
         if (string.IsNullOrEmpty(regionCode)) return null;
         // When nothing is loaded for any location, this returns null without logging an error.
         if (_config.IsEmpty) return null;

         // For example, "EU" with StagingWebService gives the key "EU:StagingWebService".
         // ValidateRegionConfig stores codes in upper case, and both this lookup and the scan
         // below compare exactly, so a lower-case code finds nothing.
         string key = RegionKey(regionCode, locationType);
         if (_regionConfig.TryGetValue(key, out var regionConfig)) return regionConfig;

         // This fallback scans the location's regions, and a match is not added to _regionConfig.
         regionConfig = GetConfigForAllRegions(locationType)
                        .Where(config => config.Code == regionCode)
                        .FirstOrDefault();

         if (regionConfig == null)
         {
            Log.ForContext<ApiConfigService>().Error("Api configuration is not available for region {RegionCode}", regionCode);
         }

         return regionConfig;
      }

      public void Initialise(ClientLocationType? initialLocation)
      {
         ReadCachedConfig();

         // When a location is given, only that environment is fetched and the other two get
         // completed tasks; for example, StagingWebService starts only the staging fetch. These
         // tasks are not awaited here, so fetch errors stay inside the tasks.
         _productionSetupTask = (initialLocation.HasValue && initialLocation != ClientLocationType.WebService) ? Task.CompletedTask : SetupApiConfigAsync(ClientLocationType.WebService);
         _stagingSetupTask    = (initialLocation.HasValue && initialLocation != ClientLocationType.StagingWebService)    ? Task.CompletedTask : SetupApiConfigAsync(ClientLocationType.StagingWebService);
         _devSetupTask        = (initialLocation.HasValue && initialLocation != ClientLocationType.DevelopmentWebService)        ? Task.CompletedTask : SetupApiConfigAsync(ClientLocationType.DevelopmentWebService);
      }

      public async Task EnsureConfigAsync(ClientLocationType locationType)
      {
         // A location that is already loaded, from the saved settings or a fetch, needs no
         // waiting.
         if (_config.ContainsKey(locationType)) return;

         var setupTask = locationType switch
         {
            ClientLocationType.StagingWebService => _stagingSetupTask,
            ClientLocationType.DevelopmentWebService     => _devSetupTask,
            ClientLocationType.WebService => _productionSetupTask,
            _                          => null
         };

         // A null task (any other location type) or a finished one starts a fresh fetch. Because
         // the location is still missing, a finished task means its fetch failed or was skipped.
         // An unfinished task is awaited so that its result is shared.
         if (setupTask?.IsCompleted ?? true)
         {
            setupTask = SetupApiConfigAsync(locationType);
         }

         await setupTask.ConfigureAwait(false);
      }

      private async Task SetupApiConfigAsync(ClientLocationType locationType)
      {
         // Whether an older configuration exists for this location decides below whether a failed
         // fetch is rethrown.
         bool isCached = _config.TryGetValue(locationType, out var cachedApiConfig);

         try
         {
            string configJsonUri = GetConfigJsonUri(locationType);

            HttpResponseMessage response = await GetClient().GetAsync(configJsonUri);
            if (!response.IsSuccessStatusCode)
            {
               throw new ClientException($"Failed to retrieve Api configuration for {locationType} - {response.StatusCode}");
            }

            string result = await response.Content.ReadAsStringAsync();
            Log.ForContext<ApiConfigService>().Information("Api configuration request to {ConfigJsonUri} returned {ConfigResult}", configJsonUri, result);

            var apiConfig = JsonConvert.DeserializeObject<ApiConfig>(result) ?? throw new Exception("Null response");
            // A configuration with no regions is treated as a failure.
            if (apiConfig.Regions == null || !apiConfig.Regions.Any())
            {
               throw new ClientException($"Failed to retrieve Api configuration for {locationType} - No region data present");
            }

            // Each region is validated, which upper-cases its code, and indexed before the
            // location's entry is replaced. A region that fails validation throws into the catch
            // below.
            foreach (var regionConfig in apiConfig.Regions)
            {
               ValidateRegionConfig(regionConfig);
               _regionConfig.AddOrUpdate(RegionKey(regionConfig.Code, locationType), regionConfig, (string k, ApiRegionConfig c) => regionConfig);
            }

            _config.AddOrUpdate(locationType, apiConfig, (ClientLocationType k, ApiConfig c) => apiConfig);
         }
         catch (Exception e)
         {
            Log.ForContext<ApiConfigService>().Error(e, "Api configuration request for {LocationType} failed - {Message}", locationType, e.Message);
            // The error is rethrown only when no earlier configuration exists for this location.
            // Otherwise the cached configuration stays in use and the error is only logged.
            if (!isCached || cachedApiConfig == null) throw;
         }

         try
         {
            // The whole dictionary, for every location, is saved even after a tolerated failure.
            // Save errors are ignored, so lookups carry on from memory.
            _settings.SetSettingValue("ApiConfig", _config);
         }
         catch (Exception)
         {
         }
      }

      private string RegionKey(string regionCode, ClientLocationType locationType)
      {
         return $"{regionCode}:{locationType}";
      }

      private void ReadCachedConfig()
      {
         try
         {
            // Passing _config as the default makes a missing setting return the current
            // dictionary, which is empty at construction, so the method returns at the next check.
            var cachedConfig = _settings.GetSettingValue("ApiConfig", _config);
            if (cachedConfig.IsEmpty) return;

            // The index is built separately and swapped in together with the configuration only
            // after every region validates. Any exception leaves both fields unchanged and is
            // logged.
            var cachedRegionConfig = new ConcurrentDictionary<string, ApiRegionConfig>();
            foreach (var kvp in cachedConfig)
            {
               foreach (var regionConfig in kvp.Value.Regions)
               {
                  ValidateRegionConfig(regionConfig);
                  cachedRegionConfig.TryAdd(RegionKey(regionConfig.Code, kvp.Key), regionConfig);
               }
            }

            _config = cachedConfig;
            _regionConfig = cachedRegionConfig;
         }
         catch (Exception e)
         {
            Log.ForContext<ApiConfigService>().Error(e, "Cached Api configuration invalid - {Message}", e.Message);
         }
      }

      private void ValidateRegionConfig(ApiRegionConfig regionConfig)
      {
         // This changes the region object in place, so "eu" becomes "EU" in both stored codes and
         // keys. Each required base address must then be non-empty, or an ArgumentException names
         // the region.
         regionConfig.Code = regionConfig.Code.ToUpperInvariant();
         if (string.IsNullOrEmpty(regionConfig.Code)) throw new ArgumentException("No region code");
         if (string.IsNullOrEmpty(regionConfig.PermissionsApiBaseAddress)) throw new ArgumentException("Invalid " + regionConfig.Code + " config - No Permissions api");
         if (string.IsNullOrEmpty(regionConfig.TeamsApiBaseAddress)) throw new ArgumentException("Invalid " + regionConfig.Code + " config - No Teams api");
         if (string.IsNullOrEmpty(regionConfig.LorreTraDataServerBaseAddress)) throw new ArgumentException("Invalid " + regionConfig.Code + " config - No LorreTra api");
      }


      private HttpClient GetClient()
      {
         // Each fetch gets a new client that asks for JSON.
         HttpClient client = new HttpClient();
         client.DefaultRequestHeaders.Clear();
         client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
         return client;
      }

      private string GetConfigJsonUri(ClientLocationType locationType)
      {
         // A config address in the settings replaces the fixed ones (e.g. a server on this machine).
         var configUri = _settings.GetSettingValue<string>(CONFIG_URI_SETTING, null);
         // The override applies to every location type, so all three environments read the same
         // address.
         if (!string.IsNullOrWhiteSpace(configUri)) return configUri;

         // Any location type other than staging or development, including WebService, falls
         // through to the production address.
         return locationType switch
         {
            ClientLocationType.StagingWebService => "https://cdn-eng.stg.appconfig.example/config.json",
            ClientLocationType.DevelopmentWebService     => "https://cdn-eng.dev.appconfig.example/config.json",
            _                          => "https://cdn-eng.prd.appconfig.example/config.json"
         };
      }
   }
}
