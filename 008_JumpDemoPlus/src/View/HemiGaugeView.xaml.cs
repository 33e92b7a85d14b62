using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// A result as a half-circle gauge against the range of the athlete.
    /// </summary>
    public partial class HemiGaugeView : UserControl
    {
        public HemiGaugeView()
        {
            InitializeComponent();
        }
    }
}
