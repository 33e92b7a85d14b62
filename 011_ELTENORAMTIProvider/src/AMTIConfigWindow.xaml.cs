using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ELTENOR.AMTIProvider
{
    /// <summary>
    /// Edits a copy of the AMTI configuration: the platforms, each made of a left and an optional
    /// right plate chosen from the connected plates, and the unit and COP options.
    /// </summary>
    public partial class AMTIConfigWindow : Window
    {
        private readonly AMTIPlatformProvider _provider;

        public AMTIConfigWindow(AMTIPlatformProvider provider)
        {
            _provider = provider;
            Config = (provider.ProviderConfig as AMTIConfig)?.DeepCopy() ?? new AMTIConfig();
            Platforms = new ObservableCollection<AMTIPlatformConfig>(Config.Platforms);
            PlateItems = _GetPlateItems();
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Gets the edited configuration; it holds the edited platforms once OK is clicked.
        /// </summary>
        public AMTIConfig Config { get; }

        public ObservableCollection<AMTIPlatformConfig> Platforms { get; }

        /// <summary>
        /// Gets "no plate", the connected plates and the configured plates that are not connected.
        /// </summary>
        public List<AMTIPlateItem> PlateItems { get; }

        private List<AMTIPlateItem> _GetPlateItems()
        {
            var items = new List<AMTIPlateItem> { new AMTIPlateItem(null, null, false) };
            try
            {
                items.AddRange(_provider.ResetDevices().Select(p => new AMTIPlateItem(p.PlateId, p.SerialNumber, true)));
            }
            catch (Exception ex)
            {
                MessageBox.Show(Properties.Resources.MSG_CONFIG_INIT_FAILURE + " " + ex.Message, Properties.Resources.TITLE_CONFIG_INIT_FAILURE,
                                MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            var configured = Platforms.SelectMany(p => new[] { p.LeftPlateId, p.RightPlateId }).Where(id => !string.IsNullOrEmpty(id));
            items.AddRange(configured.Distinct().Where(id => items.All(i => i.PlateId != id)).Select(id => new AMTIPlateItem(id, id, false)));
            return items;
        }

        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            Platforms.Add(new AMTIPlatformConfig(Properties.Resources.DEFAULT_PLATFORM_NAME));
        }

        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            if (!(PlatformList.SelectedItem is AMTIPlatformConfig platform))
                return;
            if (Platforms.Count <= 1)
            {
                MessageBox.Show(Properties.Resources.MSG_CONFIG_DELETE_ONEPLAT, Properties.Resources.TITLE_AMTI_ERROR);
                return;
            }
            Platforms.Remove(platform);
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (!Platforms.Any(p => p.IsSet))
            {
                MessageBox.Show(Properties.Resources.MSG_CONFIG_INVALID, Properties.Resources.TITLE_CONFIG_INVALID);
                return;
            }
            Config.Platforms = Platforms.ToList();
            DialogResult = true;
        }
    }
}
