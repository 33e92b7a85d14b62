/*
 * Draws one axis's ticks or labels onto a Canvas: UpdatePosition offsets the canvas to Position,
 * and UpdateArea clears the canvas and rebuilds one child per tick for the visible area.
 * UpdateArea picks a round tick period from Spacing and zoom. It then turns the area into a value
 * span along this axis, negated when the axis is inverted, and widens and clamps that span.
 * Finally it steps through the span, calling the subclass's CreateElementX or CreateElementY for
 * each value. Every settable property goes through SetRedrawProperty, while IsYAxis and the two
 * period factors are fixed at construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public abstract class AxisPlateVisual : WPFPlateVisual, IAxisPlateVisual
    {
        #region Constructors

        /// <summary>
        /// extraPeriodFactor widens the tick span past the visible area by that many periods on
        /// each side; edgePeriodFactor lets ticks run that many periods beyond Range.
        /// </summary>
        protected AxisPlateVisual(bool isYAxis, double extraPeriodFactor, double edgePeriodFactor)
        {
            IsYAxis = isYAxis;
            ExtraPeriodFactor = extraPeriodFactor;
            EdgePeriodFactor = edgePeriodFactor;
        }
        #endregion

        #region IAxisPlateVisual Implementation

        public bool IsYAxis { get; }

        private Point _position;
        public Point Position
        {
            get => _position;
            set => SetRedrawProperty(ref _position, value);
        }

        /// <summary>
        /// When non-null, limits ticks to Range.Lower..Range.Upper, extended by EdgePeriodFactor
        /// periods.
        /// </summary>
        private ValueRange _range;
        public ValueRange Range
        {
            get => _range;
            set => SetRedrawProperty(ref _range, value);
        }

        /// <summary>
        /// Wanted tick spacing before zoom; zero or less makes UpdateArea draw nothing.
        /// </summary>
        private double _spacing;
        public double Spacing
        {
            get => _spacing;
            set => SetRedrawProperty(ref _spacing, value);
        }

        private bool _isShowZero;

        public bool IsShowZero
        {
            get => _isShowZero;
            set => SetRedrawProperty(ref _isShowZero, value);
        }

        /// <summary>
        /// FixedLength and ZoomedLength give each tick's extent across the axis; UpdateArea treats
        /// a null range as 0 for both ends.
        /// </summary>
        private ValueRange _fixedLength;
        public ValueRange FixedLength
        {
            get => _fixedLength;
            set => SetRedrawProperty(ref _fixedLength, value);
        }

        private ValueRange _zoomedLength;
        public ValueRange ZoomedLength
        {
            get => _zoomedLength;
            set => SetRedrawProperty(ref _zoomedLength, value);
        }

        public double ExtraPeriodFactor { get; }
        public double EdgePeriodFactor { get; }
        #endregion


        #region Public & Protected Methods

        /// <summary>
        /// Mantissa thresholds that snap the tick period to 1, 2 or 5 times a power of ten.
        /// </summary>
        private readonly double _5log10 = Math.Log10(5.0);
        private readonly double _2log10 = Math.Log10(2.0);

        #endregion

        #region Constants + Statics
        const double _spacingMult = 7.0;
        #endregion

        #region Event handles

        protected override object GetVisual()
        {
            return new Canvas();
        }

        public override void UpdatePosition(double zoom)
        {
            if (!(Visual is Canvas canvas)) return;

            Canvas.SetLeft(canvas, CalcPosX(zoom, Position.X));
            Canvas.SetTop(canvas, CalcPosY(zoom, Position.Y));
        }

        public override void UpdateArea(double left, double top, double right, double bottom,
            double zoom, double zoomReset)
        {
            if (!(Visual is Canvas canvas)) return;

            // Cleared before the checks below, so a zero zoom or spacing leaves an empty axis
            // rather than stale ticks.
            canvas.Children.Clear();
            if (zoom <= 0.0) return;

            var spacing = Spacing;
            if (spacing <= 0.0) return;

            var isYAxis = IsYAxis;
            // Example: Spacing 50 at zoom 10 gives log10(35) ≈ 1.544; the floor is 1 and the
            // remainder 0.544 lies between log10 2 and log10 5, so period2Log is 1.301 and the
            // period is 20.
            var order2Log = Math.Log10(spacing * _spacingMult / zoom);
            var order2LogFloor = Math.Floor(order2Log);

            var order2LogRemainder = order2Log - order2LogFloor;
            var period2Log = order2LogFloor 
                             + ( order2LogRemainder >= _5log10 ? _5log10
                                                               : order2LogRemainder >= _2log10 ? _2log10
                                                                                         : 0.0 );

            var period = Math.Pow(10.0, period2Log);
            if (period <= 0.0) return;

            // The span along this axis comes from the area's edges, negated when that axis is
            // inverted, so min and max are in value terms.
            double min = isYAxis
                ? IsInvertY ? Math.Min(-top, -bottom) : Math.Min(top, bottom)
                : IsInvertX ? Math.Min(-left, -right) : Math.Min(left, right);
            double max = isYAxis
                ? IsInvertY ? Math.Max(-top, -bottom) : Math.Max(top, bottom)
                : IsInvertX ? Math.Max(-left, -right) : Math.Max(left, right);

            var extraPeriodFactor = ExtraPeriodFactor;
            if (extraPeriodFactor != 0.0)
            {
                var extraLength = extraPeriodFactor * period;
                min -= extraLength;
                max += extraLength;
            }

            // Clamping comes after the extra widening, so Range wins: ticks never go further than
            // EdgePeriodFactor periods past its ends.
            if (Range != null)
            {
                var extraLength = EdgePeriodFactor * period;
                min = Math.Max(Range.Lower - extraLength, min);
                max = Math.Min(Range.Upper + extraLength, max);
            }

            // Snaps the first tick up to a multiple of the period, e.g. min -37 with period 20
            // gives ceiling(-1.85) * 20 = -20.
            min = Math.Ceiling(min / period) * period;

            var isShowZero = IsShowZero;
            // Centre of the area in value terms, negated on inverted axes like min and max, and
            // passed to every element factory.
            var centre = new Point((left + right) * (IsInvertX ? -0.5 : 0.5), (top + bottom) * (IsInvertY ? -0.5 : 0.5));
            // The tick's cross-axis ends are computed once per redraw from the ZoomedLength and
            // FixedLength bounds; the X branch below does the same with CalcPosY.
            if (isYAxis)
            {
                //calculate fixed and zoomed length
                double fixedLeft = CalcPosX(zoom, ZoomedLength?.Lower ?? 0.0, 0.0, FixedLength?.Lower ?? 0.0);
                double fixedRight = CalcPosX(zoom, ZoomedLength?.Upper ?? 0.0, 0.0, FixedLength?.Upper ?? 0.0);

                for (var value = min; value <= max; value += period)
                {
                    // Repeated addition of period accumulates floating-point error; the rounded
                    // value is used for the zero test and handed to the factory, while the raw
                    // value sets the position.
                    var roundedValue = MathHelper.RoundTo(value, 8);

                    if (!isShowZero && roundedValue == 0) continue;
                    var posY = CalcPosY(zoom, value);

                    var element = CreateElementY(
                        fixedLeft, fixedRight, posY, roundedValue, centre, left, top, right, bottom, zoom);
                    // Null results from the factory are skipped.
                    if (element != null) canvas.Children.Add(element);
                }
            }
            else
            {
                //calculate fixed and zoomed length
                double fixedTop = CalcPosY(zoom, ZoomedLength?.Lower ?? 0.0, 0.0, FixedLength?.Lower ?? 0.0);
                double fixedBottom = CalcPosY(zoom, ZoomedLength?.Upper ?? 0.0, 0.0, FixedLength?.Upper ?? 0.0);

                for (var value = min; value <= max; value += period)
                {
                    var roundedValue = MathHelper.RoundTo(value, 8);

                    if (!isShowZero && roundedValue == 0) continue;
                    var posX = CalcPosX(zoom, value);

                    var element = CreateElementX(
                        fixedTop, fixedBottom, posX, roundedValue, centre, left, top, right, bottom, zoom);
                    if (element != null) canvas.Children.Add(element);

                }
            }
        }

        #endregion

        #region Abstract Implementations

        /// <summary>
        /// Subclasses build one element per tick: y1/y2 (or x1/x2) are the cross-axis ends, x (or
        /// y) the tick position, and value the rounded tick value.
        /// </summary>
        protected abstract UIElement CreateElementX(
            double y1, double y2, double x, double value, Point centre, double left, double top, double right, double bottom, double zoom);

        protected abstract UIElement CreateElementY(
            double x1, double x2, double y, double value, Point centre, double left, double top, double right, double bottom, double zoom);

        #endregion
    }
}
