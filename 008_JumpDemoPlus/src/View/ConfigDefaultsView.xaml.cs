using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Settings page: take the defaults, or save the current settings as the defaults.
    /// </summary>
    public partial class ConfigDefaultsView : UserControl
    {
        public ConfigDefaultsView()
        {
            InitializeComponent();
        }
    }
}
