/*
 * A WPF validation rule for a SecureString entry that fails when its plain text is empty. It
 * passes while the Wrapper is disabled or ShouldTurnOffInitialValidation is set; otherwise an
 * untouched entry passes when a culture is given, but a null culture, as Validator.IsValid passes,
 * forces the check.
 */
using System.Globalization;
using System.Security;
using System.Windows.Controls;

namespace DriverDistributor.Common.Rules.SecureStringValidationRules
{
    public class NotEmptySecureStringValidationRule : ValidationRule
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
            if (Wrapper.Enabled && Wrapper.ShouldTurnOffInitialValidation)
                return ValidationResult.ValidResult;

            string plainValue = "";

            if (value != null)
            {
                PasswordSecureString securePassword = new PasswordSecureString((SecureString)value);
                plainValue = securePassword.EquivalentPlainString;
            }

            if (!string.IsNullOrEmpty(plainValue) && Wrapper.Enabled)
            {
                IsDirty = true;
            }

            // IsDirty is never cleared here, so a password that was typed and then erased stays
            // dirty and fails below even when a culture is given.
            if (!Wrapper.Enabled || (!IsDirty && cultureInfo != null))
                return ValidationResult.ValidResult;

            if (!string.IsNullOrEmpty(plainValue))
                return ValidationResult.ValidResult;

            return new ValidationResult(false, "");
        }
    }
}
