namespace ELTENOR.Library
{
  using System;

  /// <summary>
  /// IFormatProvider and ICustomFormatter
  /// Provides plural support when formatting a string with arguments.
  /// Examples:
  /// "There {0:PLURAL;is;are} {0}" => "There are 2"
  /// Strings;  "{0} file{0:PLURAL;;s} remained" => "3 files remained"    (Note: empty string after "PLURAL;")
  /// Boolean:  "Result is {0:BOOL;good;bad}!" => "Result is bad"
  /// </summary>

  public class PluralFormatProvider : IFormatProvider, ICustomFormatter
  {
    #region IFormatProvider Members

    /// <summary>
    /// Returns itself for any requested type, not only ICustomFormatter.
    /// </summary>
    public object GetFormat(Type formatType)
    {
      // Provide ourselves for ICustomFormatter
      return this;
    }

    #endregion

    #region ICustomFormatter Members

    /// <summary>
    /// Format function that parses our special format and applies the pluralization rules.
    /// </summary>
    /// <param name="format">PLURAL;forOne;forOther or BOOL;forTrue;forFalse - any other format is applied as usual</param>
    /// <param name="arg"></param>
    /// <param name="formatProvider"></param>
    /// <returns></returns>
    public string Format(string format, object arg, IFormatProvider formatProvider)
    {
      // Only int, uint, bool and double args are checked for PLURAL or BOOL; long, decimal, float
      // or a null format fall straight through to the default formatting.
      if (format != null && 
        (arg is int || arg is uint || arg is bool || arg is double))
      {
        // "PLURAL;;s" splits to three parts, so the empty singular form is kept; a fourth or later
        // part is ignored.
        string[] parts = format.Split(new[] { ';' });
        if (parts.Length >= 3 && parts[0] == "PLURAL")
        {
          // For a bool, PLURAL takes the first form when true, so it acts the same as BOOL; a
          // double picks the singular form only when it is exactly 1.
          bool result = arg is int ? (int)arg == 1 :
                        arg is uint ? (uint)arg == 1 :
                                      arg is bool ? (bool)arg :
                        (double)arg == 1;
          return parts[result ? 1 : 2];
        }

        // BOOL needs a bool arg; on an int the format falls through and ToString gets the raw
        // format string.
        if (parts.Length >= 3 && parts[0] == "BOOL" && arg is bool)
        {
          return parts[(bool)arg ? 1 : 2];
        }
      }
      return DefaultFormat(format, arg, formatProvider);
    }

    private string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
    {
      // A null arg formats as an empty string rather than throwing.
      if (arg == null) return "";
      if (arg is IFormattable formattableArg)
      {
        return formattableArg.ToString(format, formatProvider);
      }
      return arg.ToString();
    }
    #endregion
  }

}
