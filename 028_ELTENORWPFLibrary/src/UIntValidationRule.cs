/*
 * Checks that text parses as an unsigned integer within optional bounds. A Minimum or Maximum of
 * zero means that bound is not checked.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace ELTENOR.WPFLibrary
{
    public class UIntValidationRule : ValidationRule
    {
        public uint Maximum { get; set; }
        public uint Minimum { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value passes, while a blank string fails.
            if (value != null)
            {
                try
                {
                    string val = value.ToString();
                    if (string.IsNullOrWhiteSpace(val))
                    {
                        return new ValidationResult(false, "Blank value not allowed");
                    }
                    // Negative, decimal, overflowing or otherwise unparsable text makes Parse
                    // throw, and the catch reports it as not numeric.
                    uint n = uint.Parse(val);
                    if (Maximum != 0 && n > Maximum)
                    {
                        // Bounds are inclusive: e.g. with Maximum 10, the value 10 passes and 11
                        // fails.
                        return new ValidationResult(false, "Limited to a maximum of " + Maximum);
                    }
                    else if (Minimum != 0 && n < Minimum)
                    {
                        return new ValidationResult(false, "Limited to a minimum of " + Minimum);
                    }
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
