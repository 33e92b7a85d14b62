using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// A result as a vertical bar against the range of the athlete.
    /// </summary>
    public partial class VertBarGaugeView : UserControl
    {
        public VertBarGaugeView()
        {
            InitializeComponent();
        }
    }
}
