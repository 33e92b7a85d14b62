/*
 * Shows a set of plate visuals on a canvas that can be panned and zoomed. A canvas point maps to
 * the window as centre plus Origin plus point times Zoom. Dependency property callbacks drive all
 * updates. A new PlateVisuals array swaps canvas children and Redraw subscriptions. Changes to
 * size, PlateArea or ResizeEdge refit ZoomReset and OriginReset, a Zoom change repositions every
 * visual, and Origin and Zoom changes both refresh VisibleArea and each visual's area. Mouse
 * dragging pans Origin, the wheel zooms about the cursor, and CurrentPoint follows the canvas
 * point under the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Interaction logic for PlateControl.xaml
    /// </summary>
    public partial class PlateControl : UserControl
    {
        // Fields
        private bool _initialisedSize = false;
        /// <summary>
        /// Last mouse position in control pixels. It is set on down, move and enter, and it is the
        /// input UpdateCurrentPoint converts.
        /// </summary>
        private Point _lastMousePosition;
        
        // Dependency properties
        public static DependencyProperty PlateVisualsProperty = DependencyProperty.Register(
            nameof(PlateVisuals), typeof(IPlateVisual[]), typeof(PlateControl),
            new FrameworkPropertyMetadata(null, _UpdatePlateVisuals));
        /// <summary>
        /// Output. UpdateSize sets it to the control size minus ResizeEdge, or to Size.Empty when
        /// that size is not positive.
        /// </summary>
        public static DependencyProperty DisplaySizeProperty = DependencyProperty.Register(
            nameof(DisplaySize), typeof(Size), typeof(PlateControl),
            new FrameworkPropertyMetadata(Size.Empty));
        /// <summary>
        /// Plate extent in canvas units. A change refits ZoomReset, and a width or height below 1
        /// stops fitting.
        /// </summary>
        public static DependencyProperty PlateAreaProperty = DependencyProperty.Register(
            nameof(PlateArea), typeof(Rect), typeof(PlateControl),
            new FrameworkPropertyMetadata(new Rect(), _UpdateSize));
        /// <summary>
        /// Pan offset in window pixels from the control centre. A change refreshes CurrentPoint and
        /// the visible area.
        /// </summary>
        public static DependencyProperty OriginProperty = DependencyProperty.Register(
            nameof(Origin), typeof(Point), typeof(PlateControl),
            new FrameworkPropertyMetadata(new Point(), _UpdateOrigin));
        public static DependencyProperty OriginResetProperty = DependencyProperty.Register(
            nameof(OriginReset), typeof(Point), typeof(PlateControl),
            new FrameworkPropertyMetadata(new Point()));
        /// <summary>
        /// Canvas coordinate under the mouse, or null while the mouse is outside the control.
        /// </summary>
        public static DependencyProperty CurrentPointProperty = DependencyProperty.Register(
            nameof(CurrentPoint), typeof(Point?), typeof(PlateControl),
            new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Pixels per canvas unit. A change repositions every visual through UpdatePos.
        /// </summary>
        public static DependencyProperty ZoomProperty = DependencyProperty.Register(
            nameof(Zoom), typeof(double), typeof(PlateControl),
            new FrameworkPropertyMetadata(1.0, _UpdatePos));
        public static DependencyProperty ZoomResetProperty = DependencyProperty.Register(
            nameof(ZoomReset), typeof(double), typeof(PlateControl),
            new FrameworkPropertyMetadata(1.0));
        public static DependencyProperty ZoomRateProperty = DependencyProperty.Register(
            nameof(ZoomRate), typeof(double), typeof(PlateControl),
            new FrameworkPropertyMetadata(1.1));
        /// <summary>
        /// ZoomMin and ZoomMax are multiples of ZoomReset, not absolute zoom values.
        /// </summary>
        public static DependencyProperty ZoomMinProperty = DependencyProperty.Register(
            nameof(ZoomMin), typeof(double), typeof(PlateControl),
            new FrameworkPropertyMetadata(0.2));
        public static DependencyProperty ZoomMaxProperty = DependencyProperty.Register(
            nameof(ZoomMax), typeof(double), typeof(PlateControl),
            new FrameworkPropertyMetadata(100.0));
        /// <summary>
        /// When false, the fitted zoom is applied only on the first successful fit. After that,
        /// resizing leaves Zoom as it is.
        /// </summary>
        public static DependencyProperty IsResizeZoomProperty = DependencyProperty.Register(
            nameof(IsResizeZoom), typeof(bool), typeof(PlateControl),
            new FrameworkPropertyMetadata(false));
        public static DependencyProperty IsResizeCentreProperty = DependencyProperty.Register(
            nameof(IsResizeCentre), typeof(bool), typeof(PlateControl),
            new FrameworkPropertyMetadata(false));
        public static DependencyProperty ResizeEdgeProperty = DependencyProperty.Register(
            nameof(ResizeEdge), typeof(Thickness), typeof(PlateControl),
            new FrameworkPropertyMetadata(new Thickness(), _UpdateSize));
        /// <summary>
        /// Output. It holds the control's corners in canvas coordinates, rewritten by UpdateArea.
        /// </summary>
        public static DependencyProperty VisibleAreaProperty = DependencyProperty.Register(
            nameof(VisibleArea), typeof(Rect), typeof(PlateControl),
            new FrameworkPropertyMetadata(Rect.Empty));

        // Properties
        public IPlateVisual[] PlateVisuals
        {
            get => (IPlateVisual[])GetValue(PlateVisualsProperty);
            set => SetValue(PlateVisualsProperty, value);
        }
        public Size DisplaySize
        {
            get => (Size)GetValue(DisplaySizeProperty);
            set => SetValue(DisplaySizeProperty, value);
        }
        public Rect PlateArea
        {
            get => (Rect)GetValue(PlateAreaProperty);
            set => SetValue(PlateAreaProperty, value);
        }
        public Point Origin
        {
            get => (Point)GetValue(OriginProperty);
            set => SetValue(OriginProperty, value);
        }
        public Point OriginReset
        {
            get => (Point)GetValue(OriginResetProperty);
            set => SetValue(OriginResetProperty, value);
        }
        public Point? CurrentPoint
        {
            get => (Point?)GetValue(CurrentPointProperty);
            set => SetValue(CurrentPointProperty, value);
        }
        public double Zoom
        {
            get => (double)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }
        public double ZoomReset
        {
            get => (double)GetValue(ZoomResetProperty);
            set => SetValue(ZoomResetProperty, value);
        }
        public double ZoomRate
        {
            get => (double)GetValue(ZoomRateProperty);
            set => SetValue(ZoomRateProperty, value);
        }
        public double ZoomMin
        {
            get => (double)GetValue(ZoomMinProperty);
            set => SetValue(ZoomMinProperty, value);
        }
        public double ZoomMax
        {
            get => (double)GetValue(ZoomMaxProperty);
            set => SetValue(ZoomMaxProperty, value);
        }
        public bool IsResizeZoom
        {
            get => (bool)GetValue(IsResizeZoomProperty);
            set => SetValue(IsResizeZoomProperty, value);
        }
        public bool IsResizeCentre
        {
            get => (bool)GetValue(IsResizeCentreProperty);
            set => SetValue(IsResizeCentreProperty, value);
        }
        public Thickness ResizeEdge
        {
            get => (Thickness)GetValue(ResizeEdgeProperty);
            set => SetValue(ResizeEdgeProperty, value);
        }
        public Rect VisibleArea
        {
            get => (Rect)GetValue(VisibleAreaProperty);
            set => SetValue(VisibleAreaProperty, value);
        }

        // Constructor
        public PlateControl()
        {
            InitializeComponent();
            // Before layout, ActualWidth and ActualHeight are 0, so this call returns early. The
            // real fit happens on the first SizeChanged.
            UpdateSize();
            UpdatePos();

            SizeChanged += PlateControl_SizeChanged;
        }

        // Events
        private static void _UpdatePlateVisuals(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PlateControl)?.UpdatePlateVisuals(e.OldValue as IPlateVisual[]);
        }
        /// <summary>
        /// Old visuals are detached before new ones are attached, so a visual kept in both arrays
        /// ends with one Redraw handler and one canvas entry. Null entries are skipped. A visual
        /// whose Visual is not a UIElement still gets Redraw.
        /// </summary>
        private void UpdatePlateVisuals(IPlateVisual[] oldPlateVisuals)
        {
            if (oldPlateVisuals != null)
            {
                foreach (var visual in oldPlateVisuals)
                {
                    if (visual == null) continue;
                    visual.Redraw -= PlateVisual_Redraw;
                    if (visual.Visual is UIElement element)
                    {
                        _canvas.Children.Remove(element);
                    }
                }
            }
            if (PlateVisuals != null)
            {
                // Add Children
                foreach (var visual in PlateVisuals)
                {
                    if (visual == null) continue;
                    if (visual.Visual is UIElement element)
                    {
                        _canvas.Children.Add(element);
                    }
                    // Add Redraw
                    visual.Redraw += PlateVisual_Redraw;
                }
            }
            // Positions and sizes the newly added visuals for the current Zoom.
            UpdatePos();
        }
        private void PlateVisual_Redraw(object sender, EventArgs e)
        {
            if (!(sender is IPlateVisual visual)) return;

            // Only the sender is refreshed, using the same zoom and visible corners that UpdatePos
            // and UpdateArea give every visual.
            visual.UpdatePosition(Zoom);
            Point topLeft = ConvertWindowToCanvasPoint(new Point(0, 0));
            Point bottomRight = ConvertWindowToCanvasPoint(new Point(ActualWidth, ActualHeight));
            visual.UpdateArea(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y, Zoom, ZoomReset);
        }

        private void PlateControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateSize();
        }

        private static void _UpdateSize(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PlateControl)?.UpdateSize();
        }

        private void UpdateSize()
        {
            // If size is small, assume control is currently re-generating.
            if (ActualWidth < 10.0 || ActualHeight < 10.0) return; 

            Thickness edge = ResizeEdge;
            double width = PlateArea.Width;
            double height = PlateArea.Height;
            // An empty PlateArea is skipped, so the divisions below never use a zero width or
            // height.
            if (width < 1.0 || height < 1.0) return;

            // Get container size, then calc aspect
            double containerWidth = ActualWidth - edge.Left - edge.Right;
            double containerHeight = ActualHeight - edge.Top - edge.Bottom;
            MiscUtils.CalcAspect(out double w, out double h, containerWidth, containerHeight, width, height);

            // Update
            ZoomReset = Math.Min(w / width, h / height);
            // This centres the plate in the area inside the edges. For example, with edge Left 40
            // and Right 0 the result is X = 20, which shifts the centre right by half the left
            // margin.
            OriginReset = new Point((edge.Left - edge.Right) * 0.5, (edge.Top - edge.Bottom) * 0.5);

            // Minor updates
            if (!_initialisedSize || IsResizeZoom)
            {
                Zoom = ZoomReset;
            }
            if (IsResizeCentre)
            {
                Origin = OriginReset;
            }
            // This is needed even when Zoom and Origin are unchanged, because the visible corners
            // depend on ActualWidth and ActualHeight.
            UpdateArea();

            _initialisedSize = true;

            // Set Actual size
            Size size = this.DisplaySize;
            // DisplaySize is written only when it differs, so a resize that keeps the same
            // container size raises no change.
            if (containerWidth <= 0.0 || containerHeight <= 0.0)
            {
                if (!size.IsEmpty)
                {
                    DisplaySize = Size.Empty;

                }
            }
            else if (size.Width != containerWidth || size.Height != containerHeight)
            {
                DisplaySize = new Size(containerWidth, containerHeight);
            }
        }

        private static void _UpdateOrigin(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PlateControl)?.UpdateOrigin();
        }
        /// <summary>
        /// Visual positions depend only on Zoom, so an Origin change refreshes just CurrentPoint
        /// and the area.
        /// </summary>
        private void UpdateOrigin()
        {
            UpdateCurrentPoint(false);
            UpdateArea();
        }

        private static void _UpdatePos(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PlateControl)?.UpdatePos();
        }
        private void UpdatePos()
        {
            UpdateCurrentPoint(false);
            // With no visuals it returns before UpdateArea, so VisibleArea is left as it was.
            if (PlateVisuals == null) return;

            foreach (IPlateVisual visual in PlateVisuals)
            {
                visual?.UpdatePosition(Zoom);
            }
            UpdateArea();
        }

        private void UpdateArea()
        {
            Point topLeft = ConvertWindowToCanvasPoint(new Point(0, 0));
            Point bottomRight = ConvertWindowToCanvasPoint(new Point(ActualWidth, ActualHeight));
            // The corners are converted with the current Zoom and Origin, so the area is in canvas
            // units.
            VisibleArea = new Rect(topLeft, bottomRight);

            foreach (IPlateVisual visual in PlateVisuals??Array.Empty<IPlateVisual>())
            {
                visual?.UpdateArea(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y, Zoom, ZoomReset);
            }
        }

        private void _control_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _lastMousePosition = e.GetPosition(this);
            // Capture keeps MouseMove and MouseUp coming while a drag leaves the control.
            CaptureMouse();
        }

        private void _control_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(this);
            // The delta is taken on every move, so the stored position stays current even when no
            // drag is in progress.
            Vector delta = mousePos - _lastMousePosition;
            _lastMousePosition = mousePos;
            if (IsMouseCaptured)
            {
                // Origin is in pixels, so the mouse delta is added as it is. This runs
                // UpdateOrigin through the callback.
                Origin += delta;
            }
            UpdateCurrentPoint(true);
        }

        private void _control_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
        }

        private void _control_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            int delta = e.Delta;
            if (delta == 0) return;

            double rate = ZoomRate;
            // The rate is held at least 1.001, so the wheel always zooms by a factor above 1.
            if (rate < 1.001) 
            {
                rate = 1.001;
            }
            // The step grows linearly with the wheel delta. For example, with ZoomRate 1.1 and
            // delta 120, rate = 0.1 × 120 / 100 + 1 = 1.12.
            rate = (rate - 1.0) * (Math.Abs(delta)) / 100 + 1.0;

            Point oldpos = e.GetPosition(this);
            // Canvas point under the cursor before zooming. It is used below to keep that point
            // under the cursor.
            Point oldpointz = ConvertWindowToCanvasPoint(oldpos);

            // A positive delta zooms in by multiplying, and a negative delta zooms out by
            // dividing.
            double zoom = delta < 0 ? Zoom / rate : Zoom * rate;
            // The limits scale with the fitted zoom. For example, with ZoomReset 2 and the default
            // limits, zoom is held between 0.4 and 200.
            double zoomMax = ZoomMax * ZoomReset;
            double zoomMin = ZoomMin * ZoomReset;
            if (zoom > zoomMax)
            {
                zoom = zoomMax;
            }
            else if (zoom < zoomMin)
            {
                zoom = zoomMin;
            }

            Zoom = zoom;

            // After zooming, the cursor sits over a different canvas point. Multiplying that shift
            // by the new zoom gives pixels, and adding it to Origin puts the old canvas point back
            // under the cursor.
            Vector delta2 = ConvertWindowToCanvasPoint(oldpos) - oldpointz;
            delta2 *= zoom;
            Origin += delta2;
        }

        private void _control_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _lastMousePosition = e.GetPosition(this);
            UpdateCurrentPoint(true);
        }

        private void _control_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Null here makes later UpdateCurrentPoint(false) calls do nothing until the mouse
            // returns.
            CurrentPoint = null;
        }

        private void UpdateCurrentPoint(bool force)
        {
            // Without force it only refreshes a point that already exists, so Zoom and Origin
            // changes do not recreate CurrentPoint while the mouse is outside.
            if (!force && CurrentPoint == null) return;

            CurrentPoint = ConvertWindowToCanvasPoint(_lastMousePosition);
        }

        private Point ConvertWindowToCanvasPoint(Point point)
        {
            double zoom = Zoom;
            // A zero or negative zoom maps every point to (0, 0) and avoids dividing by zero.
            if (zoom <= 0.0) return new Point();

            // For example, with ActualWidth 400, Origin.X 0 and Zoom 2, window X 300 maps to (300
            // − 0 − 200) / 2 = 50.
            double x = (point.X - Origin.X - (ActualWidth * 0.5)) / zoom;
            double y = (point.Y - Origin.Y - (ActualHeight * 0.5)) / zoom;
            return new Point(x, y);
        }
    }
    /// <summary>
    /// Multi-binding converter that returns position times scale plus bias. values[0] is the scale,
    /// values[1] is the position and the parameter is the bias. For example, scale 2, position 3
    /// and bias 1 give 7. It returns null unless both values are doubles. A parameter that is not a
    /// double, such as a plain string, gives a bias of 0.
    /// </summary>
    public class PlateCOPPositionConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is double) || !(values[1] is double)) return null;

            double scale = (double)values[0];
            double position = (double)values[1];
            double bias = (parameter is double) ? (double)parameter : 0.0;

            return position * scale + bias;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because converting back throws.
            throw new NotImplementedException();
        }
    }
}
