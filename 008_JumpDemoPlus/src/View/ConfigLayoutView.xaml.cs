using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Settings page: mode, what is shown where, zoom and graph time ranges.
    /// </summary>
    public partial class ConfigLayoutView : UserControl
    {
        public ConfigLayoutView()
        {
            InitializeComponent();
        }
    }
}
