/*
 * Fluent setters for plate visuals. Each assigns one or a few properties through the interface in
 * its constraint and returns the same object, so calls chain after a factory Create call. The type
 * parameter keeps the caller's type, so one chain can mix setters from several interfaces when the
 * object implements them all. Two helpers build an open two-point line path from a factory.
 */
using System;
using System.Windows;
using System.Windows.Media;

using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    public static class PlateVisualExtensions
    {
        /// <summary>
        /// On WPFPlateVisual the inversion flags are plain properties, so changing them raises no
        /// Redraw; the new mapping shows on the next UpdatePosition.
        /// </summary>
        public static TVisual SetInvert<TVisual>(this TVisual visual, bool invertX, bool invertY)
            where TVisual : IPlateVisual
        {
            visual.IsInvertX = invertX;
            visual.IsInvertY = invertY;
            return visual;
        }

        /// <summary>
        /// On WPFPlateVisual false collapses the element, so it also takes no layout space, and the
        /// change applies at once.
        /// </summary>
        public static TVisual SetVisible<TVisual>(this TVisual visual, bool isVisible)
            where TVisual : IPlateVisual
        {
            visual.IsVisible = isVisible;
            return visual;
        }

        /// <summary>
        /// On WPFPlateVisual the element receives GetOpacity, which a subclass may override, rather
        /// than this value directly.
        /// </summary>
        public static TVisual SetOpacity<TVisual>(this TVisual visual, double opacity)
            where TVisual : IPlateVisual
        {
            visual.Opacity = opacity;
            return visual;
        }

        /// <summary>
        /// On WPFShapePlateVisual a non-empty fill resource key takes precedence over this colour;
        /// a null colour with no key clears the fill.
        /// </summary>
        public static TVisual SetFill<TVisual>(this TVisual shape, Color? fill)
            where TVisual : IShapePlateVisual
        {
            shape.FillColour = fill;
            return shape;
        }

        /// <summary>
        /// The key is looked up from the shape with TryFindResource. If it is missing or not a
        /// Brush the fill becomes null, and a null or empty key falls back to the colour.
        /// </summary>
        public static TVisual SetFill<TVisual>(this TVisual shape, string fillBrushResourceKey)
            where TVisual : IShapePlateVisual
        {
            shape.FillBrushResourceKey = fillBrushResourceKey;
            return shape;
        }

        /// <summary>
        /// Thickness defaults to 1 and is written even when the colour is null; on
        /// WPFShapePlateVisual it goes straight onto the shape.
        /// </summary>
        public static TVisual SetStroke<TVisual>(this TVisual shape, Color? stroke, double strokeThickness = 1)
            where TVisual : IShapePlateVisual
        {
            shape.StrokeColour = stroke;
            shape.StrokeThickness = strokeThickness;
            return shape;
        }

        /// <summary>
        /// Same precedence as the fill key: a non-empty key overrides the stroke colour, and a key
        /// that finds no Brush leaves no stroke.
        /// </summary>
        public static TVisual SetStroke<TVisual>(this TVisual shape, string strokeBrushResourceKey, double strokeThickness = 1)
            where TVisual : IShapePlateVisual
        {
            shape.StrokeBrushResourceKey = strokeBrushResourceKey;
            shape.StrokeThickness = strokeThickness;
            return shape;
        }

        /// <summary>
        /// params allows calls such as SetStrokeDashArray(4, 2); on WPFShapePlateVisual a null or
        /// empty array removes the dash pattern.
        /// </summary>
        public static TVisual SetStrokeDashArray<TVisual>(this TVisual shape, params double[] strokeDashArray)
            where TVisual : IShapePlateVisual
        {
            shape.StrokeDashArray = strokeDashArray;
            return shape;
        }

        public static TVisual SetCirclePosition<TVisual>(this TVisual circle, double x, double y)
            where TVisual : ICirclePlateVisual
        {
            circle.Position = new Point(x, y);
            return circle;
        }

        /// <summary>
        /// The zoomed radius defaults to 0, so by default the circle keeps one canvas size at every
        /// zoom. With CirclePlateVisual a fixed radius of 5 at zoom 3 still draws 10 wide.
        /// </summary>
        public static TVisual SetCircleRadius<TVisual>(this TVisual circle, double fixedRadius, double zoomedRadius = 0)
            where TVisual : ICirclePlateVisual
        {
            circle.FixedRadius = fixedRadius;
            circle.ZoomedRadius = zoomedRadius;
            return circle;
        }

        /// <summary>
        /// The angle is in degrees. On EllipsePlateVisual each of the four assignments raises its
        /// own Redraw when its value changes.
        /// </summary>
        public static TVisual SetEllipsePosition<TVisual>(this TVisual ellipse, double x, double y, double angleDegrees, double minorRadius, double majorRadius)
            where TVisual : IEllipsePlateVisual
        {
            ellipse.Position = new Point(x, y);
            ellipse.Angle = angleDegrees;
            ellipse.MinorRadius = minorRadius;
            ellipse.MajorRadius = majorRadius;
            return ellipse;
        }

        /// <summary>
        /// Rect rejects a negative width or height with an ArgumentException, so the size must not
        /// be negative.
        /// </summary>
        public static TVisual SetRectanglePosition<TVisual>(this TVisual rectangle, double x, double y, double width, double height)
            where TVisual : IRectanglePlateVisual
        {
            rectangle.Area = new Rect(x, y, width, height);
            return rectangle;
        }

        public static TVisual SetGroupPosition<TVisual>(this TVisual group, double x, double y)
            where TVisual : IGroupPlateVisual
        {
            group.Position = new Point(x, y);
            return group;
        }

        /// <summary>
        /// Null and an empty array are both stored as null, so SetGroupChildren() with no arguments
        /// stores null.
        /// </summary>
        public static TVisual SetGroupChildren<TVisual>(this TVisual group, params IPlateVisual[] children)
            where TVisual : IGroupPlateVisual
        {
            group.Children = (children == null) || (children.Length == 0) ? null : children;
            return group;
        }

        /// <summary>
        /// The callback captures the two points, so it always returns the same pair; the path is
        /// open, unfilled and has no smooth joins.
        /// </summary>
        public static IPathPlateVisual CreateLinePath(this IPlateVisualFactory plateVisualFactory, Point p1, Point p2)
        {
            return plateVisualFactory.CreatePath(() => new[] { p1, p2 }, false, false, false);
        }

        public static IPathPlateVisual CreateLinePath(this IPlateVisualFactory plateVisualFactory, double x1, double y1, double x2, double y2)
        {
            return plateVisualFactory.CreateLinePath(new Point(x1, y1), new Point(x2, y2));
        }

        public static TVisual SetAxisPosition<TVisual>(this TVisual axis, double x, double y)
            where TVisual : IAxisPlateVisual
        {
            axis.Position = new Point(x, y);
            return axis;
        }

        public static TVisual SetAxisRange<TVisual>(this TVisual axis, ValueRange range)
            where TVisual : IAxisPlateVisual
        {
            axis.Range = range;
            return axis;
        }

        public static TVisual SetAxisSpacing<TVisual>(this TVisual axis, double spacing)
            where TVisual : IAxisPlateVisual
        {
            axis.Spacing = spacing;
            return axis;
        }

        /// <summary>
        /// isShowZero defaults to true, so SetShowZero() with no argument turns it on.
        /// </summary>
        public static TVisual SetShowZero<TVisual>(this TVisual axis, bool isShowZero = true)
            where TVisual : IAxisPlateVisual
        {
            axis.IsShowZero = isShowZero;
            return axis;
        }

        public static TVisual SetColour<TVisual>(this TVisual axis, Color? colour)
            where TVisual : IAxisTicksPlateVisual
        {
            axis.Colour = colour;
            return axis;
        }

        public static TVisual SetBrush<TVisual>(this TVisual axis, string brushResourceKey)
            where TVisual : IAxisTicksPlateVisual
        {
            axis.BrushResourceKey = brushResourceKey;
            return axis;
        }

        public static TVisual SetTickThickness<TVisual>(this TVisual axis, double thickness)
            where TVisual : IAxisTicksPlateVisual
        {
            axis.TickThickness = thickness;
            return axis;
        }

        /// <summary>
        /// The two lengths go into one ValueRange in the order given, negative first.
        /// </summary>
        public static TVisual SetFixedLength<TVisual>(this TVisual axis, double negativeLength, double positiveLength)
            where TVisual : IAxisPlateVisual
        {
            axis.FixedLength = new ValueRange(negativeLength, positiveLength);
            return axis;
        }

        public static TVisual SetZoomedLength<TVisual>(this TVisual axis, ValueRange zoomedLength)
            where TVisual : IAxisPlateVisual
        {
            axis.ZoomedLength = zoomedLength;
            return axis;
        }

        public static TVisual SetStyleResourceKey<TVisual>(this TVisual axis, string styleResourceKey)
            where TVisual : IAxisTextPlateVisual
        {
            axis.StyleResourceKey = styleResourceKey;
            return axis;
        }

        public static TVisual SetTextPosition<TVisual>(this TVisual text, double x, double y)
            where TVisual : ITextPlateVisual
        {
            text.Position = new Point(x, y);
            return text;
        }

        public static TVisual SetTextAlignment<TVisual>(this TVisual text, PlateVisualAlignment alignX, PlateVisualAlignment alignY)
            where TVisual : ITextPlateVisual
        {
            text.AlignX = alignX;
            text.AlignY = alignY;
            return text;
        }

        public static TVisual SetTextBorderStyleResourceKey<TVisual>(this TVisual text, string styleResourceKey)
            where TVisual : ITextPlateVisual
        {
            text.BorderStyleResourceKey = styleResourceKey;
            return text;
        }

        public static TVisual SetTextStyleResourceKey<TVisual>(this TVisual text, string styleResourceKey)
            where TVisual : ITextPlateVisual
        {
            text.TextStyleResourceKey = styleResourceKey;
            return text;
        }

        public static TVisual SetText<TVisual>(this TVisual text, string value)
            where TVisual : ITextPlateVisual
        {
            text.Text = value;
            return text;
        }

        public static TVisual SetTextAngle<TVisual>(this TVisual text, double angle)
            where TVisual : ITextPlateVisual
        {
            text.TextAngle = angle;
            return text;
        }

        public static TVisual SetTextOpacitySizes<TVisual>(this TVisual text, double opaqueSize, double transparentSize, double opacityWidth, double opacityHeight)
            where TVisual : ITextPlateVisual
        {
            text.OpaqueSize = opaqueSize;
            text.TransparentSize = transparentSize;
            text.OpacityWidth = opacityWidth;
            text.OpacityHeight = opacityHeight;
            return text;
        }
    }
}
