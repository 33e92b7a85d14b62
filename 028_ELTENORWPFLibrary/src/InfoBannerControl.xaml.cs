/*
 * A WPF user control that shows an info banner built from text, an optional close button and an
 * inline cue word, configured through dependency properties. Its two private click handlers only
 * re-raise clicks as the public InfoTextClick and CloseClick events, with the control as sender,
 * so the hosting code decides what a click does.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ELTENOR.WPFLibrary
{

	public partial class InfoBannerControl : UserControl
	{
		/// <summary>
		/// Registered without metadata, so InfoText is null until a value is set or bound.
		/// </summary>
		public static readonly DependencyProperty InfoTextProperty = DependencyProperty.Register("InfoText", typeof(string), typeof(InfoBannerControl));
		
		public string InfoText
		{
			get { return (string)GetValue(InfoTextProperty); }
			set { SetValue(InfoTextProperty, value); }
		}
		/// <summary>
		/// CloseButtonVisible is the only property here that defaults to true, so callers must set
		/// it to false to turn it off.
		/// </summary>
		public static readonly DependencyProperty CloseButtonVisibleProperty = DependencyProperty.Register("CloseButtonVisible", typeof(bool), typeof(InfoBannerControl), new PropertyMetadata(true));
		/// <summary>
		/// These properties have no metadata, so the cue text, its brushes and its cursor all start
		/// as null.
		/// </summary>
		public static readonly DependencyProperty InlineCueTextProperty = DependencyProperty.Register("InlineCueText", typeof(string), typeof(InfoBannerControl));
		public static readonly DependencyProperty InlineCueForegroundProperty = DependencyProperty.Register("InlineCueForeground", typeof(Brush), typeof(InfoBannerControl));
		public static readonly DependencyProperty InlineCueHoverForegroundProperty = DependencyProperty.Register("InlineCueHoverForeground", typeof(Brush), typeof(InfoBannerControl));
		public static readonly DependencyProperty InlineCuePressedForegroundProperty = DependencyProperty.Register("InlineCuePressedForeground", typeof(Brush), typeof(InfoBannerControl));
		public static readonly DependencyProperty InlineCueCursorProperty = DependencyProperty.Register("InlineCueCursor", typeof(Cursor), typeof(InfoBannerControl));
		/// <summary>
		/// The height the banner's content is laid out at, so that while the banner's own height
		/// is animated the content is uncovered rather than squeezed.
		/// </summary>
		public static readonly DependencyProperty RevealContentProperty = DependencyProperty.Register("RevealContent", typeof(double), typeof(InfoBannerControl), new PropertyMetadata(double.NaN));

		public bool CloseButtonVisible
		{
			// The unboxing cast cannot fail, because the metadata default guarantees a bool is
			// always stored.
			get { return (bool)GetValue(CloseButtonVisibleProperty); }
			set { SetValue(CloseButtonVisibleProperty, value); }
		}
		/// <summary>
		/// A clickable word after the info text, e.g. "Download"; clicking it counts as clicking
		/// the info text.
		/// </summary>
		public string InlineCueText
		{
			get { return (string)GetValue(InlineCueTextProperty); }
			set { SetValue(InlineCueTextProperty, value); }
		}
		public Brush InlineCueForeground
		{
			get { return (Brush)GetValue(InlineCueForegroundProperty); }
			set { SetValue(InlineCueForegroundProperty, value); }
		}
		public Brush InlineCueHoverForeground
		{
			get { return (Brush)GetValue(InlineCueHoverForegroundProperty); }
			set { SetValue(InlineCueHoverForegroundProperty, value); }
		}
		public Brush InlineCuePressedForeground
		{
			get { return (Brush)GetValue(InlineCuePressedForegroundProperty); }
			set { SetValue(InlineCuePressedForegroundProperty, value); }
		}
		public Cursor InlineCueCursor
		{
			get { return (Cursor)GetValue(InlineCueCursorProperty); }
			set { SetValue(InlineCueCursorProperty, value); }
		}
		/// <summary>
		/// The default is double.NaN rather than 0, so code that reads it must test with
		/// double.IsNaN, because NaN never compares equal to itself.
		/// </summary>
		public double RevealContent
		{
			get { return (double)GetValue(RevealContentProperty); }
			set { SetValue(RevealContentProperty, value); }
		}
		public event EventHandler InfoTextClick;
		public event EventHandler CloseClick;

		public InfoBannerControl()
		{
			// InitializeComponent loads the XAML half of this partial class and must run before
			// any named elements are used.
			InitializeComponent();
		}

		private void Info_Click(object sender, RoutedEventArgs e)
		{
			// The RoutedEventArgs is passed through as plain EventArgs, and the null-conditional
			// call skips raising when nothing is subscribed.
			InfoTextClick?.Invoke(this, e);
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			// Only raises the event; it does not hide or remove the banner, which is left to the
			// subscriber.
			CloseClick?.Invoke(this, e);
		}

	}
}
