/*
 * A DependencyObject holding settings for the text validation rules in this namespace, such as
 * whether they are enabled, a regex of invalid characters and a minimum number. These are
 * dependency properties, so they can be bound, which properties on a ValidationRule cannot be.
 * Changing Enabled reruns the rules on whatever binding is attached to BindingToTrigger.
 * BindingProxy is a Freezable that carries one bindable Data value.
 */
using System.Windows;
using System.Windows.Data;

namespace DriverDistributor.Common.Rules
{
    public class Wrapper : DependencyObject
    {
        /// <summary>
        /// Defaults to false; its change callback runs BindingRefreshRequired, so turning a rule on
        /// or off revalidates at once instead of waiting for the next edit.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register(nameof(Enabled), typeof(bool), typeof(Wrapper),
            new PropertyMetadata(false, BindingRefreshRequired));

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// Read as a regular expression pattern by the invalid-character rule; it is null by
        /// default and must be given a pattern before that rule is enabled.
        /// </summary>
        public static readonly DependencyProperty InvalidCharactersProperty =
            DependencyProperty.Register(nameof(InvalidCharacters), typeof(string), typeof(Wrapper),
            new PropertyMetadata(null));

        public string InvalidCharacters
        {
            get { return (string)GetValue(InvalidCharactersProperty); }
            set { SetValue(InvalidCharactersProperty, value); }
        }


        /// <summary>
        /// Default 0; the numeric rule passes any value of at least this, so 0 accepts every
        /// non-negative entry and any text that fails to parse.
        /// </summary>
        public static readonly DependencyProperty MinNumericalInputValueProperty =
            DependencyProperty.Register(nameof(MinNumericalInputValue), typeof(int), typeof(Wrapper),
            new PropertyMetadata(0));

        public int MinNumericalInputValue
        {
            get { return (int)GetValue(MinNumericalInputValueProperty); }
            set { SetValue(MinNumericalInputValueProperty, value); }
        }

        public static readonly DependencyProperty MinCharCountProperty =
            DependencyProperty.Register(nameof(MinCharCount), typeof(int), typeof(Wrapper),
            new PropertyMetadata(0));

        public int MinCharCount
        {
            get { return (int)GetValue(MinCharCountProperty); }
            set { SetValue(MinCharCountProperty, value); }
        }

        public static readonly DependencyProperty ReferencePasswordProperty =
           DependencyProperty.Register(nameof(ReferencePassword), typeof(string), typeof(Wrapper),
           new PropertyMetadata(null));

        public string ReferencePassword
        {
            get { return (string)GetValue(ReferencePasswordProperty); }
            set { SetValue(ReferencePasswordProperty, value); }
        }

        /// <summary>
        /// GetBindingExpressionBase returns null when BindingToTrigger is not bound, so the call is
        /// skipped; otherwise UpdateSource pushes the target value through the binding and its
        /// validation rules.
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
