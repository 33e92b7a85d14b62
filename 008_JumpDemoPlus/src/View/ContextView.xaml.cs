using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// One panel: its platform, athlete and sequence, and its live or save view.
    /// </summary>
    public partial class ContextView : UserControl
    {
        public ContextView()
        {
            InitializeComponent();
        }
    }
}
