/*
 * Extends the WPF list box with two properties. Edge is a thickness, and changing it re-runs
 * layout for the box and its parent. IsScrollSelected is opt-in and scrolls each new selection
 * into view. The default style key is reset to this type, so a style declared for it is used
 * instead of the base list box style.
 */
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{
	public class ListBox : System.Windows.Controls.ListBox
	{
		public static DependencyProperty EdgeProperty;
		public static DependencyProperty IsScrollSelectedProperty;

		static ListBox()
		{
			EdgeProperty = DependencyProperty.Register("Edge", typeof(Thickness), typeof(ListBox),
				new FrameworkPropertyMetadata(new Thickness(1),
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange));
			IsScrollSelectedProperty = DependencyProperty.Register("IsScrollSelected", typeof(bool), typeof(ListBox),
				new FrameworkPropertyMetadata(false));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ListBox),
				new FrameworkPropertyMetadata(typeof(ListBox)));
		}

		public ListBox()
		{
			SelectionChanged += ListBox_SelectionChanged;
		}

		public Thickness Edge
		{
			get
			{
				return (Thickness)GetValue(EdgeProperty);
			}
			set
			{
				SetValue(EdgeProperty, value);
			}
		}

		public bool IsScrollSelected
		{
			get
			{
				return (bool)GetValue(IsScrollSelectedProperty);
			}
			set
			{
				SetValue(IsScrollSelectedProperty, value);
			}
		}

		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!IsScrollSelected)
				return;
			if (SelectedItem == null)
				return;
			// SelectionChanged bubbles, so selectors nested inside items raise it here too; only
			// this box's own selection is scrolled.
			if (e.OriginalSource != this)
				return;
			ScrollIntoView(SelectedItem);
		}
	}
}
