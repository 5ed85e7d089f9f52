// Stand-in for the WPF helpers of the larger program's Common.MVVM library, which isn't public:
// only the members that the search module calls. Built for net10.0-windows alone.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Common.MVVM.Helper
{
    /// <summary>
    /// Resource that carries a value to elements outside the DataContext chain.
    /// </summary>
    public class BindingProxy<T> : Freezable
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(T), typeof(BindingProxy<T>));

        public T Data
        {
            get => (T)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public static class UIHelper
    {
        /// <summary>
        /// Gives keyboard focus to the element, or else to its nearest focusable ancestor.
        /// </summary>
        public static void SetFocusOnParent(FrameworkElement element)
        {
            DependencyObject current = element;

            while (current is UIElement uiElement && !uiElement.Focusable)
            {
                current = VisualTreeHelper.GetParent(current);
            }

            if (current is UIElement focusable)
            {
                Keyboard.Focus(focusable);
            }
        }
    }
}
