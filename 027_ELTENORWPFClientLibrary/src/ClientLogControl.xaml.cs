/*
 * Keeps the log list scrolled to its newest entry for as long as the user has not scrolled away
 * from the bottom. When a log view model becomes the DataContext, the control subscribes to its
 * AutoScroll event and drops the subscription on the previous one. The _scrollAtEnd flag, updated
 * by vertical scrolling, decides whether AutoScroll events and resizes jump to the bottom.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ELTENOR.WPFLibrary;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Interaction logic for ClientLogControl.xaml
    /// </summary>
    public partial class ClientLogControl : UserControl
    {
        private ScrollViewer _scroller = default;
        /// <summary>
        /// Found on first use because the ScrollViewer exists only once the list's visual tree is
        /// built; cached once found, and a null result is looked up again next time.
        /// </summary>
        private ScrollViewer Scroller => _scroller ?? (_scroller = List.GetVisualDescendantByType<ScrollViewer>());
        public ClientLogControl()
        {
            this.DataContextChanged += ClientLogControl_DataContextChanged;

            InitializeComponent();
        }

        private void ClientLogControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            {
                // Unhooking the previous view model stops its AutoScroll events from scrolling
                // this control after the DataContext has moved on.
                ClientLogViewModel dataContext = e.OldValue as ClientLogViewModel;
                if (dataContext != null)
                {
                    dataContext.AutoScroll -= ViewModel_AutoScroll;
                }
            }

            {
                ClientLogViewModel dataContext = e.NewValue as ClientLogViewModel;
                if (dataContext != null)
                {
                    dataContext.AutoScroll += ViewModel_AutoScroll;
                }
            }

            // Each newly attached view model starts at the newest entry.
            Scroller?.ScrollToBottom();
        }

        private void ViewModel_AutoScroll(object sender, ClientLogViewModelAutoScrollEventArgs e)
        {
            // AutoScroll events can arrive before the list is loaded, when there is nothing to
            // scroll yet.
            if (List == null || !List.IsLoaded)
            {
                return;
            }
            
            if (_scrollAtEnd)
            {
                Scroller?.ScrollToBottom();
            }
        }

        bool _scrollAtEnd = true;
        private void List_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange != 0)
            {
                // Only vertical moves update the flag. Example: offset 400 plus viewport 100 gives
                // 500, which is at least extent 501 minus 1, so the view counts as at the end; the
                // one-pixel tolerance absorbs fractional offsets.
                _scrollAtEnd = (Scroller.VerticalOffset + Scroller.ViewportHeight >= Scroller.ExtentHeight - 1);
            }
        }

        private void List_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // After a resize the newest entry stays visible, but only if the user was already at
            // the bottom.
            if (_scrollAtEnd)
            {
                Scroller?.ScrollToBottom();
                _scrollAtEnd = true;
            }
        }
    }
}
