using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Live force graph of a panel.
    /// </summary>
    public partial class LiveForceGraphView : UserControl
    {
        public LiveForceGraphView()
        {
            InitializeComponent();
        }
    }
}
