/*
 * Keeps a horizontally scrolling list pinned to its right end as the view model reports new log
 * entries, unless the user has scrolled away from the end. When the DataContext changes, the
 * control moves its AutoScroll subscription from the old view model to the new one. Each
 * AutoScroll event and each size change scrolls right only if the last horizontal scroll left the
 * view at the end.
 */
using ELTENOR.Client;
using ELTENOR.WPFLibrary;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Interaction logic for ClientActionLogControl.xaml
    /// </summary>
    public partial class ClientActionLogControl : UserControl
    {
        /// <summary>
        /// The ScrollViewer inside List is looked up on first use and cached; while the lookup
        /// returns null it is retried on the next access, which is why callers use ?.
        /// </summary>
        private ScrollViewer Scroller { get {
                if (_scroller == null) { _scroller = List.GetVisualDescendantByType<ScrollViewer>(); }
                return _scroller; } }
        private ScrollViewer _scroller;

        //------------------------------------------------------------
        public ClientActionLogControl()
        {
            DataContextChanged += ClientActionLogControl_DataContextChanged;

            // Must come last! Depends on previous settings!
            InitializeComponent();
        }
        //------------------------------------------------------------
        private void ClientActionLogControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching the old model stops a replaced view model from still scrolling this
            // control.
            if (e.OldValue is ClientActionLogViewModel old) { old.AutoScroll -= ViewModel_AutoScroll; }
            if (e.NewValue is ClientActionLogViewModel _new) { _new.AutoScroll += ViewModel_AutoScroll; }

            Scroller?.ScrollToRightEnd();
        }
        //------------------------------------------------------------
        private void ViewModel_AutoScroll(Object sender, ClientActionLogEventArgs e)
        {
            // Events that arrive before the list is loaded are ignored.
            if (List == null || !List.IsLoaded) { return; }

            if (_scrollAtEnd) { Scroller?.ScrollToRightEnd(); }
        }
        bool _scrollAtEnd = true;

        private void List_ScrollChanged(Object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                // A tolerance of one unit counts as at the end; for example offset 400 plus
                // viewport 200 against extent 601 gives 600 >= 600, so true. Only horizontal
                // changes update the flag, so vertical scrolling leaves it unchanged.
                _scrollAtEnd = Scroller.HorizontalOffset + Scroller.ViewportWidth >= Scroller.ExtentWidth - 1;
            }
        }
        //------------------------------------------------------------
        private void List_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            if (_scrollAtEnd) { Scroller?.ScrollToRightEnd(); _scrollAtEnd = true; } // if it is already at the end
        }
        //------------------------------------------------------------
    }
}
