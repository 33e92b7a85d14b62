using System.Windows;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// OwnerWindow 将 Owner 的概念提升到 Window 的级别，无需用户调查 Owner 具体是哪个控件以及该控件是否可显示。
    /// 任何用户对话框，无论是模式的还是非模式的， 都应在创建并显示此对话框前将 Owner 属性设置为某些 Window 控件。
    /// </summary>
    public class OwnerWindow : IOwner
    {
        private UIElement Element { get; }

        /// <summary>
        /// Owner window, if exists
        /// </summary>
        public Window Window
        {
            get
            {
                var window = WPFUtils.FindVisualParent<Window>(Element);
                // A window that is not loaded yet, or already closed, is reported as no owner.
                return (window != null && window.IsLoaded) ? window : null;
            }
        }

        /// <summary>
        /// Constructor by WPF parent control
        /// </summary>
        /// <param name="element"></param>
        public OwnerWindow(UIElement element)
        {
            Element = element;
        }

        public static Window Get(IOwner owner)
        {
            // Any other IOwner, a null owner, or an element with no loaded window falls back to
            // the application's main window, still only if loaded.
            var window = (owner as OwnerWindow)?.Window ?? Application.Current.MainWindow;
            return (window != null && window.IsLoaded) ? window : null;
        }
    }
}
