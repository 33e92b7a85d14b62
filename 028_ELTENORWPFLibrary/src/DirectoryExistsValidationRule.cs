/*
 * Checks that a bound value names an existing directory; blank input passes only when
 * IsBlankAllowed is set.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using System.IO;

namespace ELTENOR.WPFLibrary
{
    public class DirectoryExistsValidationRule : ValidationRule
    {
        public bool IsBlankAllowed { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // A non-string value becomes null here and is treated as blank.
                String val = value as string;
                if (string.IsNullOrWhiteSpace(val))
                {
                    return IsBlankAllowed ? ValidationResult.ValidResult : new ValidationResult(false, "Blank path not allowed");
                }
                else if (!Directory.Exists(val))
                {
                    return new ValidationResult(false, "Path does not exist");
                }
                return ValidationResult.ValidResult;
            }
            catch (Exception)
            {
                // Any exception raised while checking the path reports the value as invalid
                // instead of failing the binding.
                return new ValidationResult(false, "Not a valid path value");
            }
        }
    }
}
