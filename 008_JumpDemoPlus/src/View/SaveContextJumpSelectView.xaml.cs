using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// One jump to save: its trials (selected ones are saved) and its attributes.
    /// </summary>
    public partial class SaveContextJumpSelectView : UserControl
    {
        public SaveContextJumpSelectView()
        {
            InitializeComponent();
        }
    }
}
