/*
 * Loads a user control's XAML and, on each PasswordChanged, copies the sending PasswordBox's
 * SecurePassword into an attached property, since PasswordBox exposes no bindable password.
 */
using DriverDistributor.Common.CustomControls.PasswordBoxMVVM;
using System.Windows;
using System.Windows.Controls;

namespace DriverDistributor.Common.Views.DriverSettings
{
    public partial class KNMConfiguration : UserControl
    {
        public KNMConfiguration()
        {
            InitializeComponent();
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            PasswordBoxMVVMAttachedProperties.SetEncryptedPassword(passwordBox, passwordBox.SecurePassword);
        }
    }
}
