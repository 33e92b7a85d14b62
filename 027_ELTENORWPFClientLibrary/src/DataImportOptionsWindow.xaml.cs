/*
 * Code-behind of a modal window whose DataContext is a DataImportOptions. Its buttons call the
 * swap and reset methods of those options. OK sets DialogResult to true, which closes a window
 * opened with ShowDialog.
 */
using ELTENOR.ImportExport;
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Interaction logic for DataImportOptionsWindow.xaml: the import options of one file
    /// (DataContext is the DataImportOptions).
    /// </summary>
    public partial class DataImportOptionsWindow : Window
    {
        public DataImportOptionsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is unset or of another type, so each button handler then does
        /// nothing.
        /// </summary>
        private DataImportOptions Options => DataContext as DataImportOptions;

        private void Swap_Click(object sender, RoutedEventArgs e) { Options?.SwapChannels(); }

        private void Reset_Click(object sender, RoutedEventArgs e) { Options?.ResetPlatforms(); }

        private void ResetMono_Click(object sender, RoutedEventArgs e) { Options?.ResetPlatformsMono(); }

        private void Ok_Click(object sender, RoutedEventArgs e) { DialogResult = true; }
    }
}
