/*
 * Rejects sign-in names that lack an "@" followed later by a dot, checking only once the field is
 * enabled, long enough, and either dirty or forced by a null culture from Validator.IsValid.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace DriverDistributor.Common.Rules
{
    /// <summary>
    /// Checks sign-in name format only once the text reaches MinCharCount, so shorter input always
    /// passes.
    /// </summary>
    public class UPNFormatValidationRule : ValidationRule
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


            // IsDirty is never reset here, so a field cleared after typing still gets checked.
            if (!string.IsNullOrEmpty((value ?? "").ToString()) && Wrapper.Enabled)
            {
                IsDirty = true;
            }

            if (!Wrapper.Enabled || (!IsDirty && cultureInfo != null))
                return ValidationResult.ValidResult;

            // With MinCharCount 3, "ab" passes unchecked, while "abc" is checked and fails.
            if ((value ?? "").ToString().Length >= minCharCount)
            {
                var upnMatch = Regex.IsMatch((value ?? "").ToString(), @"^.+@+.+\.");
                if (!upnMatch)
                    return new ValidationResult(false, "");
            }
            return ValidationResult.ValidResult;
        }
    }
}
