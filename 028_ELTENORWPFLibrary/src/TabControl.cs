/*
 * A tab control that drives animated tab changes. On each selection change it detaches the
 * outgoing content into LastContent, computes Diff from the TabX/TabY grid positions of the old
 * and new tabs, and raises Transition on the template root and on itself. Something else, such as
 * a template animation, then sets TransitionRunning and TransitionPercent, and setting
 * TransitionRunning back to false drops the old content. In single-content mode, setting
 * SingleContent wraps each ITabContent in a new TabItem and keeps the previous tab alive until the
 * transition ends. Template elements are found by name on Loaded, and Unloaded removes the
 * single-content tabs.
 */
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Windows.Input;

namespace ELTENOR.WPFLibrary
{
	[TemplatePart(Name = "PART_LastContentHost", Type = typeof(ContentPresenter))]
	public class TabControl : System.Windows.Controls.TabControl
	{

		public static DependencyProperty TabStripShowProperty, TabStripMarginProperty, TabStripGapProperty,
			LastContentProperty, DiffProperty, TransitionRunningProperty, TransitionPercentProperty,
			SingleContentProperty, TabXProperty, TabYProperty;
		public static readonly RoutedEvent TransitionEvent, TransitionStartedEvent, TransitionCompleteEvent;

		/// <summary>
		/// Tab showing the current SingleContent.
		/// </summary>
		private System.Windows.Controls.TabItem _SingleCurrentTab;
		/// <summary>
		/// Tab of the previous SingleContent, kept while the transition away from it runs; at most
		/// one is kept.
		/// </summary>
		private System.Windows.Controls.TabItem _SingleLastTab;

		static TabControl()
		{
			// Makes the theme style keyed by this type, not the base TabControl's, apply.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TabControl), new FrameworkPropertyMetadata(typeof(TabControl)));
			TabStripShowProperty = DependencyProperty.Register("TabStripShow", typeof(bool), typeof(TabControl), new FrameworkPropertyMetadata(true));
			TabStripMarginProperty = DependencyProperty.Register("TabStripMargin", typeof(Thickness), typeof(TabControl), new FrameworkPropertyMetadata(new Thickness(2)));
			TabStripGapProperty = DependencyProperty.Register("TabStripGap", typeof(double), typeof(TabControl), new FrameworkPropertyMetadata(0.0));
			LastContentProperty = DependencyProperty.Register("LastContent", typeof(UIElement), typeof(TabControl), new FrameworkPropertyMetadata(null));
			DiffProperty = DependencyProperty.Register("Diff", typeof(Vector), typeof(TabControl), new FrameworkPropertyMetadata(new Vector(0,0)));
			TransitionRunningProperty = DependencyProperty.Register("TransitionRunning", typeof(bool), typeof(TabControl), new FrameworkPropertyMetadata(false, OnTransitionRunningChanged));
			TransitionPercentProperty = DependencyProperty.Register("TransitionPercent", typeof(double), typeof(TabControl), new FrameworkPropertyMetadata(0.0, OnTransitionPercentChanged));

			SingleContentProperty = DependencyProperty.Register("SingleContent", typeof(ITabContent), typeof(TabControl), new FrameworkPropertyMetadata(null, OnSingleContentChanged));

			// Attached grid coordinates of a tab, subtracted to give Diff, so a template can tell
			// the direction of a change.
			TabXProperty = DependencyProperty.RegisterAttached("TabX", typeof(int), typeof(TabControl), new FrameworkPropertyMetadata(0));
			TabYProperty = DependencyProperty.RegisterAttached("TabY", typeof(int), typeof(TabControl), new FrameworkPropertyMetadata(0));

			// Direct routing: each raise reaches only the element it is raised on.
			TransitionEvent = EventManager.RegisterRoutedEvent("Transition", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(TabControl));
			TransitionStartedEvent = EventManager.RegisterRoutedEvent("TransitionStarted", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(TabControl));
			TransitionCompleteEvent = EventManager.RegisterRoutedEvent("TransitionComplete", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(TabControl));
		}

