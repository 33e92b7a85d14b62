/*
 * Restricts the visible width to Width while keeping the right edge of the proposed rectangle
 * fixed, so the view follows the largest x values, as a scrolling time axis would.
 */
using System;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace ELTENOR.WPFChartLibrary
{
    public class MyFollowWidthRestriction : ViewportRestriction
    {
        private double width = 1d;

        public MyFollowWidthRestriction()
        {

        }

        public MyFollowWidthRestriction(double width)
        {
            Width = width;
        }

        [System.ComponentModel.DefaultValue(1d)]
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                if (width != value)
                {
                    width = value;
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
            // When content exists, the width is also capped by the content's width, and an
            // infinite result falls back to Width. Example: proposed XMin 0 and width 100, Width
            // 30 and content width 50 give width 30 and XMin 70, with the right edge still at 100.
            double currWidth = proposedDataRect.Width;
            if (!(viewport.UnitedContentBounds.IsEmpty))
            {
                currWidth = Math.Min(width, viewport.UnitedContentBounds.Width);
            }
            if (MathHelper.IsInfinite(currWidth))
            {
                currWidth = width;
            }

            return new System.Windows.Rect(
                proposedDataRect.XMin + proposedDataRect.Width - currWidth,
                proposedDataRect.YMin,
                currWidth,
                proposedDataRect.Height);
        }
    }
}
