/*
 * Draws axis tick values as TextBlock labels, one per tick produced by the base class's
 * UpdateArea, styled with a Style looked up by StyleResourceKey. IsOriginSide anchors labels at
 * the other end of the tick when the area's centre is on the negative side. IsKeepInView clamps
 * labels against the position of the area's edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public class AxisTextPlateVisual : AxisPlateVisual, IAxisTextPlateVisual
    {
        #region Constructors

        /// <summary>
        /// An extra factor of 1.0 adds one period beyond each side of the area; turning on
        /// IsKeepInView also forces IsOriginSide.
        /// </summary>
        public AxisTextPlateVisual(
            bool isYAxis, bool isOriginSide, bool isKeepInView)
                : base(isYAxis, 1.0, 0.01)
        {
            IsOriginSide = isKeepInView || isOriginSide;
            IsKeepInView = isKeepInView;
        }
        #endregion
        
        #region IAxisTextPlateVisual Implementation
        
        public bool IsOriginSide { get; }
        public bool IsKeepInView { get; }
        
        private Style _style;

        private string _styleResourceKey;
        public string StyleResourceKey
        {
            get => _styleResourceKey;
            set => SetProperty(ref _styleResourceKey, value, UpdateStyleResourceKey);
        }

        private void UpdateStyleResourceKey()
        {
            // The style is resolved only when the key changes, through the canvas's resource
            // lookup; an empty key, a missing resource or a non-Canvas visual leaves _style null.
            _style = string.IsNullOrEmpty(StyleResourceKey) ? null 
                : (Visual as Canvas)?.TryFindResource(StyleResourceKey) as Style;
         
            DoRedraw();
        }
        #endregion


        #region Private Implementations

        protected override UIElement CreateElementX(
            double y1, double y2, double x, double value, Point centre, double left, double top, double right, double bottom, double zoom)
        {
            // value.ToString() formats with the current culture.
            var element = new TextBlock
                { Style = _style, Text = value.ToString() };

            Canvas.SetLeft(element, IsInvertX ? -x : x);

            // When the centre lies below zero, the label is anchored by its top at the y2 end;
            // with IsKeepInView, Math.Max holds it at or past the position of the area's top edge.
            if (IsOriginSide && centre.Y < 0)
            {
                var posY = IsInvertY ? y2 : -y2;
                if (IsKeepInView) posY = Math.Max(CalcPosY(zoom, -top), posY);
                Canvas.SetTop(element, posY);
            }
            else
            {
                var posY = IsInvertY ? -y1 : y1;
                if (IsKeepInView) posY = Math.Max(CalcPosY(zoom, bottom), posY);
                Canvas.SetBottom(element, posY);
            }

            return element;
        }

        protected override UIElement CreateElementY(
            double x1, double x2, double y, double value, Point centre, double left, double top, double right, double bottom, double zoom)
        {
            var element = new TextBlock()
                { Style = _style, Text = value.ToString() };

            // Mirrors the X case: on the negative side the label is anchored by its right edge
            // from x1, otherwise by its left edge at x2, each clamped against the matching area
            // edge when IsKeepInView is set.
            if (IsOriginSide && centre.X < 0)
            {
                var posX = IsInvertX ? x1 : -x1;
                if (IsKeepInView) posX = Math.Max(CalcPosX(zoom, -right), posX);
                Canvas.SetRight(element, posX);
            }
            else
            {
                var posX = IsInvertX ? -x2 : x2;
                if (IsKeepInView) posX = Math.Max(CalcPosX(zoom, left), posX);
                Canvas.SetLeft(element, posX);
            }

            Canvas.SetBottom(element, IsInvertY ? -y : y);

            return element;
        }

        #endregion

    }
}
