using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Overlay: create or edit a test sequence: its name, tests and test attributes.
    /// </summary>
    public partial class SequenceDefnView : UserControl
    {
        public SequenceDefnView()
        {
            InitializeComponent();
        }
    }
}
