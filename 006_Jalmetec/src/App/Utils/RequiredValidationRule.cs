/*
 * Two WPF validation rules for text bindings. The first fails a blank string with the message
 * "Required". The second fails only when both the bound string and OtherField are blank, and
 * reports ValidationMessage. Any value that is not a string, null included, passes both rules.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Jalmetec.App.Utils
{
    public class RequiredValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is string s)
            {
                return !string.IsNullOrWhiteSpace(s) ? ValidationResult.ValidResult : new ValidationResult(false, "Required");
            }

            return ValidationResult.ValidResult;
        }
    }

    public class RequiredOneOfTwoValidationRule : ValidationRule
    {
        public string OtherField { get; set; }
        public string ValidationMessage { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is string s)
            {
                // OtherField is an ordinary property, so this check uses whatever string it holds
                // at the moment validation runs.
                return !string.IsNullOrWhiteSpace(s) || !string.IsNullOrWhiteSpace(OtherField) ?
                    ValidationResult.ValidResult : new ValidationResult(false, ValidationMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
