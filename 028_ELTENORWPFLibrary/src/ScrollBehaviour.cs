using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// This is a utility class to support the scrolling of ListBox items.
    /// Note also:
    ///     http://stackoverflow.com/questions/4524078/wpf-bind-listbox-scroll-position-to-view-model
    /// </summary>
    public static class ScrollBehaviour
    {
        #region Attached Properties

        /// <summary>
        /// Returns true if the Attached dependancy property is properly linked to the specified FrameworkElement.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool GetIsScrollLinked(this FrameworkElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsScrollLinkedProperty);
        }

        /// <summary>
        /// Sets the boolean true upon estabishing successful linking.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        private static void SetIsScrollLinked(this FrameworkElement element, bool value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IsScrollLinkedPropertyKey, value);
        }
        private static readonly DependencyPropertyKey IsScrollLinkedPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsScrollLinked",
                typeof(bool), typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsScrollLinkedProperty =
            IsScrollLinkedPropertyKey.DependencyProperty;


        /// <summary>
        /// Is true if class monitors, using the scroll viewer attached to the ItemControl, for scroll events.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool GetIsScrollMonitored(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsScrollMonitoredProperty);
        }
        private static void SetIsScrollMonitored(this ItemsControl element, bool value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IsScrollMonitoredPropertyKey, value);
        }
        private static readonly DependencyPropertyKey IsScrollMonitoredPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsScrollMonitored",
                typeof(bool), typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsScrollMonitoredProperty =
                    IsScrollMonitoredPropertyKey.DependencyProperty;


        /// <summary>
        /// Is true during the short upon first display period when the items are first scrolled into position.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static bool GetIsScrollInitial(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsScrollInitialProperty);
        }
        private static void SetIsScrollInitial(this ItemsControl element, bool value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IsScrollInitialPropertyKey, value);
        }
        private static readonly DependencyPropertyKey IsScrollInitialPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsScrollInitial",
                typeof(bool), typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(false));
        private static readonly DependencyProperty IsScrollInitialProperty =
                    IsScrollInitialPropertyKey.DependencyProperty;


        /// <summary>
        /// Is true while the scroll offset attached properties and associated ScrollInfo attached property are being udated.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static bool GetIsScrollUpdate(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsScrollUpdateProperty);
        }
        private static void SetIsScrollUpdate(this ItemsControl element, bool value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IsScrollUpdatePropertyKey, value);
        }
        private static readonly DependencyPropertyKey IsScrollUpdatePropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsScrollUpdate",
                typeof(bool), typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(false));
        private static readonly DependencyProperty IsScrollUpdateProperty =
                    IsScrollUpdatePropertyKey.DependencyProperty;


        /// <summary>
        /// Returns true if mouse scroll monitoring is linked to the specified FrameworkElement.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool GetIsScrollFlowLinked(this FrameworkElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsScrollFlowLinkedProperty);
        }
        private static void SetIsScrollFlowLinked(this FrameworkElement element, bool value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IsScrollFlowLinkedPropertyKey, value);
        }
        private static readonly DependencyPropertyKey IsScrollFlowLinkedPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsScrollFlowLinked",
                typeof(bool), typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsScrollFlowLinkedProperty =
                    IsScrollFlowLinkedPropertyKey.DependencyProperty;


        /// <summary>
        /// When set to true apply monitoring of the scroll state
        /// </summary>
        public static bool GetIsScrollInfoEnabled(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsScrollInfoEnabledProperty);
        }
        public static void SetIsScrollInfoEnabled(this ItemsControl element, bool value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IsScrollInfoEnabledProperty, value);
        }
        public static readonly DependencyProperty IsScrollInfoEnabledProperty =
            DependencyProperty.RegisterAttached("IsScrollInfoEnabled",
                typeof(bool),
                typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(
                    false,
                    new PropertyChangedCallback(_IsScrollInfoEnabledPropertyChangedCallBack)));
        private static void _IsScrollInfoEnabledPropertyChangedCallBack(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl itemsControl = d as ItemsControl;
            if (itemsControl == null)
                return;
            // Every property callback links first, so setting any one attached property is enough
            // to hook Loaded and Unloaded.
            _Link(itemsControl);
            if (ScrollBehaviour.GetIsScrollInfoEnabled(itemsControl))
            {
                // When not yet monitored, _StartMonitor publishes the ScrollInfo once the control
                // loads, so nothing is set here.
                if (GetIsScrollMonitored(itemsControl))
                {
                    ScrollViewer scrollViewer = itemsControl.GetScrollViewer();
                    if (scrollViewer == null)
                        return;
                    ScrollBehaviour.SetScrollInfo(itemsControl, new ScrollInfo(itemsControl, scrollViewer));
                }
            }
            else
            {
                ScrollBehaviour.SetScrollInfo(itemsControl, null);
            }
        }


        /// <summary>
        /// When true delay the link until the scroll is actually initialised.  This solves places where the timing of
        /// initialisation is important.
        /// </summary>
        public static bool GetIsScrollDeferredInitialise(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsScrollDeferredInitialiseProperty);
        }
        public static void SetIsScrollDeferredInitialise(this ItemsControl element, bool value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IsScrollDeferredInitialiseProperty, value);
        }
        public static readonly DependencyProperty IsScrollDeferredInitialiseProperty =
            DependencyProperty.RegisterAttached("IsScrollDeferredInitialise",
                typeof(bool),
                typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(
                    false));


        /// <summary>
        /// Contains scroll extents and offsets
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static ScrollInfo GetScrollInfo(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (ScrollInfo)element.GetValue(ScrollInfoProperty);
        }
        private static void SetScrollInfo(this ItemsControl element, ScrollInfo value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(ScrollInfoPropertyKey, value);
        }
        private static readonly DependencyPropertyKey ScrollInfoPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("ScrollInfo",
                typeof(ScrollInfo), typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ScrollInfoProperty =
            ScrollInfoPropertyKey.DependencyProperty;


        /// <summary>
        /// List the scroll index is the monitored index (horizontal or vertical). We use Vertical
        /// for the default behaviour
        /// </summary>
        public static ScrollIndexDirection GetScrollIndexDirection(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (ScrollIndexDirection)element.GetValue(ScrollIndexDirectionProperty);
        }
        public static void SetScrollIndexDirection(this ItemsControl element, ScrollIndexDirection value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(ScrollIndexDirectionProperty, value);
        }
        public static readonly DependencyProperty ScrollIndexDirectionProperty =
            DependencyProperty.RegisterAttached("ScrollIndexDirection",
                typeof(ScrollIndexDirection),
                typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(
                    ScrollIndexDirection.Vertical));

        /// <summary>
        /// The scroll index is the monitored index (horizontal or vertical)
        /// </summary>
        public static int? GetScrollIndex(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (int?)element.GetValue(ScrollIndexProperty);
        }
        public static void SetScrollIndex(this ItemsControl element, int? value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(ScrollIndexProperty, value);
        }
        public static readonly DependencyProperty ScrollIndexProperty =
            DependencyProperty.RegisterAttached("ScrollIndex",
                typeof(int?),
                typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(_ScrollIndexPropertyChangedCallBack)));
        private static void _ScrollIndexPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value means no position was requested; it is also what _UpdateValues writes
            // for the unused axis, so it must not scroll.
            if (e.NewValue == null)
                return;
            var itemsControl = d as ItemsControl;
            if (itemsControl == null)
                return;
            _Link(itemsControl);
            // Only the index is applied here, so a change of one property does not reapply the
            // other stored offsets.
            _DoScroll(itemsControl, ScrollType.Index);
        }


        /// <summary>
        /// Apply this if scorlling is enabled, but don't want to necessarily show scroll info, which may slow things down.
        /// Does not actually contain scroll state information.
        /// </summary>
        public static double? GetScrollVerticalOffset(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (double?)element.GetValue(ScrollVerticalOffsetProperty);
        }
        public static void SetScrollVerticalOffset(this ItemsControl element, double? value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(ScrollVerticalOffsetProperty, value);
        }
        public static readonly DependencyProperty ScrollVerticalOffsetProperty =
            DependencyProperty.RegisterAttached("ScrollVerticalOffset",
                typeof(double?),
                typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(_ScrollVerticalOffsetPropertyChangedCallBack)));
        private static void _ScrollVerticalOffsetPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;
            var itemsControl = d as ItemsControl;
            if (itemsControl == null)
                return;
            _Link(itemsControl);
            // Only the vertical offset is applied; _DoScroll ignores it while the index direction
            // is Vertical.
            _DoScroll(itemsControl, ScrollType.VerticalOffset);
        }


        /// <summary>
        /// Apply this if scorlling is enabled, but don't want to necessarily show scroll info, which may slow things down
        /// Does not actually contain scroll state information
        /// </summary>
        public static double? GetScrollHorizontalOffset(this ItemsControl element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (double?)element.GetValue(ScrollHorizontalOffsetProperty);
        }
        public static void SetScrollHorizontalOffset(this ItemsControl element, double? value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(ScrollHorizontalOffsetProperty, value);
        }
        public static readonly DependencyProperty ScrollHorizontalOffsetProperty =
            DependencyProperty.RegisterAttached("ScrollHorizontalOffset",
                typeof(double?),
                typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(_ScrollHorizontalOffsetPropertyChangedCallBack)));
        private static void _ScrollHorizontalOffsetPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;
            ItemsControl itemsControl = d as ItemsControl;
            if (itemsControl == null)
                return;
            _Link(itemsControl);
            // Only the horizontal offset is applied; _DoScroll ignores it while the index
            // direction is Horizontal.
            _DoScroll(itemsControl, ScrollType.HorizontalOffset);
        }


        /// <summary>
        /// When true seamless scroll between nested scrolling controls.
        /// Applies to both ScrollViewer and ItemsControl.
        /// </summary>
        public static bool GetIsScrollFlowEnabled(this FrameworkElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsScrollFlowEnabledProperty);
        }
        public static void SetIsScrollFlowEnabled(this FrameworkElement element, bool value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IsScrollFlowEnabledProperty, value);
        }
        public static readonly DependencyProperty IsScrollFlowEnabledProperty =
            DependencyProperty.RegisterAttached("IsScrollFlowEnabled",
                typeof(bool),
                typeof(ScrollBehaviour),
                new FrameworkPropertyMetadata(
                    false,
                    new PropertyChangedCallback(_IsScrollFlowEnabledPropertyChangedCallBack)));
        private static void _IsScrollFlowEnabledPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl itemsControl = d as ItemsControl;
            if (itemsControl != null)
            {
                _Link(itemsControl);
                // The flag is read back rather than taken from e.NewValue; _LinkScrollFlow checks
                // it again together with IsLoaded.
                _LinkScrollFlow(itemsControl, ScrollBehaviour.GetIsScrollFlowEnabled(itemsControl));
            }
            else
            {
                ScrollViewer scrollViewer = d as ScrollViewer;
                if (scrollViewer != null)
                {
                    _Link(scrollViewer);
                    _LinkScrollFlow(scrollViewer, ScrollBehaviour.GetIsScrollFlowEnabled(scrollViewer));
                }
            }
        }
        private static void _LinkScrollFlow(FrameworkElement element, bool active)
        {
            if (element == null)
                return;
            if (active)
            {
                // A request to link is downgraded to unlink when the property is off or the
                // element is not yet loaded, so the Loaded handler can link it later.
                if (!GetIsScrollFlowEnabled(element) || !element.IsLoaded)
                    active = false;
            }
            // Skips when the linked flag already matches, so the handler is never added twice or
            // removed when absent.
            if (GetIsScrollFlowLinked(element) == active)
                return;
            if (active)
            {
                // True for handledEventsToo is required because the inner ScrollViewer marks wheel
                // events handled before they reach this element.
                element.AddHandler(UIElement.MouseWheelEvent, _MouseWheelEventHandler, true);
            }
            else
            {
                element.RemoveHandler(UIElement.MouseWheelEvent, _MouseWheelEventHandler);
            }
            SetIsScrollFlowLinked(element, active);
        }
        /// <summary>
        /// Provides a continuous flow between the regular scrolling of an ItemsControl and the ScrollViewer specified within
        /// its ControlTemplate by testing whether we are at a terminal point for the vertical scroll and simply suppressing
        /// the event, allowing it to bubble up and be duly processed by the parent.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void _MouseWheelHandler(object sender, RoutedEventArgs args)
        {
            // The handler is added with handledEventsToo set, so it sees wheel events the inner
            // ScrollViewer has already consumed; unhandled events are left alone because they
            // already bubble.
            if (!args.Handled)
                return;
            // Cleared first so every early return below leaves the event unhandled and free to
            // bubble to the outer container.
            args.Handled = false;
            MouseWheelEventArgs mouseWheelArgs = args as MouseWheelEventArgs;
            if (mouseWheelArgs == null)
                return;
            // For an ItemsControl the wheel is tested against the ScrollViewer in its template; a
            // ScrollViewer sender is tested directly.
            ScrollViewer scrollViewer = (sender is ItemsControl) ? (sender as ItemsControl).GetScrollViewer() : null;
            if (scrollViewer == null)
                scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
                return;
            // A positive Delta is a wheel turn upwards, so only the top edge matters; otherwise
            // only the bottom edge is checked.
            if (mouseWheelArgs.Delta > 0)
            {
                if (scrollViewer.VerticalOffset <= 0.0)
                    // retains handled status=false, to allow to bubble
                    return;
            }
            else if (scrollViewer.VerticalOffset + scrollViewer.ViewportHeight >= scrollViewer.ExtentHeight)
            {
                // retains handled status=false, to allow to bubble
                return;
            }
            // Not at an edge, so the inner viewer keeps the event and the outer container does not
            // scroll as well.
            args.Handled = true;
        }
        private static readonly RoutedEventHandler _MouseWheelEventHandler = new RoutedEventHandler(_MouseWheelHandler);

        #endregion Attached Properties

        #region Private Methods / Handlers

        /// <summary>
        /// Adds monitoring behaviour when the ItemsControl is loaded.
        /// </summary>
        /// <param name="itemsControl"></param>
        private static bool _Link(ItemsControl itemsControl)
        {
            // Loaded and Unloaded are subscribed only once per control; the read-only
            // IsScrollLinked flag records this.
            if (!GetIsScrollLinked(itemsControl))
            {
                itemsControl.Loaded += ItemsControl_Loaded;
                itemsControl.Unloaded += ItemsControl_Unloaded;
                SetIsScrollLinked(itemsControl, true);
            }
            // double start - called from template loaded but may already be loaded
            if (!itemsControl.IsLoaded || GetIsScrollMonitored(itemsControl))
                return false;
            _StartMonitor(itemsControl);
            return true;
        }

        /// <summary>
        /// Adds monitoring behaviour when the ScrollViewer is loaded.
        /// </summary>
        /// <param name="scrollViewer"></param>
        private static void _Link(ScrollViewer scrollViewer)
        {
            if (!GetIsScrollLinked(scrollViewer))
            {
                scrollViewer.Loaded += ScrollViewer_Loaded;
                scrollViewer.Unloaded += ScrollViewer_Unloaded;
                SetIsScrollLinked(scrollViewer, true);
            }
            // double start - called from template loaded but may already be loaded
            if (!scrollViewer.IsLoaded)
                return;
            _LinkScrollFlow(scrollViewer, true);
        }

        /// <summary>
        /// Starts monitoring for Scrolling events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used so a Loaded event raised by a descendant is not mistaken for
            // this control's own event.
            ItemsControl itemsControl = e.OriginalSource as ItemsControl;
            if (itemsControl == null)
                return;
            if (!GetIsScrollLinked(itemsControl))
                return;
            // Monitoring starts before the stored values are applied, and the initial flag is set
            // last so the first ScrollChanged goes through the deferred path.
            _StartMonitor(itemsControl);
            _DoScroll(itemsControl, ScrollType.Any);
            if (GetIsScrollDeferredInitialise(itemsControl))
                SetIsScrollInitial(itemsControl, true);
        }

        /// <summary>
        /// Ends monitoring for Scrolling events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ItemsControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ItemsControl itemsControl = e.OriginalSource as ItemsControl;
            if (itemsControl == null)
                return;
            if (!GetIsScrollLinked(itemsControl))
                return;
            _StopMonitor(itemsControl);
        }

        /// <summary>
        /// Starts monitoring for Scrolling events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer == null)
                return;
            if (!GetIsScrollLinked(scrollViewer))
                return;
            _LinkScrollFlow(scrollViewer, true);
        }

        /// <summary>
        /// Ends monitoring for Scrolling events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer == null)
                return;
            if (!GetIsScrollLinked(scrollViewer))
                return;
            _LinkScrollFlow(scrollViewer, false);
        }

        /// <summary>
        /// Applies the stored scroll offsets and index to the scrollview specified for the ItemsControl
        /// </summary>
        /// <param name="itemsControl"></param>
        private static void _DoScroll(ItemsControl itemsControl, ScrollType type)
        {
            if (!itemsControl.IsLoaded)
                // exit if not loaded
                return;
            // Skips while a ScrollChanged update is writing the properties back, so their change
            // callbacks do not scroll again; only the deferred path may scroll during an update.
            if (ScrollBehaviour.GetIsScrollUpdate(itemsControl) && type != ScrollType.Deferred)
                // exit if updating and not deferred
                return;
            ScrollViewer scrollViewer = itemsControl.GetScrollViewer();
            if (scrollViewer == null)
                // exit if not scroll viewer
                return;
            ScrollIndexDirection scrollIndexDirection = ScrollBehaviour.GetScrollIndexDirection(itemsControl);
            double? horizontalOffset = ScrollBehaviour.GetScrollHorizontalOffset(itemsControl);
            // The offset for the axis driven by the index is skipped, as the index sets that axis
            // below.
            if ((horizontalOffset != null) &&
                ((type & ScrollType.HorizontalOffset) != 0) &&
                (scrollIndexDirection != ScrollIndexDirection.Horizontal))
            {
                // use offset to set initial horizontal position
                scrollViewer.ScrollToHorizontalOffset((double)horizontalOffset);
            }
            double? verticalOffset = ScrollBehaviour.GetScrollVerticalOffset(itemsControl);
            if ((verticalOffset != null) &&
                ((type & ScrollType.VerticalOffset) != 0) &&
                (scrollIndexDirection != ScrollIndexDirection.Vertical))
            {
                // use offset to set initial vertical position
                scrollViewer.ScrollToVerticalOffset((double)verticalOffset);
            }
            int? newScrollIndex = ScrollBehaviour.GetScrollIndex(itemsControl);
            // The index goes straight into the offset, so it means an item position only when the
            // panel scrolls by item; for example, index 12 asks for vertical offset 12.
            if ((newScrollIndex != null) && ((type & ScrollType.Index) != 0) && (scrollIndexDirection != ScrollIndexDirection.None))
            {
                // register the new position under the control of the relevant index on vertical or horizontal scroll bar
                if (scrollIndexDirection == ScrollIndexDirection.Vertical)
                    scrollViewer.ScrollToVerticalOffset((int)newScrollIndex);
                else
                    scrollViewer.ScrollToHorizontalOffset((int)newScrollIndex);
            }
        }
        /// <summary>
        /// Starts monitoring for Scrolling events on the scrollview specified for the ItemsControl
        /// </summary>
        /// <param name="itemsControl"></param>
        private static void _StartMonitor(ItemsControl itemsControl)
        {
            // Guards against a double start when _Link and the Loaded handler both run for the
            // same control.
            if (GetIsScrollMonitored(itemsControl))
                return;
            // automatic provision behaviour re seamless scrolling if IsScrollFlowEnabled
            _LinkScrollFlow(itemsControl, true);
            // starts the associated scroll monitor
            ScrollViewer scrollViewer = itemsControl?.GetScrollViewer();
            if (scrollViewer == null)
                // exit if not scroll viewer
                return;
            // The handler is added before the monitored flag is set; a missing template
            // ScrollViewer leaves the control unmonitored so a later load can retry.
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            // indicate scroll monitoring property
            SetIsScrollMonitored(itemsControl, true);
            // if scroll info enabled then publish the current scroll state
            if (GetIsScrollInfoEnabled(itemsControl))
            {
                SetScrollInfo(itemsControl, new ScrollInfo(itemsControl, scrollViewer));
            }
        }
        private static void _StopMonitor(ItemsControl itemsControl)
        {
            if (!GetIsScrollMonitored(itemsControl))
                return;
            // automatic provision behaviour re seamless scrolling if IsScrollFlowEnabled
            _LinkScrollFlow(itemsControl, false);
            // stops the associated scroll monitor
            ScrollViewer scrollViewer = itemsControl?.GetScrollViewer();
            // With no ScrollViewer the monitored flag stays true, so the event handler is only
            // removed when the viewer is found.
            if (scrollViewer == null)
                // exit if not scroll viewer
                return;
            // indicate scroll monitoring property
            SetIsScrollMonitored(itemsControl, false);
            scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
        }

        /// <summary>
        /// Handler that updates our scroll state when the user has manually scrolled the items using the control.
        /// </summary>
        private static void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer == null || !ReferenceEquals(scrollViewer, sender))
                return;
            // The nearest ItemsControl above the ScrollViewer is taken as its owner; a viewer in a
            // nested template reports to the closest one.
            ItemsControl itemsControl = WPFUtils.FindVisualParent<ItemsControl>(scrollViewer);
            if (itemsControl == null)
                return;
            if (!GetIsScrollLinked(itemsControl) || !GetIsScrollMonitored(itemsControl))
                return;
            // Stops reentry while the two-way properties are being written back from this handler.
            if (GetIsScrollUpdate(itemsControl))
                return;
            // The update flag is set before the deferred branch so no second update starts until
            // _DeferredUpdate clears it.
            SetIsScrollUpdate(itemsControl, true);
            if (GetIsScrollDeferredInitialise(itemsControl) && GetIsScrollInitial(itemsControl))
            {
                // allow scroll to refresh before applying changes
                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                    new Action(() => _DeferredUpdate(itemsControl, scrollViewer))
                );
                // The update flag stays true until _DeferredUpdate runs on the dispatcher and
                // clears it.
                return;
            }
            _UpdateValues(itemsControl, e.HorizontalOffset, e.VerticalOffset);
            if (GetIsScrollInfoEnabled(itemsControl))
            {
                ScrollBehaviour.SetScrollInfo(itemsControl, new ScrollInfo(itemsControl, e));
            }
            SetIsScrollUpdate(itemsControl, false);
        }
        private static void _DeferredUpdate(ItemsControl itemsControl, ScrollViewer scrollViewer)
        {
            // Only the first deferred update applies the stored position; _DoScroll is passed
            // Deferred so the set update flag does not block it.
            if (GetIsScrollInitial(itemsControl))
            {
                // sets up the initial apperance
                SetIsScrollInitial(itemsControl, false);
                _DoScroll(itemsControl, ScrollType.Deferred);
            }
            // Reads live offsets from the viewer since the event arguments are stale by the time
            // this queued call runs.
            _UpdateValues(itemsControl, scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset);
            if (GetIsScrollInfoEnabled(itemsControl))
            {
                ScrollBehaviour.SetScrollInfo(itemsControl, new ScrollInfo(itemsControl, scrollViewer));
            }
            // Clears the flag set in ScrollViewer_ScrollChanged, letting later scroll events
            // update again.
            SetIsScrollUpdate(itemsControl, false);
        }
        private static void _UpdateValues(ItemsControl itemsControl, double horizontalOffset, double verticalOffset)
        {
            ScrollIndexDirection scrollIndexDirection = ScrollBehaviour.GetScrollIndexDirection(itemsControl);
            // register the new values into the appropriate attached property dependancy properties
            // note that horizontal and vertical only false if applying an index value in either one of the directions
            if (scrollIndexDirection != ScrollIndexDirection.Horizontal)
                ScrollBehaviour.SetScrollHorizontalOffset(itemsControl, horizontalOffset);
            else
                ScrollBehaviour.SetScrollHorizontalOffset(itemsControl, null);
            if (scrollIndexDirection != ScrollIndexDirection.Vertical)
                ScrollBehaviour.SetScrollVerticalOffset(itemsControl, verticalOffset);
            else
                ScrollBehaviour.SetScrollVerticalOffset(itemsControl, null);
            // register the new position under the control of the relevant index (vertical or horizontal scroll bar) based upon behaviour settings
            switch (scrollIndexDirection)
            {
                case ScrollIndexDirection.Vertical:
                    // The cast truncates, so an offset of 3.7 is stored as index 3.
                    ScrollBehaviour.SetScrollIndex(itemsControl, (int)verticalOffset);
                    break;
                case ScrollIndexDirection.Horizontal:
                    ScrollBehaviour.SetScrollIndex(itemsControl, (int)horizontalOffset);
                    break;
                default:
                    ScrollBehaviour.SetScrollIndex(itemsControl, null);
                    break;
            }
        }

        #endregion Private methods

        /// <summary>
        /// Selects which stored scroll values are applied to the scroll viewer.
        /// </summary>
        [Flags]
        private enum ScrollType
        {
            None = 0,
            Index = 1,
            VerticalOffset = 2,
            HorizontalOffset = 4,
            Any = 7,
            /// <summary>
            /// Deferred covers all three value bits plus a fourth bit, and _DoScroll only tests it
            /// for an exact match.
            /// </summary>
            Deferred = 15,
        }
    }
}
