/*
 * Produces a GridLength for a row or column from a position setting and a visibility value bound
 * together. A panel gets its size only on the configured side and only while it is shown.
 */
using System;
using System.Windows;
using System.Windows.Data;
using JumpDemoPlus.Model;

namespace JumpDemoPlus.View
{
  //##############################################################

  public class PosConfigAndVisibilityGridLengthConverter : IMultiValueConverter
  {
    #region Grid Length Properties

    /// <summary>
    /// All lengths default to zero, so a side stays collapsed until its property is set.
    /// </summary>
    public GridLength HiddenValue { get; set; } = new GridLength(0);

    public GridLength LeftValue { get; set; } = new GridLength(0);

    public GridLength TopValue { get; set; } = new GridLength(0);

    public GridLength RightValue { get; set; } = new GridLength(0);

    public GridLength BottomValue { get; set; } = new GridLength(0);

    #endregion

    #region IMultiValueConverter Members

    public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      if (values == null || values.Length < 2 || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
      {
        return HiddenValue;
      }
      // The second value may be a Boolean or a Visibility. True or Visible lets the position
      // decide; false, Collapsed, Hidden or any other type gives HiddenValue.
      if (values[1] is bool)
      {
        if ((bool)values[1] != true)
        {
          return HiddenValue;
        }
      }
      else if (values[1] is Visibility)
      {
        if ((Visibility)values[1] != Visibility.Visible)
        {
          return HiddenValue;
        }
      }
      else
      {
        return HiddenValue;
      }
      // The first value is unboxed as PosConfigEnum; unlisted positions give HiddenValue.
      switch ((PosConfigEnum)values[0])
      {
        case PosConfigEnum.Left:
          return LeftValue;
        case PosConfigEnum.Top:
          return TopValue;
        case PosConfigEnum.Right:
          return RightValue;
        case PosConfigEnum.Bottom:
          return BottomValue;
        default:
          return HiddenValue;
      }
    } 
    public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
    {
      // One DoNothing for each binding, so a changed length never writes back to either source.
      return new Object[] { Binding.DoNothing, Binding.DoNothing };
    }
    #endregion
  }

  //##############################################################
}
