using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// The live graphs of a panel: force (or performance) and asymmetry.
    /// </summary>
    public partial class LiveGraphView : UserControl
    {
        public LiveGraphView()
        {
            InitializeComponent();
        }
    }
}
