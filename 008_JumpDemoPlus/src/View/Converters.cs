/*
 * Maps view-facing enum values to selector indexes and to styles for WPF bindings. The config view
 * converter translates both ways between the enum and a zero-based index, with -1 standing for no
 * view. Its two switches are inverses and must change together. The two style converters pick one
 * of their settable Style properties for each enum value, work one way only, and use a default
 * style for missing or unlisted values.
 */
using JumpDemoPlus.Service;
using System;
using System.Windows;
using System.Windows.Data;

namespace JumpDemoPlus.View
{
  [ValueConversion(typeof(ConfigViewTypeEnum), typeof(int))]
  public class ConfigViewTypeToIndexConverter : IValueConverter
  {
    #region IValueConverter Members

    public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null || value == DependencyProperty.UnsetValue)
      {
        // -1 is the index a WPF Selector uses for no selection.
        return -1;
      }

      // This order fixes which bound item each view takes, from Client at 0 through Import at 7.
      switch ((ConfigViewTypeEnum)value)
      {
        case ConfigViewTypeEnum.Client:
          return 0;
        case ConfigViewTypeEnum.Layout:
          return 1;
        case ConfigViewTypeEnum.Platform:
          return 2;
        case ConfigViewTypeEnum.ModList:
          return 3;
        case ConfigViewTypeEnum.ModChart:
          return 4;
        case ConfigViewTypeEnum.Analysis:
          return 5;
        case ConfigViewTypeEnum.Defaults:
          return 6;
        case ConfigViewTypeEnum.Import:
          return 7;
        case ConfigViewTypeEnum.None:
        default:
          return -1;
      }
    }

    public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null || value == DependencyProperty.UnsetValue)
      {
        return ConfigViewTypeEnum.None;
      }

      // Unboxes an Int32; a value of another type throws InvalidCastException. Any index outside 0
      // to 7, including -1, gives None.
      switch ((Int32)value)
      {
        case 0:
          return ConfigViewTypeEnum.Client;
        case 1:
          return ConfigViewTypeEnum.Layout;
        case 2:
          return ConfigViewTypeEnum.Platform;
        case 3:
          return ConfigViewTypeEnum.ModList;
        case 4:
          return ConfigViewTypeEnum.ModChart;
        case 5:
          return ConfigViewTypeEnum.Analysis;
        case 6:
          return ConfigViewTypeEnum.Defaults;
        case 7:
          return ConfigViewTypeEnum.Import;
        default:
          return ConfigViewTypeEnum.None;
      }
    }
    #endregion
  }

  //##############################################################

  [ValueConversion(typeof(MessageContextButtonTypeEnum), typeof(Style))]
  public class MessageButtonTypeStyleConverter : IValueConverter
  {
    #region Style Properties

    /// <summary>
    /// Used for missing values and for any enum value not listed in the switch.
    /// </summary>
    public Style DialogStyle { get; set; }

    public Style CommandStyle { get; set; }

    public Style PrimaryStyle { get; set; }

    public Style RemoveStyle { get; set; }

    public Style LinkStyle { get; set; }

    #endregion

    #region IValueConverter Members

    public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null || value == DependencyProperty.UnsetValue)
      {
        return DialogStyle;
      }

      // Apart from Dialog, each case returns its style as set, with no fallback, so an unset style
      // yields null.
      switch ((MessageContextButtonTypeEnum)value)
      {
        case MessageContextButtonTypeEnum.Dialog:
          return DialogStyle;
        case MessageContextButtonTypeEnum.Command:
          return CommandStyle;
        case MessageContextButtonTypeEnum.Primary:
          return PrimaryStyle;
        case MessageContextButtonTypeEnum.Remove:
          return RemoveStyle;
        case MessageContextButtonTypeEnum.Link:
          return LinkStyle;
        default:
          return DialogStyle;
      }
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion

  }

  //##############################################################

  [ValueConversion(typeof(WeighStateTypeEnum), typeof(Style))]
  public class WeighStyleConverter : IValueConverter
  {
    #region Style Properties

    /// <summary>
    /// Used for Inactive, for missing or unlisted states, and as the fallback for any state whose
    /// own style is unset.
    /// </summary>
    public Style DefaultStyle { get; set; }

    public Style ActiveStyle { get; set; }

    public Style StoppedStyle { get; set; }

    public Style PartialStyle { get; set; }

    public Style CompleteStyle { get; set; }

    #endregion

    #region IValueConverter Members

    public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null || value == DependencyProperty.UnsetValue)
      {
        return DefaultStyle;
      }
      switch ((WeighStateTypeEnum)value)
      {
        case WeighStateTypeEnum.Inactive:
          return DefaultStyle;
        case WeighStateTypeEnum.Active:
          // Unlike the message button converter, each state falls back to DefaultStyle when its
          // own style is unset.
          return ActiveStyle ?? DefaultStyle;
        case WeighStateTypeEnum.Stopped:
          return StoppedStyle ?? DefaultStyle;
        case WeighStateTypeEnum.Partial:
          return PartialStyle ?? DefaultStyle;
        case WeighStateTypeEnum.Complete:
          return CompleteStyle ?? DefaultStyle;
        default:
          return DefaultStyle;
      }
    }
    public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }

  //##############################################################
}
