/*
 * Closes AppWindow over LeaderboardWindowViewModel in a non-generic base that the XAML-backed
 * window derives from, giving AppWindow two fixed string keys.
 */
using JumpDemoPlus.ViewModel;
using ELTENOR.WPFLibrary;

namespace JumpDemoPlus.View
{
    public class LeaderboardWindowBase : AppWindow<LeaderboardWindowViewModel>
    {
        public LeaderboardWindowBase() : base("LeaderboardWindowPlacement", "LeaderboardWindowVisible")
        {
        }
    }
    /// <summary>
    /// Interaction logic for LeaderboardWindow.xaml
    /// </summary>
    public partial class LeaderboardWindow : LeaderboardWindowBase
    {
        public LeaderboardWindow()
        {
            // Runs before InitializeComponent, so it acts before the XAML content is loaded.
            this.DriveOperationLog();
            InitializeComponent();
        }
    }

}
