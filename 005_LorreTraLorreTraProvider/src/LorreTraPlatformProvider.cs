/*
 * Exposes connected force-plate devices through the platform provider base. RegisterProvider
 * stores the configuration, and initialization discovers devices over USB, BLE and an optional
 * serial port, keeps one platform per serial number and restores the previously active selection.
 * Sampling, taring and status calls run on every active platform at once through Task.WhenAll.
 * Platform sample events pass through a shared PlatformActions object that handles pausing before
 * they are raised again to the client. Firmware checks run without being awaited after initialize
 * and tare, and a message is raised only when the set of available updates changes.
 * InitializeAsync reads the LorreTraConfig that RegisterProvider sets, and most state-changing
 * calls throw while sampling.
 */
using LorreTra.LorreTraProvider.Properties;

using Newtonsoft.Json;

using ELTENOR.Library;
using ELTENOR.Platform;
using ELTENOR.Sample;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Prirarel.ForceDevice.Firmware;
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProvider
{
    /// <summary>
    /// Two parallel lists are kept: LorreTraPlatforms holds the device wrappers and _platforms
    /// holds their client-facing info in the same order, so an index means the same plate in both.
    /// </summary>
    public sealed class LorreTraPlatformProvider : PlatformProviderBase
    {
        #region Construction / Destruction

        /// <summary>
        /// Uses the concrete services, which the serial-port branch of InitializeAsync relies on
        /// through a cast.
        /// </summary>
        public LorreTraPlatformProvider()
            : this(new ForceDeviceService(), new FirmwareUpdateService())
        {
        }

        /// <summary>
        /// The PlatformActions handlers are subscribed once here and removed only in
        /// InternalDispose, so they stay attached across repeated initializations.
        /// </summary>
        public LorreTraPlatformProvider(IForceDeviceService deviceService, IFirmwareUpdateService firmwareUpdateService = null)
        {
            IsInitialized = false;
            IsZeroed = false;
            ProviderInfo = Resources.PROVIDER_INFO_NOTREGISTERED;
            IsSampling = false;
            IsPaused = false;
            PlateInfoService = new LorreTraPlateInfoService();

            _deviceService = deviceService ?? new ForceDeviceService();
            FirmwareUpdateService = firmwareUpdateService ?? new FirmwareUpdateService();
            _platformActions.SamplingAction += _platformActions_SamplingAction;
            _platformActions.SamplesReceived += _platformActions_SamplesReceived;
        }

        /// <summary>
        /// Passes false, so under the override below the finalizer stops no sampling and disposes
        /// no platforms.
        /// </summary>
        ~LorreTraPlatformProvider()
        {
            InternalDispose(false);
        }

        /// <summary>
        /// Only an explicit dispose with disposing true does this cleanup; the finalizer path stops
        /// nothing here.
        /// </summary>
        protected override void InternalDispose(bool disposing)
        {
            if (disposing)
            {
                // Sampling is stopped before the handlers are removed and the platforms disposed,
                // so the platforms are not disposed while still streaming.
                StopSampling();
                _platformActions.SamplesReceived -= _platformActions_SamplesReceived;
                _platformActions.SamplingAction -= _platformActions_SamplingAction;
                ClearPlatforms();
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Replaced by a new list in SetupPlatformsAsync and only cleared in ClearPlatforms. Its
        /// count is the PlatformCount used to range-check indexes into LorreTraPlatforms.
        /// </summary>
        private List<PlatformInfo> _platforms = new List<PlatformInfo>();
        private IForceDeviceService _deviceService;
        private PlatformActions _platformActions = new PlatformActions();
        internal List<LorreTraPlatform> LorreTraPlatforms { get; } = new List<LorreTraPlatform>();
        /// <summary>
        /// The last set of available updates that produced a message, used to suppress repeating
        /// the same notification.
        /// </summary>
        private IFirmwareUpdateInfo[] _lastFirmwareUpdates;
        /// <summary>
        /// Set once a firmware message has been raised, so that ClearFirmware sends a null message
        /// only when there is one to withdraw.
        /// </summary>
        private bool _isFirmwareNotified;
        private const int TARE_FREQUENCY_DEFAULT = 500;
        /// <summary>
        /// Set when a pause has been applied to the platforms' timebases. While it is set,
        /// unpausing resumes the timebases before samples are handled again.
        /// </summary>
        private bool _eatSamplesReceived;

        /// <summary>
        /// Null until ProviderConfig holds a LorreTraConfig.
        /// </summary>
        internal LorreTraConfig LorreTraConfig => ProviderConfig as LorreTraConfig;
        internal IFirmwareUpdateService FirmwareUpdateService { get; }
        #endregion

        #region Public Methods
        public override string ProviderName => Resources.PROVIDER_NAME_LORRETRA;
        public override string ProviderTitle => Resources.PROVIDER_TITLE_LORRETRA;

        public override ushort ProviderFlags => 16;
        public override int PlatformCount => _platforms.Count;
        public override IReadOnlyList<PlatformInfo> Platforms => _platforms;
        public override IPlateInfoService PlateInfoService { get; }

        /// <summary>
        /// A config string that deserializes to null falls back to default settings, so this always
        /// returns true.
        /// </summary>
        public override bool RegisterProvider(string configData)
        {
            LorreTraConfig lorreTraConfig = LorreTraConfig.Deserialize(configData);
            if (lorreTraConfig != null)
            {
                ProviderConfig = lorreTraConfig;
            }
            else
            {
                ProviderConfig = new LorreTraConfig();
            }
            ProviderInfo = Resources.PROVIDER_INFO_NOTINITIALISED;
            return true;
        }

        public override void SetProviderFirmwareSource(IProviderFirmwareSource firmwareSource)
        {
            // A null source is passed on as null rather than wrapped.
            var fwSource = firmwareSource == null ? null : new FirmwareUpdateSource(firmwareSource);
            FirmwareUpdateService.SetSource(fwSource);
        }

        /// <summary>
        /// Running the async version on the thread pool and blocking on it keeps its continuations
        /// off the caller's synchronization context.
        /// </summary>
        public override bool Initialize() => Task.Run(() => InitializeAsync()).GetAwaiter().GetResult();

        public override async Task<bool> InitializeAsync()
        {
            if (IsSampling)
                throw new InvalidOperationException(Resources.ERROR_LORRETRA_INITIALISE_SAMPLING);

            IsInitialized = false;
            IsZeroed = false;
            ProviderInfo = Resources.PROVIDER_INFO_NOTINITIALISED;

            // We are going to remove all the known platforms so see which ones the client has enabled and add them back at the end
            var activePlatforms = LorreTraPlatforms.Where(p => p.IsActive).Select(p => p.PlatformIdx).ToList();

            ClearPlatforms();

            try
            {
                // Find all the devices connected to either USB or BLE
                var connectionTypes = ConnectionFilterTypes(LorreTraConfig.ConnectionFilter);

                // The Prefer filters produce an empty type list. The preference itself is applied
                // later, when devices are deduplicated by serial number.
                var nativeDevices = await _deviceService.FindConnectedDevicesAsync(connectionTypes).ConfigureAwait(false);

                // If the SerialPort has been set in config, treat the serial port(COM#) as a candidate device.
                // Don't care whether such a device exists or not, just need to see if a connection can be made
                // so pass the serial port as a candidate connection string.
                if (!String.IsNullOrEmpty(LorreTraConfig.SerialPort))
                {
                    var serialDevice = await (_deviceService as ForceDeviceService).CreateSerialDeviceAsync(LorreTraConfig.SerialPort).ConfigureAwait(false);
                    if (serialDevice != null)
                        nativeDevices.Add(serialDevice);
                }

                // Configure device platforms found and apply any previous client settings
                await SetupPlatformsAsync(nativeDevices).ConfigureAwait(false);

                // Distinguishes the two causes in the log: no devices found at all, or devices
                // found but all filtered out or disabled. The method returns false without
                // throwing, and IsInitialized stays false.
                if (LorreTraPlatforms.Count == 0)
                {
                    Trace.TraceWarning(nativeDevices.Count == 0 ? Resources.ERROR_LORRETRA_NO_PLATFORMS : Resources.ERROR_LORRETRA_ALL_PLATFORMS_DISABLED);
                    ProviderInfo = Resources.PROVIDER_INFO_NOTPRESENT;
                    return false;
                }

                // Activate the platforms that the client wanted
                SetActivePlatforms(activePlatforms);

                ProviderInfo = string.Format(Resources.PROVIDER_INFO_LORRETRA, PlatformCount);

                // Runs alongside the caller. CheckFirmwareAsync swallows its own exceptions, so a
                // failed check cannot fault initialization.
                TaskUtils.FireAndForget(CheckFirmwareAsync(false));
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                // Partially built platforms are disposed before the exception is rethrown, leaving
                // the provider empty and uninitialized.
                ClearPlatforms();
                Trace.TraceError(Resources.ERROR_LORRETRA_CONFIG_FAILED, ex.Message);
                ProviderInfo = Resources.PROVIDER_INFO_NOTPRESENT;
                throw;
            }
            return IsInitialized;
        }

        public override async Task<bool> UpdateStatusAsync()
        {
            if (IsSampling)
            {
                throw new InvalidOperationException(Resources.ERROR_LORRETRA_UPDATE_STATUS_SAMPLING);
            }

            try
            {
                // Every active platform is queried. A failure in any of them makes the result
                // false, even though the others may already have updated.
                await Task.WhenAll(LorreTraPlatforms.Where(p => p.IsActive).Select(p => p.UpdatePowerStatusAsync())).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError(Resources.ERROR_LORRETRA_UPDATE_STATUS_FAILED, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Includes plates disabled in config. The returned platforms are not added to
        /// LorreTraPlatforms and have no handlers attached, so ClearPlatforms never disposes them.
        /// </summary>
        internal async Task<List<LorreTraPlatform>> FindConnectedLorreTraDevicesAsync()
        {
            var connectionTypes = ConnectionFilterTypes(LorreTraConfig.ConnectionFilter);
            var nativeDevices = await _deviceService.FindConnectedDevicesAsync(connectionTypes).ConfigureAwait(false);
            return await BuildLorreTraPlatformsAsync(nativeDevices, true).ConfigureAwait(false);
        }

        internal Task<List<IBootDevice>> FindConnectedBootDevicesAsync()
        {
            var connectionTypes = ConnectionFilterTypes(LorreTraConfig.ConnectionFilter);
            return _deviceService.FindConnectedBootDevicesAsync(connectionTypes);
        }

        public override void Release()
        {
            if (IsSampling)
            {
                throw new InvalidOperationException(Resources.ERROR_LORRETRA_RELEASE_SAMPLING);
            }
            // Releases every platform, active or not.
            LorreTraPlatforms.ForEach(p => p.Release());
        }

        public override int SetActivePlatforms(IEnumerable<int> platforms = null)
        {
            if (IsSampling)
            {
                throw new InvalidOperationException("Cannot change active platforms while sampling");
            }

            // Release all platforms whether being activated or deactivated
            Release();

            // Null or empty input activates every plate and returns their count.
            if (platforms == null || !platforms.Any())
            {
                LorreTraPlatforms.ForEach(p => p.IsActive = true);
                return LorreTraPlatforms.Count;
            }

            // Count the number of actual platforms that are activated
            int actual = 0;
            LorreTraPlatforms.ForEach(p => p.IsActive = false);
            // Each valid index is counted as given, so a repeated index such as {0, 0} returns 2
            // while only one plate is active.
            foreach (int platformIdx in platforms)
            {
                // With three platforms, the input {1, 5} activates only plate 1, logs index 5 and
                // returns 1.
                if (platformIdx >= 0 && platformIdx < PlatformCount)
                {
                    LorreTraPlatforms[platformIdx].IsActive = true;
                    actual++;
                }
                else
                {
                    Trace.TraceError($"Ignoring activation of out of range platform index {platformIdx}");
                }
            }
            return actual;
        }

        public override bool StartSampling(int sampleFrequency, RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ) => Task.Run(() => StartSamplingAsync(sampleFrequency, outputs, minimumRequiredOutputs)).GetAwaiter().GetResult();

        public override async Task<bool> StartSamplingAsync(int sampleFrequency, RecordingOutput outputs, RecordingOutput minimumRequiredOutputs = RecordingOutput.ForceZ)
        {
            // A second start is ignored, and its frequency and outputs are not compared with the
            // running session.
            if (IsSampling)
            {
                return true;
            }

            if (!IsInitialized)
            {
                throw new InvalidOperationException(Resources.ERROR_LORRETRA_START_SAMPLING_NOTINITIALISED);
            }

            if (PlatformCount == 0)
            {
                throw new LorreTraException(Resources.ERROR_LORRETRA_NO_PLATFORMS);
            }

            // Only an upper bound of 1000 is checked here. Lower values, including zero, are
            // passed on to the platforms.
            if (sampleFrequency > 1000)
            {
                throw new InvalidOperationException(string.Format(Resources.ERROR_LORRETRA_SAMPLEFREQ_UNSUPPORTED, sampleFrequency));
            }

            try
            {
                await Task.WhenAll(LorreTraPlatforms.Where(p => p.IsActive).Select(p => p.StartSamplingAsync(sampleFrequency, outputs, minimumRequiredOutputs))).ConfigureAwait(false);
                // The flags change and PlatformActions is initialised only after every active
                // platform has started.
                IsSampling = true;
                IsPaused = false;
                _eatSamplesReceived = false;
                _platformActions.Initialise();
                Trace.TraceInformation(Resources.STATUS_LORRETRA_SAMPLING_STARTED, sampleFrequency);
            }
            catch (Exception ex)
            {
                // Stops every active platform, including those that did start, and resets the
                // flags before the failure is wrapped and rethrown.
                await StopSamplingAsync();
                throw new LorreTraException(ex, Resources.ERROR_LORRETRA_START_RECORDING_FAILED, ex.Message);
            }
            return true;
        }

        public override bool StopSampling() => Task.Run(() => StopSamplingAsync()).GetAwaiter().GetResult();

        public override async Task<bool> StopSamplingAsync()
        {
            // Success requires every active platform to report true. With no active platforms the
            // set of results is empty, so the result is true.
            var success = !(await Task.WhenAll(LorreTraPlatforms.Where(p => p.IsActive).Select(p => p.StopSamplingAsync())).ConfigureAwait(false)).Any(s => !s);
            if (!success)
            {
                Trace.TraceError(Resources.ERROR_LORRETRA_STOP_SAMPLING_FAILED);
            }

            // The flags are reset even when a platform failed to stop, so the provider always
            // leaves the sampling state.
            IsSampling = false;
            IsPaused = false;
            _platformActions.Stop();

            return success;
        }

        public override bool Tare() => Task.Run(() => TareAsync()).GetAwaiter().GetResult();

        public override bool Tare(int tareFrequency) => Task.Run(() => TareAsync(tareFrequency)).GetAwaiter().GetResult();

        public override Task<bool> TareAsync() => TareAsync(TARE_FREQUENCY_DEFAULT);

        public override async Task<bool> TareAsync(int tareFrequency)
        {
            // The checks run in this order, so an uninitialized provider with no platforms reports
            // the no-platforms error.
            if (PlatformCount == 0)
            {
                throw new InvalidOperationException(Resources.ERROR_LORRETRA_NO_PLATFORMS);
            }

            if (!IsInitialized)
            {
                throw new InvalidOperationException(Resources.ERROR_LORRETRA_TARE_NOTINITIALISED);
            }

            if (IsSampling)
            {
                throw new InvalidOperationException(Resources.ERROR_LORRETRA_TARE_SAMPLING);
            }

            // IsZeroed stays false if any platform's tare throws, because the exception propagates
            // before it is set again.
            IsZeroed = false;

            // The firmware check runs concurrently with the tare and is not awaited.
            TaskUtils.FireAndForget(CheckFirmwareAsync(false));

            await Task.WhenAll(LorreTraPlatforms.Where(p => p.IsActive).Select(p => p.TareAsync(tareFrequency, CancellationToken.None))).ConfigureAwait(false);

            IsZeroed = true;
            return true;
        }

        public IForceDevice GetForceDevice(int platformIdx)
        {
            // Returns null instead of throwing for an out-of-range index.
            return platformIdx >= 0 && platformIdx < LorreTraPlatforms.Count ? LorreTraPlatforms[platformIdx]?.ForceDevice : null;
        }

        #endregion

        #region Support

        /// <summary>
        /// Filters each device by connection type, device type and the enabled setting, then keeps
        /// one platform per serial number. For example, with PreferUSB, a plate seen first on BLE
        /// becomes index 0 and is then replaced in place by its USB record, keeping index 0. A
        /// later BLE record of a USB plate is skipped. Each new platform's index equals its list
        /// position.
        /// </summary>
        private async Task<List<LorreTraPlatform>> BuildLorreTraPlatformsAsync(List<IForceDevice> forceDevices, bool includeDisabled = false)
        {
            var lorreTraPlatformBuilder = new List<LorreTraPlatform>();
            foreach (IForceDevice deviceRecord in forceDevices)
            {
                if (!IsConnectionTypeEnabled(deviceRecord.DeviceProperties.ConnectionType, LorreTraConfig.ConnectionFilter))
                {
                    continue;
                }

                if (!LorreTraConfig.DiscoverAllDeviceTypes
                        && deviceRecord.DeviceInfo.DeviceType != DeviceType.LorreTra
                        && deviceRecord.DeviceInfo.DeviceType != DeviceType.NanoMelvoZo)
                {
                    continue;
                }

                // FindConnectedLorreTraDevicesAsync passes includeDisabled so plates turned off
                // in config are still listed there, while initialisation skips them.
                if (!includeDisabled && !LorreTraConfig.IsDeviceEnabled(deviceRecord))
                {
                    continue;
                }

                var serialNumber = deviceRecord.DeviceInfo.SerialNumber;
                var existingIdx = lorreTraPlatformBuilder.FindItemIndex(p => p.SerialNumber == serialNumber);
                // A preferred connection type replaces an existing entry even when that entry has
                // the same type, so the last such record wins.
                if (existingIdx < 0 || IsConnectionTypePreferred(deviceRecord.DeviceProperties.ConnectionType, LorreTraConfig.ConnectionFilter))
                {
                    // First device with this serial number or a better device type, create the platform
                    var platform = new LorreTraPlatform(existingIdx < 0 ? lorreTraPlatformBuilder.Count : existingIdx, deviceRecord, LorreTraConfig);
                    try
                    {
                        // A failed status read is only logged, and the platform is still listed.
                        await platform.UpdatePowerStatusAsync();
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(Resources.ERROR_LORRETRA_UPDATE_STATUS_FAILED, ex.Message);
                    }
                    platform.Release(); // Release the force device, it will need recreating on the first sample request

                    if (existingIdx < 0)
                        lorreTraPlatformBuilder.Add(platform);
                    else
                        lorreTraPlatformBuilder[existingIdx] = platform;
                }
            }

            return lorreTraPlatformBuilder;
        }

        private async Task SetupPlatformsAsync(List<IForceDevice> forceDevices)
        {
            var lorreTraPlatformBuilder = await BuildLorreTraPlatformsAsync(forceDevices);

            // The caller has already cleared the lists, so an empty result leaves the provider
            // with no platforms.
            if (lorreTraPlatformBuilder.Count == 0) return;

            LorreTraPlatforms.AddRange(lorreTraPlatformBuilder);

            // Update platforms via callbacks
            LorreTraPlatforms.ForEach(p =>
            {
                p.SamplesReceived += OnPlatformSamplesReceived;
                p.SamplingError += OnPlatformSamplingError;
                p.StatusUpdated += OnPlatformStatusUpdated;
            });

            // Build the platform info list for client
            _platforms = LorreTraPlatforms.Select(p => p.Platform).ToList();
        }

        /// <summary>
        /// Handlers are detached before Dispose so that events raised during disposal do not reach
        /// the client. Any firmware message is withdrawn along with the platforms.
        /// </summary>
        private void ClearPlatforms()
        {
            _platforms.Clear();
            LorreTraPlatforms.ForEach(p =>
            {
                p.SamplingError -= OnPlatformSamplingError;
                p.SamplesReceived -= OnPlatformSamplesReceived;
                p.StatusUpdated -= OnPlatformStatusUpdated;
                p.Dispose();
            });
            LorreTraPlatforms.Clear();
            ClearFirmware();
        }

        private string[] ConnectionFilterTypes(ConnectionFilter connectionFilter)
        {
            switch (connectionFilter)
            {
                case ConnectionFilter.OnlyBLE:
                    return new[] { "BLE" };
                case ConnectionFilter.OnlyUSB:
                    return new[] { "USB" };
            }
            // OnlyBLE and OnlyUSB are the only filters that produce a non-empty list.
            return new string[0];
        }

        /// <summary>
        /// The Only filters also count as preferring their type, so a matching record replaces an
        /// earlier one for the same serial number.
        /// </summary>
        private bool IsConnectionTypePreferred(string connectionType, ConnectionFilter connectionFilter)
        {
            switch (connectionType)
            {
                case "USB": return connectionFilter == ConnectionFilter.OnlyUSB || connectionFilter == ConnectionFilter.PreferUSB;
                case "BLE": return connectionFilter == ConnectionFilter.OnlyBLE || connectionFilter == ConnectionFilter.PreferBLE;
            }
            return false;
        }

        /// <summary>
        /// An unknown connection type returns false, so such devices are dropped during platform
        /// building.
        /// </summary>
        private bool IsConnectionTypeEnabled(string connectionType, ConnectionFilter connectionFilter)
        {
            switch (connectionType)
            {
                case "USB": return connectionFilter != ConnectionFilter.OnlyBLE;
                case "BLE": return connectionFilter != ConnectionFilter.OnlyUSB;
            }
            return false;
        }

        private void _platformActions_SamplingAction(object sender, SamplingActionEventArgs args)
        {
            OnSamplingAction(args);
        }

        private void _platformActions_SamplesReceived(object sender, SamplesReceivedEventArgs args)
        {
            OnSamplesReceived(args);
        }
        /// <summary>
        /// Traced behaviour: the first event after the client pauses applies the pause to the
        /// timebases and PlatformActions, and its samples are dropped. Later events are dropped
        /// while still paused. The first event after unpausing resumes the timebases, and its
        /// samples are also dropped. Only after that are samples handed to PlatformActions again.
        /// IsPaused is read once, so a change made mid-event takes effect on the next event.
        /// </summary>
        private void OnPlatformSamplesReceived(object sender, SamplesReceivedEventArgs args)
        {
            var wasPaused = IsPaused;
            var isSampling = IsSampling;

            // Pause the PlatformActions it can often kick in before the timebase callbacks
            // have been emitted, if this happens then allow the paused samples to be received on
            // one final occasion and then stop them being handled
            // Re-unpausing works in a similar way
            if (wasPaused && !_platformActions.IsPaused)
            {
                LorreTraPlatforms.Where(p => p.IsActive).ForEach(p => p.PauseTimebase());
                _platformActions.Pause();
                _eatSamplesReceived = true;
            }
            else if (!wasPaused && _platformActions.IsPaused && _eatSamplesReceived)
            {
                LorreTraPlatforms.Where(p => p.IsActive).ForEach(p => p.UnpauseTimebase());
                _eatSamplesReceived = false;
            }
            else if (!wasPaused)
            {
                // Handle the samples received in the PlatformActions the sample 
                // adjustment and averaging happens in this
                _platformActions.HandleSamples(args.PlatformIdx, args.SamplePoints);
            }
        }

        private void OnPlatformSamplingError(object sender, SamplingErrorEventArgs args)
        {
            // The client is told about the error first. The stop is then started without being
            // awaited, so any failure from it goes unobserved here.
            OnSamplingError(args);
            // Don't wait on the task completion
            StopSamplingAsync();
        }

        private void OnPlatformStatusUpdated(object sender, StatusUpdatedEventArgs args)
        {
            OnStatusUpdated(args);
        }
        #endregion

        #region Firmware related

        /// <summary>
        /// When forced, a check that finds nothing withdraws any earlier message. All exceptions
        /// are swallowed, which suits the callers that do not await this method.
        /// </summary>
        internal async Task CheckFirmwareAsync(bool forceUpdate = false)
        {
            try
            {
                // If the provider had already notified a firmware message and there is no reason to force the retrieval of update
                // check then ignore any differences between firmware and just return the cached message.
                var msg = await GetFirmwareMessageAsync(_isFirmwareNotified && !forceUpdate).ConfigureAwait(false);
                if (msg == null)
                {
                    if (forceUpdate)
                        ClearFirmware();
                    return;
                }
                _isFirmwareNotified = true;
                OnFirmwareMessage(msg);
            }
            catch (Exception)
            {
                // Ignore exceptions
            }
        }

        private void ClearFirmware()
        {
            if (!_isFirmwareNotified) return;
            _isFirmwareNotified = false;
            OnFirmwareMessage(null);
        }

        private async Task<string> GetFirmwareMessageAsync(bool checkDifferences)
        {
            if (FirmwareUpdateService == null || !FirmwareUpdateService.IsFirmwareUpdateCheckAvailable)
                return null;

            // Produces one entry for each non-null plate in each platform's plate table, paired
            // with that platform's device type. Platforms without a device, info or table
            // contribute nothing.
            var updateInfos = LorreTraPlatforms.SelectMany(p => p?.ForceDevice?.DeviceInfo?.PlatformTable?.Where(d => d != null).Select(plateDetails => (p.ForceDevice.DeviceInfo.DeviceType, plateDetails.FirmwareVersion)) ?? Enumerable.Empty<(DeviceType, VersionNumber)>()).ToArray();
            if (updateInfos.Length == 0)
                return null;

            var firmwareUpdates = await Task.WhenAll(updateInfos.Select(i => FirmwareUpdateService.GetFirmwareUpdateAsync(i.DeviceType, i.FirmwareVersion)))
                .ConfigureAwait(false);

            // Null results and plates without an available update are dropped before counting.
            firmwareUpdates = firmwareUpdates.Where(u => u?.IsUpdateAvailable == true).ToArray();
            var numUpdates = firmwareUpdates.Length;
            if (numUpdates == 0)
                return null;

            // Suppression needs the same updates in the same order, as judged by the comparer. A
            // change in order therefore produces a new message.
            if (checkDifferences && _lastFirmwareUpdates?.SequenceEqual(firmwareUpdates, new FirmwareUpdateInfoEqualityComparer()) == true)
                return null;

            // The cache is refreshed whenever a message is built, whether or not differences were
            // checked.
            _lastFirmwareUpdates = firmwareUpdates;
            // Distinct keeps each device type once, in order of first appearance.
            var deviceTypes = firmwareUpdates.Select(u => u.DeviceType.ToValueString()).Distinct().ToArray();
            var transitions = firmwareUpdates.Select(u => u.VersionTransition).ToArray();
            // The message names each device type once but counts every plate with an update, e.g.
            // two LorreTra plates give "LorreTra firmware updates available for 2 devices: a, b"
            // with one transition per plate.
            return $"{string.Join(", ", deviceTypes)} firmware update{(numUpdates == 1 ? "" : "s")} available{(numUpdates == 1 ? "" : $" for {numUpdates} devices")}: {string.Join(", ", transitions)}";
        }

        #endregion

    }
}
