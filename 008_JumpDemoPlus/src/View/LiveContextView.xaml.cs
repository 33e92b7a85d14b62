using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// A panel while recording: live graph, sequence, trials, result list and charts.
    /// </summary>
    public partial class LiveContextView : UserControl
    {
        public LiveContextView()
        {
            InitializeComponent();
        }
    }
}
