using System;

namespace ELTENOR.Model
{
	/* each action requires a sync map, which is denoted per type + filter
	 * the filter may be null, in the case of "all" - the SyncMap
	 * can see all the action and components, notably to pass to MergeAll
	 * the parent entity key includes the type but also the actual id (e.g. AthleteId)
	 * so for athletes, the type filter is Athlete and the id is null...
	 * for session, the filter would be Athlete + AthleteId
	 */
	public interface ISync
	{
		SyncType Type { get; }
		EntityId EntityId { get; }
		Tag Tag { get; set; }
		DateTime DateTime { get; }
		EntityId LegacyId { get; }
		bool IsValid { get; }
		bool IsMapped { get; } // tag last mapped
	}

	public interface ISyncMap : ISync
	{
		System.Collections.Generic.ICollection<EntityId> Keys { get; }
		/// <summary>
		/// Lookup is by the composite key; the overload builds the same key from entity type and
		/// id.
		/// </summary>
		ISync FindSync(EntityId key); // find a ISync that corresponds to the given key
		ISync FindSync(EntityType entity, Guid id);
		bool GetNew(EntityId key);
		int Count { get; }
	}

	// following MergeAll and Update this will create the sync from ISync, so no parent!!!
	// only attribute is the entity id
	public interface ISyncMapMod : ISyncMap
	{
		// Initializes the sync from value (overriding entity key) if not there, returns false if already exists
		bool EnsureSync(EntityId key, ISync value);
		// If the type is 'all' then equals count outer
		new int Count { get; set; }

		/// <summary>
		/// isNew defaults to true, so SetNew(key) marks the key as new.
		/// </summary>
		void SetNew(EntityId key, bool isNew = true);
	}
}
