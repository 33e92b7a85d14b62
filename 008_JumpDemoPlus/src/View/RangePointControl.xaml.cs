/*
 * Draws a horizontal gauge as a background bar, a range bar between Lower and Upper, shaded areas
 * outside that range, and markers for Value, Middle, both range ends and two standard-deviation
 * points, placed through Canvas.Left and Canvas.Top. Every numeric dependency property shares one
 * change callback. That callback optionally rewrites text tooltips and then reruns the layout, and
 * loading or resizing reruns the layout too. The layout clamps each value into the Minimum–Maximum
 * span, maps it linearly onto the usable width, and shows or collapses each element. The graphic
 * settings are plain properties, so changing one does not relayout by itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JumpDemoPlus.View
{
    public partial class RangePointControl : UserControl
    {
        public RangePointControl()
        {
            InitializeComponent();
            // Positions depend on ActualWidth and ActualHeight, and _Update does nothing before
            // load or at zero size, so these two events supply the first real layout and keep it
            // in step with resizing.
            Loaded += RangePointControl_Loaded;
            SizeChanged += RangePointControl_SizeChanged;
        }

        private void RangePointControl_Loaded(object sender, RoutedEventArgs e)
        {
            _Update();
        }

        private void RangePointControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _Update();
        }

        #region Properties

        /// <summary>
        /// Value and the other numeric properties register Value_PropertyChanged, so any change to
        /// them rebuilds the tooltips and the layout.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                    "Value",
                    typeof(double),
                    typeof(RangePointControl),
                    new FrameworkPropertyMetadata(0.0, Value_PropertyChanged)
                );
        public double Value
        {
            get { return (double)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// A null Upper falls back to Value in _Update, so with both bounds null the range shrinks
        /// to the value point and the range bar is hidden.
        /// </summary>
        public static readonly DependencyProperty UpperProperty =
            DependencyProperty.Register(
                    "Upper",
                    typeof(double?),
                    typeof(RangePointControl),
                    new FrameworkPropertyMetadata(null, Value_PropertyChanged)
                );
       public double? Upper
        {
            get { return (double?)this.GetValue(UpperProperty); }
            set { this.SetValue(UpperProperty, value); }
        }

        public static readonly DependencyProperty LowerProperty =
            DependencyProperty.Register(
                    "Lower",
                    typeof(double?),
                    typeof(RangePointControl),
                    new FrameworkPropertyMetadata(null, Value_PropertyChanged)
                );
        public double? Lower
        {
            get { return (double?)this.GetValue(LowerProperty); }
            set { this.SetValue(LowerProperty, value); }
        }

        public static readonly DependencyProperty MiddleProperty =
            DependencyProperty.Register(
                    "Middle",
                    typeof(double),
                    typeof(RangePointControl),
                    new FrameworkPropertyMetadata(0.0, Value_PropertyChanged)
                );
        public double Middle
        {
            get { return (double)this.GetValue(MiddleProperty); }
            set { this.SetValue(MiddleProperty, value); }
        }

        /// <summary>
        /// Maximum need not exceed Minimum. _Limit handles a reversed pair, and _Pos still maps
        /// Minimum to the left end and Maximum to the right end.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                    "Maximum",
                    typeof(double),
                    typeof(RangePointControl),
                    new FrameworkPropertyMetadata(0.0, Value_PropertyChanged)
                );
        public double Maximum
        {
            get { return (double)this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                    "Minimum",
                    typeof(double),
                    typeof(RangePointControl),
                    new FrameworkPropertyMetadata(0.0, Value_PropertyChanged)
                );
        public double Minimum
        {
            get { return (double)this.GetValue(MinimumProperty); }
            set { this.SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// A null LowerStdDev or UpperStdDev hides that marker; a set value is clamped and placed
        /// like the others.
        /// </summary>
        public static readonly DependencyProperty LowerStdDevProperty =
            DependencyProperty.Register(
                    "LowerStdDev",
                    typeof(double?),
                    typeof(RangePointControl),
                    new FrameworkPropertyMetadata(null, Value_PropertyChanged)
                );
        public double? LowerStdDev
        {
            get { return (double?)this.GetValue(LowerStdDevProperty); }
            set { this.SetValue(LowerStdDevProperty, value); }
        }

        public static readonly DependencyProperty UpperStdDevProperty =
            DependencyProperty.Register(
                    "UpperStdDev",
                    typeof(double?),
                    typeof(RangePointControl),
                    new FrameworkPropertyMetadata(null, Value_PropertyChanged)
                );
        public double? UpperStdDev
        {
            get { return (double?)this.GetValue(UpperStdDevProperty); }
            set { this.SetValue(UpperStdDevProperty, value); }
        }

        /// <summary>
        /// The tip properties register no callback, so setting one never relayouts. _AutoToolTip
        /// overwrites four of them while IsAutoToolTip is on.
        /// </summary>
        public static readonly DependencyProperty ValueTipProperty =
            DependencyProperty.Register(
                    "ValueTip",
                    typeof(object),
                    typeof(RangePointControl)
                );
        public object ValueTip
        {
            get { return this.GetValue(ValueTipProperty); }
            set { this.SetValue(ValueTipProperty, value); }
        }

        public static readonly DependencyProperty UpperTipProperty =
            DependencyProperty.Register(
                    "UpperTip",
                    typeof(object),
                    typeof(RangePointControl)
                );
        public object UpperTip
        {
            get { return this.GetValue(UpperTipProperty); }
            set { this.SetValue(UpperTipProperty, value); }
        }

        public static readonly DependencyProperty LowerTipProperty =
            DependencyProperty.Register(
                    "LowerTip",
                    typeof(object),
                    typeof(RangePointControl)
                );
        public object LowerTip
        {
            get { return this.GetValue(LowerTipProperty); }
            set { this.SetValue(LowerTipProperty, value); }
        }

        public static readonly DependencyProperty MiddleTipProperty =
            DependencyProperty.Register(
                    "MiddleTip",
                    typeof(object),
                    typeof(RangePointControl)
                );
        public object MiddleTip
        {
            get { return this.GetValue(MiddleTipProperty); }
            set { this.SetValue(MiddleTipProperty, value); }
        }

        public static readonly DependencyProperty UpperStdDevTipProperty =
            DependencyProperty.Register(
                    "UpperStdDevTip",
                    typeof(object),
                    typeof(RangePointControl)
                );
        public object UpperStdDevTip
        {
            get { return this.GetValue(UpperStdDevTipProperty); }
            set { this.SetValue(UpperStdDevTipProperty, value); }
        }

        public static readonly DependencyProperty LowerStdDevTipProperty =
            DependencyProperty.Register(
                    "LowerStdDevTip",
                    typeof(object),
                    typeof(RangePointControl)
                );
        public object LowerStdDevTip
        {
            get { return this.GetValue(LowerStdDevTipProperty); }
            set { this.SetValue(LowerStdDevTipProperty, value); }
        }

        /// <summary>
        /// Any DependencyObject that is not a RangePointControl is ignored. Tooltips are refreshed
        /// before the relayout.
        /// </summary>
        private static void Value_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            if (!(dobj is RangePointControl ctrl)) return;
            ctrl._AutoToolTip();
            ctrl._Update();
        }

        /// <summary>
        /// Only the value, upper, lower and middle tips are written; the two std-dev tips keep
        /// whatever the caller set. A null Upper or Lower prints as an empty number, because
        /// ToString on an empty nullable returns an empty string. Writing the tips does not
        /// re-enter the change callback, since the tip properties have none.
        /// </summary>
        private void _AutoToolTip()
        {
            if (!IsAutoToolTip) return;
            ValueTip = "Value: " + Value.ToString();
            UpperTip = "Upper: " + Upper.ToString();
            LowerTip = "Lower: " + Lower.ToString();
            MiddleTip = "Middle: " + Middle.ToString();
        }

        /// <summary>
        /// IsMarker is true when any marker kind is enabled. _Update uses it to reserve half the
        /// value marker width as the left and right inset.
        /// </summary>
        public bool IsMarker => IsValueMarker || IsRangeMarker || IsStdDevMarker || IsMiddleMarker;
        /// <summary>
        /// This is a plain property, so switching it on takes effect only at the next numeric
        /// property change.
        /// </summary>
        public bool IsAutoToolTip { get; set; }

        #endregion


        #region Graphic properties

        /// <summary>
        /// Edge is the minimum inset around the main area. _Update keeps it as the top and bottom
        /// inset but widens the left and right inset to half the widest enabled marker, so markers
        /// at the ends are not cut off.
        /// </summary>
        public double Edge { get; set; } = 1.0;
        public bool IsBackground { get; set; } = true;
        /// <summary>
        /// The background fades horizontally (angle 0) from the first colour at the left to the
        /// last at the right, with a 10% band of the middle colour centred.
        /// </summary>
        public Brush BackgroundBrush { get; set; } = CreateRangeBrush(Color.FromRgb(240, 176, 176), Color.FromRgb(231, 231, 231), Color.FromRgb(176, 240, 176), 0, 0.1, 0);
        public Brush BackgroundBorderBrush { get; set; } = new SolidColorBrush(Color.FromRgb(224, 224, 224));
        public Thickness BackgroundBorderThickness { get; set; } = new Thickness(1.0);
        public CornerRadius BackgroundCornerRadius { get; set; } = new CornerRadius(2.0);

        public bool IsRangeBar { get; set; } = true;
        /// <summary>
        /// This gradient runs vertically (angle 90), with transparent outer 20% strips above and
        /// below a grey centre.
        /// </summary>
        public Brush RangeBrush { get; set; } = CreateRangeBrush(Colors.Transparent, Color.FromRgb(160, 160, 160), Colors.Transparent, 0.2, 0, 90);
        public Brush RangeBorderBrush { get; set; } = new SolidColorBrush(Color.FromRgb(216, 216, 216));
        public Thickness RangeBorderThickness { get; set; } = new Thickness(1.0);
        public CornerRadius RangeCornerRadius { get; set; } = new CornerRadius(2.0);
        
        public bool IsAntiRangeBar { get; set; } = true;
        public Brush AntiRangeBrushLower { get; set; } = new SolidColorBrush(Color.FromRgb(240, 240, 240));
        public Brush AntiRangeBrushUpper { get; set; } = new SolidColorBrush(Color.FromRgb(240, 240, 240));
        public Brush AntiRangeBorderBrush { get; set; } = new SolidColorBrush(Color.FromRgb(224, 224, 224));
        public Thickness AntiRangeBorderThickness { get; set; } = new Thickness(1.0);
        public CornerRadius AntiRangeCornerRadius { get; set; } = new CornerRadius(2.0);
        

  
        public static Brush CreateRangeBrush(Color first, Color middle, Color second, double outerwidth, double midwidth, double angle)
        {
            var stops = new GradientStopCollection();
            stops.Add(new GradientStop(first, 0.0));
            if (outerwidth > 0) stops.Add(new GradientStop(first, outerwidth));
            if (midwidth <= 0)
            {
                stops.Add(new GradientStop(middle, 0.5));
            }
            else
            {
                // The middle band is split evenly around 0.5.
                var wh = midwidth * 0.5;
                stops.Add(new GradientStop(middle, 0.5 - wh));
                stops.Add(new GradientStop(middle, 0.5 + wh));
            }
            if (outerwidth > 0) stops.Add(new GradientStop(second, 1.0 - outerwidth));
            stops.Add(new GradientStop(second, 1.0));
            return new LinearGradientBrush(stops, angle);
        }

        /// <summary>
        /// When IsValueWhenRangeMarker is false, the value marker is hidden whenever both range end
        /// markers are shown.
        /// </summary>
        public bool IsValueMarker { get; set; } = true;
        public bool IsValueWhenRangeMarker { get; set; } = true;
        public bool IsRangeMarker { get; set; } = true;
        public bool IsStdDevMarker { get; set; } = true;
        public bool IsMiddleMarker { get; set; } = true;

        /// <summary>
        /// These widths are in device-independent pixels. Their halves centre each marker on its
        /// mapped position and set the horizontal inset.
        /// </summary>
        public double ValueMarkerWidth { get; set; } = 8;
        public double RangeMarkerWidth { get; set; } = 6;
        public double MiddleMarkerWidth { get; set; } = 4;
        public double StdDevMarkerWidth { get; set; } = 6;

        public Thickness MarkerBorderThickness { get; set; } = new Thickness(0.5);
        public CornerRadius MarkerCornerRadius { get; set; } = new CornerRadius(2.0);
        public CornerRadius MiddleMarkerCornerRadius { get; set; } = new CornerRadius(0.0);
        public Brush MarkerBorderBrush { get; set; } = new SolidColorBrush(Color.FromArgb(160, 208, 208, 208));
        public Brush MiddleMarkerBorderBrush { get; set; } = new SolidColorBrush(Colors.Transparent);
        public Brush ValueMarkerBrush { get; set; } = new SolidColorBrush(Color.FromRgb(96, 96, 240));
        public Brush LowerMarkerBrush { get; set; } = new SolidColorBrush(Color.FromRgb(192, 48, 48));
        public Brush UpperMarkerBrush { get; set; } = new SolidColorBrush(Color.FromRgb(48, 192, 48));
        public Brush MiddleMarkerBrush { get; set; } = new SolidColorBrush(Color.FromRgb(208, 208, 208));
        public Brush StdDevMarkerBrush { get; set; } = new SolidColorBrush(Color.FromRgb(192, 192, 48));

        #endregion


        #region Updating

        /// <summary>
        /// Recomputes the geometry of every named element from the current size, values and flags.
        /// Each element is shown or collapsed on its own rule, and the visibility of the end
        /// markers decides whether the value marker is shown.
        /// </summary>
        private void _Update()
        {
            // Before loading, ActualWidth is not meaningful, so the Loaded handler performs the
            // first layout.
            if (!IsLoaded) return;

            var actualWidth = ActualWidth;
            var actualHeight = ActualHeight;
            if (actualWidth <= 0 || actualHeight <= 0) return;

            var valueWidth = ValueMarkerWidth;
            var valueHalf = valueWidth * 0.5;
            var rangeWidth = RangeMarkerWidth;
            var rangeHalf = rangeWidth * 0.5;
            var middleWidth = MiddleMarkerWidth;
            var middleHalf = middleWidth * 0.5;
            var stdDevWidth = StdDevMarkerWidth;
            var stdDevHalf = stdDevWidth * 0.5;

            // Only edgeL grows to fit the markers. edgeR stays at Edge and is used as the top and
            // bottom inset. For example, with Edge 1 and ValueMarkerWidth 8, edgeL becomes 4, so a
            // 200-wide control gets mainWidth 192.
            var edgeL = Edge;
            var edgeR = Edge;
            if (IsMarker)
            {
                // Half the value marker width is reserved whenever any marker flag is on, even if
                // the value marker itself is off.
                if (edgeL < valueHalf) edgeL = valueHalf;
            }
            if (IsRangeMarker)
            {
                if (edgeL < rangeHalf) edgeL = rangeHalf;
            }
            if (IsMiddleMarker)
            {
                if (edgeL < middleHalf) edgeL = middleHalf;
            }
            if (IsStdDevMarker)
            {
                if (edgeL < stdDevHalf) edgeL = stdDevHalf;
            }
            // On a very narrow or short control these can be zero or negative. _SetPosition then
            // collapses every element whose width or height is not positive.
            var mainWidth = actualWidth - edgeL - edgeL;
            var mainHeight = actualHeight - edgeR - edgeR;

            // A null Upper or Lower falls back to Value, and every value is clamped before mapping
            // so markers stay inside the main area. For example, with Minimum 0, Maximum 100,
            // mainWidth 192 and edgeL 4, Value 25 maps to 52, and Value 150 clamps to 100 and maps
            // to 196.
            var valueImpl = _Limit(Value);
            var upperImpl = _Limit(Upper ?? Value);
            var lowerImpl = _Limit(Lower ?? Value);
            var middleImpl = _Limit(Middle);
            var lowerPos = edgeL + _Pos(mainWidth, lowerImpl);
            var upperPos = edgeL + _Pos(mainWidth, upperImpl);
            var valuePos = edgeL + _Pos(mainWidth, valueImpl);
            var middlePos = edgeL + _Pos(mainWidth, middleImpl);

            _SetPosition(bdBg, !IsBackground, edgeR, mainHeight, edgeL, mainWidth);
            // The lower shaded area runs from edgeL to lowerPos and disappears when the range
            // already starts at Minimum. The upper area mirrors this from upperPos to the right
            // end.
            _SetPosition(bdAntiRangeLower, !IsAntiRangeBar || lowerImpl == Minimum, edgeR, mainHeight, edgeL, lowerPos - edgeL);
            _SetPosition(bdAntiRangeUpper, !IsAntiRangeBar || upperImpl == Maximum, edgeR, mainHeight, upperPos, mainWidth + edgeL - upperPos);
            // The range bar is hidden when Upper and Lower map to the same clamped value, since it
            // would have zero width.
            _SetPosition(bdRange, !IsRangeBar || upperImpl == lowerImpl, edgeR, mainHeight, lowerPos, upperPos - lowerPos);
            // The middle marker is hidden when it coincides with the clamped Value.
            _SetPosition(bdMiddle, !IsMiddleMarker || valueImpl == middleImpl, edgeR, mainHeight, middlePos - middleHalf, middleWidth);
            // The range end markers take the full control height (top 0), unlike the bars inset by
            // edgeR. Each end marker hides when it would overlap the value point or when the range
            // is empty, and its visibility feeds the value marker rule.
            var isLowerShown = _SetPosition(bdLower, !IsRangeMarker || lowerImpl == valueImpl || upperImpl == lowerImpl, 0, actualHeight, lowerPos - rangeHalf, rangeWidth);
            var isUpperShown = _SetPosition(bdUpper, !IsRangeMarker || upperImpl == valueImpl || upperImpl == lowerImpl, 0, actualHeight, upperPos - rangeHalf, rangeWidth);
            // The std-dev markers are positioned inline with the same clamp and map as the others;
            // the Value fallback only keeps the arithmetic valid while the marker is hidden.
            _SetPosition(bdLowerStdDev, !IsStdDevMarker || LowerStdDev == null, edgeR, mainHeight, edgeL + _Pos(mainWidth, _Limit(LowerStdDev ?? Value)) - stdDevHalf, stdDevWidth);
            _SetPosition(bdUpperStdDev, !IsStdDevMarker || UpperStdDev == null, edgeR, mainHeight, edgeL + _Pos(mainWidth, _Limit(UpperStdDev ?? Value)) - stdDevHalf, stdDevWidth);
            // && binds tighter than ||. The marker is therefore hidden when the value marker is
            // off, or when IsValueWhenRangeMarker is false and both end markers are visible.
            _SetPosition(bdValue, !IsValueMarker || !IsValueWhenRangeMarker && isLowerShown && isUpperShown, 0, actualHeight, valuePos - valueHalf, valueWidth);
        }

        /// <summary>
        /// Returns whether the element ended up visible. A non-positive height or width collapses
        /// the element instead of assigning that size, because WPF rejects a negative Width or
        /// Height.
        /// </summary>
        private bool _SetPosition(FrameworkElement element, bool hide, double top, double height, double left, double width)
        {
            if (hide || height <= 0 || width <= 0)
            {
                element.Visibility = Visibility.Collapsed;
                return false;
            }
            else
            {
                element.Visibility = Visibility.Visible;
                element.SetValue(Canvas.TopProperty, top);
                element.Height = height;
                element.SetValue(Canvas.LeftProperty, left);
                element.Width = width;
            }
            return true;
        }
        
        #endregion


        #region Calculation

        /// <summary>
        /// Clamps into the span whichever of Minimum and Maximum is larger. For example, with
        /// Minimum 100 and Maximum 0, 120 becomes 100 and -5 becomes 0. Equal bounds always return
        /// Minimum.
        /// </summary>
        private double _Limit(double value)
        {
            double minimum = Minimum, maximum = Maximum;
            if (minimum == maximum)
            {
                return minimum;
            }
            else if (minimum < maximum)
            {
                if (value < minimum) return minimum;
                if (value > maximum) return maximum;
                return value;
            }
            else
            {
                if (value < maximum) return maximum;
                if (value > minimum) return minimum;
                return value;
            }
        }

        /// <summary>
        /// Maps linearly so that Minimum lands at 0 and Maximum at size. For example, with size
        /// 192, Minimum 0 and Maximum 100, a value of 25 gives 48. A zero span returns 0 instead of
        /// dividing by zero, which stacks everything at the left inset.
        /// </summary>
        private double _Pos(double size, double value)
        {
            double top = Minimum, height = Maximum - top;
            if (height == 0.0) return 0.0;
            return size * ((value - top) / height);
        }

        #endregion
    }
}
