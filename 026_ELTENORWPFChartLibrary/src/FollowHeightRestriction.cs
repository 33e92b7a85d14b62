/*
 * Restricts the visible height to Height while keeping the top edge of the proposed rectangle in
 * place, so the view shows the uppermost band of that height.
 */
using System;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace ELTENOR.WPFChartLibrary
{
    public class FollowHeightRestriction : ViewportRestriction
    {
        private double height = 1d;

        public FollowHeightRestriction()
        {

        }

        public FollowHeightRestriction(double height)
        {
            Height = height;
        }

        [System.ComponentModel.DefaultValue(1d)]
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                if (height != value)
                {
                    height = value;
                    RaiseChanged();
                }
            }
        }

        public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
        {
            if (proposedDataRect.IsEmpty)
            {
                return proposedDataRect;
            }
            // When content exists, the height is also capped by the content's height, and an
            // infinite result falls back to Height. Example: proposed YMin 0 and height 10, Height
            // 4 and content height 20 give height 4 and YMin 6, with the top still at 10.
            double currHeight = proposedDataRect.Height;
            if (!viewport.UnitedContentBounds.IsEmpty)
            {
                currHeight = Math.Min(height, viewport.UnitedContentBounds.Height);
            }
            if (MathHelper.IsInfinite(currHeight))
            {
                currHeight = height;
            }

            return new System.Windows.Rect(
                proposedDataRect.XMin,
                proposedDataRect.YMin + proposedDataRect.Height - currHeight,
                proposedDataRect.Width,
                currHeight);
        }
    }
}
