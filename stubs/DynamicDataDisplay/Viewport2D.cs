// Stand-in for DynamicDataDisplay's Viewport2D (a WPF chart renderer, not served): a plain
// stand-in written from this project's callers (026): the bounds of the plotted content that
// viewport restrictions read, and the attached setting that line graphs are given.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class Viewport2D : DependencyObject
    {
        public static readonly DependencyProperty UsesApproximateContentBoundsComparisonProperty =
            DependencyProperty.RegisterAttached("UsesApproximateContentBoundsComparison", typeof(bool), typeof(Viewport2D), new PropertyMetadata(true));

        public static void SetUsesApproximateContentBoundsComparison(DependencyObject obj, bool value)
        {
            obj.SetValue(UsesApproximateContentBoundsComparisonProperty, value);
        }

        /// <summary>The union of the bounds of all plotted content; empty while there is none.</summary>
        public DataRect UnitedContentBounds { get; set; } = DataRect.Empty;
    }
}
