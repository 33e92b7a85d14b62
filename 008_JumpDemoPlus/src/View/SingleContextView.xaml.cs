using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Main view: one panel alone.
    /// </summary>
    public partial class SingleContextView : UserControl
    {
        public SingleContextView()
        {
            InitializeComponent();
        }
    }
}
