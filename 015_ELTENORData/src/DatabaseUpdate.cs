using System;
using System.Linq;
using System.Text;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
	/// <summary>
	/// Provides details on update events in the database.
	///	Entities updated, created or whose dependents were updated.
	/// </summary>
	public class DatabaseUpdate
	{
		/// <summary>
		/// Gets the order of the update into the history list.
		/// </summary>
		public long Order { get; }

		/// <summary>
		/// Gets the entity type affected by the update event.
		/// </summary>
		public EntityType Entity { get; }

		/// <summary>
		/// The type of update event.
		/// </summary>
		public UpdateType Update { get; }

		/// <summary>
		/// Gets the Guid identifying the updated entity.
		/// </summary>
		public Guid Id { get; }

		/// <summary>
		/// Gets the date and time of the last update of the entity, if recent.
		/// </summary>
		public DateTime? ModifiedDate { get; }

		/// <summary>
		/// Gets the date and time of the creation of the entity, if recent.
		/// </summary>
		public DateTime? CreatedDate { get; }

		/// <summary>
		/// Gets the entity's tag, if any.
		/// </summary>
		public Tag Tag { get; }

		/// <summary>
		/// Gets the synchronisation details, if any.
		/// </summary>
		public ISync Sync { get; }

		/// <summary>
		/// The entity's name, typically a user displayable name or altname.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// The entity's full name, typically name plus related entity.
		/// </summary>
		public string FullName { get; }

		/// <summary>
		/// Gets the ownership details, if any.
		/// </summary>
		public EntityId Owner { get; }

		/// <summary>
		/// Gets a string used to consistently compare for changes across different versions.
		/// </summary>
		public string CompareValue { get; }

		/// <summary>
		/// Gets the data state of the updated entity.
		/// </summary>
		public DataState DataState { get; }

		/// <summary>
		/// Dates that are not recent are left null rather than stored, so ToString and consumers
		/// treat them as absent.
		/// </summary>
		public DatabaseUpdate
		(
			long order,
			EntityType entity,
			Guid id,
			UpdateType update,
			DateTime dt,
			DateTime cdt,
			Tag tag,
			ISync sync,
			string name,
			string fullName,
			EntityId owner,
			string compareValue = null,
			DataState dataState = DataState.None
		)
		{
			Order = order;
			Entity = entity;
			Id = id;
			Update = update;
			// If dt does not pass IsRecent, ModifiedDate stays null.
			if (dt.IsRecent()) ModifiedDate = dt;
			if (cdt.IsRecent()) CreatedDate = cdt;
			Tag = tag;
			Sync = sync;
			Name = name;
			FullName = fullName;
			Owner = owner;
			CompareValue = compareValue;
			DataState = dataState;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// An order of zero is left out, so the text starts with the entity type.
			if (Order != 0)
			{
				sb.Append($"{Order} ");
			}
			sb.Append(Entity.ToValueString("") + " " + Update.ToValueString(""));
			// An empty Id is shown as <NOID> so it is not confused with a real Guid.
			sb.Append(Id == Guid.Empty ? ", <NOID>" : $", {Id}");
			if (! DataState.IsBasic())
			{
				sb.Append($", {DataState}");
			}
			sb.Append(Tag == null ? ", <NOTAG>" : $", {Tag}");
			if (CreatedDate.HasValue)
			{
				if (CreatedDate != null)
					sb.Append(", Created @ " + ((DateTime) CreatedDate).ToString());
			}
			if (ModifiedDate.HasValue)
			{
				// The modified date is shown only if it differs from the creation date, so an
				// entity never edited after creation prints a single timestamp.
				if (ModifiedDate != null && (!Equals(CreatedDate, ModifiedDate)))
					sb.Append(", Modified @ " + ((DateTime) ModifiedDate).ToString());
			}
			if (Sync != null)
			{
				sb.Append($", Sync={Sync}");
			}
			return sb.ToString();
		}
	}
}
