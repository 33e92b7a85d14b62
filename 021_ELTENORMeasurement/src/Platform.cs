using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using ELTENOR.Library;
using Model = ELTENOR.Model;
using ELTENOR.Measurement.Properties;
using PlatformSettings = ELTENOR.Measurement.Properties.Settings; // avoid confusion with System
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace ELTENOR.Measurement
{
    /// <summary>
    /// Serves two roles. Its static members are the registry of providers, config UIs and enablers.
    /// A private-constructed instance is the blank placeholder IPlatform held in Instance when no
    /// provider platform is active, and 'Instance is Platform' is how the code tests for that
    /// state.
    /// </summary>
    public class Platform : BindableBase, IPlatform, IPointSource
    {
        #region Class event handlers

        /// <summary>
        /// Handles changes to the platform configuration.
        /// </summary>
        public static event EventHandler ConfigChanged;

        #endregion

        #region Class properties

        /// <summary>
        /// The instance of platform measurement library used, provided by a platform provider.
        /// </summary>
        public static IPlatform Instance { get; set; }

        /// <summary>
        /// The banner service used, provided by the client.
        /// </summary>
        public static IBannerService BannerService { get; set; } = NoBannerService.Instance;

        /// <summary>
        /// The platform plate information service, provided by platform measurement library.
        /// </summary>
        public static IPlateInfoService ProviderPlateInfoService { get { return _proxyPlateInfoService; } }

        /// <summary>
        /// The trace for the platform measurement library.
        /// </summary>
        public static TraceSource Trace { get { return PlatformTrace.Source; } }

        #endregion

        #region Class methods

        /// <summary>
        /// Setup providers for default plugins in all folders (including subfolders) of this executing assembly.
        /// </summary>
        /// <param name="flags">Limit available providers to those with matching flags set.
        /// Specify 0 to allow all defined providers.</param>
        public static void SetupProviders(ushort flags)
        {
            // LOCAL_PLUGINS_FOLDER begins with a backslash, so plain concatenation gives a valid
            // path. The folders are searched in order: the executable's Plugins folder, then the
            // all-users folder, then the per-user folder.
            var pluginsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Plugins";
            pluginsPath += ";" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LOCAL_PLUGINS_FOLDER;
            pluginsPath += ";" + Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + LOCAL_PLUGINS_FOLDER;
            Trace.TraceInformation("Platform provider plugin search path: {0}", pluginsPath);
            SetupProviders(pluginsPath, flags);
        }

        /// <summary>
        /// Setup providers for plugins in <paramref name="pluginSearchPath" />.
        /// </summary>
        /// <param name="pluginSearchPath">A semi-colon separated list of folders in which to find plugins.</param>
        /// <param name="flags">Limit available providers to those with matching flags set.
        /// Specify 0 to allow all defined providers.</param>
        public static void SetupProviders(string pluginSearchPath, ushort flags)
        {
            // first load the platform provider assemblies, which available providers
            foreach (var plgPath in pluginSearchPath.Split(";"))
            {
                // Providers must be registered before any config UI is loaded, because
                // AddProviderConfigUI drops a UI whose provider type is not yet in _providers.
                _LoadProviderPlugins(plgPath, flags);
            }

            // then look for UI to use with providers
            // this needs to be done after the platform providers have been loaded
            foreach (var plgPath in pluginSearchPath.Split(";"))
            {
                _LoadProviderConfigUIPlugins(plgPath);
            }

            // setup the platform info service with the providers
            _SetupProviderPlateInfoService();
        }

        /// <summary>
        /// Get the current list of provider instances available.
        /// </summary>
        /// <returns>The list of platform provider names.</returns>
        public static List<IPlatformProvider> GetProviders()
        {
            // Title order is also the order used when choosing or combining providers at
            // initialization.
            return _providers.Values.OrderBy(p => p.ProviderTitle).ToList();
        }

        /// <summary>
        /// Get the instance of the platform provider with <paramref name="providerName"/>.
        /// </summary>
        /// <param name="providerName">The name of the platform provider.</param>
        /// <returns>The requested provider instance or null if not found.</returns>
        public static IPlatformProvider GetProvider(string providerName)
        {
            // Matches on ProviderName, not on the type-name key used by _providers.
            return _providers.Values.Where(p => p.ProviderName == providerName).FirstOrDefault();
        }

        /// <summary>
        /// Add a provider instance to the list of available providers.
        /// </summary>
        /// <param name="provider">The platform provider instance to  be added.</param>
        public static void AddProvider(IPlatformProvider provider)
        {
            // Keyed by the type's FullName, so Dictionary.Add throws for a second provider of the
            // same type. When this runs from _AddProvider, that exception is logged and the
            // duplicate disposed, so the first folder in the search path wins for a given type.
            _providers.Add(provider.GetType().FullName, provider);
            // Handlers are attached only after Add succeeds, so a rejected duplicate never raises
            // banners.
            provider.StatusUpdated += Provider_StatusUpdated;
            provider.FirmwareMessage += Provider_FirmwareMessage;
            // Passes the current firmware source, which may still be null, so providers added
            // after SetProviderFirmwareSource also receive it.
            provider.SetProviderFirmwareSource(_providerFirmwareSource);
        }

        /// <summary>
        /// Initialize the <see cref="IProviderEnabler"/> instances for available
        /// providers, by adding them to the supplied <see cref="ProviderEnablerCollection"/>,
        /// and mark them enabled if they match the specified <paramref name="flags"/>.
        /// </summary>
        /// <param name="providerEnablers">A <see cref="ProviderEnablerCollection"/> storing
        /// the enabled state of available providers.</param>
        /// <param name="flags">The flags used to determine the enabled state of available providers.</param>
        public static void InitProviderEnablers(ProviderEnablerCollection providerEnablers, ushort flags)
        {
            foreach (IPlatformProvider provider in GetProviders())
            {
                // The default enabled state uses the same bit test as loading: (0x3 & 0x1) is 0x1,
                // which is not 0x3, so a provider with flags 0x3 starts disabled when flags is
                // 0x1. A provider with ProviderFlags 0 always passes.
                var providerEnabler = providerEnablers.GetCreateEnabler(provider.GetType(), (provider.ProviderFlags & flags) == provider.ProviderFlags);
                SetProviderEnabler(provider, providerEnabler.Item2);
            }
        }

        /// <summary>
        /// Set the <see cref="IProviderEnabler"/> instance associated with <paramref name="provider"/>.
        /// </summary>
        /// <param name="provider">The <see cref="IPlatformProvider"/> instance.</param>
        /// <param name="enabler">The <see cref="IProviderEnabler"/> instance to set.</param>
        public static void SetProviderEnabler(IPlatformProvider provider, IProviderEnabler enabler)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));
            if (enabler == null)
                throw new ArgumentNullException(nameof(enabler));
            // The indexer replaces any enabler already set for the provider type.
            _providerEnablers[provider.GetType().FullName] = enabler;
        }

        /// <summary>
        /// Get whether <paramref name="provider"/> is enabled.
        /// </summary>
        /// <param name="provider">The <see cref="IPlatformProvider"/> instance.</param>
        /// <returns>True if <paramref name="provider"/> is enabled, false otherwise.</returns>
        public static bool IsProviderEnabled(IPlatformProvider provider)
        {
            // A provider with no recorded enabler counts as enabled.
            return (!_providerEnablers.TryGetValue(provider.GetType().FullName, out IProviderEnabler pe) ||
                pe.IsProviderEnabled);
        }

        /// <summary>
        /// Add a <see cref="IProviderConfigUI"/> instance to be available for platform providers.
        /// </summary>
        /// <param name="configUI">The <see cref="IProviderConfigUI"/> instance to be added.</param>
        /// <returns>True if successful, false otherwise.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="configUI" /> is null.</exception>
        public static bool AddProviderConfigUI(IProviderConfigUI configUI)
        {
            string providerName = configUI?.PlatformProviderType.FullName;
            if (providerName == null)
                throw new ArgumentNullException(nameof(configUI));

            // A UI is kept only for a provider type that is already registered. A later UI for the
            // same type replaces an earlier one.
            if (_providers.ContainsKey(providerName))
            {
                _providerConfigUI[providerName] = configUI;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get whether <paramref name="provider"/> has UI for configuration available.
        /// </summary>
        /// <param name="provider">The <see cref="IPlatformProvider"/> instance.</param>
        /// <returns>True if configuration UI available for <paramref name="provider"/>, false otherwise.</returns>
        public static bool HasProviderConfigUI(IPlatformProvider provider)
        {
            return (provider.CanEditProviderConfig || GetProviderConfigUI(provider) != null);
        }

        /// <summary>
        /// Get the configuration UI for <paramref name="provider"/>.
        /// </summary>
        /// <param name="provider">The <see cref="IPlatformProvider"/> instance.</param>
        /// <returns>The <see cref="IProviderConfigUI"/> instance for <paramref name="provider"/> if available,
        /// null otherwise.</returns>
        public static IProviderConfigUI GetProviderConfigUI(IPlatformProvider provider)
        {
            // if available use external ProviderConfigUI instance, if one
            //      has been added for the provider
            return (_providerConfigUI.TryGetValue(provider.GetType().FullName, out IProviderConfigUI configUI) ?
                configUI : null);
        }

        /// <summary>
        /// Edit configuration for <paramref name="provider"/>.
        /// </summary>
        /// <param name="provider">The <see cref="IPlatformProvider"/> instance.</param>
        public static void EditProviderConfig(IPlatformProvider provider, object parent)
        {
            // An external config UI takes precedence over the provider's own editor. The config is
            // saved and ConfigChanged raised only when the edit reports a change.
            var configUI = GetProviderConfigUI(provider);
            if (configUI != null)
            {
                if (configUI.EditProviderConfig(provider, parent))
                    _ProviderConfigChanged(provider);
            }
            else
            {
                if (provider.CanEditProviderConfig && provider.EditProviderConfig(parent))
                    _ProviderConfigChanged(provider);
            }
        }

        /// <summary>
        /// Save the configuration for all providers to disk.
        /// </summary>
        public static void SaveProviderConfig()
        {
            foreach (var provider in _providers.Values)
                _SaveProviderConfig(provider);
        }

        /// <summary>
        /// Dispose all available providers.
        /// </summary>
        public static void DisposeProviders()
        {
            // The proxy is detached first, so callers of ProviderPlateInfoService stop reaching
            // services of providers about to be disposed.
            _proxyPlateInfoService.Service = null;
            foreach (IPlatformProvider provider in _providers.Values)
            {
                // Handlers are removed before Dispose, so events raised while disposing no longer
                // reach the banner handlers.
                provider.StatusUpdated -= Provider_StatusUpdated;
                provider.FirmwareMessage -= Provider_FirmwareMessage;
                provider.Dispose();
            }
            // Enablers and config UIs are keyed by the same type names, so they are cleared with
            // the providers. SetupProviders must run again before providers are available.
            _providers.Clear();
            _providerEnablers.Clear();
            _providerConfigUI.Clear();
        }

        /// <summary>
        /// Set the <see cref="IProviderFirmwareSource"/> instance.
        /// </summary>
        /// <param name="providerFirmwareSource">A <see cref="IProviderFirmwareSource"/> instance that provides
        /// firmware update source.</param>
        public static void SetProviderFirmwareSource(IProviderFirmwareSource providerFirmwareSource)
        {
            // The source is stored so providers added later receive it too.
            _providerFirmwareSource = providerFirmwareSource;
            foreach (IPlatformProvider provider in _providers.Values)
            {
                provider.SetProviderFirmwareSource(providerFirmwareSource);
            }
        }

        /// <summary>
        /// Initialize the class singleton.
        /// </summary>
        static Platform()
        {
            // Instance is set before any static member is used, so it starts as the blank
            // placeholder rather than null.
            Instance = new Platform();
        }

        #endregion

        #region Instance methods

        /// <summary>
        /// Constructor. Private to allow only singleton instance creation.
        /// </summary>
        private Platform()
        {

        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~Platform()
        {
        }

        /// <summary>
        /// Initializes the platform.
        /// </summary>
        /// <returns>True if successful, false otherwise.</returns>
        public bool Initialize()
        {
            // Only the placeholder that is the current Instance tries the providers. Any other
            // Platform object reports success without doing anything.
            if (Instance != this)
            {
                return true;
            }

            // On success _DoInit replaces Instance with the provider's platform, so this
            // placeholder stops being Instance.
            return _InitProviderPlatforms();
        }

        /// <summary>
        /// Releases the current platform instance, unless it is this instance.
        /// </summary>
        public void Release()
        {
            // The placeholder owns nothing, so Release is forwarded only when Instance is some
            // other platform.
            IPlatform platform = Instance;
            if (platform == this)
            {
                return;
            }

            platform.Release();
        }

        /// <summary>
        /// Initializes and returns a platform instance, which may be composite of multiple providers.
        /// </summary>
        /// <returns>The platform instance, or null if could not be initialized.</returns>
        public static IPlatform InitializeAll()
        {
            // A live non-placeholder Instance is re-initialized in place. Otherwise a
            // CombiPlatform is built from every enabled provider, in title order.
            if (Instance.IsDisposed || Instance is Platform)
            {
                // requesting multiple platform providers
                var platform = new CombiPlatform();
                foreach (IPlatformProvider provider in _providers.Values.OrderBy(p => p.ProviderTitle))
                {
                    if (IsProviderEnabled(provider))
                    {
                        var newPlatform = new ProviderPlatform(provider);
                        platform.AddChildPlatform(newPlatform);
                    }
                }
                // On success _DoInit makes the CombiPlatform the new Instance. On failure it is
                // disposed and Instance is left as it was.
                if (!_DoInit(platform))
                {
                    return null;
                }
            }
            else if (!Instance.Initialize())
            {
                // dispose of failed attempt and replace with blank Platform
                Instance.Dispose();
                // Instance is never left pointing at the disposed platform after a failed
                // re-initialize.
                Instance = new Platform();
                return null;
            }

            return Instance;
        }

        /// <summary>
        /// Resets the platform instance, if it is not currently initialized.
        /// </summary>
        public static void ResetInstance()
        {
            // A live placeholder is kept as is. A disposed or non-Platform instance is replaced
            // without calling Dispose here, so callers dispose it first when needed.
            if (!Instance.IsDisposed && Instance is Platform)
            {
                // but note that this does not un-initialize a platform provider
                return;
            }

            Instance = new Platform();
        }

        /// <summary>
        /// Peforms platform initialization with the supplied <see cref="IPlatform"/> <paramref name="instance"/>.
        /// </summary>
        /// <param name="instance">The <see cref="IPlatform"/> instance with which to initialize.</param>
        /// <returns>True if initialized, false otherwise.</returns>
        private static bool _DoInit(IPlatform instance)
        {
            // An exception from Initialize counts as a failure and takes the same dispose path as
            // a false result.
            try
            {
                if (instance.Initialize())
                {
                    // initialized - move on
                    if (Instance != instance)
                    {
                        // dispose old instance
                        Instance.Dispose();
                    }
                    Instance = instance;
                    return true;
                }
            }
            catch (Exception)
            {
            }

            // failed initialize - dispose of failed attempt and start with blank instance
            instance.Dispose();
            // A failed candidate that had already become Instance is replaced by a blank
            // placeholder. It is disposed first, so ResetInstance sees IsDisposed and replaces it.
            if (Instance == instance)
            {
                ResetInstance();
            }
            return false;
        }

        /// <summary>
        /// Attempt to initialize the first of the available platform providers, if any.
        /// </summary>
        /// <returns>True if a platform provider is available and initialized, false otherwise.</returns>
        private static bool _InitProviderPlatforms()
        {
            // The first enabled provider by title that initializes wins. _DoInit disposes each
            // failed attempt before the next provider is tried.
            foreach (IPlatformProvider provider in _providers.Values.OrderBy(p => p.ProviderTitle))
            {
                if (IsProviderEnabled(provider) &&
                    _DoInit(new ProviderPlatform(provider)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handler for providers' <see cref="IPlatformProvider.StatusUpdated"/> events.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private static void Provider_StatusUpdated(object sender, StatusUpdatedEventArgs e)
        {
            // Events from senders that are not providers are ignored.
            if (!(sender is IPlatformProvider provider))
                return;
            // Status and firmware banners use separate keys per provider name, so each is shown
            // and cleared independently.
            string bannerKey = provider.ProviderName + "-Status";
            // A banner is shown only for Error or LowBattery. Any other state, or no power status
            // at all, clears this provider's status banner.
            if ((e.PowerStatus == null) || ((e.PowerStatus.PowerState != PowerState.Error) && (e.PowerStatus.PowerState != PowerState.LowBattery)))
            {
                BannerService.ClearBanner(bannerKey);
            }
            else
            {
                // Messages are joined into one line; for example, ["A", "B"] gives "A; B".
                string message = string.Join("; ", e.PowerStatus.PowerStateMessages);
                // Error maps to the "Error" group and LowBattery to "Warning".
                string group = (e.PowerStatus.PowerState == PowerState.Error) ? "Error" : "Warning";
                // The banner's action opens this provider's config editor with the parent it is
                // given.
                BannerService.ShowBanner(bannerKey, message, (parent => EditProviderConfig(provider, parent)), group);
            }
        }

        /// <summary>
        /// Handler for providers' <see cref="IPlatformProvider.FirmwareMessage"/> events.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private static void Provider_FirmwareMessage(object sender, ValueEventArgs<string> e)
        {
            if (!(sender is IPlatformProvider provider))
                return;
            string bannerKey = provider.ProviderName + "-Firmware";
            var message = e.Value;
            // A null or whitespace firmware message clears the firmware banner.
            if (string.IsNullOrWhiteSpace(message))
            {
                BannerService.ClearBanner(bannerKey);
            }
            else
            {
                BannerService.ShowBanner(bannerKey, message, (parent => EditProviderConfig(provider, parent)), "Firmware");
            }
        }

        # region IDisposable

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            // Dispose is idempotent. The finalizer is suppressed because there is nothing left for
            // it to do.
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IPlatform properties

        /// <summary>
        /// IPlatform.Config implementation.
        /// </summary>
        public PlatformConfig Config
        {
            // The placeholder has no provider, so every IPlatform member below reports an idle,
            // empty state and its setters discard values.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Indicates if this instance has been initialized or not.
        /// </summary>
        public bool IsInitialized
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates if this instance has been disposed or not.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Indicates if the platform has been zeroed.
        /// </summary>
        public bool IsZeroed
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates if recording has been started or not.
        /// </summary>
        public bool IsRecording
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates if a recording has been paused or resumed.
        /// </summary>
        public bool IsPaused
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the count of how many platforms are setup.
        /// </summary>
        public int PlatformCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the list of the current platforms.
        /// </summary>
        public IReadOnlyList<PlatformInfo> Platforms
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets the title of the platform.
        /// </summary>
        public string PlatformTitle
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets or sets the sampling frequency.
        /// </summary>
        public int SamplingFrequency
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Gets or sets the output mode.
        /// </summary>
        public RecordingOutput Output
        {
            get { return RecordingOutput.ForceComponents; }
            set { }
        }

        /// <summary>
        /// Gets or sets the minimum required output mode. See IMinOutputModeCheck.MinimumRequiredOutput.
        /// </summary>
        public RecordingOutput MinimumRequiredOutput
        {
            get { return RecordingOutput.ForceComponents; }
            set { }
        }

        /// <summary>
        /// Gets the current zero measurement.
        /// </summary>
        public SamplePoint CurrentZero
        {
            get { return null; }
        }

        #endregion

        #region IPlatform methods

        /// <summary>
        /// Sets the active platform(s).
        /// </summary>
        /// <param name="platforms">an optional IEnumerable&lt;int&gt; of platforms to be activated; null or empty
        /// means to activate all</param>
        /// <returns>int actual count of platforms activated.</returns>
        public int SetActivePlatforms(IEnumerable<int> platforms = null)
        {
            // Always 0, since the placeholder has no platforms to activate.
            return PlatformCount;
        }

        /// <summary>
        /// Zeroes the platform.
        /// </summary>
        public void ZeroPlatform()
        {
        }

        /// <summary>
        /// Start recording.
        /// </summary>
        public void StartRecording()
        {
        }

        /// <summary>
        /// Stop recording.
        /// </summary>
        public void StopRecording()
        {
        }

        /// <summary>
        /// Pause or resume recording.
        /// </summary>
        /// <param name="pause">True to pause recording, or false to resume.</param>
        public void PauseRecording(bool pause)
        {
        }

        /// <summary>
        /// Asynchronous initialize.
        /// </summary>
        public Task<bool> InitializeAsync()
        {
            // Initialize runs synchronously, and an already completed task wraps its result.
            return TaskUtils.FromBool(Initialize());
        }

        /// <summary>
        /// Asynchronous start recording.
        /// </summary>
        public Task StartRecordingAsync()
        {
            StartRecording();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Asynchronous stop recording.
        /// </summary>
        public Task StopRecordingAsync()
        {
            StopRecording();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Asynchronous zero platform.
        /// </summary>
        public Task ZeroPlatformAsync()
        {
            ZeroPlatform();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Asynchronous status update.
        /// </summary>
        /// <returns>True if successful, false otherwise.</returns>
        public Task<bool> UpdateStatusAsync()
        {
            return TaskUtils.TrueTask;
        }

        #endregion

        #region IPlatform events

        /// <summary>
        /// Event fired when the platform starts recording.
        /// </summary>
        public event EventHandler StartedRecording;

        /// <summary>
        /// Event fired when the platform stops recording.
        /// </summary>
        public event EventHandler StoppedRecording;

        /// <summary>
        /// Event fired when the platform pauses/resumes. Handler receives a bool which is true if paused, false if resumed.
        /// </summary>
        public event EventHandler<Model.PausedRecordingEventArgs> PausedRecording;

        /// <summary>
        /// Event fired when an action was taken on the sample stream.
        /// </summary>
        public event EventHandler<SamplingActionEventArgs> SamplingAction;

        /// <summary>
        /// Event fired when a sampling error has occurred.
        /// </summary>
        public event EventHandler<SamplingErrorEventArgs> SamplingError;

        /// <summary>
        /// Event fired when measurement points have been received.
        /// </summary>
        public event EventHandler<PointsReceivedEventArgs> PointsReceived;

        /// <summary>
        /// Event fired when the measurement platform's status has been updated.
        /// </summary>
        public event EventHandler<StatusUpdatedEventArgs> StatusUpdated;

        #endregion

        #endregion

        #region Class internal implementation

        /// <summary>
        /// Adds the <see cref="IPlatformProvider"/> instance specification to the available platform providers.
        /// </summary>
        /// <param name="providerType">The <see cref="Type"/> of the platform provider (must implement <see cref="IPlatformProvider"/>).</param>
        /// <param name="flags">The provider flags indicating the type of provider requested.</param>
        private static IPlatformProvider _AddProvider(Type providerType, ushort flags)
        {
            // This check is made before the try, so a wrong type is thrown to the caller rather
            // than logged here.
            if (!typeof(IPlatformProvider).IsAssignableFrom(providerType))
                throw new ArgumentException("Only IPlatformProviders are supported - " + providerType.FullName);

            IPlatformProvider provider = null;
            try
            {
                // Abstract types and types without a public parameterless constructor throw here;
                // they are logged and skipped.
                provider = Activator.CreateInstance(providerType) as IPlatformProvider;
                if (provider == null)
                    return null;
                // A provider with ProviderFlags 0 is always kept; otherwise every one of its bits
                // must be set in flags. For example, ProviderFlags 0x2 with flags 0x3 is kept, but
                // with flags 0x1 it is disposed and skipped.
                if ((provider.ProviderFlags != 0)
                    && (provider.ProviderFlags != (provider.ProviderFlags & flags)))
                {
                    provider.Dispose();
                    return null;
                }

                // search for cached stored settings to provide to provider
                string serializedConfig = "";
                string configFilePath = ConfigFilePath(provider);
                if (File.Exists(configFilePath))
                {
                    serializedConfig = File.ReadAllText(configFilePath);
                }
                else
                {
                    // If the settings hold no ProviderConfig collection, the empty string above is
                    // passed to RegisterProvider.
                    PlatformSettings.Default.ProviderConfig?.TryGetValue(provider.ProviderName, out serializedConfig);
                }
                if (provider.RegisterProvider(serializedConfig))
                {
                    AddProvider(provider);
                    return provider;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Exception registering provider type {0} - {1}", providerType.ToString(),
                        ex.DetailedMessage());
            }

            // Disposes every provider that was created but not added: one refused by
            // RegisterProvider, and one whose setup threw.
            provider?.Dispose();
            return null;
        }

        /// <summary>
        /// Adds the <see cref="IProviderConfigUI"/> instance specification to be available for platform providers.
        /// </summary>
        /// <param name="configUIType">The <see cref="Type"/> of the configuration UI (must implement <see cref="IProviderConfigUI"/>).</param>
        private static IProviderConfigUI _AddProviderConfigUI(Type configUIType)
        {
            try
            {
                var configUI = Activator.CreateInstance(configUIType) as IProviderConfigUI;
                // Returns null when the type is not an IProviderConfigUI or no matching provider
                // is registered.
                return (configUI != null && AddProviderConfigUI(configUI) ? configUI : null);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Exception registering provider config UI type {0} - {1}", configUIType.ToString(), ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Loads the plugins for available <see cref="IPlatformProvider"/> instances, with assemblies located in
        /// <paramref name="folder"/>, and that match <paramref name="flags"/>.
        /// </summary>
        /// <param name="folder">Plugin folder from which to load <see cref="IPlatformProvider"/> instances implemented
        /// in assemblies located in the folder. Loads only DLL files with names that end with 'Provider.dll'.</param>
        /// <param name="flags">Whether to load plugins that are 'Release' or 'Debug' specific (flags = None loads all plugins).</param>
        private static void _LoadProviderPlugins(string folder, ushort flags)
        {
            if (!Directory.Exists(folder))
                return;

            // Only the top level of each folder is searched; subfolders are not.
            foreach (var dll in Directory.GetFiles(folder, "*.dll", SearchOption.TopDirectoryOnly))
            {
                // Case-insensitive suffix match: 'XProvider.dll' loads, but
                // 'XProviderConfigUI.dll' does not, so UI assemblies are left to the second pass.
                if (dll.EndsWith("Provider.dll", StringComparison.InvariantCultureIgnoreCase))
                    _LoadProviderPluginsFromAssembly(dll, flags);
            }
        }

        /// <summary>
        /// Loads the plugins for available <see cref="IPlatformProvider"/> instances, with assemblies located in
        /// <paramref name="dll"/>, and that match <paramref name="flags"/>.
        /// </summary>
        /// <param name="dll">Platform provider plugin assembly.</param>
        /// <param name="flags">Whether to load plugins that are 'Release' or 'Debug' specific (flags = None loads all plugins).</param>
        private static void _LoadProviderPluginsFromAssembly(string dll, ushort flags)
        {
            try
            {
                // Any exception while loading or enumerating types, such as a
                // ReflectionTypeLoadException from GetTypes, skips every remaining type in this
                // assembly.
                var dllAssembly = Assembly.LoadFrom(dll);

                var iprovider = typeof(IPlatformProvider);
                foreach (var pp in dllAssembly.GetTypes()
                    .Where(t => iprovider.IsAssignableFrom(t)))
                {
                    bool registered = (_AddProvider(pp, flags) != null);
                    Trace.TraceInformation("Platform provider {0} found in {1} ({2}) - {3}REGISTERED",
                        pp.FullName, dll, dllAssembly.FullName, (registered ? "" : "NOT "));
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Exception loading platform providers from assembly {0} - {1}", dll, ex.Message);
            }
        }

        /// <summary>
        /// Configuration changed for <paramref name="provider"/>.
        /// </summary>
        /// <param name="provider">The <see cref="IPlatformProvider"/> instance.</param>
        private static void _ProviderConfigChanged(IPlatformProvider provider)
        {
            // The config is saved before ConfigChanged is raised, so handlers see the file already
            // written. The static event is raised with a null sender.
            _SaveProviderConfig(provider);
            ConfigChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Save configuration for <paramref name="provider"/> to disk.
        /// </summary>
        /// <param name="provider">The <see cref="IPlatformProvider"/> instance.</param>
        private static void _SaveProviderConfig(IPlatformProvider provider)
        {
            // Nothing is written for a null provider or a provider with no ProviderConfig; an
            // existing file is overwritten.
            var providerConfig = provider?.ProviderConfig;
            if (providerConfig != null)
            {
                File.WriteAllText(ConfigFilePath(provider), providerConfig.Serialize());
            }
        }

        /// <summary>
        /// Returns the config file path for <paramref name="provider"/>.
        /// </summary>
        /// <param name="provider">The <see cref="IPlatformProvider"/> instance.</param>
        /// <returns>The config file path for <paramref name="provider"/>.</returns>
        private static string ConfigFilePath(IPlatformProvider provider)
        {
            // The path is always in the per-user local application data folder, whichever plugin
            // folder the provider came from. For example, type N.FooProvider maps to
            // FooProvider.cfg there.
            var pluginPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                    + LOCAL_PLUGINS_FOLDER;
            // Creating the directory is a no-op when it already exists, and it ensures reads and
            // writes below can reach the folder.
            Directory.CreateDirectory(pluginPath);
            var configFile = provider.GetType().Name + ".cfg";
            return Path.Combine(pluginPath, configFile);
        }

        /// <summary>
        /// Loads the config UI plugins for available <see cref="IPlatformProvider"/> instances,
        /// with assemblies located in <paramref name="folder"/>.
        /// </summary>
        /// <param name="folder">Plugin folder from which to load <see cref="IProviderConfigUI"/> instances implemented
        /// in assemblies located in the folder. Loads only DLL files with names that end with 'ProviderConfigUI.dll'.</param>
        private static void _LoadProviderConfigUIPlugins(string folder)
        {
            if (!Directory.Exists(folder))
                return;

            foreach (var dll in Directory.GetFiles(folder, "*.dll", SearchOption.TopDirectoryOnly))
            {
                if (dll.EndsWith("ProviderConfigUI.dll", StringComparison.InvariantCultureIgnoreCase))
                    _LoadProviderConfigUIPluginsFromAssembly(dll);
            }
        }

        /// <summary>
        /// Loads the config UI plugins for available <see cref="IPlatformProvider"/> instances,
        /// with assembly located in <paramref name="dll"/>.
        /// </summary>
        /// <param name="dll">Platform provider config UI plugin assembly.</param>
        private static void _LoadProviderConfigUIPluginsFromAssembly(string dll)
        {
            try
            {
                var dllAssembly = Assembly.LoadFrom(dll);

                var iconfigui = typeof (IProviderConfigUI);
                foreach (var pconf in dllAssembly.GetTypes()
                    .Where(t => iconfigui.IsAssignableFrom(t)))
                {
                    _AddProviderConfigUI(pconf);
                    Trace.TraceInformation("Configuration UI provider {0} found in {1}", pconf.FullName, dll);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Exception loading config UI providers from assembly {0} - {1}", dll, ex.Message);
            }
        }

        /// <summary>
        /// Initializes the combined platform info service, which interrogates providers
        /// to determine the plate model being used.
        /// </summary>
        private static void _SetupProviderPlateInfoService()
        {
            // Built once during setup, in title order, skipping providers without a plate info
            // service. Providers added later with AddProvider are not included until this runs
            // again.
            var infoServices = _providers.Values.Where(p => p?.PlateInfoService != null)
                                                .OrderBy(p => p.ProviderTitle)
                                                .Select(p => p.PlateInfoService);
            // Only the inner service is swapped, so ProviderPlateInfoService keeps returning the
            // same proxy object.
            _proxyPlateInfoService.Service = new CombinedPlateInfoService(infoServices);
        }

        /// <summary>
        /// The local plugins folder, relative to the application data folders.
        /// </summary>
        private static readonly string LOCAL_PLUGINS_FOLDER = @"\ELTENOR\Plugins";
        /// <summary>
        /// The <see cref="IPlatformProvider"/> instances currently available, keyed by provider type name.
        /// </summary>
        private static Dictionary<string, IPlatformProvider> _providers = new Dictionary<string, IPlatformProvider>();
        /// <summary>
        /// Keyed by provider type FullName, like _providers.
        /// </summary>
        private static Dictionary<string, IProviderConfigUI> _providerConfigUI = new Dictionary<string, IProviderConfigUI>();
        private static Dictionary<string, IProviderEnabler> _providerEnablers = new Dictionary<string, IProviderEnabler>();
        /// <summary>
        /// Null until SetProviderFirmwareSource is called, and passed to providers as is.
        /// </summary>
        private static IProviderFirmwareSource _providerFirmwareSource = null;
        private static ProxyPlateInfoService _proxyPlateInfoService = new ProxyPlateInfoService();

        #endregion
    }

}
