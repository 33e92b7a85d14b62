/*
 * Lays out every child on top of one another and, while IsSmall is on, caps how much room they are
 * measured with. MeasureOverride clamps the incoming constraint to SmallWidth and SmallHeight,
 * measures each child against it, and reports the largest child width and height. ArrangeOverride
 * ignores those limits and gives each child the full arranged rectangle. Changing any of the three
 * properties re-runs measure and arrange for this panel and its parent.
 */
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{
    public class SmallPanel : Panel
    {
        /// <summary>
        /// IsSmall defaults to true and the sizes default to 0, so a panel with no settings
        /// measures its children against a zero size.
        /// </summary>
        public static DependencyProperty IsSmallProperty = DependencyProperty.Register(nameof(IsSmall), typeof(bool), typeof(SmallPanel), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));
        public static DependencyProperty SmallWidthProperty = DependencyProperty.Register(nameof(SmallWidth), typeof(double), typeof(SmallPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));
        public static DependencyProperty SmallHeightProperty = DependencyProperty.Register(nameof(SmallHeight), typeof(double), typeof(SmallPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));
        public bool IsSmall { get { return (bool)GetValue(IsSmallProperty); } set { SetValue(IsSmallProperty, value); } }
        public double SmallWidth { get { return (double)GetValue(SmallWidthProperty); } set { SetValue(SmallWidthProperty, value); } }
        public double SmallHeight { get { return (double)GetValue(SmallHeightProperty); } set { SetValue(SmallHeightProperty, value); } }

        static SmallPanel()
        {
            // Makes theme style lookup use this type as its key instead of inheriting the Panel
            // key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SmallPanel), new FrameworkPropertyMetadata(typeof(SmallPanel)));
        }

        public SmallPanel()
        {
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size result;

            if (IsSmall)
            {
                double smallWidth = SmallWidth;
                double smallHeight = SmallHeight;

                // Only a larger constraint is reduced. For example, a width of 300 with SmallWidth
                // 120 becomes 120, while 100 stays 100. An infinite width is also capped, and a
                // negative SmallWidth gives 0.
                if (constraint.Width > smallWidth)
                {
                    constraint.Width = smallWidth > 0 ? smallWidth : 0;
                }

                if (constraint.Height > smallHeight)
                {
                    constraint.Height = smallHeight > 0 ? smallHeight : 0;
                }
            }

            result = base.MeasureOverride(constraint);

            // The desired size grows to the widest and tallest child, each taken on its own axis.
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(constraint);

                Size size = child.DesiredSize;

                if (size.Width > result.Width)
                {
                    result.Width = size.Width;
                }

                if (size.Height > result.Height)
                {
                    result.Height = size.Height;
                }
            }

            return result;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);

            // Every child gets the same full-size rectangle at the origin, so children overlap.
            var rect = new Rect(arrangeBounds);

            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(rect);
            }

            return arrangeBounds;
        }
    }
}
