using System.Windows;
using System.Windows.Controls;

namespace RouterGuard.Helper
{
    /// <summary>
    /// Attached properties that make PasswordBox.Password bindable, since that property is not a
    /// dependency property.
    /// </summary>
    public static class PasswordBoxHelper
    {
        /// <summary>
        /// Setting this to true subscribes to PasswordChanged, and setting it back to false
        /// unsubscribes.
        /// </summary>
        public static readonly DependencyProperty BindPasswordProperty = DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, OnBindPasswordChanged));

        public static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxHelper), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        /// <summary>
        /// Set while the box itself pushes its text to BoundPassword, so the resulting property
        /// change is not written back into the box.
        /// </summary>
        public static readonly DependencyProperty UpdatingPasswordProperty = DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false));

        public static bool GetBindPassword(DependencyObject obj)
        {
            return (bool)obj.GetValue(BindPasswordProperty);
        }

        public static void SetBindPassword(DependencyObject obj, bool value)
        {
            obj.SetValue(BindPasswordProperty, value);
        }

        public static string GetBoundPassword(DependencyObject obj)
        {
            return (string)obj.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject obj, string value)
        {
            obj.SetValue(BoundPasswordProperty, value);
        }

        public static bool GetUpdatingPassword(DependencyObject obj)
        {
            return (bool)obj.GetValue(UpdatingPasswordProperty);
        }

        public static void SetUpdatingPassword(DependencyObject obj, bool value)
        {
            obj.SetValue(UpdatingPasswordProperty, value);
        }

        private static void OnBindPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordBox passwordBox)
            {
                bool wasBound = (bool)(e.OldValue);
                bool needToBind = (bool)(e.NewValue);

                // The handler is removed before it is added again, so toggling the property never
                // leaves two subscriptions on the same box.
                if (wasBound)
                {
                    passwordBox.PasswordChanged -= HandlePasswordChanged;
                }

                if (needToBind)
                {
                    passwordBox.PasswordChanged += HandlePasswordChanged;
                }
            }
        }

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only boxes with BindPassword set are updated. On any other box, setting
            // BoundPassword has no effect.
            if (d is PasswordBox passwordBox && GetBindPassword(d))
            {
                // Because of passing an empty string as default value, we would pass an empty string to the Control
                // which would trigger the PasswordChanged EventHandler. That would set the value of the bound
                // property to an empty string which would remove caret position.
                // Therefore we have to remove the PasswordChanged EventHandler to prevent that the caret gets reset.
                // For better understanding, you can remove the following row and take a look what happens when typing
                // a password.
                // And also take a look at the code in HandlePasswordChanged.
                passwordBox.PasswordChanged -= HandlePasswordChanged;

                try
                {
                    // Skipped when the change comes from the user typing. Writing the same text
                    // back would move the caret.
                    if (!GetUpdatingPassword(passwordBox))
                    {
                        passwordBox.Password = (string)e.NewValue;
                    }
                }
                finally
                {
                    // Resubscribes in finally so a throwing setter cannot leave the box detached
                    // from its binding.
                    passwordBox.PasswordChanged += HandlePasswordChanged;
                }
            }
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            // The flag brackets the update so OnBoundPasswordChanged sees it set and leaves
            // Password alone.
            if (sender is PasswordBox passwordBox)
            {
                // Set a flag to indicate that we're updating the password
                SetUpdatingPassword(passwordBox, true);

                // Update the value of the property
                SetBoundPassword(passwordBox, passwordBox.Password);

                // Reset the flag to indicate that we're done updating the password
                SetUpdatingPassword(passwordBox, false);
            }
        }
    }
}
