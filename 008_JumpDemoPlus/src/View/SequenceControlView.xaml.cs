using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// The test sequence of a panel: previous, current and next test.
    /// </summary>
    public partial class SequenceControlView : UserControl
    {
        public SequenceControlView()
        {
            InitializeComponent();
        }
    }
}
