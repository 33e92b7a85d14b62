/*
 * Draws each axis tick as a WPF Line spanning the cross-axis ends given by the base class, using a
 * shared brush and TickThickness.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ELTENOR.WPFClientLibrary
{
    public class AxisTicksPlateVisual : AxisPlateVisual, IAxisTicksPlateVisual
    {

        #region Constructors

        /// <summary>
        /// An extra factor of 0 keeps ticks within the visible area; the edge factor lets them
        /// reach 0.01 of a period past Range.
        /// </summary>
        public AxisTicksPlateVisual(bool isYAxis)
            : base(isYAxis, 0.0, 0.01) { }

        #endregion
        
        #region IAxisTicksPlateVisual Implementation
        
        private Brush _brush;

        private string _brushResourceKey;
        public string BrushResourceKey
        {
            get => _brushResourceKey;
            set => SetProperty(ref _brushResourceKey, value, UpdateBrush);
        }

        private Color? _colour;
        public Color? Colour
        {
            get => _colour;
            set => SetProperty(ref _colour, value, UpdateBrush);
        }

        private void UpdateBrush()
        {
            // A non-empty BrushResourceKey takes precedence over Colour; with neither set, or with
            // a resource that is missing or not a Brush, ticks get a null brush. The brush is
            // resolved only when either property changes.
            _brush = string.IsNullOrEmpty(BrushResourceKey) 
                ? Colour.HasValue ? new SolidColorBrush(Colour.Value) : null
                : (Visual as Canvas)?.TryFindResource(BrushResourceKey) as Brush;
         
            DoRedraw();
        }

        private double _tickThickness;
        public double TickThickness
        {
            get => _tickThickness;
            set => SetRedrawProperty(ref _tickThickness, value);
        }
        #endregion


        #region Private Implementations

        protected override UIElement CreateElementX(
            double y1, double y2, double x, double value, Point centre, double left, double top, double right, double bottom, double zoom)
        {
            // A vertical line at x running from y1 to y2; CreateElementY draws the horizontal
            // counterpart.
            return new Line
            {
                Stroke = _brush, Fill = _brush, StrokeThickness = TickThickness,
                Y1 = y1, Y2 = y2, X1 = x, X2 = x
            };
        }

        protected override UIElement CreateElementY(
            double x1, double x2, double y, double value, Point centre, double left, double top, double right, double bottom, double zoom)
        {
            return new Line
            {
                Stroke = _brush, Fill = _brush, StrokeThickness = TickThickness, 
                X1 = x1, X2 = x2, Y1 = y, Y2 = y
            };
        }

        #endregion
    }
}
