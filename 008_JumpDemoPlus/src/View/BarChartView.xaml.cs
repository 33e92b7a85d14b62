using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// A result of each trial of this test, one bar per trial.
    /// </summary>
    public partial class BarChartView : UserControl
    {
        public BarChartView()
        {
            InitializeComponent();
        }
    }
}
