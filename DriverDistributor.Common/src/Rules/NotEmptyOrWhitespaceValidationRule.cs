/*
 * A WPF validation rule that fails empty or whitespace-only text; its Wrapper defaults to an
 * enabled one, so it checks even when no Wrapper is set.
 */
using System.Globalization;
using System.Windows.Controls;

namespace DriverDistributor.Common.Rules
{
    public class NotEmptyOrWhitespaceValidationRule : ValidationRule
    {
        private Wrapper _wrapper = new Wrapper()
        {
            Enabled = true
        };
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

            if (!string.IsNullOrEmpty((value ?? "").ToString()) && Wrapper.Enabled)
            {
                IsDirty = true;
            }

            // An untouched field passes when a culture is given, but a null culture, as
            // Validator.IsValid passes, forces the check, so an untouched blank field fails there;
            // "   " sets IsDirty yet fails below.
            if (!Wrapper.Enabled || (!IsDirty && cultureInfo != null))
                return ValidationResult.ValidResult;

            if (!string.IsNullOrWhiteSpace((value ?? "").ToString()))
                return ValidationResult.ValidResult;

            return new ValidationResult(false, "");
        }
    }
}
