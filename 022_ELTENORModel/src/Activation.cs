/*
 * Records activation keys and the codes later attached to them, and carries activation status to
 * listeners. An Activation starts with a key, its info and a timestamp; SetCode later stamps a
 * code with its own time, and DeepCopy rebuilds all five values through the full constructor.
 * ActivationUpdate bundles a status snapshot with an optional Activation whose dates and code it
 * exposes. MergeActivations folds a batch of activations into a list by key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ELTENOR.Library;

namespace ELTENOR.Model;

public class Activation : IDeepCopyable<Activation>
{
	//==========================================================================
	
	public string Key { get; private set; }
	public DateTime KeyDate { get; private set; }
	public string KeyInfo { get; private set; }
	
	public DateTime? CodeDate { get; private set; }
	public string? Code { get; private set; }

	/// <summary>
	/// Used for a new key: KeyDate takes the local current time, and the code fields stay null
	/// until SetCode is called.
	/// </summary>
	public Activation( string key, string keyInfo )
	{
		Key = key;
		KeyDate = DateTime.Now;
		KeyInfo = keyInfo;
	}
	/// <summary>
	/// Restores every field exactly as given; DeepCopy relies on this.
	/// </summary>
	public Activation( string key, DateTime keyDate, string keyInfo, DateTime? codeDate, string? code )
	{
		Key = key;
		KeyDate = keyDate;
		KeyInfo = keyInfo;
		CodeDate = codeDate;
		Code = code;
	}

	//==========================================================================
	
	public void SetCode( string code ) => (CodeDate,Code) = (DateTime.Now,code);
	
	//==========================================================================
	
	public Activation DeepCopy() => new Activation( Key, KeyDate, KeyInfo, CodeDate, Code );
}

public class ActivationUpdate : EventArgs
{
	//==========================================================================
	
	public bool IsChecked { get; }
	public bool IsActivated { get; }
	public int DaysToExpiry { get; }
	public ushort Flags { get; }
	public string Key { get; }
	public string KeyInfo { get; }
	
	public DateTime? KeyDate => Activation?.KeyDate;
	public DateTime? CodeDate => Activation?.CodeDate;
	/// <summary>
	/// Empty, not null, when there is no Activation or it has no code yet.
	/// </summary>
	public string Code => Activation?.Code ?? String.Empty;
	public Activation? Activation { get; }

	public ActivationUpdate( bool isChecked, bool isActivated, int daysToExpiry, ushort flags, string key, string keyInfo, Activation? activation )
	{
		IsChecked = isChecked;
		IsActivated = isActivated;
		DaysToExpiry = daysToExpiry;
		Flags = flags;
		// A null key or info is stored as empty, so ToString can test Key without a null check.
		Key = key ?? String.Empty;
		KeyInfo = keyInfo ?? String.Empty;
		Activation = activation;
	}

	public ActivationUpdate() : this( false, false, 0, 0, String.Empty, String.Empty, null ) {}

	//==========================================================================

	public override string ToString()
	{
		string base_ = (Key.IsEmptyOrWhiteSpace() ? "" : Key+" - ") + (!IsChecked ? "Unchecked" : IsActivated ? "Activated" : "Not activated");
		// Example: key "A1", checked, activated, 1 day and flags 0x1F give "A1 - Activated, 1 day
		// to expiry, flags=0x1f"; zero or negative days and zero flags are left out.
		if( DaysToExpiry > 0 ) { base_ = $"{base_}, {DaysToExpiry} day{(DaysToExpiry==1?"":"s")} to expiry"; }
		if( Flags != 0 ) { base_ = $"{base_}, flags=0x"+Flags.ToString("x"); }
		return base_;
	}
}

public static class ActivationExtensions
{
	public static void MergeActivations( this List<Activation> self, IEnumerable<Activation> source )
	{
		// Entries whose key appears anywhere in the source are dropped first, so the source
		// replaces them; with an empty list there is nothing to drop, and the key set is not
		// built.
		if( self.Count > 0 )
		{
			var keys = source.Select( a => a.Key ).ToHash();
			self.RemoveAll( a => keys.Contains(a.Key) );
		}
		// Source entries with blank keys are not added, though their keys still removed matches
		// above; duplicates within the source are all appended. The source is enumerated twice.
		self.AddRange( source.Where(a => !a.Key.IsEmptyOrWhiteSpace()).Select(a => a.DeepCopy()) );
	}
}
