using ELTENOR.Library;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ELTENOR.Model
{
	/// <summary>
	/// Wraps copy of some entity part with a link (for later refresh).
	/// </summary>
	public sealed class EntityLink<T> : EntityLink where T : class, IEntity
	{
		//=== PROPERTIES ========================================================

		/// <summary>
		/// The direct valie.
		/// </summary>
		public T					DirectRecord	=> Direct as T;

		//=== METHODS ===========================================================

		/// <summary>
		/// Tries to get record.
		/// </summary>
		/// <param name="copy">The wanted entity part.</param>
		/// <param name="register">What to do in missing entity.</param>
		/// <returns>The entity copy item or null.</returns>
		/// <remarks>Wanted are all parts in complex entity (for example if register = register and copy = details, errors are in items)</remarks>
		public new T				GetRecord				(EntityPart copy, RegisterType register)
		{
			return GetEntity(copy, register) as T;
		}

		/// <summary>
		/// Do some locked actions.
		/// </summary>
		public void					LockedAction			(Action<T> action)
		{
			// Prepare lock
			var	locked	= Access?.Locker;

			// Do action direct
			if (locked == null)
			{
				// Without an access locker the record is read and handed over unguarded.
				action(GetRecord(EntityPart.None, RegisterType.No));
				return;
			}

			// Do locked action
			using (locked.Lock())
			{
				// The record is fetched inside the lock, so it cannot change between reading and
				// the action.
				action(GetRecord(EntityPart.None, RegisterType.No));
			}
		}
		/// <summary>
		/// Do some locked actions.
		/// </summary>
		public R					LockedFunction<R>		(Func<T, R> func)
		{
			// Nothing linked
			if (!IsLinked)
			{
				// An unlinked link still calls the function, with null, so callers must accept a
				// null record.
				return func(null);
			}

			// Prepare lock
			var	locked	= Access?.Locker;

			// Do func direct
			if (locked == null)
			{
				return func(GetRecord(EntityPart.None, RegisterType.No));
			}

			// Do locked func
			using (locked.Lock())
			{
				return func(GetRecord(EntityPart.None, RegisterType.No));
			}
		}

		//=== CONSTRUCTOR =======================================================

		/// <summary>
		/// Create a id wrapper without access, direct object only.
		/// </summary>
		private						EntityLink				(T direct) : base(direct)
		{
		}

		/// <summary>
		/// Create a id wrapper with access, copy version.
		/// </summary>
		private						EntityLink				(EntityId entityId, IEntityAccess access, T current, string name, string fullname, bool forceRefresh) : base(entityId, access, current, name, fullname, forceRefresh)
		{
		}

		/// <summary>
		/// Try to make copy from link.
		/// </summary>
		public EntityLink<T>		UpdateCopy				(IEntityAccess access, bool keepDirect = true, bool force = false)
		{
			// Check if we need to refresh
			if (!force && IsNamed && access == Access)
			{
				// Names are already loaded and the access is unchanged, so a copy would hold the
				// same data.
				return this;
			}

			// Do it, return, when can't refresh, then return old
			return FromLink(this, access ?? Access, keepDirect, force) ?? this;
		}

		//=== FACTORY ===========================================================

		/// <summary>
		/// Try to make copy from link.
		/// </summary>
		private static	EntityLink<T>	FromLink				(EntityLink<T> entityLink, IEntityAccess access, bool keepDirect, bool forceRefresh)
		{
			// Check
			if (entityLink == null)
			{
				return null;
			}

			// Get id
			var		entityId	= entityLink.EntityId;

			// Check all possibilities
			if ((keepDirect || access == null || entityId == null) && entityLink.IsDirect)
			{
				// A direct record wins whenever the caller keeps it, no access is given or there
				// is no id; the new link carries only the record, so any access is dropped.
				return new EntityLink<T>(entityLink.DirectRecord);
			}
			if (entityId == null)
			{
				// No id and no direct record leaves nothing to reload from, so the same instance
				// is returned instead of a copy.
				return entityLink;
			}
			if (forceRefresh)
			{
				// A forced refresh drops the cached names and passes true, so the new link reloads
				// everything from the access.
				return new EntityLink<T>(entityId, access ?? entityLink.Access, null, null, null, true);
			}
			// The names are kept for display; the last argument is the old direct flag, so a link
			// that held the record is refreshed on the new access.
			return new EntityLink<T>(entityId, access ?? entityLink.Access, null, entityLink.Name, entityLink.FullName, entityLink.IsDirect);
		}
		/// <summary>
		/// Create a new link from a guid id.
		/// </summary>
		public static	EntityLink<T>	FromId					(EntityType entity, Guid? id)
		{
			// A null id makes FromId return null rather than an empty link.
			return FromId(EntityId.FromValue(entity, id));
		}
		/// <summary>
		/// Create a new link from a guid id.
		/// </summary>
		public static	EntityLink<T>	FromId					(EntityId entityId)
		{
			// Create id wrapper without access
			return entityId != null ? new EntityLink<T>(entityId, null, null, null, null, false) : null;
		}
		/// <summary>
		/// Create a new link from a full wanted.
		/// </summary>
		public static	EntityLink<T>	FromValue				(EntityId entityId, IEntityAccess access, T current)
		{
			// Create
			return entityId != null ? new EntityLink<T>(entityId, access, current, null, null, false) : null;
		}
		/// <summary>
		/// Create a copy link from a direct object and name.
		/// </summary>
		public static	EntityLink<T>	FromDirect				(T direct)
		{
			return direct != null ? new EntityLink<T>(direct) : null;
		}
		/// <summary>
		/// Translate for different access.
		/// </summary>
		[SuppressMessage("Style", "IDE0060:Odstraňte nepoužité parametry", Justification = "For consistency.")]
		public static	EntityLink<T>	FromTranslate			(EntityId entityId, IEntityAccess access, IEntityLink source)
		{
			// Simple id?
			if (entityId == null)
			{
				return null;
			}

			// Translate directly or create with name only
			return source == null ? new EntityLink<T>(entityId, access, null, null, null, false) : new EntityLink<T>(entityId, access, null, source.Name, source.FullName, source.IsDirect);
		}
	}
}
