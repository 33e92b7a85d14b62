/*
 * Builds display text for one sequence definition item the same way the definition converter does,
 * but with fewer GetInfo flags. The first binding value is the item, and the optional second value
 * is a platform name source. A prefix from the converter parameter or Pre is joined to the result.
 */
using JumpDemoPlus.Model;
using ELTENOR.Library;
using System;
using System.Windows;
using System.Windows.Data;

namespace JumpDemoPlus.View
{
  public class SequenceDefnItemInfoConverter : IMultiValueConverter
  {
    #region Get Info Properties

    public Boolean IsParam { get; set; } = true;

    public Boolean IsLimb { get; set; } = true;

    public Boolean IsPlatform { get; set; } = true;

    public Boolean IsVerbose { get; set; } = true;

    public String Pre { get; set; }

    public String Joiner { get; set; } = "\n";

    #endregion

    #region IMultiValueConverter Members

    public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      if (values == null || values.Length < 1 || values[0] == DependencyProperty.UnsetValue)
      {
        return String.Empty;
      }

      var sequenceDefnItem = values[0] as SequenceDefnItem;
      var platformEditor = values.Length < 2 || values[1] == DependencyProperty.UnsetValue ? null : values[1] as IPlatformName;

      String test = parameter as String ?? Pre;
      // Joiner is not passed to GetInfo here, so it only separates the prefix from the body.
      var body = sequenceDefnItem?.GetInfo(IsParam, IsLimb, IsPlatform, platformEditor, IsVerbose) ?? String.Empty;

      // An empty or whitespace prefix returns the body unchanged; an empty body returns the prefix
      // alone.
      if (test.IsEmptyOrWhiteSpace())
      {
        return body;
      }
      if (body.IsEmptyOrWhiteSpace())
      {
        return test;
      }
      return test + Joiner + body;  
    }
    public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
    {
      // Both sources are left unchanged when the target text changes.
      return new Object[] { Binding.DoNothing, Binding.DoNothing };
    }
    #endregion
  }
}
