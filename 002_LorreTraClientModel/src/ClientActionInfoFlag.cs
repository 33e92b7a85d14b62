using System;

namespace LorreTra.ClientModel
{
	/// <summary>
	/// Selects which details of an action are reported; single bits combine into the composite sets
	/// below.
	/// </summary>
	[Flags]
	public enum ClientActionInfoFlag
	{
		None = 0,

		/// <summary>
		/// The overall context update is in progress or not
		/// </summary>
		Update = (1 << 0),

		/// <summary>
		/// The type of entity being processed
		/// </summary>
		Entity = (1 << 1),

		/// <summary>
		/// The Id of the entity instance being processed
		/// </summary>
		Id = (1 << 2),

		/// <summary>
		/// The sync Id of the entity instance being processed
		/// </summary>
		Sync = (1 << 3),

		/// <summary>
		/// The value (name, barcode, result item name etc) of the entity instance being processed
		/// </summary>
		Value = (1 << 4),

		Tag = (1 << 5),

		AddDate = (1 << 6),

		ModDate = (1 << 7),

		/// <summary>
		/// Summary of the individual action result
		/// </summary>
		Result = (1 << 8),

		/// <summary>
		/// The number of entity instances that were created or updated by the current action context
		/// </summary>
		Affected = (1 << 9),

		/// <summary>
		/// Current progress count for the context of the action
		/// </summary>
		Progress = (1 << 10),

		/// <summary>
		/// Progress count of the individual action entity request
		/// </summary>
		Processed = (1 << 11),

		/// <summary>
		/// Takes the defined Id from the comment (if available)
		/// </summary>
		Context = (1 << 12),

		LegacyId = (1 << 13),

		/// <summary>
		/// Update plus Entity, the smallest readable label.
		/// </summary>
		Label = (Update | Entity),

		Info = (Label | Value),

		/// <summary>
		/// AllBase lacks Tag, the dates, Result, Affected, Processed and LegacyId; AllResult adds
		/// them.
		/// </summary>
		AllBase = (Info | Id | Sync | Progress | Context),

		/// <summary>
		/// Progress appears twice, which changes nothing because OR is idempotent.
		/// </summary>
		AllResult = (AllBase | Tag | AddDate | ModDate | Result | Affected | Progress | Processed | LegacyId),
	}
}
