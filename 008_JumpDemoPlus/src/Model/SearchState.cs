/*
 * Defines two immutable types: an athlete search criterion (a search kind plus an optional
 * attribute type), and a value chosen for such a criterion. Both override Equals and GetHashCode
 * to compare by content, so separately built instances with the same parts are equal. ToString
 * turns a value into display text, falling back to the resource key itself when no resource string
 * exists.
 */
using System;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.Model
{
	public class AthleteSearchType
	{ public AthleteSearchTypeEnum Type { get; }

		public AttributeTypeExtra AttributeType { get; }

		public bool IsNone => Type == AthleteSearchTypeEnum.None;
		/// <summary>
		/// An Attribute kind without an AttributeType does not count as an attribute search.
		/// </summary>
		public bool IsAttribute => Type == AthleteSearchTypeEnum.Attribute && AttributeType != null;

		public AthleteSearchType(AthleteSearchTypeEnum type, AttributeTypeExtra attributeType = null)
		{ Type = type; AttributeType = attributeType; }

		public static readonly AthleteSearchType None = new AthleteSearchType(AthleteSearchTypeEnum.None);

		public override bool Equals(object obj)
		{
			if (!(obj is AthleteSearchType athleteSearchType))
				return false;
			// The reference check comes after the type test, and Equals(object, object) then
			// handles a null AttributeType on either side.
			if (athleteSearchType == (object)this)
				return true;
			return Type == athleteSearchType.Type && Equals(AttributeType, athleteSearchType.AttributeType);
		}

		public override int GetHashCode()
		{
			// XOR of the part hashes, with 0 for a null attribute, so content-equal instances hash
			// alike.
			return Type.GetHashCode() ^ (AttributeType == null ? 0 : AttributeType.GetHashCode());
		}

		public override string ToString()
		{
			return IsAttribute ? AttributeType.Name : Type.ToValueString();
		}
	}

	public class AthleteSearchValue
	{ public AthleteSearchType Type { get; }

		public object Value { get; }

		/// <summary>
		/// Null when Value holds anything other than an AttributeValueExtra.
		/// </summary>
		public AttributeValueExtra AttributeValue => Value as AttributeValueExtra;
		/// <summary>
		/// Wrong or missing values fall back to Gender.NotKnown and 0 rather than throwing.
		/// </summary>
		public Gender GenderValue => Value is Gender ? (Gender)Value : Gender.NotKnown;
		public int IntValue => Value is int ? (int)Value : 0;

		/// <summary>
		/// The constructor rejects a null Type, so in practice this depends only on the search
		/// kind.
		/// </summary>
		public bool IsNone => Type == null || Type.Type == AthleteSearchTypeEnum.None;
		/// <summary>
		/// A real criterion that has no chosen value yet.
		/// </summary>
		public bool IsEmpty => Type != null && Type.Type != AthleteSearchTypeEnum.None && Value == null;
		public bool IsAttribute => Type != null && Type.Type == AthleteSearchTypeEnum.Attribute && AttributeValue != null;
		public bool IsGenderValue => Value is Gender;
		public bool IsIntValue => Value is int;

		public AthleteSearchValue(AthleteSearchType athleteSearchType, object value = null)
		{ Type = athleteSearchType ?? throw new ArgumentNullException(nameof(athleteSearchType)); Value = value; }

		public static readonly AthleteSearchValue None = new AthleteSearchValue(AthleteSearchType.None);

		public override bool Equals(object obj)
		{
			if (!(obj is AthleteSearchValue athleteSearchValue))
				return false;
			if (athleteSearchValue == (object)this)
				return true;
			return Equals(Type, athleteSearchValue.Type) && Equals(Value, athleteSearchValue.Value);
		}

		public override int GetHashCode()
		{
			return Type.GetHashCode() ^ (Value == null ? 0 : Value.GetHashCode());
		}

		/// <summary>
		/// Resource keys that also serve as fallback text when no resource string is found.
		/// </summary>
		public static readonly string NoneString = "AthleteSearchValue_None";
		public static readonly string EmptyString = "AthleteSearchValue_Empty";
		public static readonly string MonthPreString = "AthleteSearchValue_Month_";

		/// <summary>
		/// Checks run in order: None, then a missing value (Type's text formatted into the Empty
		/// string), then attribute, gender, birth year and birth month. Month 3 looks up
		/// "AthleteSearchValue_Month_3". Any other kind shows its type text.
		/// </summary>
		public override string ToString()
		{
			if (IsNone)
				return StringUtils.GetResourceString(NoneString, NoneString);
			if (Value == null)
				return string.Format(StringUtils.GetResourceString(EmptyString, EmptyString), Type.ToString());
			if (IsAttribute)
				return AttributeValue.Name;
			if (Type.Type == AthleteSearchTypeEnum.Gender)
				return GenderValue.ToValueString();
			if (Type.Type == AthleteSearchTypeEnum.BirthYear)
				return IntValue.ToString();
			if (Type.Type == AthleteSearchTypeEnum.BirthMonth)
			{
				string str = MonthPreString + IntValue.ToString();
				return StringUtils.GetResourceString(str, str);
			}
			return Type.ToString();
		}
	}
}
