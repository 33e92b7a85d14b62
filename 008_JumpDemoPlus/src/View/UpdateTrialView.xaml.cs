using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Overlay: change the jump type or limb of a trial, or delete it.
    /// </summary>
    public partial class UpdateTrialView : UserControl
    {
        public UpdateTrialView()
        {
            InitializeComponent();
        }
    }
}
