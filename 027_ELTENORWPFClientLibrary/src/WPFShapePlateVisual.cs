/*
 * Adds fill and stroke brushes for visuals whose element is a WPF Shape. Each brush comes from a
 * resource key or a colour kept in fields, and is rebuilt on the shape when either changes.
 * Thickness and dash pattern live only on the shape itself. None of these setters raise Redraw;
 * they change the element directly.
 */
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;
using Color = System.Windows.Media.Color;

namespace ELTENOR.WPFClientLibrary
{
    public abstract class WPFShapePlateVisual : WPFPlateVisual, IShapePlateVisual
    {
        #region Protected Properties

        /// <summary>
        /// Null when the element is not a Shape; reading it creates the element if needed.
        /// </summary>
        protected Shape Shape => Visual as Shape;

        #endregion

        #region Fill

        #region FillBrushResourceKey

        private string _fillBrushResourceKey;

        /// <summary>
        /// Rebuilt from both key and colour whenever either changes. A non-empty key wins and is
        /// looked up from the shape; a key that finds no Brush clears the fill. The colour applies
        /// only when there is no key.
        /// </summary>
        private void UpdateFillBrush()
        {
            var shape = Shape;
            shape?.SetValue(Shape.FillProperty,
                string.IsNullOrEmpty(FillBrushResourceKey)
                    ? (FillColour == null ? null : (Brush)new SolidColorBrush(FillColour.Value))
                    : Shape.TryFindResource(FillBrushResourceKey) as Brush);
        }

        public string FillBrushResourceKey
        {
            get
            {
                return _fillBrushResourceKey;
            }
            set
            {
                SetProperty(ref _fillBrushResourceKey, value, UpdateFillBrush);
            }
        }

        #endregion

        #region FillColour

        private Color? _fillColour;

        public Color? FillColour
        {
            get
            {
                return _fillColour;
            }
            set
            {
                SetProperty(ref _fillColour, value, UpdateFillBrush);
            }
        }

        #endregion

        #endregion

        #region Stroke

        #region StrokeBrushResourceKey

        private string _strokeBrushResourceKey;

        private void UpdateStrokeBrush()
        {
            var shape = Shape;
            shape?.SetValue(Shape.StrokeProperty,
                string.IsNullOrEmpty(StrokeBrushResourceKey)
                    ? (StrokeColour == null ? null : (Brush)new SolidColorBrush(StrokeColour.Value))
                    : Shape.TryFindResource(StrokeBrushResourceKey) as Brush);
        }

        public string StrokeBrushResourceKey
        {
            get
            {
                return _strokeBrushResourceKey;
            }
            set
            {
                SetProperty(ref _strokeBrushResourceKey, value, UpdateStrokeBrush);
            }
        }

        #endregion

        #region StrokeColour

        private Color? _strokeColour;

        public Color? StrokeColour
        {
            get
            {
                return _strokeColour;
            }
            set
            {
                SetProperty(ref _strokeColour, value, UpdateStrokeBrush);
            }
        }

        #endregion

        #region StrokeThickness

        /// <summary>
        /// The getter gives 0 and the setter does nothing when there is no shape.
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return Shape?.StrokeThickness ?? 0;
            }
            set
            {
                Shape?.SetValue(Shape.StrokeThicknessProperty, value);
            }
        }

        #endregion

        #region StrokeDashArray

        public double[] StrokeDashArray
        {
            get
            {
                // Returns a new array copy, and null for an empty collection. This matches the
                // setter, which clears the pattern for null or empty input.
                return Shape?.StrokeDashArray?.Count > 0 ? Shape.StrokeDashArray.ToArray() : null;
            }
            set
            {
                // The values are copied into a new DoubleCollection, so later changes to the
                // caller's array do not reach the shape.
                Shape?.SetValue(Shape.StrokeDashArrayProperty,
                    (value != null && value.Length > 0) ? new DoubleCollection(value) : null);
            }
        }

        #endregion

        #endregion
    }
}
