/*
 * Draws an axis-aligned rectangle on a canvas from an Area in plate units. Setting Area raises
 * Redraw when it changes, and UpdatePosition scales its corner and size by zoom.
 */
using System.Windows;
using System.Windows.Shapes;
using ELTENOR.Library;
using Canvas = System.Windows.Controls.Canvas;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace ELTENOR.WPFClientLibrary
{
    public class RectanglePlateVisual : WPFShapePlateVisual, IRectanglePlateVisual
    {
        #region Public Properties

        #region Area

        private Rect _area;

        public Rect Area
        {
            get
            {
                return _area;
            }
            set
            {
                SetRedrawProperty(ref _area, value);
            }
        }

        #endregion

        #endregion

        #region Overrides

        protected override object GetVisual()
        {
            return new Rectangle();
        }

        public override void UpdatePosition(double zoom)
        {
            if (!(Visual is Rectangle rectangle))
            {
                return;
            }
            // Example: Area (1, 2, 3, 4) at zoom 10 puts the corner at (10, 20) with size 30 by
            // 40; with IsInvertY the top maps to -20 and the height still extends downward from
            // there.
            Canvas.SetLeft(rectangle, CalcPosX(zoom, Area.Left));
            Canvas.SetTop(rectangle, CalcPosY(zoom, Area.Top));

            rectangle.Width = CalcWidth(zoom, Area.Width);
            rectangle.Height = CalcHeight(zoom, Area.Height);
        }

        #endregion
    }
}
