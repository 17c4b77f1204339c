/*
 * A DependencyObject holding settings for the SecureString rules, such as whether they are
 * enabled, a minimum length, a reference password and a flag that skips initial validation. These
 * are dependency properties, so they can be bound, which properties on a ValidationRule cannot be.
 * Changing Enabled finds the binding on BindingToTrigger and pushes it to its source, which reruns
 * the rules attached to that binding. BindingProxy is a Freezable that carries one bindable Data
 * value.
 */
using System.Windows;
using System.Windows.Data;

namespace DriverDistributor.Common.Rules.SecureStringValidationRules
{
    public class Wrapper : DependencyObject
    {
        /// <summary>
        /// Changing it makes BindingToTrigger validate again.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register(nameof(Enabled), typeof(bool), typeof(Wrapper),
            new PropertyMetadata(false, BindingRefreshRequired));

        /// <summary>
        /// Defaults to false, and every rule in this namespace returns valid while it is false.
        /// </summary>
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// The default of 0 lets every length pass the minimum-character rule.
        /// </summary>
        public static readonly DependencyProperty MinCharCountProperty =
            DependencyProperty.Register(nameof(MinCharCount), typeof(int), typeof(Wrapper),
            new PropertyMetadata(0));

        public int MinCharCount
        {
            get { return (int)GetValue(MinCharCountProperty); }
            set { SetValue(MinCharCountProperty, value); }
        }

        /// <summary>
        /// Checked only together with Enabled: when both are true, the rules return valid before
        /// reading the value. Changing it triggers no refresh, as it has no change callback.
        /// </summary>
        public static readonly DependencyProperty ShouldTurnOffInitialValidationProperty =
           DependencyProperty.Register(nameof(ShouldTurnOffInitialValidation), typeof(bool), typeof(Wrapper),
           new PropertyMetadata(false));

        public bool ShouldTurnOffInitialValidation
        {
            get { return (bool)GetValue(ShouldTurnOffInitialValidationProperty); }
            set { SetValue(ShouldTurnOffInitialValidationProperty, value); }
        }

        /// <summary>
        /// Null by default, and the match rule passes any entry while it is null.
        /// </summary>
        public static readonly DependencyProperty ReferencePasswordProperty =
           DependencyProperty.Register(nameof(ReferencePassword), typeof(string), typeof(Wrapper),
           new PropertyMetadata(null));

        public string ReferencePassword
        {
            get { return (string)GetValue(ReferencePasswordProperty); }
            set { SetValue(ReferencePasswordProperty, value); }
        }

        /// <summary>
        /// If nothing is bound to BindingToTrigger, the expression is null and nothing happens;
        /// UpdateSource on a bound one runs that binding's validation rules against the current
        /// value.
        /// </summary>
        private static void BindingRefreshRequired(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(sender, Wrapper.BindingToTriggerProperty);
            expression?.UpdateSource();
        }

        #region BindingToTrigger

        /// <summary>
        /// Registered as two-way by default, because UpdateSource does nothing on a binding that
        /// does not flow back to its source.
        /// </summary>
        public object BindingToTrigger
        {
            get { return GetValue(BindingToTriggerProperty); }
            set { SetValue(BindingToTriggerProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BindingToTrigger.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BindingToTriggerProperty = DependencyProperty.Register(
            "BindingToTrigger",
            typeof(object),
            typeof(Wrapper),
            new FrameworkPropertyMetadata(defaultValue: null, flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        #endregion

    }

    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this override, which supplies a fresh, empty proxy whenever WPF needs
        /// a new instance, such as when cloning.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        // Using a DependencyProperty as the backing store for
        // Data.  This enables animation, styling, binding, etc…

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data",
                typeof(object),
                typeof(BindingProxy),
                new UIPropertyMetadata(null));
    }
}
