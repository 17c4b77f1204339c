/*
 * A WPF validation rule for a SecureString entry that fails when its plain text, converted through
 * PasswordSecureString, is shorter than the shared Wrapper's MinCharCount. It passes while the
 * Wrapper is disabled, while ShouldTurnOffInitialValidation is set, and until some text has been
 * seen; unlike the other SecureString rules, a null culture does not force the check.
 */
using System.Globalization;
using System.Security;
using System.Windows.Controls;

namespace DriverDistributor.Common.Rules.SecureStringValidationRules
{
    public class MinimumCharacterCountSecureStringValidationRule : ValidationRule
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
            var minCharCount = Wrapper.MinCharCount;

            string plainValue = "";

            if (Wrapper.Enabled && Wrapper.ShouldTurnOffInitialValidation)
                return ValidationResult.ValidResult;

            if (value != null)
            {
                PasswordSecureString securePassword = new PasswordSecureString((SecureString)value);
                plainValue = securePassword.EquivalentPlainString;
            }

            if (!string.IsNullOrEmpty(plainValue) && Wrapper.Enabled)
            {
                IsDirty = true;
            }

            if (!Wrapper.Enabled || (!IsDirty))
                return ValidationResult.ValidResult;

            // With MinCharCount 8, "abc" gives 3 < 8 and fails, while the default MinCharCount of
            // 0 lets any length pass.
            if (plainValue.Length < minCharCount)
            {
                return new ValidationResult(false, "");
            }

            return ValidationResult.ValidResult;
        }
    }
}
