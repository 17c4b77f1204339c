/*
 * WPF validation rule that rejects blank or whitespace-only text, but only once the field has held
 * non-empty text while enabled, so untouched fields aren't flagged.
 */
using System.Globalization;
using System.Windows.Controls;

namespace DriverDistributor.Common.Rules
{
    public class NotEmptyValidationRule : ValidationRule
    {
        public Wrapper Wrapper { set; get; } = new Wrapper() {Enabled = true};

        public bool IsDirty { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // This method only ever sets IsDirty to true, so a later cleared field fails.
            if (!string.IsNullOrEmpty((value ?? "").ToString()) && Wrapper.Enabled)
            {
                IsDirty = true;
            }

            // A null cultureInfo skips the dirty check and validates right away.
            if (!Wrapper.Enabled || (!IsDirty && cultureInfo != null))
            {
                return ValidationResult.ValidResult;
            }

            if (!string.IsNullOrWhiteSpace((value ?? "").ToString()))
                return ValidationResult.ValidResult;
            // Fails with an empty error message.
            return new ValidationResult(false, "");
        }
    }
}
