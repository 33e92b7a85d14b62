using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// A result over the history of the athlete, one line per test.
    /// </summary>
    public partial class LineChartView : UserControl
    {
        public LineChartView()
        {
            InitializeComponent();
        }
    }
}
