/*
 * Scopes one named client activity: it takes at most one bulk mutex through the ClientService and
 * at most one semaphore lock, and Dispose releases whichever is held. A repeated lock call while
 * that lock is held returns Ok without locking again. When Context is set, its cancellation token
 * can end the semaphore wait.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Client {
	internal sealed class ClientLauncher : IClientLauncher, IBlipMutex, IDisposable {
		private bool _disposed;
		private ClientService Service { get; }
		public IClientContext Context { get; set; }
		private string Name { get; }
		private ELTENOR.Library.SemaphoreLocker Mutex { get; set; }
		private bool IsBulkMutex { get; set; }
		private ClientServiceBulkMutexType BulkType { get; set; }
		private static ELTENOR.Library.TraceSource Trace => ClientTrace.Source; // Copy for CallerMemberName

		public ClientLauncher(ClientService service, string name) {
			Service = service;
			// Blank or whitespace names become "Unknown", so traces and ToString always show some
			// text.
			Name = String.IsNullOrWhiteSpace(name) ? "Unknown" : name;
			if (ClientTrace.IsTraceLauncher) Trace.TraceVerbose("Running " + Name);
		}

		public async Task<ClientResult> LockBulkMutex(ClientServiceBulkMutexType type = ClientServiceBulkMutexType.Action) {
			if (IsBulkMutex) return ClientResult.Ok;
			// BulkType is stored before the call so that ReleaseBulkMutex later releases the same
			// type. A failed lock leaves IsBulkMutex false, so ReleaseBulkMutex then does nothing.
			BulkType = type;
			ClientResult result = await Service.LockBulkMutex(Context, type).ConfigureAwait(false);
			IsBulkMutex = !result.IsError;
			if (ClientTrace.IsTraceMutex) {
				if (IsBulkMutex) Trace.TraceVerbose($"Locked {BulkType} Bulk Mutex for {Name}");
				else Trace.TraceError($"Failed {BulkType} Bulk Mutex for {Name}");
			}
			return result;
		}

		public void ReleaseBulkMutex() {
			if (!IsBulkMutex) return;
			if (ClientTrace.IsTraceMutex) Trace.TraceVerbose($"Unlocked {BulkType} Bulk Mutex for {Name}");
			Service.ReleaseBulkMutex(BulkType);
			IsBulkMutex = false;
		}

		public async Task<ClientResult> LockMutex(SemaphoreSlim semaphore) {
			if (Mutex != null) return ClientResult.Ok;
			Mutex = Context == null ? new ELTENOR.Library.SemaphoreLocker(semaphore) : new ELTENOR.Library.SemaphoreLocker(semaphore, Context.CancellationToken);
			try {
				await Mutex.LockAsync().ConfigureAwait(false);
				if (ClientTrace.IsTraceMutex) Trace.TraceVerbose("Locked Mutex for "+Name);
				return ClientResult.Ok;
			} catch (Exception ex) {
				// Clearing Mutex after a failed or cancelled wait lets a later call try to lock
				// again, instead of returning Ok for a lock that was never taken.
				Mutex = null;
				if (ClientTrace.IsTraceMutex) Trace.TraceError("Failed Mutex for " + Name);
				return new ClientResult(ex);
			}
		}

		public void Dispose() {
			if (_disposed) return;
			_disposed = true;
			// Dispose works whether or not either lock was taken, and _disposed makes any later
			// call do nothing.
			if (Mutex != null) Mutex.Dispose();
			if (IsBulkMutex) ReleaseBulkMutex();
			if (ClientTrace.IsTraceLauncher) Trace.TraceVerbose("Stopped " + Name);

		}

		public override string ToString() {
			return Name;
		}
	}
}
