/*
 * A WPF validation rule that fails an integer entry below the shared Wrapper's
 * MinNumericalInputValue; empty entries pass, as does anything while the Wrapper is disabled.
 * IsDirty is set once text is seen while enabled and is never cleared here.
 */
using System.Globalization;
using System.Windows.Controls;

namespace DriverDistributor.Common.Rules
{
    public class NotBelowMinimumNumInputValidationRule : ValidationRule
    {
        private Wrapper _wrapper;
        private bool _isDirty;

        public Wrapper Wrapper
        {
            get { return _wrapper; }
            set { _wrapper = value; }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var minValue = Wrapper.MinNumericalInputValue;
            int valueNum = 0;

            if (!string.IsNullOrEmpty((value ?? "").ToString()) && Wrapper.Enabled)
            {
                IsDirty = true;
            }

            if (!Wrapper.Enabled || (!IsDirty && cultureInfo != null))
                return ValidationResult.ValidResult;

            if (string.IsNullOrEmpty((value ?? "").ToString()))
                return ValidationResult.ValidResult;

            // Leading zeros are trimmed first, and text that fails to parse leaves valueNum at 0,
            // so with a minimum of 5 "007" gives 7 and passes, while "abc" or "000", which trims
            // to empty, gives 0 and fails.
            int.TryParse(((string)value).TrimStart(new char[] { '0' }), out valueNum);

            if (valueNum >= minValue)
                return ValidationResult.ValidResult;

            return new ValidationResult(false, "");
        }
    }
}
