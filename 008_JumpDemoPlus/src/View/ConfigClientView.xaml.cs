using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Settings page: client connection and status.
    /// </summary>
    public partial class ConfigClientView : UserControl
    {
        public ConfigClientView()
        {
            InitializeComponent();
        }
    }
}
