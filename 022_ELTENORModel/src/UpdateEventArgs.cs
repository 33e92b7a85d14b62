/*
 * Event arguments that report which entity types changed, were updated or were loaded, each with a
 * readable summary. Also holds predicates that sort UpdateType values into groups such as
 * removals, modifications and sync updates.
 */
using System;
using System.Linq;
using ELTENOR.Library;

namespace ELTENOR.Model;

public class ChangedEventArgs : EventArgs
{
	//======================================================================
	
	public EntityTypeFlag Changes { get; }
	public ChangedEventArgs( EntityTypeFlag changes ) => Changes = changes;
	public override string ToString()
	{
		var types = Changes.ToTypeList();
		// Counts the types set in the flags and lists them: two types give "2 changes - X, Y",
		// none gives "0 changes".
		return $"{types.Count} change{(types.Count==1?"":"s")}{(types.Count == 0 ? "" : " - ")}" + String.Join( ", ", types.Select( e => e.ToValueString("") ) );
	}
}

public class UpdateEventArgs : EventArgs
{
	//======================================================================
	
	public EntityTypeFlag Updated { get; }
	public EntityTypeFlag Loaded { get; }
	/// <summary>
	/// A type counts here if it was updated, loaded or both, and the summary below lists this
	/// union.
	/// </summary>
	public EntityTypeFlag Flags => Updated | Loaded; 
	
	public UpdateEventArgs( EntityTypeFlag updated, EntityTypeFlag loaded ) =>
		(Updated,Loaded) = (updated,loaded);
	public override string ToString()
	{
		var types = Flags.ToTypeList();
		return $"{types.Count} update{(types.Count==1?"":"s")}{(types.Count == 0 ? "" : " - ")}" + String.Join( ", ", types.Select( e => e.ToValueString(""))); 
	}
}

public static class UpdateTypeExtensions
{
	public static UpdateType GetLoaded( this UpdateType self )
	{
		// Removal, hiding, sync removal, embedded and generated kinds keep their own value; every
		// other kind, Created included, becomes Loaded.
		return self is UpdateType.Removed or UpdateType.Hidden or UpdateType.SyncRemoved or UpdateType.Embedded or UpdateType.Generated ? self : UpdateType.Loaded;
	}
	public static bool IsAddModDel( this UpdateType self )
	{
		return self is UpdateType.Created or UpdateType.Modified or UpdateType.Removed or UpdateType.Hidden or UpdateType.Unhidden or UpdateType.DataRemoved;
	}
	public static bool IsModified( this UpdateType self )
	{
		// Unhiding and data removal count as modifications, while Hidden is matched only by
		// IsHidden and IsRemovedOrHidden.
		return self is UpdateType.Modified or UpdateType.Unhidden or UpdateType.DataRemoved;
	}
	public static bool IsRemoved( this UpdateType self )
	{
		// SyncRemoved counts as removed, yet IsAddModDel does not include it.
		return self is UpdateType.Removed or UpdateType.SyncRemoved;
	}
	public static bool IsHidden( this UpdateType self )
	{
		return self is UpdateType.Hidden;
	}
	public static bool IsRemovedOrHidden( this UpdateType self )
	{
		return self is UpdateType.Removed or UpdateType.SyncRemoved or UpdateType.Hidden;
	}
	public static bool IsSync( this UpdateType self )
	{
		return self is UpdateType.Sync or UpdateType.SyncRemoved or UpdateType.SyncClear;
	}
}