		public bool TabStripShow {
			get { return (bool)GetValue(TabStripShowProperty); }
			set { SetValue(TabStripShowProperty, value); }
		}
		public Thickness TabStripMargin {
			get { return (Thickness)GetValue(TabStripMarginProperty); }
			set { SetValue(TabStripMarginProperty, value); }
		}
		public double TabStripGap {
			get { return (double)GetValue(TabStripGapProperty); }
			set { SetValue(TabStripGapProperty, value); }
		}
		/// <summary>
		/// The content being left, kept for the template to show during a transition; cleared when
		/// TransitionRunning turns false.
		/// </summary>
		public UIElement LastContent {
			get { return (UIElement)GetValue(LastContentProperty); }
			private set { SetValue(LastContentProperty, value); }
		}
		/// <summary>
		/// New tab position minus old; (0,0) when either side is missing or both are the same item.
		/// </summary>
		public Vector Diff {
			get { return (Vector)GetValue(DiffProperty); }
			private set { SetValue(DiffProperty, value); }
		}
		/// <summary>
		/// Setting this to false ends a transition: LastContent is cleared and the previous
		/// single-content tab is removed.
		/// </summary>
		public bool TransitionRunning {
			get { return (bool)GetValue(TransitionRunningProperty); }
			set { SetValue(TransitionRunningProperty, value); }
		}
		public double TransitionPercent {
			get { return (double)GetValue(TransitionPercentProperty); }
			set { SetValue(TransitionPercentProperty, value); }
		}

		public ITabContent SingleContent {
			get { return (ITabContent)GetValue(SingleContentProperty); }
			set { SetValue(SingleContentProperty, value); }
		}

		public static int GetTabX(UIElement element) {
			if (element == null) throw new ArgumentNullException("element");
			return (int)element.GetValue(TabXProperty);
		}
		public static void SetTabX(UIElement element, int value) {
			if (element == null) throw new ArgumentNullException("element");
			element.SetValue(TabXProperty, value);
		}
		public static int GetTabY(UIElement element) {
			if (element == null) throw new ArgumentNullException("element");
			return (int)element.GetValue(TabYProperty);
		}
		public static void SetTabY(UIElement element, int value) {
			if (element == null) throw new ArgumentNullException("element");
			element.SetValue(TabYProperty, value);
		}

		public event RoutedEventHandler Transition {
			add { AddHandler(TransitionEvent, value); }
			remove { RemoveHandler(TransitionEvent, value); }
		}

		public event RoutedEventHandler TransitionStarted {
			add { AddHandler(TransitionStartedEvent, value); }
			remove { RemoveHandler(TransitionStartedEvent, value); }
		}

		public event RoutedEventHandler TransitionComplete {
			add { AddHandler(TransitionCompleteEvent, value); }
			remove { RemoveHandler(TransitionCompleteEvent, value); }
		}

		protected UIElement _TemplateRoot {
			get;
			private set;
		}

		protected UIElement _ContentOverlay {
			get;
			private set;
		}

		protected ContentPresenter _SelectedContentHost {
			get;
			private set;
		}

		/// <summary>
		/// True when a transition was asked for before templateRoot was found; the Loaded handler
		/// then replays it.
		/// </summary>
		protected bool _TransitionFailed {
			get;
			private set;
		}

		/// <summary>
		/// TabControl_Loaded unsubscribes itself once the template lookup succeeds, but
		/// TabControl_SingleLoaded stays subscribed, so each reload rebuilds the single-content tab
		/// that Cleanup removed on Unloaded.
		/// </summary>
		public TabControl() {
			Loaded += TabControl_Loaded;
			Loaded += TabControl_SingleLoaded;
			Unloaded += TabControl_Unloaded;
		}

		private void TabControl_SingleLoaded(object sender, RoutedEventArgs e) {
			// After Cleanup, _SingleCurrentTab is null; passing null as the old content makes the
			// rebuild run, since it differs from SingleContent.
			if (SingleContent != null && _SingleCurrentTab == null)
				_SingleContentChanged(SingleContent, null);
		}

		private void TabControl_Loaded(object sender, RoutedEventArgs e) {
			// Returning early without unsubscribing leaves the lookup to be retried on the next
			// Loaded; elements already found are kept.
			if (Template == null)
				return;
			
			if(_TemplateRoot == null)
				_TemplateRoot = Template.FindName("templateRoot", this) as UIElement;
			if (_SelectedContentHost == null)
				_SelectedContentHost = Template.FindName("PART_SelectedContentHost", this) as ContentPresenter;
			if(_ContentOverlay == null) {
				_ContentOverlay = Template.FindName("ContentOverlay", this) as UIElement;
				if (_ContentOverlay == null)
					return;
				_ContentOverlay.PreviewMouseDown += ContentOverlay_PreviewMouseDown;
				_ContentOverlay.PreviewMouseMove += ContentOverlay_PreviewMouseMove;
			}

			if (_TransitionFailed)
				DoTransition();
			
			Loaded -= TabControl_Loaded;
		}

