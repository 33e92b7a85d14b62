/*
 * Persists a set of named session tokens as an entity, storing the holder as compact JSON. Tokens
 * implements the entity interface with fixed answers for type, owner, placeholder and data state,
 * and copies between instances through DeepCopyTo. ValueJson turns Holder into text and back
 * through TokensJsonConverter. The converter writes each token as a three-element array of name,
 * type code and value, and reads such arrays back into a new TokenHolder. Failures in either
 * direction are swallowed rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using ELTENOR.Library;

namespace ELTENOR.Model;

//==========================================================================

/// <summary>A ELTENOR.Model.Tokens instance is an <see cref="IEntity"/> that holds a
/// <see cref="TokenHolder"/> which holds a set of named session tokens.</summary>
public class Tokens : IEntity
{
	public EntityId? EntityId { get; set; }
	public EntityType Entity => EntityType.Tokens;
	public Guid Id
	{
		// With no EntityId the id reads as Guid.Empty.
		get { return EntityId?.Id ?? Guid.Empty; }
		set { EntityId = EntityId.FromValue( Entity, value ); }
	}
	public IEntityAccess? Access { get; private set; }
	/// <summary>
	/// keepDirect has no effect here; only Access is stored.
	/// </summary>
	public void SetAccess( IEntityAccess? access, bool keepDirect ) { Access = access; }

	public string Name { get; set; }
	public string FullName => !Name.IsEmptyOrWhiteSpace() ? Name : "Unknown";
	public string InfoName => FullName+(Holder is null ? "" : $" - {Holder}");
	public override string ToString() => EntityExtensions.EntityToString( this, true, true );
	public IEntityLink? Owner => null;
	public EntityInfo? Info { get; set; }

	public bool IsValid => Holder?.IsValid == true;
	/// <summary>
	/// True both for a null holder and for an empty one, while IsValid needs a holder with at least
	/// one token.
	/// </summary>
	public bool IsEmpty => Holder?.IsEmpty != false;
	public Tokens() { Name = "Unknown"; }

	public bool IsPlaceholder => false;
	public bool IsGenerated => false;
	public RegisterType RegisterType { get; set; }
	public DataState DataState => DataState.Basic;

	public IEntity? CopyEntity( EntityPart part = EntityPart.Members|EntityPart.Attributes|EntityPart.Embedded|EntityPart.Data )
	{
		return CopyToEntity( new Tokens(), part );
	}
	/// <summary>
	/// Only the Members flag matters: with it, Name and a copied holder are transferred, while
	/// EntityId, Access and Info are copied regardless. A target that is not a Tokens gives null.
	/// </summary>
	protected IEntity? CopyToEntity( IEntity? entity, EntityPart part = EntityPart.Members|EntityPart.Attributes|EntityPart.Embedded|EntityPart.Data )
	{
		return DeepCopyTo( entity as Tokens, part.HasFlag(EntityPart.Members) );
	}
	public bool CopyFromEntity( IEntity? entity, EntityPart part = EntityPart.Members|EntityPart.Attributes|EntityPart.Embedded|EntityPart.Data )
	{
		// True exactly when the source is a Tokens, since copying into this non-null instance
		// always returns it.
		return (entity as Tokens)?.CopyToEntity( this, part ) is not null;
	}

	/// <summary>Gets or sets the <see cref="TokenHolder"/> instance held by this instance,
	/// or a null reference if it does not hold any instance.</summary>
	public TokenHolder? Holder { get; set; }
	
	//======================================================================
	//==== JSON Interface ====
	//======================================================================
	
	private JsonSerializer _getSerializer()
	{
		var converters = new List<JsonConverter>(1);
		converters.Add( new TokensJsonConverter() );

		return JsonSerializer.CreateDefault( new JsonSerializerSettings {
			Converters = converters, Formatting = Formatting.None,
		} );
	}

	public string? ValueJson
	{
		get
		{
			try
			{
				// Any failure during serialization makes the getter return null instead of
				// throwing; a null Holder is written as JSON null.
				using( var writer = new StringWriter() )
				{
					var serializer = _getSerializer();
					serializer.Serialize( writer, Holder );
					return writer.ToString();
				}
			}
			catch( Exception ) { return null; }
		}

		set
		{
			// A null or malformed value, or a token value that cannot be cast to its type code,
			// throws inside this block and leaves Holder as it was; JSON whose top level is not an
			// array sets Holder to null.
			try
			{
				using( var reader = new StringReader(value) )
				{
					var serializer = _getSerializer();
					Holder = (serializer.Deserialize( reader, typeof( TokenHolder ) ) as TokenHolder);
				}
			}
			catch( Exception ) {}
		}
	}

	//==========================================================================

	private Tokens? DeepCopyTo( Tokens? copy, bool copyMembers )
	{
		if( copy is null ) return null;
		copy.EntityId = EntityId;
		copy.Access = Access;
		if( copyMembers )
		{
			copy.Name = Name;
			// The holder is copied, so the two entities do not share one dictionary.
			copy.Holder = Holder?.DeepCopy();
		}
		copy.Info = Info;
		return copy;
	}
}

//==========================================================================

public class TokensJsonConverter : JsonConverter
{
	public override bool CanConvert( Type objectType ) => objectType == typeof(TokenHolder);
	public override bool CanWrite => true;
	public override bool CanRead => true;
		
	//======================================================================
		
	public override void WriteJson( JsonWriter writer, object? value, JsonSerializer serializer )
	{
		WriteJsonHolder( writer, value as TokenHolder );
	}
		
	private void WriteJsonHolder( JsonWriter writer, TokenHolder? holder )
	{
		if( holder is null )
		{
			writer.WriteNull();
			return;
		}

		writer.WriteStartArray();
		foreach( var token in holder.Tokens )
		{
			WriteJsonToken( writer, token );
		}
		writer.WriteEndArray();
	}
		
	private void WriteJsonToken( JsonWriter writer, Token token )
	{
		if( token == null )
		{
			writer.WriteNull();
			return;
		}

		writer.WriteStartArray();
		writer.WriteValue( token.Name );
		// Type codes are G for guid, S for string, U for unsigned long, D for date-time and N for
		// any other kind, whose value is written as null. Example: a string token "CoreSync"
		// holding "abc" becomes ["CoreSync","S","abc"].
		writer.WriteValue( token.IsGuid ? "G" : token.IsString ? "S" : token.IsULong ? "U" : token.IsDateTime ? "D" : "N");
		if( token.IsGuid ) writer.WriteValue( token.Guid );
		else if( token.IsString ) writer.WriteValue( token.String );
		else if( token.IsULong ) writer.WriteValue( token.ULongValue );
		else if( token.IsDateTime ) writer.WriteValue( token.DateTime );
		else writer.WriteNull();
		writer.WriteEndArray();
	}

	//======================================================================
		
	public override object? ReadJson( JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer )
	{
		// Reads the whole value at once; anything but an array yields a null holder.
		var jarray = Newtonsoft.Json.Linq.JToken.ReadFrom( reader ) as Newtonsoft.Json.Linq.JArray;
		return ReadJsonHolder( jarray );
	}
		
	private TokenHolder? ReadJsonHolder( Newtonsoft.Json.Linq.JArray? jarray )
	{
		if( jarray == null ) return null;
		var holder = new TokenHolder();
		foreach( var jtoken in jarray )
		{
			// Unreadable entries come back null and are dropped by AddToken, and a repeated name
			// keeps the last entry.
			holder.AddToken( ReadJsonToken(jtoken as Newtonsoft.Json.Linq.JArray) );
		}
		return holder;
	}
	private Token? ReadJsonToken( Newtonsoft.Json.Linq.JArray? jarray )
	{
		// Entries that are not arrays or have fewer than three elements are skipped; extra
		// elements are ignored.
		if( jarray == null || jarray.Count < 3 ) return null;
		var name = (string?)jarray.ElementAt( 0 );
		var type = (string?)jarray.ElementAt( 1 );
		var value = jarray.ElementAt( 2 );
		switch( type )
		{
			case "G": return Token.FromGuid( name!, (Guid)value ); 
			case "S": return Token.FromString( name!, (string?)value );
			case "U": return Token.FromULong( name!, (ulong)value, true );
			case "D": return Token.FromDateTime( name!, (DateTime)value );
			// Type N and unknown codes give null, so a token written with N does not survive a
			// round trip.
			default: return null;
		}
	}
}
