using ELTENOR.Library;
using ELTENOR.Sample;
using LorreTra.PascoProvider.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace LorreTra.PascoProvider
{
    // View model for Pasco provider platform configuration window
    public class PascoConfigViewModel : BindableBase
    {
        // BACKING FIELDS

        private PascoUIHelper _uiHelper;
        private PascoPlatformProvider _provider;
        private bool _isInitialising = true;
        private bool _isInitialised = false;
        private PrimaryPlateAssignment _primaryAssignment;
        private AuxPlateAssignment _auxAssignment;
        private PascoConfig _initConfig;  // initial configuration
        private PascoConfig _config;      // current (pending) configuration

        // CONSTRUCTION

        public PascoConfigViewModel(PascoPlatformProvider provider, PascoUIHelper uiHelper)
        {
            // Construct the view model from the initial provider configuration
            _provider = provider;
            _uiHelper = uiHelper;
            // DeepCopy keeps the starting setup apart from edits made through the dialog, so
            // cancelling can compare against and restore it.
            _initConfig = (_provider.ProviderConfig as PascoConfig).DeepCopy();
            // The pending config is a second copy, so changing it never alters _initConfig.
            _config = _initConfig.DeepCopy();

            // Setup the list of plate assignments
            PrimaryPlateAssignments = EnumUtils.GetEnumDataItems(typeof(PrimaryPlateAssignment));
            AuxPlateAssignments = EnumUtils.GetEnumDataItems(typeof(AuxPlateAssignment));

            // Derive the primary/aux plate assignments from the target platform type.
            _primaryAssignment = (_config.TargetPlatformType.HasFlag(RecordingType.Single)
                ? PrimaryPlateAssignment.Single : PrimaryPlateAssignment.Dual);
            // Aux_Single wins over Aux_Dual if both flags are set; with neither, the aux plates
            // show as None.
            _auxAssignment = (_config.TargetPlatformType.HasFlag(RecordingType.AuxSingle)
                ? AuxPlateAssignment.Single 
                : _config.TargetPlatformType.HasFlag(RecordingType.AuxDual) ? AuxPlateAssignment.Dual
                : AuxPlateAssignment.None) ;
        }

        // INITIALISATION
         
        // Initialise the configuration view model
        public async Task<bool> InitializeAsync()
        {
            try
            {
                // Use the pending config to initialise platforms
                IsInitialising = true;
                // Initialisation runs off the UI thread; the awaited continuation returns to it,
                // so Platforms is only changed on the UI thread.
                await Task.Run(() => _provider.Initialize(_config));

                // Create the collection of platforms.
                // The results of checking the platforms can affect the Config
                // (e.g. TargetPlatformType), so this must be done after initialisation.
                Platforms.Clear();
                // PlatformCount indexes both Platforms and PascoPlatforms, so the two lists must
                // be at least that long and in matching order.
                for (int i = 0; i < _provider.PlatformCount; i++)
                    Platforms.Add(new PascoPlatformItem(_provider.Platforms[i], _provider.PascoPlatforms[i]));

                // Initialisation successful
                IsInitialised = true;
                IsInitialising = false;
                return true;
            }
            catch (Exception ex)
            {
                // Failed
                _uiHelper.ShowErrorMessage(
                    string.Format(Resources.MSG_CONFIG_INIT_FAILURE, ex.Message),
                    Resources.TITLE_CONFIG_INIT_FAILURE);
                
                // IsInitialised is left as it was on failure, so an earlier success still shows as
                // initialised.
                IsInitialising = false;
                return false;
            }
        }

        // Restore provider to state it was in when configure completed
        public async Task RestoreAsync()
        {
            // If config has changed, restore it and re-initialise
            if (_config.TargetPlatformType != _initConfig.TargetPlatformType)
            {
                // This assigns the same instance, not a copy, so later edits to _config would also
                // change _initConfig.
                _config = _initConfig;
                // Re-detection only happens when the platform type differs; any failure is
                // reported by InitializeAsync, not thrown here.
                await InitializeAsync();
            }
        }

        // PLATFORMS
        public ObservableCollection<PascoPlatformItem> Platforms { get; } =
            new ObservableCollection<PascoPlatformItem>();

        // PLATE ASSIGNMENT

        // Classification of the primary plate
        public List<DataItem> PrimaryPlateAssignments { get; } = new List<DataItem>();

        // Classification of auxilary plates
        public List<DataItem> AuxPlateAssignments { get; } = new List<DataItem>();

        public PrimaryPlateAssignment PrimaryAssignment 
        {
            get { return _primaryAssignment; }
            set 
            {
                // Only a real change triggers re-detection; the task is not awaited, so errors
                // surface only through InitializeAsync's message box.
                if (SetProperty (ref _primaryAssignment, value, nameof(PrimaryAssignment)))
                    _UpdateConfigAsync();
            }
        }

        public AuxPlateAssignment AuxAssignment 
        { 
            get { return _auxAssignment; }
            set 
            {
                // As for PrimaryAssignment, an unchanged value does not re-initialise the
                // provider.
                if (SetProperty (ref _auxAssignment, value, nameof(AuxAssignment)))
                    _UpdateConfigAsync();
            }
        }

        // INITIALISATION

        public bool IsInitialising
        { 
            get { return _isInitialising; }
            // Raises change notice for InitialisingVisibility too, since it is computed from this
            // field.
            set { SetPropertyWithDependants (ref _isInitialising, value, nameof(InitialisingVisibility), nameof(IsInitialising)); }
        }

        public Visibility InitialisingVisibility
        {
            // Hidden rather than Collapsed keeps the indicator's layout space when not shown.
            get { return _isInitialising ? Visibility.Visible : Visibility.Hidden; }
        }

        public bool IsInitialised
        { 
            get { return _isInitialised; }
            set { SetProperty (ref _isInitialised, value, nameof(IsInitialised)); }
        }

        // CONFIGURATION

        // Re-apply configuration and refresh
        private async Task _UpdateConfigAsync()
        {
            // Use primary/aux assignment to update target device types
            _config.TargetPlatformType = (PrimaryAssignment == PrimaryPlateAssignment.Single) 
                ? RecordingType.Single : RecordingType.Dual;

            // With None, no aux flag is added, so the type holds only the primary flag.
            if (AuxAssignment != AuxPlateAssignment.None)
            {
                _config.TargetPlatformType |= (AuxAssignment == AuxPlateAssignment.Single) 
                    ? RecordingType.AuxSingle : RecordingType.AuxDual; 
            }

            // Re-initialise with the new configuration
            await InitializeAsync();
        }
    }
}
