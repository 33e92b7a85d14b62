using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// Settings page: the result list, single result and leaderboard result of the selected jump type.
    /// </summary>
    public partial class ConfigModListView : UserControl
    {
        public ConfigModListView()
        {
            InitializeComponent();
        }
    }
}
