using System;
using System.Windows.Data;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Compares the first two bound values: OnTrue when they are equal, else OnFalse. Values
    /// that are not of type T give OnFalse.
    /// </summary>
    public class ComparableConverter<T> : IMultiValueConverter where T : IComparable<T>
    {
        public object OnTrue { get; set; } = true;

        public object OnFalse { get; set; } = false;

        protected virtual bool Compare(T left, T right)
        {
            return left.CompareTo(right) == 0;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is T) || !(values[1] is T))
            {
                return OnFalse;
            }

            return Compare((T)values[0], (T)values[1]) ? OnTrue : OnFalse;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// OnTrue when the first bound value is greater than the second.
    /// </summary>
    public class ComparableGreaterConverter<T> : ComparableConverter<T> where T : IComparable<T>
    {
        protected override bool Compare(T left, T right)
        {
            return left.CompareTo(right) > 0;
        }
    }
}
