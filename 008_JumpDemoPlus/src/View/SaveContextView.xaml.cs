using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// A panel for saving: its athlete and jumps, the trials to save and the jump attributes.
    /// </summary>
    public partial class SaveContextView : UserControl
    {
        public SaveContextView()
        {
            InitializeComponent();
        }
    }
}
