/*
 * Implements one row of a FormControl as a ListBoxItem whose dependency properties are mostly
 * computed by one-way bindings rather than set by hand. The constructors call _Init, which wires
 * layout flags, styles, focus and navigation values from the item's own flags, from
 * FormControl-defined values read on the item, and from the nearest FormControl ancestor.
 * OnApplyTemplate then finds the content element once and calls _Link, which rebinds Label, Info,
 * IsShown and related values so they also read that element. Changes to IsShown, ShowDelay or
 * HideDelay go through _UpdateIsShownDelayed, which copies IsShown into IsShownDelayed either at
 * once or from a DispatcherTimer. IsItemOver and IsInfoOver are set from outside and toggle
 * IsInfoShown when IsAutoInfo is true.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// The template should name a ContentPresenter PART_ContentPresenter; OnApplyTemplate searches
    /// it when Content is not itself a UIElement.
    /// </summary>
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    public class FormControlItem : ListBoxItem
    {
        /// <summary>
        /// Header flag set from outside; _Init negates it into IsLabelled, IsThinSpace,
        /// IsChildFocused and IsNavigable, and uses it as the selector input for ContentStyle.
        /// </summary>
        public static DependencyProperty IsHeaderProperty = DependencyProperty.Register(
            "IsHeader", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Negated into IsLabelled, IsThinSpace, IsChildFocused and IsNavigable, and passed
        /// unchanged to the alignment converter.
        /// </summary>
        public static DependencyProperty IsSeparatorProperty = DependencyProperty.Register(
            "IsSeparator", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Only item-level input that chooses between the form's SeparatorStyle and SpacerStyle for
        /// this item's SeparatorStyle.
        /// </summary>
        public static DependencyProperty IsSpacerProperty = DependencyProperty.Register(
            "IsSpacer", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Has only a CLR getter and gets its value from the binding set in _Init. As with the
        /// other computed properties, a SetValue on the public field would replace that binding
        /// with a local value.
        /// </summary>
        public static DependencyProperty SeparatorStyleProperty = DependencyProperty.Register(
            "SeparatorStyle", typeof(Style), typeof(FormControlItem),
            new FrameworkPropertyMetadata((Style)null));

        /// <summary>
        /// Negated into IsLabelled and passed unchanged to the alignment converter.
        /// </summary>
        public static DependencyProperty IsFilledProperty = DependencyProperty.Register(
            "IsFilled", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Computed from IsHeader, IsSeparator and IsFilled, each through _NotConverter, plus Label
        /// through _ValidConverter, all merged by _AndConverter. IsThinLabel and IsWideLabel read
        /// it in turn.
        /// </summary>
        public static DependencyProperty IsLabelledProperty = DependencyProperty.Register(
            "IsLabelled", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        public static DependencyProperty IsThinLabelProperty = DependencyProperty.Register(
            "IsThinLabel", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Uses the same two form flags as IsThinLabel but checks only the header and separator
        /// flags, not IsFilled or Label.
        /// </summary>
        public static DependencyProperty IsThinSpaceProperty = DependencyProperty.Register(
            "IsThinSpace", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Combines IsLabelled with the form's IsThin through _NotConverter, where IsThinLabel uses
        /// IsThin unchanged together with IsShowThinLabels.
        /// </summary>
        public static DependencyProperty IsWideLabelProperty = DependencyProperty.Register(
            "IsWideLabel", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Common holds only until the _AlignmentConverter binding over IsSeparator, IsFilled and
        /// IsStretch delivers a value.
        /// </summary>
        public static DependencyProperty ItemAlignmentProperty = DependencyProperty.Register(
            "ItemAlignment", typeof(FormControlItemAlignment), typeof(FormControlItem),
            new FrameworkPropertyMetadata(FormControlItemAlignment.Common));

        public static DependencyProperty ContentStyleProperty = DependencyProperty.Register(
            "ContentStyle", typeof(Style), typeof(FormControlItem),
            new FrameworkPropertyMetadata((Style)null));

        /// <summary>
        /// The source of Label and Info depends on IsGenerated and on whether _Link has run.
        /// </summary>
        public static DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(FormControlItem),
            new FrameworkPropertyMetadata((string)null));

        public static DependencyProperty InfoProperty = DependencyProperty.Register(
            "Info", typeof(string), typeof(FormControlItem),
            new FrameworkPropertyMetadata((string)null));

        /// <summary>
        /// Defaults to true, matching the default of IsShownDelayed, and every change is forwarded
        /// to _UpdateIsShownDelayed.
        /// </summary>
        public static DependencyProperty IsShownProperty = DependencyProperty.Register(
            "IsShown", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnIsShownChanged)));

        /// <summary>
        /// Trails IsShown by ShowDelay or HideDelay. Only _Init and _UpdateIsShownDelayed write it,
        /// through the private setter.
        /// </summary>
        public static DependencyProperty IsShownDelayedProperty = DependencyProperty.Register(
            "IsShownDelayed", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Milliseconds, turned into the timer interval by TimeSpan.FromMilliseconds; zero or less
        /// means no wait. ShowDelay applies when IsShown becomes true, HideDelay when it becomes
        /// false.
        /// </summary>
        public static DependencyProperty ShowDelayProperty = DependencyProperty.Register(
            "ShowDelay", typeof(int), typeof(FormControlItem),
            new FrameworkPropertyMetadata(0, new PropertyChangedCallback(OnShowHideDelayChanged)));

        public static DependencyProperty HideDelayProperty = DependencyProperty.Register(
            "HideDelay", typeof(int), typeof(FormControlItem),
            new FrameworkPropertyMetadata(0, new PropertyChangedCallback(OnShowHideDelayChanged)));

        /// <summary>
        /// Written by _SetAutoInfoShown when auto info is on, and also open to outside setters.
        /// </summary>
        public static DependencyProperty IsInfoShownProperty = DependencyProperty.Register(
            "IsInfoShown", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// This class never writes IsItemOver or IsInfoOver; outside code sets them, and their
        /// callbacks turn changes into IsInfoShown updates.
        /// </summary>
        public static DependencyProperty IsItemOverProperty =  DependencyProperty.Register(
            "IsItemOver", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool), new PropertyChangedCallback(OnIsItemOverChanged)));

        public static DependencyProperty IsInfoOverProperty = DependencyProperty.Register(
            "IsInfoOver", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool), new PropertyChangedCallback(OnIsInfoOverChanged)));

        /// <summary>
        /// Combines the ancestor form's IsAutoInfo with Info through _ValidConverter; while false,
        /// _SetAutoInfoShown leaves IsInfoShown alone.
        /// </summary>
        public static DependencyProperty IsAutoInfoProperty = DependencyProperty.Register(
            "IsAutoInfo", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        public static DependencyProperty IsStretchProperty = DependencyProperty.Register(
            "IsStretch", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Inputs are the negated header and separator flags, IsKeyboardFocusWithin, and
        /// IsKeyboardFocused through _NotConverter, merged by _AndConverter.
        /// </summary>
        public static DependencyProperty IsChildFocusedProperty = DependencyProperty.Register(
            "IsChildFocused", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Form-level flags copied by single bindings from the nearest FormControl. They are kept
        /// apart from the item's own settable IsHighlightEnabled and IsFocusedEnabled.
        /// </summary>
        public static DependencyProperty IsFormHighlightEnabledProperty = DependencyProperty.Register(
            "IsFormHighlightEnabled", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        public static DependencyProperty IsHighlightEnabledProperty = DependencyProperty.Register(
            "IsHighlightEnabled", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        public static DependencyProperty IsFormFocusedEnabledProperty = DependencyProperty.Register(
            "IsFormFocusedEnabled", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        public static DependencyProperty IsFocusedEnabledProperty = DependencyProperty.Register(
            "IsFocusedEnabled", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Built from the negated header and separator flags and IsShown, so it follows IsShown and
        /// not the delayed value.
        /// </summary>
        public static DependencyProperty IsNavigableProperty = DependencyProperty.Register(
            "IsNavigable", typeof(bool), typeof(FormControlItem),
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// One instance of each converter is shared by every FormControlItem and by all bindings
        /// built in _Init and _Link.
        /// </summary>
        private static IValueConverter _NotConverter = new NotConverter();
        private static IValueConverter _ValidConverter = new IsNotEmptyConverter();
        private static IMultiValueConverter _AndConverter = new AndConverter();
        private static IMultiValueConverter _OrConverter = new OrConverter();
        private static IMultiValueConverter _FirstValidConverter = new FirstValidConverter();
        private static IMultiValueConverter _SelectorConverter = new SelectorConverter();
        private static IMultiValueConverter _AlignmentConverter = new FormControlItemAlignmentConverter();

        /// <summary>
        /// _SelfSource reads from the item itself. _FormSource walks up to the first FormControl
        /// ancestor, so form-dependent values have no source while the item sits outside one.
        /// </summary>
        private static RelativeSource _SelfSource = new RelativeSource(RelativeSourceMode.Self);
        private static RelativeSource _FormSource =
            new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FormControl), 1);

        public bool IsHeader
        {
            get { return (bool) GetValue(IsHeaderProperty); }
            set { SetValue(IsHeaderProperty, value); }
        }

        public bool IsSeparator
        {
            get { return (bool) GetValue(IsSeparatorProperty); }
            set { SetValue(IsSeparatorProperty, value); }
        }

        public bool IsSpacer
        {
            get { return (bool) GetValue(IsSpacerProperty); }
            set { SetValue(IsSpacerProperty, value); }
        }

        public Style SeparatorStyle
        {
            get { return (Style)GetValue(SeparatorStyleProperty); }
        }

        public bool IsFilled
        {
            get { return (bool) GetValue(IsFilledProperty); }
            set { SetValue(IsFilledProperty, value); }
        }

        /// <summary>
        /// Fixed by the constructor before _Init runs. When true, _Init skips the item-level
        /// bindings, and the six per-item values come only from the content element in _Link.
        /// </summary>
        public bool IsGenerated
        {
            get;
        }

        public bool IsLabelled
        {
            get { return (bool) GetValue(IsLabelledProperty); }
        }

        public bool IsThinLabel
        {
            get { return (bool) GetValue(IsThinLabelProperty); }
        }

        public bool IsThinSpace
        {
            get { return (bool) GetValue(IsThinSpaceProperty); }
        }

        public bool IsWideLabel
        {
            get { return (bool) GetValue(IsWideLabelProperty); }
        }

        public FormControlItemAlignment ItemAlignment
        {
            get { return (FormControlItemAlignment) GetValue(ItemAlignmentProperty); }
        }

        public Style ContentStyle
        {
            get { return (Style) GetValue(ContentStyleProperty); }
        }

        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
        }

        public string Info
        {
            get { return (string) GetValue(InfoProperty); }
        }

        public bool IsShown
        {
            get { return (bool) GetValue(IsShownProperty); }
        }

        static private void OnIsShownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FormControlItem item = (FormControlItem)sender;

            if ((bool)e.OldValue == (bool)e.NewValue)
                return;

            item._UpdateIsShownDelayed((bool)e.NewValue);
        }

        public bool IsShownDelayed
        {
            get { return (bool) GetValue(IsShownDelayedProperty); }
            private set { SetValue(IsShownDelayedProperty, value); }
        }

        public int ShowDelay
        {
            get { return (int) GetValue(ShowDelayProperty); }
        }

        public int HideDelay
        {
            get { return (int) GetValue(HideDelayProperty); }
        }

        /// <summary>
        /// Re-runs the update with the unchanged IsShown. A delay set to zero applies the current
        /// state at once and makes any pending timer stale. A positive delay schedules one more
        /// timer, and a pending timer keeps its old interval. Only the latest scheduled timer
        /// applies; earlier pending ones are dropped.
        /// </summary>
        static private void OnShowHideDelayChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FormControlItem item = (FormControlItem)sender;

            if ((int)e.OldValue == (int)e.NewValue)
                return;

            item._UpdateIsShownDelayed(item.IsShown);
        }

        public bool IsInfoShown
        {
            get { return (bool) GetValue(IsInfoShownProperty); }
            set { SetValue(IsInfoShownProperty, value); }
        }

        public bool IsItemOver
        {
            get { return (bool) GetValue(IsItemOverProperty); }
            set { SetValue(IsItemOverProperty, value); }
        }

        /// <summary>
        /// Only a change to false acts, asking _SetAutoInfoShown to hide the info; a change to true
        /// does nothing here.
        /// </summary>
        static private void OnIsItemOverChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FormControlItem item = (FormControlItem)sender;
            
            if ((bool)e.OldValue == (bool)e.NewValue)
                return;

            if (!(bool)e.NewValue)
            {
                item._SetAutoInfoShown(false);
            }
        }

        public bool IsInfoOver
        {
            get { return (bool) GetValue(IsInfoOverProperty); }
            set{ SetValue(IsInfoOverProperty, value); }
        }

        /// <summary>
        /// Only a change to true acts. Example with IsAutoInfo true: IsInfoOver turning true sets
        /// IsInfoShown true, and it stays true after IsInfoOver drops until IsItemOver turns false.
        /// </summary>
        static private void OnIsInfoOverChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FormControlItem item = (FormControlItem)sender;

            if ((bool)e.OldValue == (bool)e.NewValue)
                return;

            if ((bool)e.NewValue)
            {
                item._SetAutoInfoShown(true);
            }
        }

        public bool IsAutoInfo
        {
            get { return (bool) GetValue(IsAutoInfoProperty); }
        }

        public bool IsStretch
        {
            get { return (bool) GetValue(IsStretchProperty); }
        }

        public bool IsChildFocused
        {
            get { return (bool) GetValue(IsChildFocusedProperty); }
        }

        public bool IsFormHighlightEnabled
        {
            get { return (bool) GetValue(IsFormHighlightEnabledProperty); }
        }

        public bool IsHighlightEnabled
        {
            get { return (bool)GetValue(IsHighlightEnabledProperty); }
            set { SetValue(IsHighlightEnabledProperty, value); }
        }

        public bool IsFormFocusedEnabled
        {
            get { return (bool) GetValue(IsFormFocusedEnabledProperty); }
        }

        public bool IsFocusedEnabled
        {
            get { return (bool)GetValue(IsFocusedEnabledProperty); }
            set { SetValue(IsFocusedEnabledProperty, value); }
        }

        public bool IsNavigable
        {
            get { return (bool) GetValue(IsNavigableProperty); }
        }

        /// <summary>
        /// Points DefaultStyleKey at this type so a theme style keyed to FormControlItem applies
        /// instead of the ListBoxItem style.
        /// </summary>
        static FormControlItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FormControlItem),
                    new FrameworkPropertyMetadata(typeof(FormControlItem)));
        }
        
        /// <summary>
        /// Both constructors set IsGenerated before _Init, because _Init reads it to choose which
        /// bindings to create.
        /// </summary>
        public FormControlItem()
        {
            IsGenerated = false;
            _Init();
        }

        public FormControlItem(bool isGenerated)
        {
            IsGenerated = isGenerated;
            _Init();
        }

        /// <summary>
        /// Builds a OneWay binding whose path is the given DependencyProperty. A RelativeSource
        /// goes to RelativeSource, any other non-null src (the content element in _Link) becomes
        /// Source, and null leaves both unset. Converter and FallbackValue are set only when
        /// non-null, so a null fallback cannot be requested.
        /// </summary>
        private Binding _CreateBinding(object src, DependencyProperty property, IValueConverter converter = null,
                                            object fallback = null)
        {
            Binding result = new Binding();

            if (src != null)
            {
                if (src is RelativeSource)
                {
                    result.RelativeSource = src as RelativeSource;
                }
                else
                {
                    result.Source = src;
                }
            }

            result.Path = new PropertyPath(property);
            result.NotifyOnSourceUpdated = true;
            result.Mode = BindingMode.OneWay;

            if (converter != null)
            {
                result.Converter = converter;
            }

            if (fallback != null)
            {
                result.FallbackValue = fallback;
            }

            return result;
        }

        /// <summary>
        /// Wraps up to five child bindings and skips null slots. Kept children stay in argument
        /// order, and the converter receives their values in that order, so swapping arguments
        /// changes, for example, which style _SelectorConverter sees in which position.
        /// </summary>
        private MultiBinding _CreateMultiBinding(IMultiValueConverter converter = null,
                                            BindingBase s1 = null, BindingBase s2 = null,
                                            BindingBase s3 = null, BindingBase s4 = null,
                                            BindingBase s5 = null)
        {
            MultiBinding result = new MultiBinding();

            if (s1 != null)
                result.Bindings.Add(s1);

            if (s2 != null)
                result.Bindings.Add(s2);

            if (s3 != null)
                result.Bindings.Add(s3);

            if (s4 != null)
                result.Bindings.Add(s4);

            if (s5 != null)
                result.Bindings.Add(s5);

            result.NotifyOnSourceUpdated = true;
            result.Mode = BindingMode.OneWay;

            if (converter != null)
            {
                result.Converter = converter;
            }

            return result;
        }

        private void _Init()
        {
            // Runs before any binding reaches IsShown, so IsShownDelayed starts equal to it. The
            // first later IsShown change applies at once because _isShownDelayedUsed is still
            // false.
            IsShownDelayed = IsShown;

            this.SetBinding(IsLabelledProperty, _CreateMultiBinding(_AndConverter,
                _CreateBinding(_SelfSource, IsHeaderProperty, _NotConverter),
                _CreateBinding(_SelfSource, IsSeparatorProperty, _NotConverter),
                _CreateBinding(_SelfSource, IsFilledProperty, _NotConverter),
                _CreateBinding(_SelfSource, LabelProperty, _ValidConverter)));

            // Reads IsLabelled from this same item, so IsThinLabel and IsWideLabel update whenever
            // that computed value changes.
            this.SetBinding(IsThinLabelProperty, _CreateMultiBinding(_AndConverter,
                _CreateBinding(_SelfSource, IsLabelledProperty),
                _CreateBinding(_FormSource, FormControl.IsShowThinLabelsProperty),
                _CreateBinding(_FormSource, FormControl.IsThinProperty)));

            this.SetBinding(IsThinSpaceProperty, _CreateMultiBinding(_AndConverter,
                _CreateBinding(_SelfSource, IsHeaderProperty, _NotConverter),
                _CreateBinding(_SelfSource, IsSeparatorProperty, _NotConverter),
                _CreateBinding(_FormSource, FormControl.IsShowThinLabelsProperty),
                _CreateBinding(_FormSource, FormControl.IsThinProperty)));

            this.SetBinding(IsWideLabelProperty, _CreateMultiBinding(_AndConverter,
                _CreateBinding(_SelfSource, IsLabelledProperty),
                _CreateBinding(_FormSource, FormControl.IsThinProperty, _NotConverter)));

            this.SetBinding(ItemAlignmentProperty, _CreateMultiBinding(_AlignmentConverter,
                _CreateBinding(_SelfSource, IsSeparatorProperty),
                _CreateBinding(_SelfSource, IsFilledProperty),
                _CreateBinding(_SelfSource, IsStretchProperty)));

            // In both style bindings the flag comes first, followed by the two form styles in a
            // fixed order.
            this.SetBinding(ContentStyleProperty, _CreateMultiBinding(_SelectorConverter,
                _CreateBinding(_SelfSource, IsHeaderProperty),
                _CreateBinding(_FormSource, FormControl.ContentStyleProperty),
                _CreateBinding(_FormSource, FormControl.HeaderStyleProperty)));

            this.SetBinding(SeparatorStyleProperty, _CreateMultiBinding(_SelectorConverter,
                _CreateBinding(_SelfSource, IsSpacerProperty),
                _CreateBinding(_FormSource, FormControl.SeparatorStyleProperty),
                _CreateBinding(_FormSource, FormControl.SpacerStyleProperty)));

            this.SetBinding(IsChildFocusedProperty, _CreateMultiBinding(_AndConverter,
                _CreateBinding(_SelfSource, IsHeaderProperty, _NotConverter),
                _CreateBinding(_SelfSource, IsSeparatorProperty, _NotConverter),
                _CreateBinding(_SelfSource, IsKeyboardFocusWithinProperty),
                _CreateBinding(_SelfSource, IsKeyboardFocusedProperty, _NotConverter)));

            this.SetBinding(IsAutoInfoProperty, _CreateMultiBinding(_AndConverter,
                _CreateBinding(_FormSource, FormControl.IsAutoInfoProperty),
                _CreateBinding(_SelfSource, InfoProperty, _ValidConverter)));

            this.SetBinding(IsFormHighlightEnabledProperty, _CreateBinding(_FormSource, FormControl.IsHighlightEnabledProperty));
            this.SetBinding(IsFormFocusedEnabledProperty, _CreateBinding(_FormSource, FormControl.IsFocusedEnabledProperty));

            this.SetBinding(IsNavigableProperty, _CreateMultiBinding(_AndConverter,
                _CreateBinding(_SelfSource, IsHeaderProperty, _NotConverter),
                _CreateBinding(_SelfSource, IsSeparatorProperty, _NotConverter),
                _CreateBinding(_SelfSource, IsShownProperty)));

            // Non-generated items first read Label, Info, IsShown, ShowDelay, HideDelay and
            // IsStretch from the FormControl properties as set on the item itself. These bindings
            // hold until _Link replaces the first four.
            if (!IsGenerated)
            {
                this.SetBinding(LabelProperty, _CreateBinding(_SelfSource, FormControl.LabelProperty));
                this.SetBinding(InfoProperty, _CreateBinding(_SelfSource, FormControl.InfoProperty));
                this.SetBinding(IsShownProperty, _CreateBinding(_SelfSource, FormControl.IsShownProperty));
                this.SetBinding(ShowDelayProperty, _CreateBinding(_SelfSource, FormControl.ShowDelayProperty));
                this.SetBinding(HideDelayProperty, _CreateBinding(_SelfSource, FormControl.HideDelayProperty));
                this.SetBinding(IsStretchProperty, _CreateBinding(_SelfSource, FormControl.IsStretchProperty));
            }
        }

        /// <summary>
        /// _linked limits _Link to one successful run per item. _isShownDelayedUsed stays false
        /// until the first _UpdateIsShownDelayed call, which then skips the timer.
        /// </summary>
        private bool _linked = false;
        /// <summary>
        /// Every applied or scheduled update increments the counter. A timer applies its value only if the
        /// counter still equals the value it captured when scheduled.
        /// </summary>
        private bool _isShownDelayedUsed = false;
        private int _isShownDelayedChange = 0;

        /// <summary>
        /// Looks for the element whose FormControl values the row should also read; once linked,
        /// later template applications return at once.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_linked)
            {
                return;
            }

            // A UIElement placed directly as Content is used as it is.
            UIElement element = Content as UIElement;

            if (element != null)
            {
                _Link(element);

                return;
            }
            
            // Otherwise the element is the presenter's first visual child, such as the root a
            // DataTemplate produced for a data item.
            ContentPresenter presenter = Template.FindName("PART_ContentPresenter", this) as ContentPresenter;

            if (presenter == null)
                return;

            // ApplyTemplate builds the presenter's visual child now so GetChild can find it. If
            // any step fails, the item stays unlinked and the search runs again at the next
            // OnApplyTemplate.
            presenter.ApplyTemplate();

            if (VisualTreeHelper.GetChildrenCount(presenter) < 1)
                return;
            
            element = VisualTreeHelper.GetChild(presenter, 0) as UIElement;

            if (element == null)
                return;

            _Link(element);
        }

        /// <summary>
        /// SetBinding on a property that already has a binding replaces it, so the bindings from
        /// _Init for these properties are swapped out here.
        /// </summary>
        private void _Link(UIElement element)
        {
            if (element == null)
            {
                return;
            }

            if (_linked)
            {
                return;
            }

            // Label and Info go through _FirstValidConverter with the element's value first and
            // the item's second. IsShown uses _AndConverter and IsStretch uses _OrConverter.
            // ShowDelay and HideDelay keep their _Init bindings to the item.
            if (!IsGenerated)
            {
                this.SetBinding(LabelProperty, _CreateMultiBinding(_FirstValidConverter,
                        _CreateBinding(element, FormControl.LabelProperty),
                        _CreateBinding(_SelfSource, FormControl.LabelProperty)));

                this.SetBinding(InfoProperty, _CreateMultiBinding(_FirstValidConverter,
                        _CreateBinding(element, FormControl.InfoProperty),
                        _CreateBinding(_SelfSource, FormControl.InfoProperty)));

                this.SetBinding(IsShownProperty, _CreateMultiBinding(_AndConverter,
                        _CreateBinding(element, FormControl.IsShownProperty),
                        _CreateBinding(_SelfSource, FormControl.IsShownProperty)));

                this.SetBinding(IsStretchProperty, _CreateMultiBinding(_OrConverter,
                        _CreateBinding(element, FormControl.IsStretchProperty),
                        _CreateBinding(_SelfSource, FormControl.IsStretchProperty)));
            }
            else
            {
                // Generated items read all six values, including both delays, only from the
                // element.
                this.SetBinding(LabelProperty, _CreateBinding(element, FormControl.LabelProperty));
                this.SetBinding(InfoProperty, _CreateBinding(element, FormControl.InfoProperty));
                this.SetBinding(IsShownProperty, _CreateBinding(element, FormControl.IsShownProperty));
                this.SetBinding(ShowDelayProperty, _CreateBinding(element, FormControl.ShowDelayProperty));
                this.SetBinding(HideDelayProperty, _CreateBinding(element, FormControl.HideDelayProperty));
                this.SetBinding(IsStretchProperty, _CreateBinding(element, FormControl.IsStretchProperty));
            }

            // Set only after all bindings exist, so any later call returns early.
            _linked = true;
        }

        /// <summary>
        /// Does nothing unless IsAutoInfo is true, and otherwise writes IsInfoShown only when the
        /// value differs.
        /// </summary>
        protected void _SetAutoInfoShown(bool shown)
        {
            if (!IsAutoInfo)
                return;

            if (shown == IsInfoShown)
                return;

            IsInfoShown = shown;
        }
        
        /// <summary>
        /// Called for IsShown changes with the new value, and for delay changes with the current
        /// IsShown.
        /// </summary>
        private void _UpdateIsShownDelayed(bool show)
        {
            // The direction picks the delay. Example: with HideDelay 300 and ShowDelay 0, hiding
            // waits 300 ms and showing is immediate.
            int delay = show ? ShowDelay : HideDelay;

            // The immediate path also covers the very first call: with HideDelay 500, the first
            // change of IsShown to false still sets IsShownDelayed at once. Raising the counter
            // here voids any timer still pending.
            if ((delay <= 0) || (! _isShownDelayedUsed))
            {
                _isShownDelayedUsed = true;
                _isShownDelayedChange++;
                IsShownDelayed = show;

                return;
            }

            // Example: hide with HideDelay 500 at t=0, then show with ShowDelay 200 at t=100. The
            // hide moves the counter from 0 to 1 and the show to 2. The show tick at 300 ms shows
            // the row. The hide tick at 500 ms captured 1, so it is dropped.
            int change = ++_isShownDelayedChange;

            // A DispatcherTimer ticks on the dispatcher of the thread that created it, so the
            // delayed write happens on that same thread.
            DispatcherTimer timer = new DispatcherTimer();

            timer.Tick += (sender, e) =>
            {
                // Stopping in the first tick makes the timer fire once. The closure over change
                // and show ties this tick to the request that scheduled it.
                timer.Stop();
                timer = null;

                if (change != _isShownDelayedChange)
                    return;

                _isShownDelayedChange++;

                IsShownDelayed = show;
            };

            timer.Interval = TimeSpan.FromMilliseconds((double)delay);
            timer.Start();
        }
    }
}
