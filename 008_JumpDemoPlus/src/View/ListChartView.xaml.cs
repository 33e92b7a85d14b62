using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// A result as a list: the current value, the results of this test and the history.
    /// </summary>
    public partial class ListChartView : UserControl
    {
        public ListChartView()
        {
            InitializeComponent();
        }
    }
}
