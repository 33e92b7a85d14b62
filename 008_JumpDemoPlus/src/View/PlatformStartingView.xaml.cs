using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Overlay: shown while the platforms start.
    /// </summary>
    public partial class PlatformStartingView : UserControl
    {
        public PlatformStartingView()
        {
            InitializeComponent();
        }
    }
}
