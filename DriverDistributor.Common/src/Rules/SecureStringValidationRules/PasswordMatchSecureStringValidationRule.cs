/*
 * A WPF validation rule for a SecureString entry that fails when its plain text differs from the
 * shared Wrapper's ReferencePassword. Unlike the other rules, IsDirty is recomputed on every call
 * and is true only for non-empty text while enabled, so an empty entry always passes here, as does
 * any entry while ReferencePassword is null.
 */
using System;
using System.Globalization;
using System.Security;
using System.Windows.Controls;

namespace DriverDistributor.Common.Rules.SecureStringValidationRules
{
    public class PasswordMatchSecureStringValidationRule : ValidationRule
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
            else
            {
                IsDirty = false;
            }


            if (!Wrapper.Enabled || (!IsDirty && cultureInfo != null))
                return ValidationResult.ValidResult;

            if (IsDirty && Wrapper.Enabled && Wrapper.ReferencePassword != null)
            {
                // The comparison is string.Equals, exact and case-sensitive: with
                // ReferencePassword "Abc1", "abc1" fails and "Abc1" passes.
                if (!Wrapper.ReferencePassword.Equals(plainValue))
                {
                    return new ValidationResult(false, "");
                }
                return ValidationResult.ValidResult;
            }

            return ValidationResult.ValidResult;
        }
    }
}
