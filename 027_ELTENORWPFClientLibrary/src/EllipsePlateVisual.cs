/*
 * Draws a rotated ellipse by keeping one EllipseGeometry, turned by a RotateTransform, and showing
 * it through a GeometryShape. Position, radii and Angle in degrees are in plate units, and
 * changing any of them raises Redraw. UpdatePosition maps the centre and one end point of each
 * radius through zoom and inversion, and takes the mapped distances as the radii. It then writes
 * centre, radii and rotation into the shared geometry and transform, and does nothing until Visual
 * has been read.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ELTENOR.Library;
using Canvas = System.Windows.Controls.Canvas;

namespace ELTENOR.WPFClientLibrary
{
    public class EllipsePlateVisual : WPFShapePlateVisual,IEllipsePlateVisual
    {
        #region Public Properties

        #region Angle

        private double _angle;

        public double Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                SetRedrawProperty(ref _angle, value);
            }
        }

        #endregion

        #region MinorRadius

        private double _minorRadius;

        public double MinorRadius
        {
            get
            {
                return _minorRadius;
            }
            set
            {
                SetRedrawProperty(ref _minorRadius, value);
            }
        }

        #endregion

        #region MajorRadius

        private double _majorRadius;

        public double MajorRadius
        {
            get
            {
                return _majorRadius;
            }
            set
            {
                SetRedrawProperty(ref _majorRadius, value);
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

        /// <summary>
        /// Inverting exactly one axis mirrors the drawing, which reverses the sense of rotation;
        /// inverting both is a half turn, which keeps it.
        /// </summary>
        private bool IsInvertAngle => IsInvertX ^ IsInvertY;

        private RotateTransform _rotateTransform;

        private EllipseGeometry _geometry;

        protected override object GetVisual()
        {
            // Kept in fields so UpdatePosition can change them in place; each is created only
            // once, even if GetVisual runs again.
            if (_rotateTransform == null)
            {
                _rotateTransform = new RotateTransform();
            }
            if (_geometry == null)
            {
                _geometry = new EllipseGeometry { Transform = _rotateTransform };
            }
            return new GeometryShape(_geometry);
        }

        public override void UpdatePosition(double zoom)
        {
            if (_geometry == null)
            {
                return;
            }
            var minorRadius = MinorRadius;
            var majorRadius = MajorRadius;
            var angleRadians = Angle * Math.PI / 180;

            var position = Position;

            // The end points matter only for their distance from the centre: CalcPos negates and
            // scales each axis by zoom, so a radius of 3 at zoom 2 maps to a length of 6.
            var majorRadiusX = majorRadius * Math.Cos(angleRadians);
            var majorRadiusY = majorRadius * Math.Sin(angleRadians);

            var majorRadiusPoint = new Point(position.X + majorRadiusX, position.Y + majorRadiusY);

            var minorRadiusX = minorRadius * Math.Sin(angleRadians);
            var minorRadiusY = minorRadius * Math.Cos(angleRadians);

            var minorRadiusPoint = new Point(position.X + minorRadiusX, position.Y + minorRadiusY);

            position = CalcPos(zoom, position);

            majorRadiusPoint = CalcPos(zoom, majorRadiusPoint);

            minorRadiusPoint = CalcPos(zoom, minorRadiusPoint);

            minorRadius = Math.Abs((minorRadiusPoint - position).Length);

            majorRadius = Math.Abs((majorRadiusPoint - position).Length);

            // RadiusY holds the major radius, so the unrotated major axis lies along Y, and the
            // added 90 degrees turns it onto X at Angle 0. Example: Angle 30 gives a rotation of
            // 120, or 60 with one axis inverted.
            var angleDegrees = (90+(IsInvertAngle ? -Angle : Angle));
            _geometry.Center = position;
            _rotateTransform.Angle = angleDegrees;
            _rotateTransform.CenterX = position.X;
            _rotateTransform.CenterY = position.Y;
            _geometry.RadiusY = majorRadius;
            _geometry.RadiusX = minorRadius;
        }

        #endregion        
    }
}
