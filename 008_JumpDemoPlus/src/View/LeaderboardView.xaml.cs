using System.Windows.Controls;

namespace JumpDemoPlus.View
{
    /// <summary>
    /// The leaderboard: the best results of the chosen jump type.
    /// </summary>
    public partial class LeaderboardView : UserControl
    {
        public LeaderboardView()
        {
            InitializeComponent();
        }
    }
}
