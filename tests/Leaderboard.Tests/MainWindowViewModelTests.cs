using ELTENOR.Library.Utils;
using Leaderboard.ViewModel;
using Xunit;

namespace Leaderboard.Tests
{
    // 009 as App.OnStartup joins it: AppInfo, Services.Init (which starts the connect to the stored
    // location), then the main window's view model. Under Mono the connect's first post to the
    // dispatcher throws (Mono's Dispatcher.BeginInvoke(Delegate, DispatcherPriority) is not
    // implemented), so the test cannot follow it to the licence check; without a licence the
    // content is not shown either way.
    public class MainWindowViewModelTests
    {
        [Fact]
        public void SettingsViewModel_IsMadeFromTheServices_AndContentIsNotShown()
        {
            AppInfo.Init(Properties.Resources.APP_ID, @"SOFTWARE\Example Systems\LorreTra");
            Services.Init();
            try
            {
                using (var vm = new MainWindowViewModel())
                {
                    Assert.Same(Services.ClientSettingsService, vm.ClientSettingsViewModel.ClientSettingsService);
                    Assert.Same(Services.ClientService, vm.ClientSettingsViewModel.ClientService);
                    Assert.Same(Services.FileDialogService, vm.ClientSettingsViewModel.DialogService);
                    Assert.False(vm.IsContentShown);
                }
            }
            finally
            {
                Services.Dispose();
            }
        }
    }
}
