/*
 * Builds display text for a sequence definition from a multi-binding. The first value is the
 * definition; the optional second value is a platform name source, passed to GetInfo along with
 * the flag properties. A prefix, taken from the converter parameter when it is a string and
 * otherwise from Pre, is joined to that text with Joiner.
 */
using JumpDemoPlus.Model;
using ELTENOR.Library;
using System;
using System.Windows;
using System.Windows.Data;

namespace JumpDemoPlus.View
{
  public class SequenceDefnInfoConverter : IMultiValueConverter
  {
    #region Get Info Properties

    public Boolean IsName { get; set; } = true;

    public Boolean IsItems { get; set; } = true;

    public Boolean IsAttr { get; set; } = true;

    public Boolean IsNum { get; set; } = true;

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

      var sequenceDefn = values[0] as SequenceDefn;
      // A missing second binding, or a value of another type, passes null for the platform.
      var platformEditor = values.Length < 2 || values[1] == DependencyProperty.UnsetValue ? null : values[1] as IPlatformName;

      String test = parameter as String ?? Pre;
      // A first value that is not a SequenceDefn gives an empty body.
      var body = sequenceDefn?.GetInfo(IsName, IsItems, IsAttr, IsNum, IsParam, IsLimb, IsPlatform, platformEditor, IsVerbose, Joiner) ?? String.Empty;

      // With the prefix "Info:" and the body "A", the result is "Info:\nA"; an empty body returns
      // just "Info:".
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
      return new Object[] { Binding.DoNothing, Binding.DoNothing };
    } 
    #endregion
  }
}
