/*
 * Makes a PasswordBox's Password bindable through attached properties. Setting Attach to true
 * subscribes to the box's PasswordChanged, which copies typed text into the attached Password. A
 * change to the attached Password, such as from a binding, is written back into the box. The
 * private IsUpdating flag is set while text flows from the box, so the write-back is skipped and
 * the box is not reset while the user types.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// Attached properties that make the password of a PasswordBox bindable.
    /// </summary>
    public static class PasswordAttachedProperty
    {
        /// <summary>
        /// Registered with a false default, but no accessors or change handler use it here.
        /// </summary>
        public static readonly DependencyProperty ShowPasswordProperty =
                DependencyProperty.RegisterAttached("ShowPassword", typeof(bool), typeof(PasswordAttachedProperty), new PropertyMetadata(false));

        public static readonly DependencyProperty PasswordProperty =
        DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordAttachedProperty), new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordAttachedProperty));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordAttachedProperty), new PropertyMetadata(false, Attach));

        public static string GetPassword(DependencyObject dp) => (string)dp.GetValue(PasswordProperty);

        public static void SetAttach(DependencyObject dp, bool value) => dp.SetValue(AttachProperty, value);

        public static bool GetAttach(DependencyObject dp) => (bool)dp.GetValue(AttachProperty);

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox))
            {
                return;
            }

            // Removing on the old value and adding on the new one keeps at most one subscription,
            // whatever the order of toggles.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        public static void SetPassword(DependencyObject dp, string value) => dp.SetValue(PasswordProperty, value);

        private static bool GetIsUpdating(DependencyObject dp) => (bool)dp.GetValue(IsUpdatingProperty);

        private static void SetIsUpdating(DependencyObject dp, bool value) => dp.SetValue(IsUpdatingProperty, value);

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // The handler is removed while the box is written so the write does not raise
            // PasswordChanged and echo the value back. Re-adding it afterwards subscribes the box
            // even if Attach was never set.
            passwordBox.PasswordChanged -= PasswordChanged;

            // While PasswordChanged is pushing the box's own text, writing it back is skipped,
            // which would otherwise reset the box's text and caret.
            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // The flag brackets SetPassword so that OnPasswordPropertyChanged, which runs inside
            // that call, sees it set to true.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
