/*
 * Reports zero desired size when measured, so it claims no layout space, then arranges its child
 * across the full size it is given and returns the child's rendered size.
 */
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{
    public class FrugalContainer : Decorator
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Child == null)
                return arrangeSize;

            Child.Measure(arrangeSize);
            Child.Arrange(new Rect(arrangeSize));

            return Child.RenderSize;
        }
    }
}
