/*
 * Keeps session tokens keyed by name, one token per name, with shortcuts for the login, stored and
 * sync tokens. Adding under an existing name replaces the old token, and null tokens are ignored
 * throughout, so the constructors accept missing arguments. StoredToSync and SyncToStored build
 * new holders with the core and tests tokens renamed between their stored and sync names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;

namespace ELTENOR.Model;

public class TokenHolder : IDeepCopyable<TokenHolder>
{
	//======================================================================

	public void AddToken( Token token )
	{
		if( token == null ) return;
		// Last write wins: a token whose name is already present replaces the earlier one.
		Items[token.Name] = token;
	}
	public void AddTokens( TokenHolder tokens )
	{
		if( tokens == null ) return;
		foreach( var token in tokens.Tokens )
		{
			AddToken( token );
		}
	}
	public TokenHolder StoredToSync()
	{
		// A missing stored token gives null, which AddToken skips, so the result holds zero to two
		// tokens.
		return new TokenHolder(CoreStored?.Rename( "CoreSync" ),TestsStored?.Rename( "TestsSync" ));
	}
	public TokenHolder SyncToStored()
	{
		return new TokenHolder(CoreSync?.Rename( "CoreStored" ),TestsSync?.Rename( "TestsStored" ));
	}
	public bool RemoveToken( string name )
	{
		return Items.Remove(name);
	}
	/// <summary>
	/// Returns how many of the two sync tokens were present, from 0 to 2.
	/// </summary>
	public int RemoveSyncs()
	{
		int count = 0;
		if( RemoveToken( "TestsSync" ) ) count++;
		if( RemoveToken( "CoreSync" ) ) count++;
		return count;
	}
	public void Clear()
	{
		Items.Clear();
	}

	//======================================================================

	public Token? GetToken( string name ) => Items.FindValue( name );
	public bool HasToken( string name ) => Items.ContainsKey( name );

	public bool IsValid => Items.Count > 0;
	public bool IsEmpty => Items.Count < 1;

	//======================================================================

	public Token? LoginRefresh => GetToken("LoginRefresh");
	public Token? CoreStored => GetToken("CoreStored");
	public Token? CoreSync => GetToken("CoreSync");
	public Token? TestsStored => GetToken("TestsStored");
	public Token? TestsSync => GetToken("TestsSync");

	/// <summary>
	/// Both return new lists, so callers can change them without touching the holder.
	/// </summary>
	public List<string> Names => Items.Keys.ToList();
	public List<Token> Tokens => Items.Values.ToList();
	
	//======================================================================
	
	public override string ToString() => IsEmpty ? "<Empty>" : "["+String.Join(", ",Items.Values)+"]";

	public TokenHolder DeepCopy()
	{
		// The new holder gets its own dictionary with the same name/token pairs, so later adds or
		// removes on one holder do not show in the other.
		var that = new TokenHolder();
		foreach( var token in Items )
		{
			that.Items[ token.Key ] = token.Value;
		}
		return that;
	}
	//======================================================================
	
	private Dictionary<string,Token> Items { get; } = new();
	
	//======================================================================

	public TokenHolder() {}
	public TokenHolder( Token t1 ) { AddToken(t1); }
	public TokenHolder( Token t1, Token t2 ) { AddToken(t1); AddToken(t2); }
	public TokenHolder( Token t1, Token t2, Token t3, Token t4 ) { AddToken(t1); AddToken(t2); AddToken(t3); AddToken(t4); }
	public TokenHolder( TokenHolder h1 ) { AddTokens(h1); }
	public TokenHolder( TokenHolder h1, TokenHolder h2 ) { AddTokens(h1); AddTokens(h2); }
}
