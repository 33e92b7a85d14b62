using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Settings view: one tab per settings page, the page following ConfigViewModel.View.
    /// </summary>
    public partial class ConfigView : UserControl
    {
        public ConfigView()
        {
            InitializeComponent();
        }
    }
}
