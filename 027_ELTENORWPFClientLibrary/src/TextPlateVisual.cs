/*
 * Shows a positioned text label as a TextBlock inside a Border, with both styles taken from
 * resource keys. UpdateArea does all placement, anchoring the border at Position or at an edge of
 * the visible area according to AlignX and AlignY. It also records the area size in pixels and the
 * zoom ratio that GetOpacity uses to fade the label as that size drops. The TextBlock is kept
 * across visual rebuilds, so changes to Text, TextAngle and text style apply to the same instance.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using ELTENOR.WPFLibrary;

namespace ELTENOR.WPFClientLibrary
{
    public class TextPlateVisual : WPFPlateVisual, ITextPlateVisual
    {
        /// <summary>
        /// Created on the first GetVisual and reused after that; it stays null until then, which
        /// makes the text update methods return early.
        /// </summary>
        private TextBlock _textBlockVisual;

        #region ITextPlateVisual Implementation

        #region Properties

        #region Position

        private Point _position;
        public Point Position
        {
            get => _position;
            set => SetRedrawProperty(ref _position, value);
        }

        #endregion

        #region Text

        private string _text;
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value, UpdateText);
        }

        private void UpdateText()
        {
            if (!(Visual is Border)) return;
            if (_textBlockVisual == null) return;

            _textBlockVisual.Text = Text;
            DoRedraw();
        }

        #endregion

        #region TextAngle

        private double _textAngle;
        public double TextAngle
        {
            get => _textAngle;
            set => SetProperty(ref _textAngle, value, UpdateTextAngle);
        }

        private void UpdateTextAngle()
        {
            if (!(Visual is Border)) return;
            if (_textBlockVisual == null) return;

            // The rotation is a LayoutTransform, so the Border measures the rotated text.
            _textBlockVisual.LayoutTransform = new RotateTransform(TextAngle);
            DoRedraw();
        }

        #endregion

        #region AlignX

        private PlateVisualAlignment _alignX;

        public PlateVisualAlignment AlignX
        {
            get => _alignX;
            set => SetRedrawProperty(ref _alignX, value);
        }

        #endregion

        #region AlignY

        private PlateVisualAlignment _alignY;

        public PlateVisualAlignment AlignY
        {
            get => _alignY;
            set => SetRedrawProperty(ref _alignY, value);
        }

        #endregion

        #region Border Style Resource Key

        private string _borderStyleResourceKey;

        public string BorderStyleResourceKey
        {
            get => _borderStyleResourceKey;
            set => SetProperty(ref _borderStyleResourceKey, value, UpdateBorderStyleResourceKey);
        }

        private void UpdateBorderStyleResourceKey()
        {
            var border = Visual as Border;
            // An empty key or a resource that can't be found sets the border's Style to null,
            // clearing any earlier style.
            var style = string.IsNullOrEmpty(BorderStyleResourceKey) ? null
                : border?.TryFindResource(BorderStyleResourceKey) as Style;

            if (border == null) return;
            border.Style = style;

            DoRedraw();
        }

        #endregion

        #region Text Style Resource Key

        private string _textStyleResourceKey;

        public string TextStyleResourceKey
        {
            get => _textStyleResourceKey;
            set => SetProperty(ref _textStyleResourceKey, value, UpdateTextStyleResourceKey);
        }

        private void UpdateTextStyleResourceKey()
        {
            var style = string.IsNullOrEmpty(TextStyleResourceKey) ? null
                : (Visual as Border)?.TryFindResource(TextStyleResourceKey) as Style;

            if (_textBlockVisual == null) return;
            _textBlockVisual.Style = style;

            DoRedraw();
        }

        #endregion

        /// <summary>
        /// OpaqueSize and TransparentSize are the view sizes at which the label reaches full base
        /// opacity and zero opacity; OpacityWidth and OpacityHeight give an aspect ratio applied to
        /// the area before that comparison.
        /// </summary>
        private double _opaqueSize;
        public double OpaqueSize
        {
            get => _opaqueSize;
            set => SetProperty(ref _opaqueSize, value, UpdateOpacity);
        }

        private double _transparentSize;
        public double TransparentSize
        {
            get => _transparentSize;
            set => SetProperty(ref _transparentSize, value, UpdateOpacity);
        }

        private double _opacityWidth;
        public double OpacityWidth
        {
            get => _opacityWidth;
            set => SetProperty(ref _opacityWidth, value, UpdateOpacity);
        }

        private double _opacityHeight;
        public double OpacityHeight
        {
            get => _opacityHeight;
            set => SetProperty(ref _opacityHeight, value, UpdateOpacity);
        }

        #endregion

        #region Events


        protected override object GetVisual()
        {
            // A WPF element can have only one parent, so the reused TextBlock is taken out of its
            // previous Border before it is placed in the new one.
            if (_textBlockVisual == null)
                _textBlockVisual = new TextBlock();
            else if (_textBlockVisual.Parent is Border oldBorder)
                oldBorder.Child = null;

            return new Border() { Child = _textBlockVisual };
        }

        /// <summary>
        /// Left empty because placement depends on the area edges, so it happens in UpdateArea.
        /// </summary>
        public override void UpdatePosition(double zoom)
        {
        }

        public override void UpdateArea(double left, double top, double right, double bottom,
            double zoom, double zoomReset)
        {
            var border = Visual as Border;
            var textBlock = _textBlockVisual;
            if (border == null) return;

            // Without Below, the label anchors its left or bottom edge at the point. Edge takes
            // the point from an area edge instead (right or top without Below, left or bottom with
            // it) and flips the anchor so the label lies inside that edge. For example, AlignX set
            // to Edge alone puts the border's right edge at the area's right edge.
            var isAlignMaxX = !AlignX.HasFlag(PlateVisualAlignment.Below);
            var isAlignOutX = AlignX.HasFlag(PlateVisualAlignment.Edge);
            var isAlignMaxY = !AlignY.HasFlag(PlateVisualAlignment.Below);
            var isAlignOutY = AlignY.HasFlag(PlateVisualAlignment.Edge);

            var cachedLastX = isAlignMaxX ? right : left;
            // Area edges are negated on an inverted axis before CalcPosX and CalcPosY, as
            // AxisPlateVisual also does.
            var posX = CalcPosX(zoom, isAlignOutX ? (IsInvertX ? -cachedLastX : cachedLastX) : Position.X);
            var cachedLastY = isAlignMaxY ? top : bottom;
            var posY = CalcPosY(zoom, isAlignOutY ? (IsInvertY ? -cachedLastY : cachedLastY) : Position.Y);
            if (isAlignOutX) isAlignMaxX = !isAlignMaxX;
            if (isAlignOutY) isAlignMaxY = !isAlignMaxY;

            if (isAlignMaxX)
                Canvas.SetLeft(border, posX);
            else
                Canvas.SetRight(border, -posX);

            if (isAlignMaxY)
                Canvas.SetBottom(border, -posY);
            else
                Canvas.SetTop(border, posY);

            // The area size in pixels and the zoom relative to zoomReset are cached for GetOpacity
            // before UpdateOpacity runs.
            _opacitySize = new Size(Math.Abs(right - left) * zoom, Math.Abs(bottom - top) * zoom);
            _zoomMult = zoom / zoomReset;
            UpdateOpacity();
        }

        private double _zoomMult = 1;

        private Size _opacitySize = new Size();
        protected override double GetOpacity()
        {
            var result = base.GetOpacity();

            var opaque = OpaqueSize;
            // A non-positive OpaqueSize turns fading off and keeps the base opacity.
            if (opaque <= 0) return result;

            var opacityWidth = _opacitySize.Width;
            var opacityHeight = _opacitySize.Height;
            // An empty area hides the label entirely.
            if (opacityWidth <= 0 || opacityHeight <= 0) return 0.0;

            var width = OpacityWidth;
            var height = OpacityHeight;
            // Scales one area dimension by the ratio of the smaller to the larger of OpacityWidth
            // and OpacityHeight. For example, OpacityWidth 4 and OpacityHeight 2 on an 800 x 400
            // area scale the width by 0.5, giving 400 x 400.
            if (width > 0 && height > 0 && width != height)
            {
                if (width < height)
                    opacityHeight *= width / height;
                else
                    opacityWidth *= height / width;
            }

            var lastSize = Math.Min(opacityWidth, opacityHeight) * _zoomMult;
            var transparent = TransparentSize;
            // Fades linearly between TransparentSize and OpaqueSize; for example, transparent 100,
            // opaque 200 and a size of 150 give half the base opacity. A size at or below
            // TransparentSize, or a TransparentSize not below OpaqueSize, gives 0.
            if (transparent >= opaque || lastSize <= transparent) return 0.0;

            var multiplier = (lastSize - transparent) / (opaque - transparent);
            return result * multiplier;
        }
        #endregion

        #endregion
    }
}
