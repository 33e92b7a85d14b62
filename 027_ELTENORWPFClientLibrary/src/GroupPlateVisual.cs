/*
 * Groups child plate visuals on one Canvas. Setting Children swaps the child visuals in and out of
 * the canvas and moves Redraw subscriptions, so any child's redraw triggers this group's.
 * UpdatePosition places the group canvas and pushes the group's inversion flags and zoom down to
 * each child, while UpdateArea forwards the area to each child unchanged. Children receive the
 * inversion flags only through UpdatePosition.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFClientLibrary
{
    public class GroupPlateVisual : WPFPlateVisual, IGroupPlateVisual
    {
        #region IGroupPlateVisual Implementation
        
        private Point _position;
        public Point Position
        {
            get => _position;
            set => SetRedrawProperty(ref _position, value);
        }

        private IPlateVisual[] _children;
        public IPlateVisual[] Children
        {
            get => _children;
            set => SetRedrawPropertyWithOldValueCallback(ref _children, value, UpdateChildren);
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Receives the previous array from the setter. Old children are unsubscribed and removed
        /// before new ones are added and subscribed, and null entries in either array are skipped.
        /// </summary>
        private void UpdateChildren(IPlateVisual[] oldChildren)
        {
            var canvas = Visual as Canvas;

            if (oldChildren != null)
            {
                foreach (var plateVisual in oldChildren)
                {
                    if (plateVisual == null) continue;
                    plateVisual.Redraw -= PlateVisual_Redraw;
                    if (plateVisual.Visual is UIElement visual) canvas.Children.Remove(visual);
                }
            }

            if (Children != null)
            {
                foreach (var plateVisual in Children)
                {
                    if (plateVisual == null) continue;
                    if (plateVisual.Visual is UIElement visual) canvas.Children.Add(visual);
                    plateVisual.Redraw += PlateVisual_Redraw;
                }
            }
        }


        /// <summary>
        /// Bubbles a child's Redraw up as a redraw of the whole group.
        /// </summary>
        private void PlateVisual_Redraw(object sender, EventArgs e)
        {
            DoRedraw();
        }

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

            var children = Children;
            // With no children, only the group canvas itself is positioned.
            if (children == null || children.Length == 0) return;

            foreach (var child in children)
            {
                if (child == null) continue;
                
                child.IsInvertX = IsInvertX;
                child.IsInvertY = IsInvertY;
                child.UpdatePosition(zoom);
            }
        }

        public override void UpdateArea(double left, double top, double right, double bottom,
            double zoom, double zoomReset)
        {
            var canvas = Visual as Canvas;
            if (canvas == null) return;

            var children = Children;
            if (children == null || children.Length == 0) return;
     
            foreach (var child in children)
            {
                child?.UpdateArea(left, top, right, bottom, zoom, zoomReset);
            }
        }

        #endregion

    }
}
