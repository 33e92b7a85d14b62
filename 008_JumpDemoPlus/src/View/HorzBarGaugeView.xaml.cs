using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// A result as a horizontal bar against the range of the athlete.
    /// </summary>
    public partial class HorzBarGaugeView : UserControl
    {
        public HorzBarGaugeView()
        {
            InitializeComponent();
        }
    }
}
