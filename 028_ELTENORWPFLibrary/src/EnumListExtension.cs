/*
 * Supplies a XAML markup value listing an enum's members, either as the raw values or as
 * EnumListItem pairs of value and display text. EnumType must be set, by constructor or property,
 * before ProvideValue runs. AsString, true by default, picks the item form. Display text comes
 * first from the OnGetItemValue hook (EnumValueListExtension fills it from a prefix-aware string),
 * else from the member's Description attribute, else from its name.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Markup;
using ELTENOR.Library;

namespace ELTENOR.WPFLibrary
{
	public class EnumListExtension : MarkupExtension
	{
		public EnumListExtension()
		{
		}

		public EnumListExtension(Type enumType)
		{
			this.EnumType = enumType;
		}

		public Type EnumType
		{
			get
			{
				return _enumType;
			}
			set
			{
				if (value != _enumType)
				{
					if (null != value)
					{
						// Nullable enum types are accepted and checked by their underlying enum;
						// null clears the type without a check.
						Type enumType = Nullable.GetUnderlyingType(value) ?? value;

						if (!enumType.IsEnum)
							throw new ArgumentException("Type must be for an Enum.");
					}
					_enumType = value;
				}
			}
		}

		public bool AsString
		{
			get
			{
				return _asString;
			}
			set
			{
				_asString = value;
			}
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (null == _enumType)
				throw new InvalidOperationException("The EnumType must be specified.");

			Type actualEnumType = Nullable.GetUnderlyingType(_enumType) ?? _enumType;
			Array enumValues = Enum.GetValues(actualEnumType);

			if (!_asString)
			{
				if (actualEnumType == _enumType)
					return enumValues;
				// For a nullable enum the result gains a leading slot left at null, so a 3-member
				// enum yields [null, A, B, C] and a binding can offer "no value".
				Array tempArray = Array.CreateInstance(_enumType, enumValues.Length + 1);
				for (int i = 0; i < enumValues.Length; i++)
					tempArray.SetValue(enumValues.GetValue(i), i + 1);
				return tempArray;
			}

			var items = new List<EnumListItem>();
			foreach (object value in Enum.GetValues(actualEnumType))
			{
				var text = OnGetItemValue(value);
				// Null from the hook means no custom text, so the member name is used to find its
				// field, and any Description attribute there replaces the name.
				if (text == null)
				{
					text = value.ToString();
					object[] attributes = actualEnumType.GetField(text).GetCustomAttributes(typeof(DescriptionAttribute), false);
					if (attributes != null && attributes.Length > 0)
						text = ((DescriptionAttribute)attributes[0]).Description;
				}
				items.Add(new EnumListItem(value, text));
			}
			return items.ToArray();
		}

		protected virtual string OnGetItemValue(object value)
		{
			return null;
		}

		private Type _enumType;
		private bool _asString = true;
	}

	public class EnumListItem
	{
		public EnumListItem(object value, string text)
		{
			_value = value;
			_text = text;
		}

		public object Value
		{
			get
			{
				return _value;
			}
		}

		/// <summary>
		/// Gets the text to be displayed to the user.
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
		}

		public override string ToString()
		{
			return _text;
		}

		private object _value;
		private string _text;
	}

	public class EnumValueListExtension : EnumListExtension
	{
		public EnumValueListExtension(Type enumType) : base(enumType)
		{
		}

		/// <summary>
		/// Gets or sets the prefix prepended to enumeration names. This is removed in string values.
		/// For example, if an enum value is defined as bird.peacock, using
		/// a value of "bird." for Prefix will result in the OnGetItemValue override returning "peacock".
		/// </summary>
		public string Prefix { get; set; }

		protected override string OnGetItemValue(object value)
		{
			// If ToValueString returns null, the base class falls back to the Description or the
			// name.
			return ((Enum)value).ToValueString(Prefix);
		}
	}
}
