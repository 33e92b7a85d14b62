using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Live graph of a panel in performance mode.
    /// </summary>
    public partial class LivePerformanceGraphView : UserControl
    {
        public LivePerformanceGraphView()
        {
            InitializeComponent();
        }
    }
}
