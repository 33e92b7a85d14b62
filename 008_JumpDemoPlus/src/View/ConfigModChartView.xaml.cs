using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Settings page: the charts of the selected jump type.
    /// </summary>
    public partial class ConfigModChartView : UserControl
    {
        public ConfigModChartView()
        {
            InitializeComponent();
        }
    }
}
