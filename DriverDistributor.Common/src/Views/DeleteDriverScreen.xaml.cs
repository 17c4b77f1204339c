/*
 * Revalidates a text box on the driver deletion screen when it loses focus.
 */
namespace DriverDistributor.Common.Views
{
    using DriverDistributor.Common.Rules;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Interaction logic for DeleteDriverScreen.xaml
    /// </summary>
    public partial class DeleteDriverScreen
    {
        public DeleteDriverScreen()
        {
            this.InitializeComponent();
        }

        private void TextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Flags the binding's first validation rule, cast to
            // NotEmptyOrWhitespaceValidationRule, as dirty before pushing the text to the source,
            // so the rule is applied again on focus loss.
            BindingExpression expr = ((Control)sender).GetBindingExpression(TextBox.TextProperty);
            ((NotEmptyOrWhitespaceValidationRule)expr.ParentBinding.ValidationRules[0]).IsDirty = true;
            expr.UpdateSource();
        }
    }
}
