using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Settings page: export and import the settings as a file.
    /// </summary>
    public partial class ConfigImportView : UserControl
    {
        public ConfigImportView()
        {
            InitializeComponent();
        }
    }
}
