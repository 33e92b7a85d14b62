/*
 * Runs a background loop that asks the client service for ids in a history window that are not yet
 * available locally. It downloads and saves them in batches and raises BatchComplete with the test
 * ids of each batch. Changing FromDate, ToDate or JumpType, calling RequestDownload, or the
 * service going Online all call _Run. _Run starts the loop only when none is running; otherwise it
 * only sets _IsRequested so the running loop goes round again. _IsRequested and _IsRunning are
 * shared between callers and the loop and change only under _Locker. The loop ends after a quiet
 * period with no request, after two failures in a row, or on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client {
    public interface IClientDownloadTestService : IDisposable {
        DateTime FromDate { get; set; }
        DateTime? ToDate { get; set; }
        JumpType JumpType { get; set; }
        int BatchCount { get; set; }
        bool IsValid { get; }
        void RequestDownload();
        event ValueEventHandler<List<Guid>> BatchComplete;
    }
    public class ClientDownloadTestService : IClientDownloadTestService {
        private IClientService ClientService { get; }
        public DateTime FromDate {
            get => _FromDate;
            set {
                if(_FromDate == value) return;
                _FromDate = value;
                _Run();
            }
        }
        private DateTime _FromDate = DateTimeExtensions.RecentValue;
        public DateTime? ToDate {
            get => _ToDate;
            set {
                // Returns early only when both are null or both hold the same date, so a change
                // from null to a date, or back, counts as a change and triggers _Run.
                if(_ToDate.HasValue == value.HasValue && (!_ToDate.HasValue || _ToDate.GetValueOrDefault() == value.GetValueOrDefault())) return;
                _ToDate = value;
                _Run();
            }
        }
        private DateTime? _ToDate;
        public JumpType JumpType {
            get => _JumpType;
            set {
                // A null JumpType is stored as JumpType.Unknown, which makes IsValid false, so
                // _Run does nothing until a known type is set.
                if(value == null) value = JumpType.Unknown;
                if(_JumpType == value) return;
                _JumpType = value;
                _Run();
            }
        }
        private JumpType _JumpType = JumpType.Unknown;
        /// <summary>
        /// Changing BatchCount does not trigger a run; the loop reads it on each pass, and a value
        /// below 1 makes IsValid false.
        /// </summary>
        public int BatchCount { get; set; } = 10;
        public bool IsValid => !JumpType.IsUnknown && BatchCount > 0;
        public event ValueEventHandler<List<Guid>> BatchComplete;
        public ClientDownloadTestService(IClientService clientService) {
            ClientService = clientService ?? throw new ArgumentNullException(nameof(clientService));
            // The token is captured once so the loop reads it directly rather than through
            // _Canceller, which Dispose cancels and then disposes.
            CancellationToken = _Canceller.Token;
            this.ClientService.PropertyChanged += ClientService_PropertyChanged;
        }
        /// <summary>
        /// Repeated calls are ignored; cancelling makes the loop's pending Task.Delay throw, so its
        /// catch block sees the cancellation and clears _IsRunning.
        /// </summary>
        public void Dispose() {
            if(_IsDisposed) return;
            _IsDisposed = true;
            this.ClientService.PropertyChanged -= ClientService_PropertyChanged;
            _Canceller.Cancel();
            _Canceller.Dispose();
        }
        public void RequestDownload() {
            _Run();
        }
        /// <summary>
        /// Only a ServiceState change that lands on Online restarts the loop; other property
        /// changes are ignored.
        /// </summary>
        private void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName != nameof(ClientService.ServiceState)) return;
            if(this.ClientService.ServiceState != ClientStateEnum.Online) return;
            _Run();
        }
        private bool _IsRequested;
        private bool _IsRunning;
        private Locker _Locker = new Locker("DownloadTestService");
        private CancellationTokenSource _Canceller = new CancellationTokenSource();
        private CancellationToken CancellationToken;
        private bool _IsDisposed;
        /// <summary>
        /// The state and IsValid checks run outside the lock; inside it, _IsRequested is set before
        /// _IsRunning is tested, so a request made while the loop runs is not lost but seen by
        /// _RunComplete or the catch block.
        /// </summary>
        private void _Run() {
            if(this.ClientService.ServiceState != ClientStateEnum.Online) return;
            if(!IsValid) return;
            using(_Locker.Lock()) {
                _IsRequested = true;
                if(_IsRunning) return;
                _IsRunning = true;
            }
            Task.Run(_RunTask, CancellationToken);
        }
        /// <summary>
        /// The outer loop allows one retry after a failure; the inner loop fetches batches,
        /// clearing _IsRequested before each fetch so only requests made after that fetch keep the
        /// loop alive.
        /// </summary>
        private async Task _RunTask() {
            bool exception = false;
            while(true) {
                try {
                    await Task.Delay(1000, CancellationToken).ConfigureAwait(false);
                    HashSet<EntityId> previousIds = null;
                    while(true) {
                        if(JumpType.IsUnknown) throw new Exception($"Unknown {ModelResources.EntityType.Test.Lower} type");
                        if(BatchCount < 1) throw new Exception("Invalid batch count");
                        using(_Locker.Lock()) _IsRequested = false;
                        var unavailableIds = await this.ClientService.Tests.GetIdCollectionByHistoryAsync(JumpType, BatchCount, FromDate, ToDate, false).ConfigureAwait(false);
                        // previousIds holds every id downloaded in this inner run, so ids the
                        // query returns again are skipped: if the first batch was A,B and the next
                        // query returns B,C, only C is downloaded.
                        if(previousIds != null) unavailableIds = unavailableIds.Where(id => !previousIds.Contains(id)).ToList();
                        // With nothing new, _RunComplete decides whether to stop; if it returns
                        // false because a request came in, the pass ends with the 5 second delay
                        // and fetches again.
                        if(unavailableIds.Count == 0 && await _RunComplete().ConfigureAwait(false)) return;
                        // Throwing here sends a disposed service to the catch block, whose
                        // disposed check ends the loop.
                        if(_IsDisposed || CancellationToken.IsCancellationRequested) throw new ObjectDisposedException("DownloadTestService");
                        // ThrowIfError sends a failed download to the catch block; only ids whose
                        // Entity is Test go to BatchComplete, which is raised on the loop's
                        // thread-pool thread.
                        if(unavailableIds.Count > 0) {
                            (await ((IClientControl)ClientService).DownloadSaveData(unavailableIds, null, null, true).ConfigureAwait(false)).ThrowIfError();
                            var tests = unavailableIds.Where(r => r.Entity == EntityType.Test).Select(r => r.Id).ToList();
                            BatchComplete?.Invoke(this, new ValueEventArgs<List<Guid>>(tests));
                            if(previousIds == null) previousIds = unavailableIds.ToHash();
                            else previousIds.AddRange(unavailableIds);
                        }
                        // A successful pass resets the failure flag, so only two consecutive
                        // failures end the loop.
                        exception = false;
                        await Task.Delay(5000, CancellationToken).ConfigureAwait(false);
                    }
                } catch(Exception) {
                    // After a failure the loop retries once from the 1 second delay if a request
                    // is pending and the service is not disposed; otherwise _IsRunning is cleared
                    // under the lock so the next _Run starts a fresh task.
                    using(_Locker.Lock()) {
                        if(_IsRequested && !exception && !_IsDisposed && !CancellationToken.IsCancellationRequested) {
                            exception = true;
                            continue;
                        }
                        _IsRunning = false;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Checks for a pending request now and again after a 10 second wait, so a request arriving
        /// during the wait keeps the loop going; returning true means _IsRunning has been cleared
        /// under the lock, and a Dispose during the wait makes Task.Delay throw into the caller's
        /// catch.
        /// </summary>
        private async Task<bool> _RunComplete() {
            using(_Locker.Lock()) {
                if(_IsRequested && !_IsDisposed && !CancellationToken.IsCancellationRequested) return false;
            }
            await Task.Delay(10000, CancellationToken).ConfigureAwait(false);
            using(_Locker.Lock()) {
                if(_IsRequested && !_IsDisposed && !CancellationToken.IsCancellationRequested) return false;
                _IsRunning = false;
                return true;
            }
        }

    }
}
