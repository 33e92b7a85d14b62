/*
 * Base for plate visuals. It creates the WPF element lazily through the subclass's GetVisual,
 * pushes visibility and opacity onto it, and raises Redraw when a property stored through
 * SetRedrawProperty changes. Subclasses read those properties back in UpdatePosition. There they
 * map plate coordinates to canvas coordinates: each axis is optionally negated, an offset in plate
 * units is added, the result is multiplied by zoom, and an offset in canvas units is added.
 */
using System;
using System.Windows;

namespace ELTENOR.WPFClientLibrary
{
    public abstract class WPFPlateVisual : IPlateVisual
    {
        #region IPlateVisual Members

        protected abstract object GetVisual();

        public abstract void UpdatePosition(double zoom);

        public event EventHandler<EventArgs> Redraw;

        /// <summary>
        /// Created on first read and cached; if GetVisual returns null it is tried again on the
        /// next read.
        /// </summary>
        public object Visual
        {
            get
            {
                if (_visual == null)
                {
                    _visual = GetVisual();
                }
                return _visual;
            }
        }

        #region IsVisible

        /// <summary>
        /// Collapsed rather than Hidden, so a hidden element takes no layout space; an element that
        /// is not a UIElement is left alone.
        /// </summary>
        private void UpdateVisibility()
        {
            (Visual as UIElement)?.SetValue(UIElement.VisibilityProperty, IsVisible ? Visibility.Visible : Visibility.Collapsed);
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                SetProperty(ref _isVisible, value, UpdateVisibility);
            }
        }

        #endregion

        #region Opacity

        protected void UpdateOpacity()
        {
            (Visual as UIElement)?.SetValue(UIElement.OpacityProperty, GetOpacity());
        }

        /// <summary>
        /// A subclass may override this to supply another value; UpdateOpacity is protected, so it
        /// can be called again when that value changes.
        /// </summary>
        protected virtual double GetOpacity()
        {
            return Opacity;
        }

        public double Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                SetProperty(ref _opacity, value, UpdateOpacity);
            }
        }

        #endregion

        protected void DoRedraw()
        {
            Redraw?.Invoke(this, EventArgs.Empty);
        }

        public virtual void UpdateArea(double left, double top, double right, double bottom, double zoom, double zoomReset)
        {
            
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Plain properties: changing them raises no Redraw, so the new mapping appears on the next
        /// UpdatePosition.
        /// </summary>
        public bool IsInvertX { get; set; }
        public bool IsInvertY { get; set; }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Example: value 3, zoom 2, IsInvertX set, zoomedOffset -1, fixedOffset 5 gives (-3 - 1) *
        /// 2 + 5 = -3.
        /// </summary>
        protected double CalcPosX(double zoom, double value, double zoomedOffset = 0, double fixedOffset = 0)
        {
            return ((IsInvertX ? -value : value) + zoomedOffset) * zoom + fixedOffset;
        }

        protected double CalcPosY(double zoom, double value, double zoomedOffset = 0, double fixedOffset = 0)
        {
            return ((IsInvertY ? -value : value) + zoomedOffset) * zoom + fixedOffset;
        }

        /// <summary>
        /// Sizes ignore inversion, so with a positive value and zoom a mirrored shape keeps a
        /// positive width.
        /// </summary>
        protected double CalcWidth(double zoom, double value, double fixedValue = 0)
        {
            return value * zoom + fixedValue;
        }

        protected double CalcHeight(double zoom, double value, double fixedValue = 0)
        {
            return value * zoom + fixedValue;
        }

        protected Point CalcPos(double zoom, Point value)
        {
            return new Point(
                CalcPosX(zoom, value.X),
                CalcPosY(zoom, value.Y)
            );
        }

        protected Point CalcPos(double zoom, Point value, Point zoomedOffset, Point fixedOffset)
        {
            return new Point(
                CalcPosX(zoom, value.X, zoomedOffset.X, fixedOffset.X),
                CalcPosY(zoom, value.Y, zoomedOffset.Y, fixedOffset.Y)
            );
        }

        protected bool SetProperty<T>(ref T field, T value, Action action)
        {
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            if (action != null)
            {
                action();
            }
            return true;
        }

        /// <summary>
        /// Redraw fires only when the value actually changes, so setting the same value again
        /// raises nothing.
        /// </summary>
        protected bool SetRedrawProperty<T>(ref T field, T value)
        {
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            DoRedraw();
            return true;
        }

        protected bool SetRedrawPropertyWithOldValueCallback<T>(ref T field, T value, Action<T> action)
        {
            // The old value is read before the assignment so the callback receives it, and the
            // callback runs before Redraw.
            var oldValue = field;
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            if (action != null)
            {
                action(oldValue);
            }
            DoRedraw();
            return true;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// These defaults match a new UIElement's own Visibility and Opacity, so nothing needs
        /// pushing to the element until a value changes.
        /// </summary>
        private bool _isVisible = true;
        private double _opacity = 1;
        private object _visual;

        #endregion
    }
}
