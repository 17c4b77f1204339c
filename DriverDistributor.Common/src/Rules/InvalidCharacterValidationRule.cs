/*
 * A WPF validation rule that fails any value whose text matches the regular expression in the
 * shared Wrapper's InvalidCharacters, and passes everything while that Wrapper is disabled.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace DriverDistributor.Common.Rules
{
    public class InvalidCharacterValidationRule : ValidationRule
    {
        private Wrapper _wrapper;

        public Wrapper Wrapper
        {
            get { return _wrapper; }
            set { _wrapper = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var pattern = Wrapper.InvalidCharacters;

            if (!Wrapper.Enabled)
                return ValidationResult.ValidResult;

            // A null value is tested as empty text; when enabled, InvalidCharacters must hold a
            // pattern, as Regex.IsMatch throws on a null one.
            if (!Regex.IsMatch((value ?? "").ToString(), pattern))
                return ValidationResult.ValidResult;

            return new ValidationResult(false, "");
        }
    }
}
