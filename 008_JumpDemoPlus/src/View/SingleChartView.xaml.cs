using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Main view: one chart alone.
    /// </summary>
    public partial class SingleChartView : UserControl
    {
        public SingleChartView()
        {
            InitializeComponent();
        }
    }
}