		private void TabControl_Unloaded(object sender, RoutedEventArgs e) {
			Cleanup();

			
		}

		/// <summary>
		/// Marking the tunneling preview events handled stops mouse presses and moves at the
		/// overlay.
		/// </summary>
		private void ContentOverlay_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			e.Handled = true;
		}
		private void ContentOverlay_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
			e.Handled = true;
		}

		/// <summary>
		/// Returns false and sets _TransitionFailed when the template root is not known yet, so the
		/// transition can be replayed once it is.
		/// </summary>
		private bool DoTransition() {
			if (_TemplateRoot == null) {
				_TransitionFailed = true;
				return false;
			}
			_TemplateRoot.RaiseEvent(new RoutedEventArgs(TransitionEvent, this));
			// Direct events reach only the element they are raised on, so handlers on the control
			// hear of the transition too.
			RaiseEvent(new RoutedEventArgs(TransitionEvent, this));
			_TransitionFailed = false;
			return true;
		}

		private static void OnTransitionRunningChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TabControl control = (TabControl)sender;
			// Ignores notifications where the value did not actually change.
			if ((bool)e.OldValue == (bool)e.NewValue)
				return;
			control.TransitionRunningChanged((bool)e.NewValue);
		}
		private void TransitionRunningChanged(bool running) {
			if (!running) {
				LastContent = null;
				if (_SingleLastTab != null) {
					_RemoveTab(_SingleLastTab);
					_SingleLastTab = null;
				}
			}
			OnTransitionRunningChanged(running);
		}
		/// <summary>
		/// The base version raises TransitionStarted for true and TransitionComplete for false; an
		/// override that does not call it suppresses those events.
		/// </summary>
		public virtual void OnTransitionRunningChanged(bool running) {
			if (running)
				RaiseEvent(new RoutedEventArgs(TransitionStartedEvent, this));
			else
				RaiseEvent(new RoutedEventArgs(TransitionCompleteEvent, this));
		}

		private static void OnTransitionPercentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TabControl control = (TabControl)sender;
			if ((double)e.OldValue == (double)e.NewValue)
				return;
			control.TransitionPercentChanged((double)e.NewValue);
		}
		private void TransitionPercentChanged(double percent) {
			OnTransitionPercentChanged(percent);
		}
		/// <summary>
		/// Hook for subclasses, with no base behaviour.
		/// </summary>
		public virtual void OnTransitionPercentChanged(double percent) { }

		protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e) {
			// SelectionChanged bubbles up from selectors inside tab content, such as a ListBox;
			// only this control's own changes start a transition.
			if (e.Source != this) {
				base.OnSelectionChanged(e);
				return;
			}

			UIElement old = (e.RemovedItems.Count > 0) ? e.RemovedItems[0] as UIElement : null,
				@new = (e.AddedItems.Count > 0) ? e.AddedItems[0] as UIElement : null;

			// Old tab at TabX 0, TabY 0 and new tab at TabX 2, TabY 1 give Diff (2, 1).
			if ((old == null) || (@new == null) || (old == @new))
				Diff = new Vector(0, 0);
			else
				Diff = new Vector(GetTabX(@new) - GetTabX(old), GetTabY(@new) - GetTabY(old));

			// Items may be TabItems or UIElements added directly; for a TabItem, its content is
			// used, and content that is not a UIElement gives null.
			UIElement oldContent = (old is System.Windows.Controls.TabItem) ? (old as System.Windows.Controls.TabItem).Content as UIElement : old;
			UIElement newContent = (@new is System.Windows.Controls.TabItem) ? (@new as System.Windows.Controls.TabItem).Content as UIElement : @new;

			System.Windows.Controls.ContentPresenter cp = _SelectedContentHost;
			
			if (cp != null) {
				if (oldContent != null) 
				{
					// A WPF element can have only one visual parent, so the old content is taken
					// out of the presenter before the template hosts it as LastContent.
					if(cp.Content == oldContent)
						cp.Content = null;
				}
				else if (cp.Content != null) 
				{
					// If the old content was null, that means we're trying to show old content that
					//  doesn't exist anymore. In that case, create a visually similar object to show.

					if (((old is System.Windows.Controls.TabItem) ? (old as System.Windows.Controls.TabItem).Content != null : old != null) &&
						(cp.ActualWidth >= 10) && (cp.ActualHeight >= 10))
					{
						// The screen DPI values are read through reflection from non-public
						// SystemParameters properties.
						PropertyInfo dpix = typeof(SystemParameters).GetProperty("DpiX",
							BindingFlags.NonPublic | BindingFlags.Static);
						PropertyInfo dpi = typeof(SystemParameters).GetProperty("Dpi",
							BindingFlags.NonPublic | BindingFlags.Static);
						int DpiX = (int)dpix.GetValue(null, null);
						int Dpi = (int)dpi.GetValue(null, null);

						if ((DpiX >= 10) && (Dpi >= 10))
						{
							// Half the pixels at half the DPI cover the same area at lower
							// resolution: a 400 by 300 presenter at 96 DPI becomes a 200 by 150
							// bitmap at 48 DPI.
							RenderTargetBitmap rtb = new RenderTargetBitmap((int)System.Math.Ceiling(cp.ActualWidth) >> 1,
								(int)System.Math.Ceiling(cp.ActualHeight) >> 1, DpiX >> 1, Dpi >> 1,
								PixelFormats.Default);
							rtb.Render(cp);

							ImageBrush ib = new ImageBrush(rtb);
							ib.TileMode = TileMode.None;
							// A rectangle filled with the snapshot, at the presenter's full size,
							// stands in for the old content.
							oldContent = new Rectangle() {
								Width = cp.ActualWidth,
								Height = cp.ActualHeight,
								Fill = ib
							};
						}
					}
				}
			}

			// LastContent is set before DoTransition so Transition handlers already see it.
			LastContent = oldContent;

			DoTransition();

			// The presenter is filled only once it has been emptied, so the new content is not
			// placed while the old one still occupies it.
			if (cp != null && cp.Content == null) {
				cp.Content = newContent;
			}

			base.OnSelectionChanged(e);
		}

		private static void OnSingleContentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			(sender as TabControl)?._SingleContentChanged(e.NewValue as ITabContent, e.OldValue as ITabContent);
		}
		/// <summary>
		/// Only one previous tab is kept: if C follows B and B followed A, A's tab is removed, B's
		/// becomes the last tab, and a new tab for C is added and selected.
		/// </summary>
		private void _SingleContentChanged(ITabContent content, ITabContent oldcontent) {
			if (content == oldcontent)
				return;

			if (_SingleLastTab != null) {
				_RemoveTab(_SingleLastTab);
				_SingleLastTab = null;
			}
			_SingleLastTab = _SingleCurrentTab;


			// Null content, or no main window, leaves no current tab, and the selection is cleared
			// below.
			if (content == null || Application.Current.MainWindow == null) {
				_SingleCurrentTab = null;
				// The main window might have been destroyed -- if this is the case,
				//  destroy the tab as soon as possible.
				if (Application.Current.MainWindow == null && _SingleLastTab != null) {
					_RemoveTab(_SingleLastTab);
					_SingleLastTab = null;
				}

			} else {
				System.Windows.Controls.TabItem tab = _SingleCurrentTab = new System.Windows.Controls.TabItem();
				tab.Header = content.TabLabel;

				TabLocation loc = content.TabLocation;
				if (loc != null) {
					SetTabX(tab, loc.X);
					SetTabY(tab, loc.Y);
				}

				Items.Add(tab);

				tab.Content = content;
			}

			// Selecting the new tab runs OnSelectionChanged, which starts the transition away from
			// the previous tab.
			SelectedItem = _SingleCurrentTab;
		}

		/// <summary>
		/// Clearing Content and Header drops the tab's references to the content and its label.
		/// </summary>
		private void _RemoveTab(System.Windows.Controls.TabItem tab) {
			if (tab == null)
				return;
			tab.Content = null;
			this.Items.Remove(tab);
			tab.Header = null;
		}

		/// <summary>
		/// Removes both single-content tabs but leaves SingleContent set; the next Loaded rebuilds
		/// its tab.
		/// </summary>
		public void Cleanup() {
			if (_SingleLastTab != null) {
				_RemoveTab(_SingleLastTab);
				_SingleLastTab = null;
			}
			if (_SingleCurrentTab != null) {
				_RemoveTab(_SingleCurrentTab);
				_SingleCurrentTab = null;
			}
		}

	}
}
