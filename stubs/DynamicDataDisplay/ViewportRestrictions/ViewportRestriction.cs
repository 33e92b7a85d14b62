// Stand-in for DynamicDataDisplay's ViewportRestriction (a WPF chart renderer, not served), written
// from this project's callers (026 Fixed/FollowHeight/MyFollowWidth restrictions): a rule that turns
// the proposed visible rectangle into the one shown, and tells when its settings change.
using System;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    public abstract class ViewportRestriction
    {
        public event EventHandler Changed;

        protected void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public abstract DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport);
    }
}
