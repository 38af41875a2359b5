/*
 * Gives WPF bindings a Freezable holder whose Data dependency property can be set by a binding in
 * resources and read by other bindings.
 */
using System.Windows;

namespace RouterGuard.Helper
{
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this factory so WPF can create new instances when cloning the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy));
    }
}
