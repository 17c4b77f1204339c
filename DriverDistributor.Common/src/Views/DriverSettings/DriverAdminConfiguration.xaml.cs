/*
 * Code-behind for the admin page, which holds two password pairs: the interactive login password
 * and the admin password, each with a confirmation box. Typing in a main box stores its
 * SecurePassword in the attached EncryptedPassword property. It also passes the plain text on as
 * the reference for the paired confirmation box's match rule, then revalidates that confirmation.
 * Leaving a box marks its not-empty rule dirty, unchecks the "use" check box that sits next to the
 * pair, and revalidates. When the senders of the two EnabledChanged handlers become disabled, the
 * related boxes are cleared.
 */
using DriverDistributor.Common.CustomControls.PasswordBoxMVVM;
using DriverDistributor.Common.Rules;
using DriverDistributor.Common.Rules.SecureStringValidationRules;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DriverDistributor.Common.Views.DriverSettings
{
    /// <summary>
    /// Interaktionslogik für DriverAdminConfiguration.xaml
    /// </summary>
    public partial class DriverAdminConfiguration : UserControl
    {
        public DriverAdminConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs only on the disabled transition. Both interactive-login boxes are cleared, each
        /// only when it holds text.
        /// </summary>
        private void UseInteractiveLoginCheckBox_EnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var checkBoxElement = sender as TextBlock;
            if (!checkBoxElement.IsEnabled)
            {
                var passwordBoxElement = adminInteractiveLoginPasswordPasswordBox;
                var confirmPasswordBoxElement = confirmAdminInteractiveLoginPasswordPasswordBox;

                if ((passwordBoxElement != null) && !string.IsNullOrEmpty(passwordBoxElement.Password))
                {
                    passwordBoxElement.Password = null;
                }

                if ((confirmPasswordBoxElement != null) && !string.IsNullOrEmpty(confirmPasswordBoxElement.Password))
                {
                    confirmPasswordBoxElement.Password = null;
                }
            }
        }

        /// <summary>
        /// Clears the admin password and its confirmation together, and only when the admin box has
        /// text and useAdminPasswordCheckBox is checked.
        /// </summary>
        private void UseAdminPasswordCheckBox_EnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var checkBoxElement = sender as TextBlock;
            if (!checkBoxElement.IsEnabled)
            {
                var passwordBoxElement = adminPasswordPasswordBox;

                if ((passwordBoxElement != null) && !string.IsNullOrEmpty(passwordBoxElement.Password) && (useAdminPasswordCheckBox.IsChecked == true))
                {
                    passwordBoxElement.Password = null;
                    confirmAdminPasswordPasswordBox.Password = null;
                }
            }
        }

        /// <summary>
        /// The box must sit in a StackPanel inside a Grid that also holds its confirmation box; if
        /// either parent is missing, only the attached property is updated.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            PasswordBoxMVVMAttachedProperties.SetEncryptedPassword(passwordBox, passwordBox.SecurePassword);

            StackPanel passwordPanel = passwordBox.Parent as StackPanel;
            if (passwordPanel != null)
            {
                Grid passwordGrid = passwordPanel.Parent as Grid;

                if (passwordGrid != null)
                {
                    // IndexOf returns -1 when the box is not a child of this grid. For typing in
                    // the admin password box, the interactive-login confirmation is not found, so
                    // the admin confirmation is used.
                    int confirmPasswordIndex = passwordGrid.Children.IndexOf(confirmAdminInteractiveLoginPasswordPasswordBox);

                    if (confirmPasswordIndex < 0)
                    {
                        confirmPasswordIndex = passwordGrid.Children.IndexOf(confirmAdminPasswordPasswordBox);
                    }

                    BindingExpression confirmAdminPasswordPasswordBoxElementBindingExpression = BindingOperations.GetBindingExpression(passwordGrid.Children[confirmPasswordIndex] as PasswordBox, PasswordBoxMVVMAttachedProperties.EncryptedPasswordProperty);
                    // Index 1 of the confirmation binding's rules must be the password match rule.
                    // Its wrapper's ReferencePassword takes the plain text of the box just edited.
                    var confirmAdminPasswordPasswordBoxElementPasswordMatchValidationRule = confirmAdminPasswordPasswordBoxElementBindingExpression.ParentBinding.ValidationRules[1] as PasswordMatchSecureStringValidationRule;
                    confirmAdminPasswordPasswordBoxElementPasswordMatchValidationRule.IsDirty = true;
                    confirmAdminPasswordPasswordBoxElementPasswordMatchValidationRule.Wrapper.ReferencePassword = passwordBox.Password;

                    // Revalidates the confirmation right away, so editing the main password shows
                    // or clears a mismatch without touching the confirmation box.
                    confirmAdminPasswordPasswordBoxElementBindingExpression.UpdateSource();
                }
            }
        }

        /// <summary>
        /// Only updates the attached property; the match rule compares this value against the
        /// ReferencePassword set by passwordBox_PasswordChanged.
        /// </summary>
        private void confirmPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            PasswordBoxMVVMAttachedProperties.SetEncryptedPassword(passwordBox, passwordBox.SecurePassword);
        }

        /// <summary>
        /// The two checks cover both states, so exactly one of the two events is raised per change.
        /// </summary>
        private void passwordBoxEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var passwordBoxElement = sender as PasswordBox;

            if (!passwordBoxElement.IsEnabled)
            {
                var passwordBoxEventArgs = new RoutedEventArgs(PasswordBoxAttachedEvent.HasBeenDisabledEvent);
                passwordBoxElement.RaiseEvent(passwordBoxEventArgs);
            }
            if (passwordBoxElement.IsEnabled)
            {
                var passwordBoxEventArgs = new RoutedEventArgs(PasswordBoxAttachedEvent.HasBeenEnabledEvent);
                passwordBoxElement.RaiseEvent(passwordBoxEventArgs);
            }
        }

        /// <summary>
        /// Lost-focus handling for the main password boxes; the check box lookup needs the matching
        /// "use" check box in the same StackPanel as the box.
        /// </summary>
        private void passwordBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            var passwordElementBindingExpression = BindingOperations.GetBindingExpression(passwordBox, PasswordBoxMVVMAttachedProperties.EncryptedPasswordProperty);
            var passwordElementNotEmptyValidationRule = passwordElementBindingExpression.ParentBinding.ValidationRules[0] as NotEmptySecureStringValidationRule;
            passwordElementNotEmptyValidationRule.IsDirty = true;

            StackPanel passwordPanel = passwordBox.Parent as StackPanel;
            // Tries the interactive-login check box first and falls back to the admin password
            // one, as in the confirmation lookup above.
            int useElementIndex = passwordPanel.Children.IndexOf(useAdminInteractiveLoginCheckBox);

            if (useElementIndex < 0)
            {
                useElementIndex = passwordPanel.Children.IndexOf(useAdminPasswordCheckBox);
            }

            (passwordPanel.Children[useElementIndex] as CheckBox).IsChecked = false;

            // Both the dirty flag and this wrapper flag are changed before UpdateSource, so the
            // revalidation below already sees them.
            passwordElementNotEmptyValidationRule.Wrapper.ShouldTurnOffInitialValidation = false;
            passwordElementBindingExpression.UpdateSource();
        }

        /// <summary>
        /// Confirmation boxes sit directly in the Grid, so the "use" check box is found in two
        /// steps: first the configuration StackPanel among the grid's children, then the check box
        /// inside it.
        /// </summary>
        private void confirmPasswordBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            var passwordElementBindingExpression = BindingOperations.GetBindingExpression(passwordBox, PasswordBoxMVVMAttachedProperties.EncryptedPasswordProperty);
            var passwordElementNotEmptyValidationRule = passwordElementBindingExpression.ParentBinding.ValidationRules[0] as NotEmptySecureStringValidationRule;
            passwordElementNotEmptyValidationRule.IsDirty = true;

            Grid passwordGrid = passwordBox.Parent as Grid;
            int configurationPanelIndex = passwordGrid.Children.IndexOf(adminInteractiveLoginPasswordConfiguration);

            if(configurationPanelIndex < 0)
            {
                configurationPanelIndex = passwordGrid.Children.IndexOf(adminPasswordConfiguration);
            }

            var configurationPanel = (passwordGrid.Children[configurationPanelIndex] as StackPanel);

            int useElementIndex = configurationPanel.Children.IndexOf(useAdminInteractiveLoginCheckBox);

            if (useElementIndex < 0)
            {
                useElementIndex = configurationPanel.Children.IndexOf(useAdminPasswordCheckBox);
            }

            (configurationPanel.Children[useElementIndex] as CheckBox).IsChecked = false;

            // As for the main boxes, the rule state is changed before UpdateSource revalidates the
            // confirmation.
            passwordElementNotEmptyValidationRule.Wrapper.ShouldTurnOffInitialValidation = false;
            passwordElementBindingExpression.UpdateSource();
        }
    }
}
