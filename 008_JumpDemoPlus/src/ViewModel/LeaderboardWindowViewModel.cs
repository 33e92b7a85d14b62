/*
 * View model for the leaderboard window. It builds a LeaderboardViewModel from the base class's
 * forwarded services and disposes it on unlink before the base removes the window registration.
 */
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel;

public class LeaderboardWindowViewModel : WindowViewModel
{
  public override WindowTypeEnum ViewType => WindowTypeEnum.Leaderboard;

  public LeaderboardViewModel LeaderboardViewModel { get; private set; }

  public LeaderboardWindowViewModel()
  {
    this.LeaderboardViewModel = new LeaderboardViewModel(this.Config, this.CacheService, this.AppStateService, this.AthleteSelectService, this.ClientService);
  }

  protected override void Unlink()
  {
    this.LeaderboardViewModel?.Dispose();
    // Nulled after disposal so the disposed child is no longer reachable through the property.
    this.LeaderboardViewModel = (LeaderboardViewModel) null;
    base.Unlink();
  }
}
