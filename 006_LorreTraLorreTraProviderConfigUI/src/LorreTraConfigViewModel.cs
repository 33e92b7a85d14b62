using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LorreTra.LorreTraProvider;
using LorreTra.LorreTraProviderConfigUI.WPF.Properties;
using ELTENOR.Library;
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProviderConfigUI.WPF
{
    /// <summary>
    /// This view model edits a private deep copy of the provider config and keeps _initConfig as
    /// the state to restore on cancel.
    /// </summary>
    public class LorreTraConfigViewModel : BindableBase
    {
        private readonly LorreTraPlatformProvider _provider;
        private readonly UIHelper _uiHelper;

        // Clone of config used to initialise provider on config open, restored if cancel config, kept updated on save
        private LorreTraConfig _initConfig;

        // View commands
        private ICommand _refreshCommand;
        private ICommand _refreshRecoveryCommand;
        
        // Is config initialising flag
        private bool _isInitialising;

        // Is config initialising recovery flag
        private bool _isInitialisingRecovery;
        
        // Is config initialised flag
        private bool _isInitialised;

        // Connection filters as a list of data items so they can be bound to
        public List<DataItem> ConnectionFilters { get; } = new List<DataItem>();

        // Device connection filter
        private ConnectionFilter _connectionFilter;

        // Platform collection
        public ObservableCollection<LorreTraPlatformItem> Platforms { get; } = new ObservableCollection<LorreTraPlatformItem>();
        
        // Plate overrides
        private double _plateWidth;
        private double _plateDepth;
        
        // Configuration
        public LorreTraConfig Config { get; private set; }

        // Is initialising flag
        public bool IsInitialising
        {
            get => _isInitialising;
            set => SetProperty(ref _isInitialising, value);
        }
        
        // Is initialising recovery flag
        public bool IsInitialisingRecovery
        {
            get => _isInitialisingRecovery;
            set => SetProperty(ref _isInitialisingRecovery, value);
        }
        
        // Is initialised flag
        public bool IsInitialised
        {
            get => _isInitialised;
            set => SetProperty(ref _isInitialised, value);
        }

        // Device filters to use
        public ConnectionFilter ConnectionFilter
        {
            get => _connectionFilter;
            set
            {
                // The platform list reloads only when the filter actually changed and UpdateConfig
                // wrote it into Config. The call is not awaited, and its own catch reports
                // failures.
                if (SetProperty(ref _connectionFilter, value) && UpdateConfig())
                    InitializeAsync();
            }
        }
        
        // Plate width override
        public double PlateWidth
        {
            get => _plateWidth;
            set => SetProperty(ref _plateWidth, value);
        }
        
        // Plate depth override
        public double PlateDepth
        {
            get => _plateDepth;
            set => SetProperty(ref _plateDepth, value);
        }
        
        // Is the configuration modified
        public bool IsConfigModified
        {
            get
            {
                // Doubles are compared exactly, so any edit to the plate size counts as a change.
                if (_connectionFilter != Config.ConnectionFilter)
                    return true;
                if (Platforms.Any(p => p.IsModified))
                    return true;
                if (_plateWidth != Config.PlateWidth)
                    return true;
                if (_plateDepth != Config.PlateDepth)
                    return true;
                
                return false;
            }
        }

        // Refresh command
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new RelayCommand(async () => { await InitializeAsync(); }));
        /// <summary>
        /// Each command is created once, on first access.
        /// </summary>
        public ICommand RefreshRecoveryCommand => _refreshRecoveryCommand ?? (_refreshRecoveryCommand = new RelayCommand(async () => { await InitializeRecoveryAsync(); }));

        // Constructor
        public LorreTraConfigViewModel(LorreTraPlatformProvider provider, UIHelper uiHelper)
        {
            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
            _uiHelper = uiHelper ?? throw new ArgumentNullException(nameof(uiHelper));
            // With no provider config, defaults are used. The copy keeps edits away from the
            // provider's own config until saving.
            _initConfig = provider.LorreTraConfig?.DeepCopy() ?? new LorreTraConfig();
            
            // Init config editor
            InitConfig(_initConfig);
            
            // Connection filters
            ConnectionFilters = EnumUtils.GetEnumDataItems(typeof(ConnectionFilter));
        }
        
        // Initialise the platform list from the connected devices
        public async Task InitializeAsync()
        {
            // The firmware check is started but not awaited. The provider is then released before
            // Config is applied, so the device search runs under the edited connection filter.
            try
            {
                // Is config initialised flag
                IsInitialised = false;
                
                // Is config initialising flag
                IsInitialising = true;

                // Check the firmware has been read on all devices
                var t = _provider.CheckFirmwareAsync(true);
                TaskUtils.FireAndForget(t);
                
                 // Make sure the provider is released
                 _provider.Release();
                
                // Set the PlatformProvider config so we can initialise it
                _provider.SetProviderConfig(Config);

                // Get all the attached LorreTra devices using the current configuration connection filter
                var lorreTraPlatforms = await _provider.FindConnectedLorreTraDevicesAsync();
                
                // Clear device list
                Platforms.Clear();
                
                // Add list of USB devices to display
                Platforms.AddRange(lorreTraPlatforms.Select(p => new LorreTraPlatformItem(p, Config.IsDeviceEnabled(p.ForceDevice), _provider.FirmwareUpdateService)));

                // Done
                IsInitialised = true;
            }
            catch (Exception ex)
            {
                // Errors are shown rather than rethrown. IsInitialised stays false so the view can
                // tell the list is not usable.
                _uiHelper.ShowErrorMessage(string.Format(Resources.MSG_CONFIG_INIT_FAILURE, ex.Message), Resources.TITLE_CONFIG_INIT_FAILURE);
            }
            finally
            {
                // This is reset on both success and failure.
                IsInitialising = false;
            }
        }
        
        // Initialise the platform list from the connected boot (recovery) devices
        public async Task InitializeRecoveryAsync()
        {
            // Recovery mode sets IsInitialisingRecovery instead of IsInitialising. It does not
            // apply Config, and the boot-device items carry no enabled flag.
            try
            {
                // Is config initialised flag
                IsInitialised = false;
                
                // Is config initialising recovery flag
                IsInitialisingRecovery = true;
               
                // Make sure the provider is released
                _provider.Release();

                // Get all the attached boot devices
                var bootDevices = await _provider.FindConnectedBootDevicesAsync();
                
                // Clear device list
                Platforms.Clear();
                
                // Add list of USB devices to display
                Platforms.AddRange(bootDevices.Select(p => new LorreTraPlatformItem(p, _provider.FirmwareUpdateService)));

                // Done
                IsInitialised = true;
            }
            catch (Exception ex)
            {
                _uiHelper.ShowErrorMessage(string.Format(Resources.MSG_CONFIG_INIT_FAILURE, ex.Message), Resources.TITLE_CONFIG_INIT_FAILURE);
            }
            finally
            {
                IsInitialisingRecovery = false;
            }
        }

        // Initialise the provider
        public async Task InitialiseProviderAsync()
        {
            // Errors are shown, not rethrown. SaveAsync therefore still records Config as saved,
            // and the window still closes with true.
            try
            {
                // Initialising
                IsInitialising = true;

                // Set the PlatformProvider config so we can initialise it
                _provider.SetProviderConfig(Config);
        
                // Save initialise the provider and devices with the new config (if the config hasn't been modified it's re-used to no effect)
                await _provider.InitializeAsync();
            }
            catch (Exception ex)
            {
                _uiHelper.ShowErrorMessage(string.Format(Resources.MSG_CONFIG_INIT_FAILURE, ex.Message), Resources.TITLE_CONFIG_INIT_FAILURE);
            }
            finally
            {
                IsInitialising = false;
            }
        }

        // Try and initialise provider with restore config
        public async Task RestoreProviderAsync()
        {
            // Check if config changed
            if (_initConfig.ConnectionFilter != Config.ConnectionFilter)
            {
                // Re-init config back to providers original config
                InitConfig(_initConfig);
                
                // Initialise provider back to its original config
                await InitialiseProviderAsync();
            }
        }

        // Save
        public async Task SaveAsync()
        {
            // Save any configuration changes
            UpdateConfig();
            
            // Save initialise the provider and devices with the new config (if the config hasn't been modified it's re-used to no effect)
            await InitialiseProviderAsync();

            // Update the save config from the current config so we can cancel any future changes
            _initConfig = Config.DeepCopy();
        }

        // Initialise the config editing UI from the passed config object
        private void InitConfig(LorreTraConfig config)
        {
            // Deep clone config so we can edit with cancelling changes
            Config = config.DeepCopy();

            // Copy to local fields
            _connectionFilter = config.ConnectionFilter;
            // These fields are written directly, so the ConnectionFilter setter does not run and
            // no reinitialise is triggered.
            _plateWidth = config.PlateWidth;
            _plateDepth = config.PlateDepth;
        }
        
        // Update the config
        private bool UpdateConfig()
        {
            // Update config from local properties
            if (IsConfigModified)
            {
                // Update to new connection filter
                Config.ConnectionFilter = _connectionFilter;
                
                // Update devices
                foreach (var lorreTraPlatform in Platforms)
                    Config.SetDeviceEnabled(lorreTraPlatform.ForceDevice, lorreTraPlatform.IsEnabled);
                
                //Update plate overrides
                Config.PlateWidth = _plateWidth;
                // Enabled flags are copied from every listed platform, including ones the user did
                // not touch.
                Config.PlateDepth = _plateDepth;

                // The return is true only when something differed. Callers use it to decide
                // whether to reinitialise.
                return true;
            }

            return false;
        }
    }
}
