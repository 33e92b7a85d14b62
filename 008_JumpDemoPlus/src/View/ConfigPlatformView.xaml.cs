using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Settings page: platforms, provider, sampling and the export folder.
    /// </summary>
    public partial class ConfigPlatformView : UserControl
    {
        public ConfigPlatformView()
        {
            InitializeComponent();
        }
    }
}
