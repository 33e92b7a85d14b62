/*
 * Backs a WPF settings dialog where the user picks a jump type, a result term offered for that
 * jump type, a time filter, an optional athlete attribute type and value, a background image file,
 * and can save a support archive. The jump type and result term are mirrored between this window's
 * properties and two selection view models. Change notifications from those view models flow
 * through handlers into the backing fields. Picking a jump type rebuilds the term list and
 * restores an earlier term when the new list still offers it. Dependency property callbacks
 * rebuild the attribute type and value lists whenever the client service or the attribute type
 * changes.
 */
using ELTENOR.Client;
using ELTENOR.Core;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using ELTENOR.WebClient;
using ELTENOR.WPFClientLibrary;
using ELTENOR.WPFLibrary;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Leaderboard
{
    public partial class ResultSelector : Window
    {
        public IClientService ClientService
        {
            get { return GetValue(ClientServiceProperty) as IClientService; }
            set { SetValue(ClientServiceProperty, value); }
        }
        /// <summary>
        /// The change callback reloads the athlete-scope attribute types, so the type picker
        /// follows whichever client service is bound; a null or non-IClientService value leaves the
        /// list null.
        /// </summary>
        public static readonly DependencyProperty ClientServiceProperty = DependencyProperty.Register(
            "ClientService", typeof(IClientService), typeof(ResultSelector), new FrameworkPropertyMetadata(null,
                (d, e) => ((ResultSelector)d).AttributeTypes = (e.NewValue as IClientService)?.AttributeTypes.GetObservableCollection(AttributeScope.Athlete)));

        /// <summary>
        /// The athlete attribute types of the client service, for the type picker.
        /// </summary>
        public ObservableCollectionEx<AttributeTypeExtra> AttributeTypes
        {
            get { return GetValue(AttributeTypesProperty) as ObservableCollectionEx<AttributeTypeExtra>; }
            private set { SetValue(AttributeTypesProperty, value); }
        }
        public static readonly DependencyProperty AttributeTypesProperty = DependencyProperty.Register(
            "AttributeTypes", typeof(ObservableCollectionEx<AttributeTypeExtra>), typeof(ResultSelector), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The values of the selected attribute type, for the value picker; null with no type. A
        /// new list drops a selected value it lacks, so clearing the type clears the value through
        /// the picker's binding.
        /// </summary>
        public ObservableCollectionEx<AttributeValueExtra> AttributeValues
        {
            get { return GetValue(AttributeValuesProperty) as ObservableCollectionEx<AttributeValueExtra>; }
            private set { SetValue(AttributeValuesProperty, value); }
        }
        public static readonly DependencyProperty AttributeValuesProperty = DependencyProperty.Register(
            "AttributeValues", typeof(ObservableCollectionEx<AttributeValueExtra>), typeof(ResultSelector), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Created once in the constructor and never replaced, so bindings to it need no change
        /// notification.
        /// </summary>
        public JumpTypeSelectViewModel JumpTypeSelectViewModel { get; }

        JumpType _SelectedJumpType;
        public JumpType SelectedJumpType
        {
            get { return _SelectedJumpType; }
            set
            {
                // An unchanged value returns early, so assigning the current jump type again does
                // not rebuild the result terms.
                if (_SelectedJumpType == value)
                    return;

                // Covers the first assignment when the view model already holds this item, so the
                // term rebuild runs here rather than depending on a change notification for an
                // item that did not change.
                bool update = _SelectedJumpType == null && JumpTypeSelectViewModel.SelectedItem == value;

                _SelectedJumpType = value;
                JumpTypeSelectViewModel.SelectedItem = value;

                if (update)
                    _UpdateSelectedJumpType();
            }
        }

        public ResultTermSelectViewModel ResultTermSelectViewModel { get; }

        ResultTerm _SelectedResultTerm;
        /// <summary>
        /// Remembers the last non-null term across jump type changes, so a term missing from one
        /// jump type's list can come back under a later one.
        /// </summary>
        ResultTerm PreviousResultTerm;
        public ResultTerm SelectedResultTerm
        {
            get { return _SelectedResultTerm; }
            set
            {
                if (_SelectedResultTerm == value)
                    return;

                // Same first-assignment case as the jump type setter, so the backing field is
                // synced even when the view model already shows this term.
                bool update = _SelectedResultTerm == null && ResultTermSelectViewModel.SelectedItem == value;

                _SelectedResultTerm = value;
                ResultTermSelectViewModel.SelectedItem = value;

                if (update)
                    _UpdateSelectedResultTerm();
            }
        }

        public TimeFilterViewModel HistoryFilterViewModel
        {
            get { return GetValue(HistoryFilterViewModelProperty) as TimeFilterViewModel; }
            set { SetValue(HistoryFilterViewModelProperty, value); }
        }
        public static readonly DependencyProperty HistoryFilterViewModelProperty = DependencyProperty.Register(
            "HistoryFilterViewModel", typeof(TimeFilterViewModel), typeof(ResultSelector), new FrameworkPropertyMetadata(null));


        public AttributeType SelectedAttributeType
        {
            get { return GetValue(SelectedAttributeTypeProperty) as AttributeType; }
            set { SetValue(SelectedAttributeTypeProperty, value); }
        }
        /// <summary>
        /// The callback looks values up by the type's Id through ClientService; if ClientService is
        /// still null, or the type is cleared, AttributeValues becomes null, so the client service
        /// must be set before a type is chosen.
        /// </summary>
        public static readonly DependencyProperty SelectedAttributeTypeProperty = DependencyProperty.Register(
            "SelectedAttributeType", typeof(AttributeType), typeof(ResultSelector), 
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ResultSelector)d).AttributeValues = e.NewValue is AttributeType type ? ((ResultSelector)d).ClientService?.AttributeValues.GetObservableCollection(type.Id) : null));

        public AttributeValue SelectedAttributeValue
        {
            get { return GetValue(SelectedAttributeValueProperty) as AttributeValue; }
            set { SetValue(SelectedAttributeValueProperty, value); }
        }
        public static readonly DependencyProperty SelectedAttributeValueProperty = DependencyProperty.Register(
            "SelectedAttributeValue", typeof(AttributeValue), typeof(ResultSelector), 
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string BackgroundImageFile
        {
            get { return GetValue(BackgroundImageFileProperty) as string; }
            set { SetValue(BackgroundImageFileProperty, value); }
        }
        public static readonly DependencyProperty BackgroundImageFileProperty = DependencyProperty.Register(
            "BackgroundImageFile", typeof(string), typeof(ResultSelector), 
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string VersionInfo
        {
            get
            {
                AssemblyName assmName = Assembly.GetEntryAssembly().GetName();
                return "Leaderboard Version " + assmName.Version.ToString(3);
            }
        }

        public ResultSelector()
        {
            // Both view models must exist before InitializeComponent because the XAML binds to
            // these get-only properties.
            JumpTypeSelectViewModel = new JumpTypeSelectViewModel(null, null, true, null);
            ResultTermSelectViewModel = new ResultTermSelectViewModel(true);

            InitializeComponent();

            // Handlers are attached only after InitializeComponent, so selections set during XAML
            // loading do not run the update logic.
            JumpTypeSelectViewModel.PropertyChanged += JumpTypeSelectViewModel_PropertyChanged;
            ResultTermSelectViewModel.PropertyChanged += ResultTermSelectViewModel_PropertyChanged;
        }

        /// <summary>
        /// Handlers are detached before the jump type view model is disposed, so changes it raises
        /// while shutting down never reach this closed window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ResultTermSelectViewModel.PropertyChanged -= ResultTermSelectViewModel_PropertyChanged;
            JumpTypeSelectViewModel.PropertyChanged -= JumpTypeSelectViewModel_PropertyChanged;

            base.OnClosed(e);

            JumpTypeSelectViewModel.Dispose();
        }

        private void JumpTypeSelectViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(JumpTypeSelectViewModel.SelectedItem))
                _UpdateSelectedJumpType();
        }

        /// <summary>
        /// Saves the current term, writes the backing field directly so the SelectedJumpType setter
        /// and its early-return logic are bypassed, rebuilds the term list for the new jump type,
        /// then reselects the saved term only if the new list contains it. Example: term T chosen
        /// under jump type A, then B lacks T, then C has T; T stays in PreviousResultTerm through B
        /// and is selected again under C.
        /// </summary>
        private void _UpdateSelectedJumpType()
        {
            if (SelectedResultTerm != null)
                PreviousResultTerm = SelectedResultTerm;

            _SelectedJumpType = JumpTypeSelectViewModel.SelectedItem;

            ResultTermSelectViewModel.UpdateResultTerms(SelectedJumpType);

            // Going through the public setter keeps ResultTermSelectViewModel.SelectedItem in step
            // with the backing field.
            if (PreviousResultTerm != null && ResultTermSelectViewModel.ItemsSource.Contains(PreviousResultTerm))
                SelectedResultTerm = PreviousResultTerm;
        }

        private void ResultTermSelectViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ResultTermSelectViewModel.SelectedItem))
                _UpdateSelectedResultTerm();
        }

        private void _UpdateSelectedResultTerm()
        {
            // Writes only the field, never the SelectedResultTerm setter, so the view model is not
            // assigned its own value again.
            _SelectedResultTerm = ResultTermSelectViewModel.SelectedItem;
        }

        private void ClearAttribute_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the type sets AttributeValues to null through the property callback, which
            // in turn clears the selected value.
            SelectedAttributeType = null;
        }

        private void BrowseBackground_Click(object sender, RoutedEventArgs e)
        {
            string bgFile = BackgroundImageFile;

            var dialog = new Microsoft.Win32.OpenFileDialog();
            // An existing file opens the dialog in its folder with its name preselected; otherwise
            // the stored text, possibly empty or a missing path, is passed as the file name as-is.
            if (File.Exists(bgFile))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(bgFile);
                dialog.FileName = Path.GetFileName(bgFile);
            }
            else
            {
                dialog.FileName = bgFile;
            }

            dialog.Filter = "All Image Files (*.bmp, *.gif, *.png, *.jpg, *.jpeg)|*.bmp;*.gif;*.png;*.jpg;*.jpeg";
            // Requires the chosen file to exist, so only an existing path is stored; cancelling
            // returns false or null and leaves the current file unchanged.
            dialog.CheckFileExists = true;
            if (dialog.ShowDialog() == true)
            {
                BackgroundImageFile = dialog.FileName;
            }
        }

        private void ClearBackground_Click(object sender, RoutedEventArgs e)
        {
            // Uses an empty string rather than null to mean no background.
            BackgroundImageFile = string.Empty;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void Support_Click(object sender, RoutedEventArgs e)
        {
            // Returns silently when the shared services are missing, for instance before
            // Services.Init or after Services.Dispose.
            ISupportService supportService = Services.SupportService;
            IFileDialogService fileDialogService = Services.FileDialogService;
            if (supportService == null || fileDialogService == null)
                return;

            // Only the suggested name; the save dialog can replace filePath through ref with the
            // path the user picks.
            string filePath = AppInfo.Info.AppId + "-SupportFile.zip";

            // Let the user save the file in the location of their choice
            if (!fileDialogService.ShowSaveFileDialog(
                ".zip",
                "Zip Files (*.zip)|*.zip|All Files (*.*)|*.*",
                ref filePath))
                return;

            // Attempt to save the support file to the selected path
            try
            {
                supportService.SaveSupportFile(filePath);
                MainWindow.ShowMessageBox("Saved support file: " + filePath);
            }
            catch (Exception ex)
            {
                // Any failure while saving is shown to the user with the target path and the
                // exception message instead of propagating out of the click handler.
                MainWindow.ShowMessageBox("Failed to save support file: " + filePath + "\n" + ex.Message, true);
            }
        }
    }
}
