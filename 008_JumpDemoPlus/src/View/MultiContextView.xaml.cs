using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Main view: the panels (one per athlete or platform), live or save, with athlete selection.
    /// </summary>
    public partial class MultiContextView : UserControl
    {
        public MultiContextView()
        {
            InitializeComponent();
        }
    }
}
