using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Settings page: history, weighing and squat jump evaluation options.
    /// </summary>
    public partial class ConfigAnalysisView : UserControl
    {
        public ConfigAnalysisView()
        {
            InitializeComponent();
        }
    }
}
