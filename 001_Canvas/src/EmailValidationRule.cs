/*
 * WPF binding validation rule that fails only non-empty text that Validations.EmailAddressCheck
 * rejects.
 */
using System.Globalization;
using System.Windows.Controls;
using Canvas.Common;

namespace Canvas
{
    public class EmailValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strEmail = value as string;
            // Null, empty or non-string values pass, which leaves an empty field valid, and a
            // failure carries no error content.
            if (!string.IsNullOrEmpty(strEmail) && Validations.EmailAddressCheck(strEmail) == false)
            {
                return new ValidationResult(false, null);
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
