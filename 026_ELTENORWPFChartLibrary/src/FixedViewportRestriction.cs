/*
 * Viewport restriction that pins each edge of the visible data rectangle to a stored value, where
 * NaN leaves that edge to whatever the viewport proposes. Ranges can be set outright or widened to
 * include a given point. Each setter raises the changed notification only when asked, so several
 * edits can be batched before one redraw.
 */
using System;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace ELTENOR.WPFChartLibrary
{
    public class FixedViewportRestriction : ViewportRestriction
    {
        /// <summary>
        /// NaN in a bound means that edge is unrestricted, so the parameterless constructor leaves
        /// the viewport free on all sides.
        /// </summary>
        public double XMin = Double.NaN;
        public double YMin = Double.NaN;
        public double XMax = Double.NaN;
        public double YMax = Double.NaN;

        public FixedViewportRestriction()
        {
        }

        public FixedViewportRestriction(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = xMin;
            YMin = yMin;
            XMax = xMax;
            YMax = yMax;
        }

        public FixedViewportRestriction(DataRect restrictRect)
        {
            XMin = restrictRect.XMin;
            YMin = restrictRect.YMin;
            XMax = restrictRect.XMax;
            YMax = restrictRect.YMax;
        }

        public void SetXRange(double xMin, double xMax, bool raiseChanged = true)
        {
            // Nothing is raised when both bounds already match, so repeated calls with the same
            // range do not trigger a redraw.
            if (xMin != XMin || xMax != XMax)
            {
                XMin = xMin;
                XMax = xMax;

                if (raiseChanged)
                {
                    RaiseChanged();
                }
            }
        }

        public void SetYRange(double yMin, double yMax, bool raiseChanged = true)
        {
            if (yMin != YMin || yMax != YMax)
            {
                YMin = yMin;
                YMax = yMax;

                if (raiseChanged)
                {
                    RaiseChanged();
                }
            }
        }

        public void EnsureXVisible(double x, bool symmetrical, bool raiseChanged = true)
        {
            // A value strictly inside the range returns early. A value equal to a bound falls
            // through, changes no bound, but still applies symmetry and raises changed.
            if (x > XMin && x < XMax)
                return;

            if (x < XMin)
                XMin = x;

            if (x > XMax)
                XMax = x;

            // Symmetry centres the range on zero using the larger magnitude: XMin -2, XMax 5 and x
            // 8 give XMax 8, then a range of -8 to 8.
            if (symmetrical)
            {
                double xM = Math.Max(Math.Abs(XMin), Math.Abs(XMax));
                XMin = -xM;
                XMax = xM;
            }

            if (raiseChanged)
            {
                RaiseChanged();
            }
        }

        public void EnsureYVisible(double y, bool symmetrical, bool raiseChanged = true)
        {
            if (y > YMin && y < YMax)
                return;

            if (y < YMin)
                YMin = y;

            if (y > YMax)
                YMax = y;

            if (symmetrical)
            {
                double xM = Math.Max(Math.Abs(YMin), Math.Abs(YMax));
                YMin = -xM;
                YMax = xM;
            }

            if (raiseChanged)
            {
                RaiseChanged();
            }
        }

        public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
        {
            if (proposedDataRect.IsEmpty)
            {
                return proposedDataRect;
            }

            // Each edge comes from the stored bound unless that bound is NaN, in which case the
            // proposed edge is kept.
            double xMin = MathHelper.IsNotNaN(XMin) ? XMin : proposedDataRect.XMin;
            double xMax = MathHelper.IsNotNaN(XMax) ? XMax : proposedDataRect.XMax;
            double yMin = MathHelper.IsNotNaN(YMin) ? YMin : proposedDataRect.YMin;
            double yMax = MathHelper.IsNotNaN(YMax) ? YMax : proposedDataRect.YMax;

            return DataRect.Create(xMin, yMin, xMax, yMax);
        }
    }
}
