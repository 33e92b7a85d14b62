using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Overlay: check the platforms before starting, then start (with or without weighing).
    /// </summary>
    public partial class PlatformCheckView : UserControl
    {
        public PlatformCheckView()
        {
            InitializeComponent();
        }
    }
}
