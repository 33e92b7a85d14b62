using System;
using ELTENOR.Library;

namespace ELTENOR.Model
{
	/* a loadable entity operates in a load/unload mode
	 * it is consistent when all its "embedded" loadable entities are loaded
	 * which applies recursively to any child entities working in the same way
	 */
	public interface ILoadableEntity : IEntity
	{
		/// <summary>
		/// Marks the entity as loading for the given data state.
		/// </summary>
		void SetLoading(DataState dataState);
		void SetAvailable(DataState dataState, bool merge); // not embedded here
		/// <summary>
		/// Merges loaded content from another entity; embedded says whether the source is embedded
		/// in this one.
		/// </summary>
		bool MergeLoad(ILoadableEntity from, bool embedded);
		bool Unload();
	}

	/// <summary>
	/// BulkAttributeChanges returns an IDisposable, so a batch of attribute changes is scoped by
	/// disposing it, typically with a using block.
	/// </summary>
	public interface IManageAttributes
	{
		IDisposable BulkAttributeChanges();
	}

	/// <summary>
	/// Begin and end notifications bracket a copy, so they are expected in pairs.
	/// </summary>
	public interface INotifyCopy
	{
		event EventHandler CopyBegin;
		event EventHandler CopyEnd;
		void NotifyCopyBegin();
		void NotifyCopyEnd();
	}

	public interface INotifyRemoved
	{
		event EventHandler Removed;
		void NotifyRemoved();
	}
}
