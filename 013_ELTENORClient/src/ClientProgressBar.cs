using ELTENOR.Library;
using System;

namespace ELTENOR.Client {
#region Progress Sources

	/// <summary>
	/// <see cref="ProgressBar"/> with client tracing support.
	/// </summary>
	public class ClientProgressBar : ProgressBar {
		/// <summary>
		/// Client service progress bar type.
		/// </summary>
		public ClientProgressType Type { get; }

		/// <summary>
		/// Construct progress bar with client service source.
		/// </summary>
		/// <param name="type">The progress type.</param>
		public ClientProgressBar(ClientProgressType type) : base(ClientTrace.ProgressSource) => Type = type;

		/// <summary>
		/// <c>True</c> to trace (if <see cref="IClientTrace.IsTraceProgress"/> and <see cref="ProgressBar.IsTraced"/> is set).
		/// </summary>
		protected override bool IsTraced => Type == ClientProgressType.User && ClientTrace.IsTraceProgress && base.IsTraced;

		/// <inheritdoc/>
		public override string ToString() {
			return $"{Type.ToValueString()} ProgressBar {base.ToString()}";
		}
	}
#endregion

#region Progress Proxy Sources

	/// <summary>
	/// <see cref="ProgressBarProxy"/> with client tracing support.
	/// </summary>
	public class ClientProgressBarProxy : ProgressBarProxy // Client proxy progress Source
	{
		/// <summary>
		/// Client service progress bar type.
		/// </summary>
		public ClientProgressType Type { get; }

		/// <summary>
		/// Construct progress bar with client service source.
		/// </summary>
		/// <param name="updater">The updater to proxy.</param>
		public ClientProgressBarProxy(IProgressBarUpdate updater, ClientProgressType type = ClientProgressType.User)
			: base(updater, ClientTrace.ProgressSource) => Type = type;

		/// <summary>
		/// <c>True</c> to trace (if <see cref="IClientTrace.IsTraceProgress"/> and <see cref="ProgressBar.IsTraced"/> is set).
		/// </summary>
		protected override bool IsTraced => Type == ClientProgressType.User && ClientTrace.IsTraceProgress && base.IsTraced;

		/// <inheritdoc/>
		public override string ToString() {
			return $"{Type.ToValueString()} ProgressBar {base.ToString()}";
		}
	}
#endregion

#region Progress Registration

	/// <summary>
	/// Track registration with a <see cref="ClientService"/> of a <see cref="IProgressBarUpdate"/> instance.
	/// </summary>
	internal class ClientProgressRegister : IDisposable {
		private bool _disposed;
		private ClientService _service; // Register owner
		private ClientProgressType _type;  // Source type
		private IProgressBarUpdate _progress; // Register target
		private static TraceSource Trace => ClientTrace.Source; // Copy for CallerMemberName

		/// <summary>
		/// Construct and attempt to register a progress bar with the <paramref name="service"/>.
		/// </summary>
		/// <param name="service">The owning <see cref="ClientService"/>.</param>
		/// <param name="type">The progress type.</param>
		/// <param name="progress">The progress updater to register.</param>
		public ClientProgressRegister(ClientService service, ClientProgressType type, IProgressBarUpdate progress) {
			_service = service;
			_type = type;
			_progress = progress;
			// Traces as registered even when progress or service is null and nothing is
			// registered.
			if (ClientTrace.IsTraceProgress)
				Trace.TraceVerbose("Registered progress monitor for " + _type.ToValueString());
			// Null service or progress skips registration; Dispose applies the same checks, so
			// unregistering mirrors it.
			if (_progress != null) _service?.RegisterProgress(_type, _progress);
		}

		/// <summary>
		/// Dispose and only once, un-registering progress bar.
		/// </summary>
		public void Dispose() {
			// Fields are cleared after the first call, so later calls cannot unregister twice.
			if (_disposed) return; else _disposed = true;
			if (_progress != null) _service?.UnregisterProgress(_type, _progress);
			if (ClientTrace.IsTraceProgress)
				Trace.TraceVerbose("Unregistered progress monitor for " + _type.ToValueString());
			_progress = null;
			_type = ClientProgressType.None;
			_service = null;
		}
	}
#endregion

	/// <summary>
	/// Client progress type extension methods.
	/// </summary>
	public static class ClientProgressTypeExtensions {
		/// <summary>
		/// Check if a client progress type is for overall progress information, controlling application wide activity spinning and threads.
		/// Unless Overall the type is child of entire client activity and related to specific registered controls. 
		/// </summary>
		public static bool IsOverallStatusInfo(this ClientProgressType type) {
			// Launch, Operation and User count as overall; every other type, including None,
			// returns false.
			switch (type) {
			case ClientProgressType.Launch: // Controls overall client in use animation
			case ClientProgressType.Operation: // High level thread based operations
			case ClientProgressType.User: // Accumlation of all client activity
				return true;
			}
			return false;
		}
	}   
}
