using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// A result as a circle gauge against the range of the athlete.
    /// </summary>
    public partial class CircleGaugeView : UserControl
    {
        public CircleGaugeView()
        {
            InitializeComponent();
        }
    }
}
