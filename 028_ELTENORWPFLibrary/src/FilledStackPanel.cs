/*
 * A Grid that places its children in a single column (Vertical, the default) or a single row, and
 * sizes each slot from the child's attached Length and MinLength. _updateLayout rebuilds every row
 * and column definition and assigns each child its cell whenever the visual children, Orientation
 * or a gap change. A change to one child's Length or MinLength goes through _updateLength instead,
 * which edits only that child's definition. A gap that is not Auto adds an extra row or column of
 * that size between consecutive children.
 */
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary {
    public class FilledStackPanel : Grid {

        #region Properties

        public static readonly DependencyProperty OrientationProperty;
        public static readonly DependencyProperty HorizontalGapProperty;

        public Orientation Orientation {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        /// <summary>
        /// Used only when Orientation is Horizontal. Auto means no gap columns at all rather than
        /// auto-sized ones.
        /// </summary>
        public GridLength HorizontalGap {
            get { return (GridLength)GetValue(HorizontalGapProperty); }
            set { SetValue(HorizontalGapProperty, value); }
        }
        /// <summary>
        /// Used only when Orientation is Vertical. Auto means no gap rows at all.
        /// </summary>
        public GridLength VerticalGap {
            get { return (GridLength)GetValue(VerticalGapProperty); }
            set { SetValue(VerticalGapProperty, value); }
        }

        /// <summary>
        /// Any change to Orientation or to a gap rebuilds the whole layout.
        /// </summary>
        static void OnLayoutChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            (sender as FilledStackPanel)?._updateLayout();
        }

        #endregion

        #region Attached Properties

        public static readonly DependencyProperty LengthProperty;
        public static readonly DependencyProperty MinLengthProperty;

        /// <summary>
        /// Locates the panel with WPFUtils.FindVisualParent from the changed element and updates
        /// only that child's slot; nothing happens if no panel is returned.
        /// </summary>
        static void OnLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            UIElement el = sender as UIElement;
            WPFUtils.FindVisualParent<FilledStackPanel>(el)?._updateLength(el);
        }

        #region Length

        public static readonly DependencyProperty VerticalGapProperty;

        public static void SetLength(UIElement element, GridLength value) {
            element.SetValue(LengthProperty, value);
        }

        public static GridLength GetLength(UIElement element) {
            return (GridLength)element.GetValue(LengthProperty);
        }

        #endregion

        #region MinLength

        public static void SetMinLength(UIElement element, double value) {
            element.SetValue(MinLengthProperty, value);
        }

        public static double GetMinLength(UIElement element) {
            return (double)element.GetValue(MinLengthProperty);
        }

        #endregion

        #endregion

        static FilledStackPanel() {
            OrientationProperty = DependencyProperty.Register("Orientation"
                , typeof(Orientation)
                , typeof(FilledStackPanel)
                , new PropertyMetadata(Orientation.Vertical, OnLayoutChanged));
            HorizontalGapProperty = DependencyProperty.Register("HorizontalGap"
                , typeof(GridLength)
                , typeof(FilledStackPanel)
                , new PropertyMetadata(GridLength.Auto, OnLayoutChanged));
            VerticalGapProperty = DependencyProperty.Register("VerticalGap"
                , typeof(GridLength)
                , typeof(FilledStackPanel)
                , new PropertyMetadata(GridLength.Auto, OnLayoutChanged));

            LengthProperty
                = DependencyProperty.RegisterAttached("Length", typeof(GridLength), typeof(FilledStackPanel)
                , new FrameworkPropertyMetadata(GridLength.Auto, OnLengthChanged));
            MinLengthProperty
                = DependencyProperty.RegisterAttached("MinLength", typeof(double), typeof(FilledStackPanel)
                , new FrameworkPropertyMetadata(0.0, OnLengthChanged));

            // The default style is looked up by the FilledStackPanel key instead of the Grid key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilledStackPanel)
                , new FrameworkPropertyMetadata(typeof(FilledStackPanel)));
        }

        public FilledStackPanel() {
        }

        /// <summary>
        /// Reports the panel's own Orientation as its logical orientation.
        /// </summary>
        protected override Orientation LogicalOrientation {
            get { return Orientation; }
        }

        protected override bool HasLogicalOrientation {
            get { return true; }
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved) {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            _updateLayout();
        }

        /// <summary>
        /// Example, vertical with VerticalGap 10 and three children: child 0 goes in row 0, gap in
        /// row 1, child 1 in row 2, gap in row 3 and child 2 in row 4. Any row or column set on a
        /// child beforehand is overwritten, and the cross coordinate is forced to 0.
        /// </summary>
        void _updateLayout() {
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            bool v_or_h = Orientation == Orientation.Vertical;
            GridLength gap = v_or_h ? VerticalGap : HorizontalGap;
            bool has_gap = !gap.IsAuto;
            int i = 0;
            foreach (object o in Children) {
                UIElement el = o as UIElement;
                if (null != el) {
                    // i counts the definitions created so far, so a gap takes one index and the
                    // following child takes the next.
                    if (has_gap && i > 0) {
                        if (v_or_h) {
                            RowDefinitions.Add(new RowDefinition { Height = gap });
                        } else {
                            ColumnDefinitions.Add(new ColumnDefinition { Width = gap });
                        }
                        ++i;
                    }
                    GridLength l = GetLength(el);
                    double min = GetMinLength(el);
                    if (v_or_h) {
                        RowDefinitions.Add(new RowDefinition { Height = l, MinHeight = min });
                        Grid.SetColumn(el, 0);
                        Grid.SetRow(el, i);
                    } else {
                        ColumnDefinitions.Add(new ColumnDefinition { Width = l, MinWidth = min });
                        Grid.SetRow(el, 0);
                        Grid.SetColumn(el, i);
                    }
                    ++i;
                }
            }
        }

        /// <summary>
        /// Recomputes the index the child would get in _updateLayout, and changes the definition
        /// only when that index matches the child's current row or column and the definition
        /// exists; otherwise nothing changes.
        /// </summary>
        void _updateLength(UIElement fromchild) {
            if (null == fromchild) return;
            bool v_or_h = Orientation == Orientation.Vertical;
            GridLength gap = v_or_h ? VerticalGap : HorizontalGap;
            bool has_gap = !gap.IsAuto;
            GridLength l = GetLength(fromchild);
            double min = GetMinLength(fromchild);
            int index = v_or_h ? Grid.GetRow(fromchild) : Grid.GetColumn(fromchild);
            int i = 0;
            foreach (object o in Children) {
                UIElement el = o as UIElement;
                if (null != el) {
                    // Gap slots are counted exactly as in _updateLayout so that the computed index
                    // lines up with the rebuilt definitions.
                    if (has_gap && i > 0) ++i;
                    if (el == fromchild) {
                        if (i != index) return;
                        if (v_or_h) {
                            if (i >= RowDefinitions.Count) return;
                            RowDefinition r = RowDefinitions[i];
                            r.Height = l;
                            r.MinHeight = min;
                        } else {
                            if (i >= ColumnDefinitions.Count) return;
                            ColumnDefinition r = ColumnDefinitions[i];
                            r.Width = l;
                            r.MinWidth = min;
                        }
                        return;
                    } else {
                        // The walk stops once the preceding children already reach the child's
                        // index, because fromchild cannot lie any further on.
                        if (i >= index) return;
                        ++i;
                    }
                }
            }
        }
    }
}
