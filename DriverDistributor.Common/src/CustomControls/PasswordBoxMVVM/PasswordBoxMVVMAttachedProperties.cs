using System.Security;
using System.Windows;

namespace DriverDistributor.Common.CustomControls.PasswordBoxMVVM
{
    /// <summary>
    /// PasswordBox.SecurePassword cannot be bound, so the views copy it into EncryptedPassword on
    /// every PasswordChanged; the binding on it (two-way by default) carries the SecureString rules
    /// and hands the password to the view model.
    /// </summary>
    public static class PasswordBoxMVVMAttachedProperties
    {
        public static readonly DependencyProperty EncryptedPasswordProperty =
            DependencyProperty.RegisterAttached("EncryptedPassword", typeof(SecureString), typeof(PasswordBoxMVVMAttachedProperties),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static SecureString GetEncryptedPassword(DependencyObject element)
        {
            return (SecureString)element.GetValue(EncryptedPasswordProperty);
        }

        public static void SetEncryptedPassword(DependencyObject element, SecureString value)
        {
            element.SetValue(EncryptedPasswordProperty, value);
        }
    }
}
