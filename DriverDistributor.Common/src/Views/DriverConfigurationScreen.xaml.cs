/*
 * Code-behind for a screen whose tab control holds a printer page in tab 0 and the admin password
 * page in tab 1. The reset button blanks the printer name text box and the four admin password
 * boxes. It then sets the dirty flag of each box's validation rules back to false and pushes the
 * empty value to the binding source, so the rules run again against the reset state. A password
 * change copies the box's SecurePassword into the attached EncryptedPassword property, which is
 * the binding target that those rules check.
 */
using DriverDistributor.Common.Rules;
using DriverDistributor.Common.Rules.SecureStringValidationRules;
using DriverDistributor.Common.Views.DriverSettings;
using System.Windows.Controls;
using System.Windows;

namespace DriverDistributor.Common.Views
{
    /// <summary>
    /// Interaktionslogik für DriverConfigurationScreen.xaml
    /// </summary>
    public partial class DriverConfigurationScreen : UserControl
    {
        public DriverConfigurationScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each field is reset in the same order: clear the control, reset its rules' IsDirty
        /// flags, then call UpdateSource. The flags must be set before UpdateSource because that
        /// call runs the binding's validation rules, and they should see the reset state.
        /// </summary>
        private void ResetButtonClick(object sender, RoutedEventArgs e)
        {
            var configurationTabControl = this.configurationTabControl;

            // printer
            var printerConfiguration = (((configurationTabControl.Items[0] as TabItem).Content as ScrollViewer).Content as DriverPrinterConfiguration);
            // The casts require tab 0 to hold a ScrollViewer whose content is a
            // DriverPrinterConfiguration; with any other layout an 'as' gives null and the member
            // access here throws.
            var printerNameTextBoxElement = printerConfiguration.printerNameTextBox;
            // The Text binding must carry a NotEmptyOrWhitespaceValidationRule at index 0 of its
            // rule list, since the cast below reads that slot.
            var printerNameTextBoxElementBindingExpression = printerNameTextBoxElement.GetBindingExpression(TextBox.TextProperty);
            printerNameTextBoxElement.Text = "";
            (printerNameTextBoxElementBindingExpression.ParentBinding.ValidationRules[0] as NotEmptyOrWhitespaceValidationRule).IsDirty = false;
            // Writes the empty name to the source and revalidates it with the rule no longer
            // dirty.
            printerNameTextBoxElementBindingExpression.UpdateSource();

            // passwords
            var adminConfiguration = (((configurationTabControl.Items[1] as TabItem).Content as ScrollViewer).Content as DriverAdminConfiguration);
            // Tab 1 must wrap a DriverAdminConfiguration the same way tab 0 wraps the printer
            // page.
            var adminInteractiveLoginPasswordPasswordBoxElement = adminConfiguration.adminInteractiveLoginPasswordPasswordBox;
            var adminPasswordPasswordBoxElement = adminConfiguration.adminPasswordPasswordBox;
            // The bindings sit on the attached EncryptedPassword property rather than on the box,
            // because PasswordBox.Password is not a dependency property and cannot be bound.
            var adminInteractiveLoginPasswordPasswordBoxElementBindingExpression = adminInteractiveLoginPasswordPasswordBoxElement.GetBindingExpression(DriverDistributor.Common.CustomControls.PasswordBoxMVVM.PasswordBoxMVVMAttachedProperties.EncryptedPasswordProperty);
            var adminPasswordPasswordBoxElementBindingExpression = adminPasswordPasswordBoxElement.GetBindingExpression(DriverDistributor.Common.CustomControls.PasswordBoxMVVM.PasswordBoxMVVMAttachedProperties.EncryptedPasswordProperty);
            adminInteractiveLoginPasswordPasswordBoxElement.Password = "";
            adminPasswordPasswordBoxElement.Password = "";
            // On both main password bindings, index 0 holds the not-empty rule and index 1 the
            // minimum character count rule; the reset depends on that order.
            NotEmptySecureStringValidationRule adminInteractiveLoginPasswordPasswordBoxElementNotEmptyValidationRule = adminInteractiveLoginPasswordPasswordBoxElementBindingExpression.ParentBinding.ValidationRules[0] as NotEmptySecureStringValidationRule;
            (adminPasswordPasswordBoxElementBindingExpression.ParentBinding.ValidationRules[0] as NotEmptySecureStringValidationRule).IsDirty = false;
            adminInteractiveLoginPasswordPasswordBoxElementNotEmptyValidationRule.IsDirty = false;
            MinimumCharacterCountSecureStringValidationRule adminInteractiveLoginPasswordPasswordBoxMinimumCharacterCountValidationRule = adminInteractiveLoginPasswordPasswordBoxElementBindingExpression.ParentBinding.ValidationRules[1] as MinimumCharacterCountSecureStringValidationRule;
            MinimumCharacterCountSecureStringValidationRule adminPasswordPasswordBoxMinimumCharacterCountValidationRule = adminPasswordPasswordBoxElementBindingExpression.ParentBinding.ValidationRules[1] as MinimumCharacterCountSecureStringValidationRule;
            adminInteractiveLoginPasswordPasswordBoxMinimumCharacterCountValidationRule.IsDirty = false;
            adminPasswordPasswordBoxMinimumCharacterCountValidationRule.IsDirty = false;
            // Runs only after all four rules on these two boxes are reset, so neither binding
            // revalidates with a stale flag.
            adminInteractiveLoginPasswordPasswordBoxElementBindingExpression.UpdateSource();
            adminPasswordPasswordBoxElementBindingExpression.UpdateSource();

            // password confirmations
            var confirmAdminInteractiveLoginPasswordPasswordBoxElement = adminConfiguration.confirmAdminInteractiveLoginPasswordPasswordBox;
            var confirmAdminPasswordPasswordBoxElement = adminConfiguration.confirmAdminPasswordPasswordBox;
            // Both confirmation boxes bind the same attached property, with the not-empty rule at
            // index 0 and the password match rule at index 1.
            var confirmAdminInteractiveLoginPasswordPasswordBoxElementBindingExpression = confirmAdminInteractiveLoginPasswordPasswordBoxElement.GetBindingExpression(DriverDistributor.Common.CustomControls.PasswordBoxMVVM.PasswordBoxMVVMAttachedProperties.EncryptedPasswordProperty);
            var confirmAdminPasswordPasswordBoxElementBindingExpression = confirmAdminPasswordPasswordBoxElement.GetBindingExpression(DriverDistributor.Common.CustomControls.PasswordBoxMVVM.PasswordBoxMVVMAttachedProperties.EncryptedPasswordProperty);
            confirmAdminInteractiveLoginPasswordPasswordBoxElement.Password = "";
            confirmAdminPasswordPasswordBoxElement.Password = "";
            NotEmptySecureStringValidationRule confirmAdminInteractiveLoginPasswordPasswordBoxElementNotEmptyValidationRule = confirmAdminInteractiveLoginPasswordPasswordBoxElementBindingExpression.ParentBinding.ValidationRules[0] as NotEmptySecureStringValidationRule;
            NotEmptySecureStringValidationRule confirmAdminPasswordPasswordBoxElementNotEmptyValidationRule = confirmAdminPasswordPasswordBoxElementBindingExpression.ParentBinding.ValidationRules[0] as NotEmptySecureStringValidationRule;
            confirmAdminInteractiveLoginPasswordPasswordBoxElementNotEmptyValidationRule.IsDirty = false;
            confirmAdminPasswordPasswordBoxElementNotEmptyValidationRule.IsDirty = false;
            PasswordMatchSecureStringValidationRule confirmAdminInteractiveLoginPasswordPasswordBoxElementPasswordMatchValidationRule = confirmAdminInteractiveLoginPasswordPasswordBoxElementBindingExpression.ParentBinding.ValidationRules[1] as PasswordMatchSecureStringValidationRule;
            PasswordMatchSecureStringValidationRule confirmAdminPasswordPasswordBoxElementPasswordMatchValidationRule = confirmAdminPasswordPasswordBoxElementBindingExpression.ParentBinding.ValidationRules[1] as PasswordMatchSecureStringValidationRule;
            confirmAdminInteractiveLoginPasswordPasswordBoxElementPasswordMatchValidationRule.IsDirty = false;
            confirmAdminPasswordPasswordBoxElementPasswordMatchValidationRule.IsDirty = false;
            // Confirmation bindings are revalidated last, after the main passwords they are
            // matched against have been cleared.
            confirmAdminInteractiveLoginPasswordPasswordBoxElementBindingExpression.UpdateSource();
            confirmAdminPasswordPasswordBoxElementBindingExpression.UpdateSource();
        }

        /// <summary>
        /// Keeps the attached EncryptedPassword property in step with what the user typed, so its
        /// binding can push the value on and validate it.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            DriverDistributor.Common.CustomControls.PasswordBoxMVVM.PasswordBoxMVVMAttachedProperties.SetEncryptedPassword(passwordBox, passwordBox.SecurePassword);
        }
    }
}
