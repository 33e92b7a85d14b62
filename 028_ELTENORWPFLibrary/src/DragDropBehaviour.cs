/*
 * Attached properties turn any FrameworkElement into a drag source or a drop target driven by
 * ICommand objects, and two ready-made commands reorder items of an ObservableCollection. Setting
 * DragData or DragCommand hooks mouse handlers that record a press point. A drag then starts
 * through DragDrop.DoDragDrop once the pointer moves past the system drag distance or leaves the
 * element, and IsDragActive flags are raised while it runs. Setting DropCommand hooks the
 * tunnelling and bubbling drag events, which all lead into _Drop; it builds a
 * DropCommandParameter, asks the command whether it accepts, sets the drag effects and executes
 * the command on drop. Two static fields are shared by every element: the pending press point and
 * the element that claimed the current drag during the tunnelling pass.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Drag side of list reordering: it accepts a drag only when the source element's data context
    /// is an item of List, and it makes that item the drag payload with Move as the only effect.
    /// </summary>
    public class ListReorderDragCommand<T> : ICommand where T : class
    {
        public ObservableCollection<T> List { get; private set; }
        public ListReorderDragCommand(ObservableCollection<T> list)
        {
            List = list;
        }

        /// <summary>
        /// Drops the collection reference, so CanExecute returns false afterwards and _DragStart
        /// abandons every drag that uses this command.
        /// </summary>
        public void Unlink()
        {
            List = null;
        }

        #region ICommand Members

        /// <summary>
        /// The accessors are empty, so subscribers are never notified; the behaviour calls
        /// CanExecute again on every drag attempt instead.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            DragCommandParameter p = parameter as DragCommandParameter; if (null==p) return false;
            // Context is the dragged element's DataContext, so an item of another type, or one
            // that is not in the list, blocks the drag.
            T data = p.Context as T; if (null==data) return false;
            if (null==List || !List.Contains(data)) return false;
            return true;
        }

        public void Execute(object parameter)
        {
            DragCommandParameter p = parameter as DragCommandParameter; if (null==p) return;
            // _DragStart reads Data and AllowedEffects back after Execute, so these assignments
            // replace any DragData and DragAllowedEffects set on the element.
            p.Data = p.Context;
            p.AllowedEffects = DragDropEffects.Move;
        }

        #endregion
    }

    /// <summary>
    /// Called after a successful move, with both indexes as they were before the move.
    /// </summary>
    public delegate void ListReorderDropCommandExecuted<T>(T data, T target, int oldindex, int newindex);

    /// <summary>
    /// Drop side of list reordering: it accepts an item of the same list dropped onto a different
    /// item and moves the dragged item to the target's position.
    /// </summary>
    public class ListReorderDropCommand<T> : ICommand where T : class
    {
        public ObservableCollection<T> List { get; private set; }
        public ListReorderDropCommandExecuted<T> Handled { get; private set; }
        public ListReorderDropCommand(ObservableCollection<T> list, ListReorderDropCommandExecuted<T> handled = null)
        {
            List = list;
            Handled = handled;
        }

        /// <summary>
        /// Clears both the list and the callback, so CanExecute returns false afterwards and _Drop
        /// never reaches Execute for this command.
        /// </summary>
        public void Unlink()
        {
            List = null;
            Handled = null;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            DropCommandParameter p = parameter as DropCommandParameter; if (null==p) return false;
            // Context is DropCommandContext or, if that is unset, the DataContext of the element
            // being dropped on.
            T target = p.Context as T;
            if (null==target) return false;
            if (null==List || !List.Contains(target)) return false;
            T data = p.Args.Data.GetDataObject<T>();
            if (null==data || !List.Contains(data) || data==target) return false;
            // Setting Effects here is required: DropEffects defaults to None, and _Drop rejects a
            // parameter whose Effects stay None or ask for more than the source allows. The
            // matching drag command allows exactly Move.
            p.Effects = DragDropEffects.Move;
            return true;
        }

        public void Execute(object parameter)
        {
            DropCommandParameter p = parameter as DropCommandParameter; if (null==p) return;
            T data = p.Args.Data.GetDataObject<T>();
            T target = p.Context as T;
            if (null==data||null==target) return;
            // Both indexes are looked up before the move. Example: in [A,B,C,D], dragging A onto C
            // gives old 0 and new 2, and Move yields [B,C,A,D]. A takes C's slot and C shifts
            // toward the front.
            int index_old = List.IndexOf(data);
            int index_new = List.IndexOf(target);
            if (index_old<0 || index_new<0 || index_old==index_new) return;
            List.Move(index_old, index_new);
            if (null!=Handled) Handled(data, target, index_old, index_new);
        }

        #endregion
    }

    public static class DragDropBehaviour
    {
        #region DragAllowedEffects

        /// <summary>
        /// The default is All. _DragStart passes this value to DoDragDrop unless a drag command
        /// replaces it, and None cancels the drag.
        /// </summary>
        public static readonly DependencyProperty DragAllowedEffectsProperty = DependencyProperty.RegisterAttached("DragAllowedEffects"
            , typeof(DragDropEffects)
            , typeof(DragDropBehaviour)
            , new PropertyMetadata(DragDropEffects.All));

        public static DragDropEffects GetDragAllowedEffects(UIElement element)
        {
            if (null == element) throw new ArgumentNullException("element");
            return (DragDropEffects)element.GetValue(DragAllowedEffectsProperty);
        }

        public static void SetDragAllowedEffects(UIElement element, DragDropEffects value)
        {
            if (null == element) throw new ArgumentNullException("element");
            element.SetValue(DragAllowedEffectsProperty, value);
        }

        #endregion

        #region DragData

        /// <summary>
        /// The object handed to DoDragDrop. Setting it, like setting DragCommand, rewires the mouse
        /// handlers through the change callback.
        /// </summary>
        public static readonly DependencyProperty DragDataProperty = DependencyProperty.RegisterAttached("DragData"
            , typeof(object)
            , typeof(DragDropBehaviour)
            , new PropertyMetadata(null, DragDataPropertyChangedCallBack));

        public static object GetDragData(UIElement element)
        {
            if (null == element) throw new ArgumentNullException("element");
            return element.GetValue(DragDataProperty);
        }

        public static void SetDragData(UIElement element, object value)
        {
            if (null == element) throw new ArgumentNullException("element");
            element.SetValue(DragDataProperty, value);
        }

        private static void DragDataPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            _DragSetup(d as FrameworkElement);
        }

        #endregion

        #region DragCommand

        /// <summary>
        /// Optional command run before the drag starts; it receives the element's DataContext,
        /// DragData and DragAllowedEffects and may rewrite the last two.
        /// </summary>
        public static readonly DependencyProperty DragCommandProperty = DependencyProperty.RegisterAttached("DragCommand"
            , typeof(ICommand)
            , typeof(DragDropBehaviour)
            , new PropertyMetadata(null, DragCommandPropertyChangedCallBack));

        public static ICommand GetDragCommand(UIElement element)
        {
            if (null == element) throw new ArgumentNullException("element");
            return (ICommand)element.GetValue(DragCommandProperty);
        }

        public static void SetDragCommand(UIElement element, ICommand value)
        {
            if (null == element) throw new ArgumentNullException("element");
            element.SetValue(DragCommandProperty, value);
        }

        private static void DragCommandPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            _DragSetup(d as FrameworkElement);
        }

        #endregion

        #region IsDragActive

        /// <summary>
        /// True on the source element, on its templated ContentPresenter and on its window while
        /// DoDragDrop runs; the mouse handlers ignore input while it is set.
        /// </summary>
        public static readonly DependencyProperty IsDragActiveProperty = DependencyProperty.RegisterAttached("IsDragActive"
            , typeof(bool)
            , typeof(DragDropBehaviour)
            , new PropertyMetadata(false));

        public static bool GetIsDragActive(UIElement element)
        {
            if (null == element) throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsDragActiveProperty);
        }

        public static void SetIsDragActive(UIElement element, bool value)
        {
            if (null == element) throw new ArgumentNullException("element");
            element.SetValue(IsDragActiveProperty, value);
        }

        #endregion

        #region DragStartPoint

        /// <summary>
        /// A single press point shared by all elements, since the accessors below ignore their
        /// element argument. Null means no press is pending.
        /// </summary>
        static Nullable<Point> _DragStartPoint = null;

        private static Nullable<Point> GetDragStartPoint(UIElement element)
        {
            return _DragStartPoint;
        }

        private static void SetDragStartPoint(UIElement element, Nullable<Point> value)
        {
            _DragStartPoint = value;
        }

        #endregion

        /// <summary>
        /// An element counts as a drag source while DragData or DragCommand is non-null.
        /// </summary>
        private static bool IsDragSource(FrameworkElement element)
        {
            if (null == element) return false;
            if (null != GetDragData(element)) return true;
            if (null != GetDragCommand(element)) return true;
            return false;
        }

        /// <summary>
        /// Handlers are removed before they are added, so repeated property changes never subscribe
        /// twice, and clearing both properties leaves the element unhooked.
        /// </summary>
        private static void _DragSetup(FrameworkElement element)
        {
            if (null == element) return;
            element.MouseLeave -= Element_MouseLeave;
            element.MouseMove -= Element_MouseMove;
            element.MouseLeftButtonUp -= Element_MouseLeftButtonUp;
            element.MouseLeftButtonDown -= Element_MouseLeftButtonDown;
            if (!IsDragSource(element)) return;
            element.MouseLeftButtonDown += Element_MouseLeftButtonDown;
            element.MouseLeftButtonUp += Element_MouseLeftButtonUp;
            element.MouseMove += Element_MouseMove;
            element.MouseLeave += Element_MouseLeave;
        }

        private static void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (null == element) return;
            if (!IsDragSource(element)) return;
            if (GetIsDragActive(element)) return;
            // The position is taken relative to the root (null argument), so that later moves are
            // compared in the same coordinates.
            SetDragStartPoint(element, e.GetPosition(null));
        }

        private static void Element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (null == element) return;
            if (GetIsDragActive(element)) return;
            if (!GetDragStartPoint(element).HasValue) return;
            // Releasing the button without dragging discards the press, so a later move with no
            // press pending cannot start a drag.
            SetDragStartPoint(element, null);
        }

        private static void Element_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (null == element || GetIsDragActive(element)) return;
            if (!GetDragStartPoint(element).HasValue) return;
            Point new_point = e.GetPosition(null);
            // Nothing happens while both offsets are within the system minimum drag distances.
            // Example with both limits at 4: a press at (100,100) followed by a move to (102,103)
            // stays idle, while a move to (105,100) goes on.
            if (Math.Abs(new_point.X - GetDragStartPoint(element).Value.X) <= SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(new_point.Y - GetDragStartPoint(element).Value.Y) <= SystemParameters.MinimumVerticalDragDistance) return;
            // The press point is cleared before the button check, so a move past the threshold
            // with the button already released only ends the pending press.
            SetDragStartPoint(element, null);
            if (e.LeftButton != MouseButtonState.Pressed) return;
            _DragStart(element);
        }

        /// <summary>
        /// Leaving the element while a press is pending starts the drag at once, whatever the
        /// distance, because moves outside the element no longer reach these handlers.
        /// </summary>
        private static void Element_MouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (null == element || GetIsDragActive(element)) return;
            if (!GetDragStartPoint(element).HasValue) return;
            SetDragStartPoint(element, null);
            if (e.LeftButton != MouseButtonState.Pressed) return;
            _DragStart(element);
        }

        private static void _DragStart(FrameworkElement element)
        {
            object o = GetDragData(element);
            DragDropEffects effects = GetDragAllowedEffects(element);
            ICommand command = GetDragCommand(element);
            if (null != command)
            {
                // The command may replace the payload and the effects; if CanExecute fails,
                // nothing is dragged.
                DragCommandParameter cp = new DragCommandParameter(element.DataContext, o, effects);
                if (!command.CanExecute(cp)) return;
                command.Execute(cp);
                o = cp.Data;
                effects = cp.AllowedEffects;
            }
            // A null payload or no allowed effects ends the attempt here, before any flag is
            // touched.
            if (null == o || DragDropEffects.None == effects) return;
            SetIsDragActive(element, true);
            // The flag is mirrored onto the ContentPresenter that is the element's templated
            // parent and onto the containing window.
            ContentPresenter content = element.TemplatedParent as ContentPresenter;
            if (null != content) SetIsDragActive(content, true);
            Window window = Window.GetWindow(element);
            if (null != window) SetIsDragActive(window, true);
            try
            {
                // DoDragDrop returns only after the drag has ended, and the finally block clears
                // the flags in reverse order even if it throws.
                DragDrop.DoDragDrop(element, o, effects);
            }
            finally
            {
                if (null != window) SetIsDragActive(window, false);
                if (null != content) SetIsDragActive(content, false);
                SetIsDragActive(element, false);
            }
        }

        #region DropEffects

        /// <summary>
        /// The default is None: unless the drop command sets Effects, _Drop rejects every drag. A
        /// drop command must therefore choose its effects, as ListReorderDropCommand does.
        /// </summary>
        public static readonly DependencyProperty DropEffectsProperty = DependencyProperty.RegisterAttached("DropEffects"
            , typeof(DragDropEffects)
            , typeof(DragDropBehaviour)
            , new PropertyMetadata(DragDropEffects.None));

        public static DragDropEffects GetDropEffects(UIElement element)
        {
            if (null == element) throw new ArgumentNullException("element");
            return (DragDropEffects)element.GetValue(DropEffectsProperty);
        }

        public static void SetDropEffects(UIElement element, DragDropEffects value)
        {
            if (null == element) throw new ArgumentNullException("element");
            element.SetValue(DropEffectsProperty, value);
        }

        #endregion

        #region DropCommand

        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.RegisterAttached("DropCommand"
            , typeof(ICommand)
            , typeof(DragDropBehaviour)
            , new PropertyMetadata(null, DropCommandPropertyChangedCallBack));

        public static ICommand GetDropCommand(UIElement element)
        {
            if (null == element) throw new ArgumentNullException("element");
            return (ICommand)element.GetValue(DropCommandProperty);
        }

        public static void SetDropCommand(UIElement element, ICommand value)
        {
            if (null == element) throw new ArgumentNullException("element");
            element.SetValue(DropCommandProperty, value);
        }

        private static void DropCommandPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            _DropSetup(d as FrameworkElement);
        }

        #endregion

        #region DropCommandContext

        /// <summary>
        /// When set, this value replaces the element's DataContext as the Context given to the drop
        /// command.
        /// </summary>
        public static readonly DependencyProperty DropCommandContextProperty = DependencyProperty.RegisterAttached("DropCommandContext"
            , typeof(object)
            , typeof(DragDropBehaviour)
            , new PropertyMetadata(null));

        public static object GetDropCommandContext(UIElement element)
        {
            if (null == element) throw new ArgumentNullException("element");
            return (object)element.GetValue(DropCommandContextProperty);
        }

        public static void SetDropCommandContext(UIElement element, object value)
        {
            if (null == element) throw new ArgumentNullException("element");
            element.SetValue(DropCommandContextProperty, value);
        }

        #endregion

        #region IsDropActive

        /// <summary>
        /// True while an accepted drag hovers over the element. The preview handlers set it, and it
        /// is mirrored onto the element's templated ContentPresenter.
        /// </summary>
        public static readonly DependencyProperty IsDropActiveProperty = DependencyProperty.RegisterAttached("IsDropActive"
            , typeof(bool)
            , typeof(DragDropBehaviour)
            , new PropertyMetadata(false));

        public static bool GetIsDropActive(UIElement element)
        {
            if (null == element) throw new ArgumentNullException("element");
            return (bool)element.GetValue(IsDropActiveProperty);
        }

        public static void SetIsDropActive(UIElement element, bool value)
        {
            if (null == element) throw new ArgumentNullException("element");
            element.SetValue(IsDropActiveProperty, value);
        }

        #endregion

        /// <summary>
        /// Only DropCommand makes an element a drop target; DropEffects or DropCommandContext alone
        /// do nothing.
        /// </summary>
        private static bool IsDropDestination(FrameworkElement element)
        {
            if (null == element) return false;
            if (null != GetDropCommand(element)) return true;
            return false;
        }

        /// <summary>
        /// Holds the element that accepted the current drag during the tunnelling preview pass,
        /// which is the outermost accepting element because only the first one is stored. The
        /// bubbling pass reads it to decide whether a rejecting element should block its ancestors,
        /// and clears it once the event is marked handled.
        /// </summary>
        static UIElement _DropHandled = null;

        private static void _DropSetup(FrameworkElement element)
        {
            if (null == element) return;
            // Handlers are unhooked first so that setting DropCommand again never doubles them,
            // and the active flag is reset at the same time.
            element.Drop -= Element_Drop;
            element.DragLeave -= Element_DragLeave;
            element.DragOver -= Element_DragOver;
            element.DragEnter -= Element_DragEnter;
            element.PreviewDrop -= Element_PreviewDrop;
            element.PreviewDragLeave -= Element_PreviewDragLeave;
            element.PreviewDragOver -= Element_PreviewDragOver;
            element.PreviewDragEnter -= Element_PreviewDragEnter;
            _SetDropActive(element, false);
            if (!IsDropDestination(element)) return;
            element.AllowDrop = true;
            // With a null Background, the empty areas of a Border or Panel are not hit-tested, so
            // drag events would fire only over its children. Transparent fills that area, and an
            // existing background is left as it is.
            Border b = element as Border; if (null!=b && null==b.Background) b.Background = Brushes.Transparent;
            Panel p = element as Panel; if (null!=p && null==p.Background) p.Background = Brushes.Transparent;
            element.PreviewDragEnter += Element_PreviewDragEnter;
            element.PreviewDragOver += Element_PreviewDragOver;
            element.PreviewDragLeave += Element_PreviewDragLeave;
            element.PreviewDrop += Element_PreviewDrop;
            element.DragEnter += Element_DragEnter;
            element.DragOver += Element_DragOver;
            element.DragLeave += Element_DragLeave;
            element.Drop += Element_Drop;
        }

        private static void _SetDropActive(object sender, bool active)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (null == element) return;
            SetIsDropActive(element, active);
            ContentPresenter content = element.TemplatedParent as ContentPresenter;
            if (null != content) SetIsDropActive(content, active);
        }

        /// <summary>
        /// The preview handlers only evaluate the drag, record the claimant and set the highlight;
        /// they never mark the event handled or execute the command.
        /// </summary>
        private static void Element_PreviewDragEnter(object sender, DragEventArgs e)
        {
            if (!_Drop(false, true, sender, e)) return;
            _SetDropActive(sender, true);
        }

        private static void Element_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (!_Drop(false, true, sender, e)) return;
            _SetDropActive(sender, true);
        }

        /// <summary>
        /// The flag is cleared before evaluating, so leaving always removes the highlight, whatever
        /// the command answers.
        /// </summary>
        private static void Element_PreviewDragLeave(object sender, DragEventArgs e)
        {
            _SetDropActive(sender, false);
            _Drop(false, true, sender, e);
        }

        private static void Element_PreviewDrop(object sender, DragEventArgs e)
        {
            _SetDropActive(sender, false);
            _Drop(true, true, sender, e);
        }

        /// <summary>
        /// The bubbling handlers decide Handled and Effects, and Element_Drop is the only path that
        /// executes the command.
        /// </summary>
        private static void Element_DragEnter(object sender, DragEventArgs e)
        {
            _Drop(false, false, sender, e);
        }

        private static void Element_DragOver(object sender, DragEventArgs e)
        {
            _Drop(false, false, sender, e);
        }

        private static void Element_DragLeave(object sender, DragEventArgs e)
        {
            _Drop(false, false, sender, e);
        }

        private static void Element_Drop(object sender, DragEventArgs e)
        {
            _Drop(true, false, sender, e);
        }

        /// <summary>
        /// isDrop selects execution on acceptance and isPreview selects the tunnelling pass. The
        /// return value tells whether the command accepted.
        /// </summary>
        private static bool _Drop(bool isDrop, bool isPreview, object sender, DragEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement; if (null==element) return false;
            ICommand command = GetDropCommand(element); if (null==command) return false;
            // The last argument tells the command whether an element already claimed this drag
            // during the preview pass.
            DropCommandParameter p = new DropCommandParameter(GetDropCommandContext(element)??element.DataContext, GetDropEffects(element), e, (null!=_DropHandled));
            // The drag is rejected when CanExecute fails, when the command left Effects at None,
            // or when Effects asks for more than the source allows. Example: Effects Move|Copy
            // masked with AllowedEffects Move gives Move, which is not equal to Move|Copy, so the
            // drag is rejected.
            if (!command.CanExecute(p) || DragDropEffects.None == p.Effects || (p.Effects&e.AllowedEffects)!=p.Effects)
            {
                if (!isPreview)
                {
                    // In the bubbling pass, a rejecting element stops the event with None in three
                    // cases: no element claimed it, the element is itself the claimant, or the
                    // parameter's AllowParent is false. Otherwise it lets the event bubble on to
                    // an ancestor that may accept.
                    if (null == _DropHandled || _DropHandled == element || !p.AllowParent)
                    {
                        e.Handled = true;
                        e.Effects = DragDropEffects.None;
                        if (null != _DropHandled) _DropHandled = null;
                    }
                }
                return false;
            }
            // Once accepted, the command's effects become the effects reported back to the drag
            // source.
            e.Effects = p.Effects;
            if (!isPreview)
            {
                e.Handled = true;
                if (null != _DropHandled) _DropHandled = null;
            }
            else if(null==_DropHandled)
            {
                // During tunnelling only the first, outermost accepting element is recorded; inner
                // elements learn of it through the parameter flag.
                _DropHandled = element;
            }
            // Only the bubbling Drop executes the command, and by then the preview pass has
            // already cleared IsDropActive.
            if (isDrop && !isPreview) command.Execute(p);
            return true;
        }

        public static ICommand CreateListReorderDragCommand<T>(ObservableCollection<T> list) where T : class
        {
            return new ListReorderDragCommand<T>(list);
        }

        public static ICommand CreateListReorderDropCommand<T>(ObservableCollection<T> list, ListReorderDropCommandExecuted<T> handled = null) where T : class
        {
            return new ListReorderDropCommand<T>(list, handled);
        }

        /// <summary>
        /// Returns false when the command is not a ListReorderDragCommand of exactly this T, and
        /// leaves it untouched.
        /// </summary>
        public static bool UnlinkListReorderDragCommand<T>(ICommand command) where T : class
        {
            ListReorderDragCommand<T> c = command as ListReorderDragCommand<T>; if (null==c) return false;
            c.Unlink();
            return true;
        }

        public static bool UnlinkListReorderDropCommand<T>(ICommand command) where T : class
        {
            ListReorderDropCommand<T> c = command as ListReorderDropCommand<T>; if (null == c) return false;
            c.Unlink();
            return true;
        }

        /// <summary>
        /// Data stored under T's own format is preferred. Otherwise the data of the first listed
        /// format is used, which covers a payload of a type derived from T, stored under that
        /// type's name. Returns null when no format is present or the data is not a T.
        /// </summary>
        public static T GetDataObject<T>(this IDataObject data) where T : class
        {
            if (data.GetDataPresent(typeof(T))) return data.GetData(typeof(T)) as T;
            string[] formats = data.GetFormats();
            if (formats.Length <= 0) return null;
            return data.GetData(formats[0]) as T;
        }
    }
}
