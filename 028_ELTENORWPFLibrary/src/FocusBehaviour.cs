/*
 * An attached bool that gives the element focus and keyboard focus whenever its value changes to
 * true.
 */
using System.Windows;
using System.Windows.Input;

namespace ELTENOR.WPFLibrary {
    public static class FocusBehaviour {
        public static readonly DependencyProperty IsFocusTriggerProperty =
            DependencyProperty.RegisterAttached("IsFocusTrigger", typeof(bool), typeof(FocusBehaviour),
            new UIPropertyMetadata(false, OnIsFocusTriggerPropertyChanged));

        public static bool GetIsFocusTrigger(DependencyObject obj) {
            return (bool)obj.GetValue(IsFocusTriggerProperty);
        }

        public static void SetIsFocusTrigger(DependencyObject obj, bool value) {
            obj.SetValue(IsFocusTriggerProperty, value);
        }

        /// <summary>
        /// The callback runs only on a change, so setting true again has no effect until the value
        /// has gone back to false; a change to false does nothing.
        /// </summary>
        private static void OnIsFocusTriggerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIElement element = (UIElement)d;
            if (null == element) return;
            if (!(bool)e.NewValue) return;
            element.Focus();
            Keyboard.Focus(element);
        }
    }
}
