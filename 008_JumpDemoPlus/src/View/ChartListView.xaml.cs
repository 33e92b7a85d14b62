using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// The charts of the selected trial.
    /// </summary>
    public partial class ChartListView : UserControl
    {
        public ChartListView()
        {
            InitializeComponent();
        }
    }
}
