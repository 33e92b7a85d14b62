using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Live left and right force of a panel.
    /// </summary>
    public partial class LiveAsymmetryGraphView : UserControl
    {
        public LiveAsymmetryGraphView()
        {
            InitializeComponent();
        }
    }
}
