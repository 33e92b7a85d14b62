/*
 * Declares a ListBox-derived form. Dependency properties carry form-wide flags and styles, and
 * attached properties hold the settings for each row. Two container overrides make every item a
 * FormControlItem row. An item that already is a FormControlItem is placed as it is, and any other
 * item is wrapped in a new one. The static constructor points the default style key at
 * FormControl, so the control's template comes from a style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// A form: a list of rows (FormControlItem), each showing its content beside a label. The
    /// form's flags and styles are read by its rows; the attached Label, Info, IsShown,
    /// ShowDelay, HideDelay and IsStretch are set on a row or on the element it holds. Its rows
    /// are ListBoxItems, so it is a ListBox: a row can be selected (SelectedItem).
    /// </summary>
    public class FormControl : ListBox
    {
        /// <summary>
        /// None of the flags declared here is read inside this class. They only carry values for
        /// styles and rows to bind to, and each defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsShowThinLabelsProperty = DependencyProperty.Register(
            "IsShowThinLabels", typeof(bool), typeof(FormControl), new FrameworkPropertyMetadata(default(bool)));

        public static readonly DependencyProperty IsThinProperty = DependencyProperty.Register(
            "IsThin", typeof(bool), typeof(FormControl), new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// The style properties default to null, so no style is applied through them until one is
        /// set.
        /// </summary>
        public static readonly DependencyProperty ContentStyleProperty = DependencyProperty.Register(
            "ContentStyle", typeof(Style), typeof(FormControl), new FrameworkPropertyMetadata((Style)null));

        public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register(
            "HeaderStyle", typeof(Style), typeof(FormControl), new FrameworkPropertyMetadata((Style)null));

        public static readonly DependencyProperty SeparatorStyleProperty = DependencyProperty.Register(
            "SeparatorStyle", typeof(Style), typeof(FormControl), new FrameworkPropertyMetadata((Style)null));

        public static readonly DependencyProperty SpacerStyleProperty = DependencyProperty.Register(
            "SpacerStyle", typeof(Style), typeof(FormControl), new FrameworkPropertyMetadata((Style)null));

        public static readonly DependencyProperty IsAutoInfoProperty = DependencyProperty.Register(
            "IsAutoInfo", typeof(bool), typeof(FormControl), new FrameworkPropertyMetadata(default(bool)));

        public static readonly DependencyProperty IsHighlightEnabledProperty = DependencyProperty.Register(
            "IsHighlightEnabled", typeof(bool), typeof(FormControl), new FrameworkPropertyMetadata(default(bool)));

        public static readonly DependencyProperty IsFocusedEnabledProperty = DependencyProperty.Register(
            "IsFocusedEnabled", typeof(bool), typeof(FormControl), new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Registered as attached on FormControl but set on any DependencyObject. Label and Info
        /// default to null.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.RegisterAttached(
            "Label", typeof(string), typeof(FormControl), new FrameworkPropertyMetadata((string)null));

        public static readonly DependencyProperty InfoProperty = DependencyProperty.RegisterAttached(
            "Info", typeof(string), typeof(FormControl), new FrameworkPropertyMetadata((string)null));

        /// <summary>
        /// IsShown is the only attached flag that defaults to true, so GetIsShown returns true for
        /// an element that never set it.
        /// </summary>
        public static readonly DependencyProperty IsShownProperty = DependencyProperty.RegisterAttached(
            "IsShown", typeof(bool), typeof(FormControl), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// ShowDelay and HideDelay are ints that default to 0.
        /// </summary>
        public static readonly DependencyProperty ShowDelayProperty = DependencyProperty.RegisterAttached(
            "ShowDelay", typeof(int), typeof(FormControl), new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty HideDelayProperty = DependencyProperty.RegisterAttached(
            "HideDelay", typeof(int), typeof(FormControl), new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty IsStretchProperty = DependencyProperty.RegisterAttached(
            "IsStretch", typeof(bool), typeof(FormControl), new FrameworkPropertyMetadata(default(bool)));

        static FormControl()
        {
            // Without this override the control would keep the ListBox default style key. With it,
            // WPF looks for a style keyed by typeof(FormControl) for the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FormControl),
                    new FrameworkPropertyMetadata(typeof(FormControl)));
        }

        /// <summary>
        /// These CLR wrappers only call GetValue and SetValue. Bindings, styles and XAML set the
        /// dependency property directly and bypass the wrapper, so logic added in a setter here
        /// would not run for them.
        /// </summary>
        public bool IsShowThinLabels
        {
            get { return (bool)GetValue(IsShowThinLabelsProperty); }
            set { SetValue(IsShowThinLabelsProperty, value); }
        }

        public bool IsThin
        {
            get { return (bool)GetValue(IsThinProperty); }
            set { SetValue(IsThinProperty, value); }
        }

        public Style ContentStyle
        {
            get { return (Style)GetValue(ContentStyleProperty); }
            set { SetValue(ContentStyleProperty, value); }
        }

        public Style HeaderStyle
        {
            get { return (Style)GetValue(HeaderStyleProperty); }
            set { SetValue(HeaderStyleProperty, value); }
        }

        public Style SeparatorStyle
        {
            get { return (Style)GetValue(SeparatorStyleProperty); }
            set { SetValue(SeparatorStyleProperty, value); }
        }

        public Style SpacerStyle
        {
            get { return (Style)GetValue(SpacerStyleProperty); }
            set { SetValue(SpacerStyleProperty, value); }
        }

        public bool IsAutoInfo
        {
            get { return (bool)GetValue(IsAutoInfoProperty); }
            set { SetValue(IsAutoInfoProperty, value); }
        }

        public bool IsHighlightEnabled
        {
            get { return (bool)GetValue(IsHighlightEnabledProperty); }
            set { SetValue(IsHighlightEnabledProperty, value); }
        }

        public bool IsFocusedEnabled
        {
            get { return (bool)GetValue(IsFocusedEnabledProperty); }
            set { SetValue(IsFocusedEnabledProperty, value); }
        }

        /// <summary>
        /// The attached accessors read and write through the element's own GetValue and SetValue,
        /// so a null element throws a NullReferenceException.
        /// </summary>
        public static string GetLabel(DependencyObject element) { return (string)element.GetValue(LabelProperty); }
        public static void SetLabel(DependencyObject element, string value) { element.SetValue(LabelProperty, value); }

        public static string GetInfo(DependencyObject element) { return (string)element.GetValue(InfoProperty); }
        public static void SetInfo(DependencyObject element, string value) { element.SetValue(InfoProperty, value); }

        public static bool GetIsShown(DependencyObject element) { return (bool)element.GetValue(IsShownProperty); }
        public static void SetIsShown(DependencyObject element, bool value) { element.SetValue(IsShownProperty, value); }

        public static int GetShowDelay(DependencyObject element) { return (int)element.GetValue(ShowDelayProperty); }
        public static void SetShowDelay(DependencyObject element, int value) { element.SetValue(ShowDelayProperty, value); }

        public static int GetHideDelay(DependencyObject element) { return (int)element.GetValue(HideDelayProperty); }
        public static void SetHideDelay(DependencyObject element, int value) { element.SetValue(HideDelayProperty, value); }

        public static bool GetIsStretch(DependencyObject element) { return (bool)element.GetValue(IsStretchProperty); }
        public static void SetIsStretch(DependencyObject element, bool value) { element.SetValue(IsStretchProperty, value); }

        /// <summary>
        /// Items that are not rows themselves get a generated row, which takes its label and the
        /// rest from the element it shows.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each call creates a fresh FormControlItem with the constructor argument true. Items
            // that are already rows never reach here because of the override below.
            return new FormControlItem(true);
        }

        /// <summary>
        /// Returning true for a FormControlItem stops WPF from wrapping it in a second row. Every
        /// other item is sent to GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is FormControlItem;
        }
    }
}
