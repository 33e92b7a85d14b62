using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Overlay: choose the test sequence of a panel (or all), and add, edit or delete sequences.
    /// </summary>
    public partial class SequenceManageView : UserControl
    {
        public SequenceManageView()
        {
            InitializeComponent();
        }
    }
}
