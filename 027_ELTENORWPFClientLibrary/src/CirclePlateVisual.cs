/*
 * Draws a circle on a WPF canvas as an Ellipse whose radius has one part scaled by zoom and one
 * part fixed in canvas units. Setting FixedRadius, ZoomedRadius or Position raises Redraw through
 * the base class, but only when the value changes. UpdatePosition then places and sizes the
 * ellipse for the zoom it is given.
 */
using System.Windows;
using System.Windows.Shapes;
using ELTENOR.Library;
using Canvas = System.Windows.Controls.Canvas;

namespace ELTENOR.WPFClientLibrary
{
    public class CirclePlateVisual : WPFShapePlateVisual, ICirclePlateVisual
    {
        #region Public Properties

        #region FixedRadius

        private double _fixedRadius;

        public double FixedRadius
        {
            get
            {
                return _fixedRadius;
            }
            set
            {
                SetRedrawProperty(ref _fixedRadius, value);
            }
        }

        #endregion

        #region ZoomedRadius

        private double _zoomedRadius;

        public double ZoomedRadius
        {
            get
            {
                return _zoomedRadius;
            }
            set
            {
                SetRedrawProperty(ref _zoomedRadius, value);
            }
        }

        #endregion

        #region Position

        private Point _position;

        public Point Position
        {
            get
            {
                return _position;
            }
            set
            {
                SetRedrawProperty(ref _position, value);
            }
        }

        #endregion

        #endregion

        #region Overrides

        protected override object GetVisual()
        {
            return new Ellipse();
        }

        public override void UpdatePosition(double zoom)
        {
            if (!(Visual is Ellipse ellipse))
            {
                return;
            }

            // Example: Position (10, 5), ZoomedRadius 2, FixedRadius 3, zoom 4, no inversion: left
            // is (10 - 2) * 4 - 3 = 29 and width is 4 * 4 + 6 = 22, so the centre lands at 29 + 11
            // = 40, which is 10 * 4.
            var zoomedRadius = ZoomedRadius;
            var zoomedSize = zoomedRadius * 2;
            var fixedRadius = FixedRadius;
            var fixedSize = fixedRadius * 2;

            // The offsets are the negated radii, so left and top sit one radius before the mapped
            // centre: the zoomed radius in plate units and the fixed radius in canvas units.
            Canvas.SetLeft(ellipse, CalcPosX(zoom, Position.X, -zoomedRadius, -fixedRadius));
            Canvas.SetTop(ellipse, CalcPosY(zoom, Position.Y, -zoomedRadius, -fixedRadius));

            ellipse.Width = CalcWidth(zoom, zoomedSize, fixedSize);
            ellipse.Height = CalcHeight(zoom, zoomedSize, fixedSize);
        }

        #endregion
    }
}
