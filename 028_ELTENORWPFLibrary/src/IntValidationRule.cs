/*
 * Checks that a WPF binding value is a whole number between Minimum and Maximum inclusive. If it
 * is not, it returns a failed ValidationResult with a message. A null value is accepted as valid.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace ELTENOR.WPFLibrary
{
    public class IntValidationRule: ValidationRule
    {
        /// <summary>
        /// Both bounds default to zero, so unless they are set only 0 passes.
        /// </summary>
        public Int32 Maximum { get; set; }
        public Int32 Minimum { get; set; }
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            if (value != null)
            {
                try
                {
                    String strValue = value.ToString();
                    if (String.IsNullOrWhiteSpace(strValue))
                        return new ValidationResult(false, "Blank value not allowed");

                    // Parse uses the current thread culture, not cultureInfo. A non-numeric or
                    // overflowing string such as "abc" or "99999999999" throws here and gets the
                    // numeric message from the catch.
                    Int32 j = Int32.Parse(strValue);
                    if (j > this.Maximum)
                        return new ValidationResult(false, "Limited to a maximum of " + this.Maximum.ToString());
                    if (j < this.Minimum)
                        return new ValidationResult(false, "Limited to a minimum of " + this.Minimum.ToString());
                }
                catch (Exception)
                {
                    return new ValidationResult(false, "Not a valid numeric value");
                }
            }
            return ValidationResult.ValidResult;
        }
    }
}
