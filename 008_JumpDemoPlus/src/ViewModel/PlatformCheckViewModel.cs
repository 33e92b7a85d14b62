/*
 * Overlay view model that reports the StartCheck overlay type and has nothing to release.
 */
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel
{
    public class PlatformCheckViewModel : OverlayViewModel
    {
        public override OverlayViewTypeEnum ViewType { get { return OverlayViewTypeEnum.StartCheck; } }
        protected override void Unlink()
        {
        }
    }
}
