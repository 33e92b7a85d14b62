using System;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// A snapshot of an ItemsControl's scroll state, published by ScrollBehaviour. The index
    /// values count along the control's scroll index direction, where a panel that scrolls by
    /// item gives offsets in items: IndexOffset is the first shown item, IndexLast the last shown
    /// item (both from 0) and IndexExtent the number of items.
    /// </summary>
    public class ScrollInfo
    {
        public Orientation IndexDirection { get; }

        public double HorizontalOffset { get; }
        public double VerticalOffset { get; }
        public double ViewportWidth { get; }
        public double ViewportHeight { get; }
        public double ExtentWidth { get; }
        public double ExtentHeight { get; }

        public int IndexOffset { get; }
        public int IndexLast { get; }
        public int IndexExtent { get; }

        public ScrollInfo(ItemsControl itemsControl, ScrollViewer scrollViewer)
            : this(itemsControl, scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset, scrollViewer.ViewportWidth,
                  scrollViewer.ViewportHeight, scrollViewer.ExtentWidth, scrollViewer.ExtentHeight)
        {
        }

        public ScrollInfo(ItemsControl itemsControl, ScrollChangedEventArgs e)
            : this(itemsControl, e.HorizontalOffset, e.VerticalOffset, e.ViewportWidth, e.ViewportHeight, e.ExtentWidth, e.ExtentHeight)
        {
        }

        private ScrollInfo(ItemsControl itemsControl, double horizontalOffset, double verticalOffset,
            double viewportWidth, double viewportHeight, double extentWidth, double extentHeight)
        {
            HorizontalOffset = horizontalOffset;
            VerticalOffset = verticalOffset;
            ViewportWidth = viewportWidth;
            ViewportHeight = viewportHeight;
            ExtentWidth = extentWidth;
            ExtentHeight = extentHeight;

            bool horizontal = ScrollBehaviour.GetScrollIndexDirection(itemsControl) == ScrollIndexDirection.Horizontal;
            IndexDirection = horizontal ? Orientation.Horizontal : Orientation.Vertical;

            double offset = horizontal ? horizontalOffset : verticalOffset;
            double viewport = horizontal ? viewportWidth : viewportHeight;
            double extent = horizontal ? extentWidth : extentHeight;

            // Example: offset 10, viewport 5 and extent 50 show items 10 to 14 of 50.
            IndexOffset = (int)offset;
            IndexExtent = (int)extent;
            IndexLast = Math.Max(IndexOffset, Math.Min(IndexExtent, IndexOffset + (int)viewport) - 1);
        }
    }
}
