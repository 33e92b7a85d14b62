/*
 * Binding converters that turn bound values into display text: joining several values, mapping an
 * enum or bool to a resource string, picking singular or plural wording for a count, and cutting
 * long strings. Each is meant for one-way use, and every ConvertBack throws. Most of them return
 * DependencyProperty.UnsetValue for null or unset input, which a WPF binding treats as no value
 * and answers with its fallback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Markup;
using System.Reflection;
using System.Windows;
using System.Globalization;
using ELTENOR.Library;

namespace ELTENOR.WPFLibrary
{
	[ValueConversion(typeof(string), typeof(string))]
	public class JoinConverter : IMultiValueConverter
	{
		public string Prepend { get; set; }
		public string Append { get; set; }
		public string Joiner { get; set; } = " - ";
		public bool IsStripEmpty { get; set; } = true;

		/// <summary>
		/// Builds the list Prepend, then each non-null, set value's ToString text, then Append, and
		/// joins it with the parameter string if one is given, else Joiner. With IsStripEmpty true,
		/// values {"A", null, " ", "B"} and Prepend "x" give "x - A - B". A whitespace-only Prepend
		/// or Append is always skipped, whatever IsStripEmpty is.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				List<string> strings = new List<string>();
				if (!string.IsNullOrWhiteSpace(Prepend))
					strings.Add(Prepend);
				foreach(object obj in values) {
					if(obj != null && obj != DependencyProperty.UnsetValue) {
						string str = obj.ToString();
						if (!IsStripEmpty || !string.IsNullOrWhiteSpace(str))
							strings.Add(str);
					}
				}
				if (!string.IsNullOrWhiteSpace(Append))
					strings.Add(Append);

				// Nothing to show gives an empty string, not UnsetValue, so the target shows blank
				// rather than the binding fallback.
				if (strings.Count == 0)
					return "";

				return string.Join((parameter is string) ? (string)parameter : Joiner, strings);

			} catch (Exception) {
				// Any exception, such as a value's ToString throwing, makes the binding use its
				// fallback instead of failing.
				return DependencyProperty.UnsetValue;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}


	[ValueConversion(typeof(object), typeof(string))]
	public class EnumToResourceStringConverter : IValueConverter
	{
		public string Prefix { get; set; }
		public string ResourceAssembly { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Only values that are declared members pass; a [Flags] combination that no member
			// names fails IsDefined and yields UnsetValue.
			if (value == null || value == DependencyProperty.UnsetValue || !value.GetType().IsEnum || !Enum.IsDefined(value.GetType(), value))
				return DependencyProperty.UnsetValue;

			// The assembly is loaded by name on every conversion; with no name set, null is passed
			// on.
			Assembly asm = string.IsNullOrEmpty(ResourceAssembly) ? null : Assembly.Load(ResourceAssembly);
			// A string converter parameter overrides the Prefix property.
			string prefix = (parameter as string) ?? Prefix;

			return value.GetEnumResourceString(prefix, assembly: asm);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}


	[ValueConversion(typeof(bool), typeof(string))]
	public class BoolToResourceStringConverter : IValueConverter
	{
		public string Prefix { get; set; }
		public string ResourceAssembly { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if (value == null || value == DependencyProperty.UnsetValue)
				return DependencyProperty.UnsetValue;

			Assembly asm = string.IsNullOrEmpty(ResourceAssembly) ? null : Assembly.Load(ResourceAssembly);
			string prefix = (parameter as string) ?? Prefix;

			// The resource name is the bool text, with the prefix and an underscore before it when
			// a prefix is set: prefix "Visible" and false give "Visible_False". A non-bool value
			// makes the cast throw.
			string resname = ((bool)value).ToString();
			if (!string.IsNullOrWhiteSpace(prefix))
				resname = prefix + "_" + resname;

			// Without a ResourceAssembly, the lookup uses the entry assembly.
			return StringUtils.GetResourceString(resname, resname,
				asm ?? Assembly.GetEntryAssembly());
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}


	[ValueConversion(typeof(int), typeof(string))]
	public class IntToPluralStringConverter : IValueConverter
	{
		public string Single { get; set; }
		public string Plural { get; set; }
		public bool IsZeroSingle { get; set; }
		public bool IncludeNumber { get; set; }
		public string ZeroNumber { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if (value == null || value == DependencyProperty.UnsetValue)
				return DependencyProperty.UnsetValue;

			string s;
			// Exactly 1 as int, uint or double picks Single. With IsZeroSingle, 0 also picks
			// Single, and so does any value of another type, such as a long; without it, such
			// values take the plural path.
			if (((value is int && (int)value == 1) || 
				(value is uint && (uint)value == 1) ||
				(value is double && (double)value == 1)) ||
				(IsZeroSingle && ((value is int && (int)value == 0) || 
				(value is uint && (uint)value == 0) ||
				(value is double && (double)value == 0) ||
				!(value is int || value is uint || value is double))))
				s = Single.IsEmptyOrWhiteSpace() ? "" : Single;
			else
				s = Plural.IsEmptyOrWhiteSpace() ? (Single.IsEmptyOrWhiteSpace() ? "" : Single + "s") : Plural;

			if (IncludeNumber) {
				// ZeroNumber replaces the text of a zero value, so ZeroNumber "No" gives "No
				// files" instead of "0 files".
				string n = ((ZeroNumber != null) && ((value is int && (int)value == 0) || 
					(value is uint && (uint)value == 0) ||
					(value is double && (double)value == 0)) ? ZeroNumber : value.ToString());

				// If no word was found, only the number is returned.
				s = (s.IsEmptyOrWhiteSpace() ? n : n + " " + s);
			}

			return s;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new InvalidOperationException("IntToPluralStringConverter can only be used OneWay.");
		}
	}


	[ValueConversion(typeof(string), typeof(string))]
	public class LimitStringConverter : IValueConverter
	{
		public int Limit { get; set; }
		public string Append { get; set; } = "...";

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if (value == null || value == System.Windows.DependencyProperty.UnsetValue)
				return DependencyProperty.UnsetValue;

			// Non-string values pass through unchanged.
			if (!(value is string))
				return value;

			string str = value as string;
			// A Limit of zero or less turns truncation off.
			if (Limit <= 0 || str.Length <= Limit)
				return str;

			// Append is added after the cut, so it is not counted in Limit: Limit 5 turns "Hello
			// world" into "Hello...", 8 characters.
			str = str.Substring(0, Limit);
			if (!Append.IsEmptyOrWhiteSpace())
				str += Append;

			return str;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new InvalidOperationException("LimitStringConverter can only be used OneWay.");
		}
	}
}
