using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ELTENOR.Model;

namespace ELTENOR.Client {
	/// <summary>
	/// Base class for local merging entities service data that is remote provided. Start using create <see cref="Remote"/> entity to 
	/// be monitored for updates, altering this entity clone (not the actual <see cref="Local"/>) to resolve any differences with 
	/// <see cref="Local"/> in <see cref="Remote_PropertyChanged"/>. Do NOT dispose!. Typically stop using will entity <see cref="Local"/>, 
	/// for example deleted.
	/// </summary>
	/// <typeparam name="T">The entity.</typeparam>
	public abstract class ClientMerge<T> : IDisposable where T : class, IEntity, INotifyCopy, INotifyPropertyChanged {
		/// <summary>
		/// Backing field so the setter can compare against the current value before re-registering.
		/// </summary>
		private T _Local;

		/// <summary>
		/// Handler for <see cref="INotifyPropertyChanged"/>.<see cref="INotifyPropertyChanged.PropertyChanged"/> 
		/// for tracked <see cref="Remote"/>. Typically <see cref="Remote"/> will be compared against <see cref="Compare"/>. If 
		/// it is different then <see cref="Compare"/> is updated and <see cref="Remote"/> is used to update <see cref="Local"/> 
		/// if <see cref="IsFavourRemote"/> is true.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected abstract void Remote_PropertyChanged(object sender, PropertyChangedEventArgs e);

		/// <summary>
		/// The remote tracked entity.
		/// </summary>
		protected T Remote { get; set; }

		/// <summary>
		/// The previously seen remote compared value.
		/// </summary>
		protected T Compare { get; set; }

		/// <summary>
		/// The registering service.
		/// </summary>
		public IClientRegister Service { get; }

		/// <summary>
		/// Indicates if tracked <see cref="Remote"/> entity values favour <see cref="Local"/> when different.
		/// </summary>
		public bool IsFavourRemote { get; }

		/// <summary>
		/// Get if <see cref="Local"/> entity is updating from <see cref="Remote"/>.
		/// </summary>
		public bool IsCopyingRemote { get; private set; }

		/// <summary>
		/// Construct.
		/// </summary>
		/// <param name="service">The <see cref="IClientRegister"/> service to register the entity with.</param>
		/// <param name="isFavourRemote">Indicates if tracked <see cref="Remote"/> entity values favour <see cref="Local"/> when different.</param>
		public ClientMerge(IClientRegister service, bool isFavourRemote = true) {
			Service = service;
			IsFavourRemote = isFavourRemote;
		}

		/// <summary>
		/// Check if <see cref="Local"/> is not null.
		/// </summary>
		public bool IsValid => Local != null;

		/// <summary>
		/// Get/set the current local entity. When set will stop monitoring <see cref="Remote"/> and register the <see cref="Local"/> entity
		/// with the <see cref="IClientRegister"/> service (unregistering any previous). 
		/// <para>IMPORTANT: This merging service does not take ownership of the <see cref="Local"/> entity so DO NOT <see cref="IDisposable.Dispose"/> the <see cref="Local"/>!</para>
		/// </summary>
		public T Local {
			get { return _Local; }
			set {
				// Assigning the same instance skips the reset, so monitoring keeps running and no
				// re-registration happens.
				if (value == Local) return;
				// Monitoring stops before the swap because Remote and Compare were copied from the
				// old Local.
				IsMonitorRemote = false;
				if (value != null && Service != null) value.ClientRegister(Service, RegisterType.Basic);
				_Local = value;
			}
		}

		/// <summary>
		/// Set, (stop) to, or, (start) get monitoring the <see cref="Remote"/> entity for changes which are then used to update <see cref="Local"/> via <see cref="Remote_PropertyChanged"/>.
		/// </summary>
		public bool IsMonitorRemote {
			get { return Remote != null; }
			set {
				// No-op when unchanged, so setting true twice does not create fresh copies.
				if (value == IsMonitorRemote) return;
				if (Remote != null) {
					// Stop monitoring and release
					Remote.PropertyChanged -= Remote_PropertyChanged;
					Remote.CopyEnd -= Remote_CopyEnd;
					Remote.CopyBegin -= Remote_CopyBegin;
					Remote = default;
					Compare = default;
				}
				// Starting needs a Local and a Service; otherwise the property stays false after
				// setting true.
				if (value && Local != null && Service != null) {
					// Start monitoring
					Compare = Local.CopyRecord(EntityParts.All | EntityPart.Embedded);
					Remote = Local.CopyRecord(EntityParts.All | EntityPart.Embedded);
					Remote.ClientRegister(Service, RegisterType.Data);
					// Copy handlers are hooked before PropertyChanged so Local is already flagged
					// as copying when the property events arrive.
					Remote.CopyBegin += Remote_CopyBegin;
					Remote.CopyEnd += Remote_CopyEnd;
					Remote.PropertyChanged += Remote_PropertyChanged;
				}
			}
		}

		/// <summary>
		/// Clear all and stop monitoring. 
		/// </summary>
		public void Clear() => Local = null;

		// Flag copying in progress
		private void Remote_CopyBegin(object sender, EventArgs e) {
			// Set before notifying Local so handlers running under NotifyCopyBegin see the flag.
			IsCopyingRemote = true;
			Local.NotifyCopyBegin();
		}

		// Flag copying finished
		private void Remote_CopyEnd(object sender, EventArgs e) {
			// Reverse order of Remote_CopyBegin, so the flag is still true while Local finishes
			// its copy notification.
			Local.NotifyCopyEnd();
			IsCopyingRemote = false;
		}

		///<inheritdoc/>
		public void Dispose() => Clear();

		///<inheritdoc/>
		public override string ToString() {
			// Falls back to the entity name when there is no id, for example "Athlete (No ID)".
			string result = IsValid ? Local.EntityId?.ToString() ?? string.Format("{0} (No ID)", Local.Entity) : "Invalid";
			result += Service == null ? " - No Service" : "";
			result += IsMonitorRemote ? " - Monitoring" : "";
			result += IsCopyingRemote ? " - Copying" : "";
			return result;
		}
	}
}
