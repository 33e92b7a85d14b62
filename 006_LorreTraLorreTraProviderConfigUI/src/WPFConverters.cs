using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProviderConfigUI.WPF
{
	/// <summary>
	/// Standard WPF pattern for a converter from an enum value to a visibility.
	/// </summary>
	/// <remarks>
	/// It's sort of the opposite to <see cref="BoolToVisibilityConverter"/>
	/// by converting an expected (data bound) enum value to a visible value.
	/// </remarks>
	[ValueConversion(typeof(object), typeof(Visibility))]
	public class EnumToVisibilityConverter : IValueConverter
	{
		/// <summary />
		public string Visible { get; set; }

		/// <summary />
		public Visibility OnVisible { get; set; }

		/// <summary />
		public Visibility OnNotVisible { get; set; } = Visibility.Collapsed;

		/// <summary />
		public EnumToVisibilityConverter()
		{
		}

		/// <summary>
		/// Convert the given data-bound enum value to a Visibility enumeration value depending on whether
		/// the visible value (ConverterParameter or <see cref="Visible"/>) matches the data context value
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null, unset or undefined enum values return UnsetValue, so the binding uses its
			// fallback.
			if (value == null || value == DependencyProperty.UnsetValue || !Enum.IsDefined(value.GetType(), value))
				return DependencyProperty.UnsetValue;

			// A non-empty ConverterParameter takes precedence over the Visible property.
			string visibleEnumValue = parameter as string;

			if (String.IsNullOrWhiteSpace(visibleEnumValue))
				visibleEnumValue = Visible;

			// Parsing as a generic Enum doesn't work
			object visibleEnum = Enum.Parse(value.GetType(), visibleEnumValue);

			if (visibleEnum == null)
				return DependencyProperty.UnsetValue;

			// The comparison uses the bound value's own enum type, so the parameter text must name
			// one of its members or Enum.Parse throws.
			return visibleEnum.Equals(value) ? OnVisible : OnNotVisible;
		}

		/// <summary>
		/// Unsupported conversion.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Convert a boolean foor visibility in WPF (emulates BooleanToVisibilityConverter but without a singleton)
	/// </summary>
	/// <remarks>
	/// Note: "OnVisible" and "OnNotVisible" simply refer to if and when the *source value* (put there by the application)
	/// compares to <see cref="Visible"/>, not to the <see cref="Visibility"/> result.
	/// </remarks>
	[ValueConversion(typeof(bool), typeof(Visibility))]
	public class BoolToVisibilityConverter : IValueConverter
	{
		/// <summary />
		public bool Visible { get; set; }

		/// <summary />
		public Visibility OnVisible { get; set; }

		/// <summary />
		public Visibility OnNotVisible { get; set; }

		/// <summary />
		public BoolToVisibilityConverter()
		{
			Visible = true;
			OnVisible = Visibility.Visible;
			OnNotVisible = Visibility.Collapsed;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or unset source counts as not visible whatever Visible is set to.
			if (value == null || value == DependencyProperty.UnsetValue)
				return OnNotVisible;

			return ((bool)value == Visible) ? OnVisible : OnNotVisible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Converter for data binding where visibility is dependent on some non-null value.
	/// With <see cref="VisibleWhenValid"/> set, a non-null value is visible; otherwise the meaning is reversed.
	/// </summary>
	[ValueConversion(typeof(object), typeof(Visibility))]
	public class NullToVisibilityConverter : IValueConverter
	{
		public bool VisibleWhenValid { get; set; }

		public Visibility OnVisible { get; set; }

		public Visibility OnNotVisible { get; set; }

		public NullToVisibilityConverter()
		{
			VisibleWhenValid = true;
			OnVisible = Visibility.Visible;
			OnNotVisible = Visibility.Collapsed;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only null or unset values count as invalid; any other value, including false or an
			// empty string, counts as valid.
			if ((value == null) || (value == DependencyProperty.UnsetValue))
				return (VisibleWhenValid) ? OnNotVisible : OnVisible;

			return (VisibleWhenValid) ? OnVisible : OnNotVisible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Converter for formatting a version number byte in XAML.
	/// </summary>
	[ValueConversion(typeof(byte), typeof(string))]
	public class VersionNumberConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value is cast straight to byte, so any other boxed type throws.
			return ((byte)value).ToVersionString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
