/*
 * Code-behind for a settings page that caps the OTP timer text box at 1000 as the user types, and
 * revalidates a text box's not-empty rule when it loses focus. It also copies password box input
 * into the attached EncryptedPassword property. When a password box's enabled state changes, it
 * re-raises that change as a routed event.
 */
using DriverDistributor.Common.CustomControls.PasswordBoxMVVM;
using DriverDistributor.Common.Rules;
using System.Windows;
using System.Windows.Controls;

namespace DriverDistributor.Common.Views.DriverSettings
{
    /// <summary>
    /// Interaktionslogik für CustomBoxConfiguration.xaml
    /// </summary>
    public partial class CustomBoxConfiguration : UserControl
    {
        public CustomBoxConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Caps the OTP timer at 1000 while the user types. Empty text is left alone so the field
        /// can be cleared. Text that is not a whole number is left for the rules to report.
        /// </summary>
        private void OtpTimerTextBox_ValueChanged(object sender, TextChangedEventArgs e)
        {
            // Reads the named field rather than the sender, so only the OTP timer box is capped.
            var textBoxControl = this.otpTimerTextBox;
            if (textBoxControl.Text == null || textBoxControl.Text == "")
            {
                return;
            }
            if (int.TryParse(textBoxControl.Text, out int number) && number > 1000)
            {
                // For example, typing "1500" parses to 1500 and becomes "1000". Setting Text
                // raises this handler again, but 1000 is not above 1000, so it stops there.
                textBoxControl.Text = "1000";
                // Puts the caret after the last digit, so the user keeps typing at the end after
                // the replacement.
                textBoxControl.Select(textBoxControl.Text.Length, 0);
            }
        }

        private void textBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var textBoxControl = sender as Control;

            // Index 0 of the Text binding's rules must be a NotEmptyOrWhitespaceValidationRule.
            // Marking it dirty before UpdateSource lets the revalidation report an empty field
            // once the user has left the box.
            var textBoxElementBindingExpression = textBoxControl.GetBindingExpression(TextBox.TextProperty);
            var textBoxElementNotEmptyValidationRule = textBoxElementBindingExpression.ParentBinding.ValidationRules[0] as NotEmptyOrWhitespaceValidationRule;
            textBoxElementNotEmptyValidationRule.IsDirty = true;
            textBoxElementBindingExpression.UpdateSource();
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            PasswordBoxMVVMAttachedProperties.SetEncryptedPassword(passwordBox, passwordBox.SecurePassword);
        }

        /// <summary>
        /// Raises HasBeenEnabledEvent or HasBeenDisabledEvent from the box itself, so handlers
        /// higher in the tree can react to the change.
        /// </summary>
        private void passwordBox_EnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            RoutedEventArgs args = passwordBox.IsEnabled ? new RoutedEventArgs(PasswordBoxAttachedEvent.HasBeenEnabledEvent) : new RoutedEventArgs(PasswordBoxAttachedEvent.HasBeenDisabledEvent);
            passwordBox.RaiseEvent(args);
        }
    }
}
