/*
 * Overlay view model that reports the Starting overlay type and has nothing to release.
 */
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel
{
    public class PlatformStartingViewModel : OverlayViewModel
    {
        public override OverlayViewTypeEnum ViewType { get { return OverlayViewTypeEnum.Starting; } }
        protected override void Unlink()
        {
        }
    }
}
