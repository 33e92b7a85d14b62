using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// One test of a sequence: its jump type, parameter and limb.
    /// </summary>
    public partial class SequenceDefnItemView : UserControl
    {
        public SequenceDefnItemView()
        {
            InitializeComponent();
        }
    }
}
