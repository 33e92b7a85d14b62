/*
 * Turns a signed Double into a brush or a short signed text for chart comparison displays. The
 * brush converter places the value in bands that mirror around zero, with edges at GoodRange,
 * VeryGoodRange and 100. When a band's brush is unset, it falls back to the next milder brush. The
 * string converter scales the value, rounds it toward or away from zero, and prefixes a sign
 * string. Both work one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace JumpDemoPlus.View
{
  //##############################################################

  [ValueConversion(typeof(Double), typeof(Brush))]
  public class ChartDataCompareBrushConverter : IValueConverter
  {
    /// <summary>
    /// Edge of the good and bad bands; values closer to zero than this on either side get
    /// CentreBrush. If it is not below VeryGoodRange, the good band is empty.
    /// </summary>
    public Double GoodRange { get; set; } = 30;

    public Double VeryGoodRange { get; set; } = 80;

    #region Brush Properties

    public Brush WorstBrush { get; set; }

    public Brush VeryBadBrush { get; set; }

    public Brush BadBrush { get; set; }

    public Brush CentreBrush { get; set; }

    public Brush GoodBrush { get; set; }

    public Brush VeryGoodBrush { get; set; }

    public Brush BestBrush { get; set; }

    #endregion

    #region IValueConverter Members

    public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      // A missing or unset binding value shows the centre brush.
      if (value == null || value == DependencyProperty.UnsetValue)
      {
        return CentreBrush;
      }

      // The value must be a boxed Double; any other type throws InvalidCastException here.
      Double number = (Double)value;
      // With the defaults 30 and 80: 50 gives GoodBrush, 85 VeryGoodBrush, and 100 or more
      // BestBrush; -29 gives CentreBrush, -50 BadBrush, and -100 or less WorstBrush.
      if (number >= 0)
      {
        if (number < GoodRange)
        {
          return CentreBrush;
        }
        else if (number < VeryGoodRange)
        {
          return GoodBrush ?? CentreBrush;
        }
        else if (number < 100)
        {
          return VeryGoodBrush ?? GoodBrush ?? CentreBrush;
        }
        else
        {
          return BestBrush ?? VeryGoodBrush ?? GoodBrush ?? CentreBrush;
        }
      }
      else
      {
        if (number > -GoodRange)
        {
          return CentreBrush;
        }
        else if (number > -VeryGoodRange)
        {
          return BadBrush ?? CentreBrush;
        }
        else if (number > -100)
        {
          return VeryBadBrush ?? BadBrush ?? CentreBrush;
        }
        else
        {
          return WorstBrush ?? VeryBadBrush ?? BadBrush ?? CentreBrush;
        }
      }
    }
    public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }

  //##############################################################

  [ValueConversion(typeof(Double), typeof(String))]
  public class ChartDataCompareStringConverter : IValueConverter
  {
    /// <summary>
    /// Applied before rounding, so 0.25 with Multiplier 100 shows "+25".
    /// </summary>
    public Double Multiplier { get; set; } = 1;

    public Boolean IsFloored { get; set; } = true;

    #region String Properties

    public String UnknownString { get; set; } = "~";

    public String ZeroString { get; set; } = "0";

    public String PosString { get; set; } = "+";

    public String NegString { get; set; } = "-";

    #endregion

    #region IValueConverter Members

    public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      // Missing values show UnknownString instead of a number.
      if (value == null || value == DependencyProperty.UnsetValue)
      {
        return UnknownString;
      }

      Double number = (Double)value * Multiplier;
      // Floored drops the fraction toward zero, so 2.7 gives "+2" and -2.7 gives "-2"; otherwise
      // the magnitude rounds up, giving "+3" and "-3". A floored 0.4 becomes 0 and shows
      // ZeroString.
      if (IsFloored)
      {
        number = number >= 0 ? Math.Floor(number) : -Math.Floor(-number);
      }
      else
      {
        number = number >= 0 ? Math.Ceiling(number) : -Math.Ceiling(-number);
      }
      if (number != 0)
      {
        // The sign comes only from PosString or NegString; the magnitude is printed without its
        // own sign.
        return number > 0 ? PosString + number.ToString() : NegString + (-number).ToString();
      }
      return ZeroString;
    }
    public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }

  //##############################################################
}
