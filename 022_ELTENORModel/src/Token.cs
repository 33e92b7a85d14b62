using System;
using System.Globalization;

namespace ELTENOR.Model;

/// <summary>
/// A named session token holding one value: a string, a Guid, an unsigned number or a date.
/// Tokens do not change; Rename gives a new token with the same value.
/// </summary>
public class Token
{
	private readonly object _value;

	public string Name { get; }

	private Token( string name, object value )
	{
		Name = name;
		_value = value;
	}

	public bool IsString => _value is string;
	public bool IsGuid => _value is Guid;
	public bool IsULong => _value is ulong;
	public bool IsDateTime => _value is DateTime;

	public string String => _value as string;
	public Guid Guid => _value is Guid g ? g : Guid.Empty;
	public ulong ULongValue => _value is ulong u ? u : 0;
	public DateTime DateTime => _value is DateTime d ? d : DateTime.MinValue;

	/// <summary>A null value gives no token.</summary>
	public static Token FromString( string name, string value ) => value == null ? null : new Token( name, value );

	/// <summary>A null value gives no token.</summary>
	public static Token FromGuid( string name, Guid? value ) => value == null ? null : new Token( name, value.Value );

	/// <summary>A zero value gives no token unless allowZero is set.</summary>
	public static Token FromULong( string name, ulong value, bool allowZero = false ) => value == 0 && !allowZero ? null : new Token( name, value );

	public static Token FromDateTime( string name, DateTime value ) => new Token( name, value );

	public Token Rename( string name ) => new Token( name, _value );

	public override string ToString()
	{
		string value = _value is DateTime d ? d.ToString( "o", CultureInfo.InvariantCulture ) : Convert.ToString( _value, CultureInfo.InvariantCulture );
		return $"{Name}={value}";
	}
}
