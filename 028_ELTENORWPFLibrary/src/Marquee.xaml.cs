/*
 * Gives a user control built from its markup one bindable text property.
 */
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// A line of running text.
    /// </summary>
    public partial class Marquee : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the text defaults to null and no callback runs when it
        /// changes.
        /// </summary>
        public static readonly DependencyProperty MarqueeTextProperty = DependencyProperty.Register("MarqueeText", typeof(string), typeof(Marquee));

        public string MarqueeText
        {
            get { return (string)GetValue(MarqueeTextProperty); }
            set { SetValue(MarqueeTextProperty, value); }
        }

        public Marquee()
        {
            InitializeComponent();
        }
    }
}
