/*
 * Tracks pending messages keyed by id and keeps PendingCount, IsPending and CombinedMessage in
 * step with PendingItems. The public methods pass their work through DispatcherService.TestInvoke,
 * and each private worker calls _Update only when the collection actually changed, so
 * notifications fire only then. Unlink clears the items directly rather than through the
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ELTENOR.Library;

namespace ELTENOR.Client {
    public interface IClientPendingService : IBaseService, INotifyPropertyChanged {
        ObservableCollectionEx<PendingItem> PendingItems { get; }
        bool IsPending { get; }
        int PendingCount { get; }
        string CombinedMessage { get; }
        List<string> Messages { get; }
        void AddPendingItem(string id, string message);
        void RemovePendingItem(string id);
        void ClearPendingItems();
    }
    public class ClientPendingService : BaseService, IClientPendingService {
        private IDispatcherService DispatcherService { get; }
        public ObservableCollectionEx<PendingItem> PendingItems { get; }
        public bool IsPending {
            get => isPending;
            private set {
                this.SetProperty(ref isPending, value);
            }
        }
        private bool isPending;
        public int PendingCount {
            get => pendingCount;
            private set {
                this.SetProperty(ref pendingCount, value);
            }
        }
        private int pendingCount;
        public string CombinedMessage {
            get => combinedMessage;
            private set {
                // Also raises a change notification for Messages, which is computed from
                // PendingItems and has no backing field.
                this.SetPropertyWithDependants(ref combinedMessage, value, nameof(Messages), nameof(CombinedMessage));
            }
        }
        private string combinedMessage;
        /// <summary>
        /// Builds a new list on each call, in collection order.
        /// </summary>
        public List<string> Messages => PendingItems.Select(i => i.Message).ToList();

        public ClientPendingService(IDispatcherService dispatcherService) {
            DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            PendingItems = new ObservableCollectionEx<PendingItem>();
        }
        public void AddPendingItem(string id, string message) { DispatcherService.TestInvoke(() => _AddPendingItem(id, message), nameof(AddPendingItem)); }
        public void RemovePendingItem(string id) { DispatcherService.TestInvoke(() => _RemovePendingItem(id), nameof(RemovePendingItem)); }
        public void ClearPendingItems() { DispatcherService.TestInvoke(_ClearPendingItems, nameof(ClearPendingItems)); }

        protected override void Unlink() {
            _ClearPendingItems();
        }
        /// <summary>
        /// Messages are joined with a newline, so "Saving" and "Uploading" give
        /// "Saving\nUploading".
        /// </summary>
        private void _Update() {
            PendingCount = PendingItems.Count;
            IsPending = PendingCount > 0;
            CombinedMessage = string.Join("\n", Messages);
        }
        /// <summary>
        /// Adding under an existing id removes the old entry and appends the new one, so it moves
        /// to the end; a blank message acts as removal, and if no entry existed nothing changed and
        /// _Update is skipped; blank ids are ignored.
        /// </summary>
        private void _AddPendingItem(string id, string message) {
            if(string.IsNullOrWhiteSpace(id)) return;
            var wasPending = PendingItems.RemoveWhereReverse(i => i.Id == id) > 0;
            if(!string.IsNullOrWhiteSpace(message)) PendingItems.Add(new PendingItem(id, message));
            else if(!wasPending) return;
            _Update();
        }
        private void _RemovePendingItem(string id) {
            if(string.IsNullOrWhiteSpace(id)) return;
            // No entry had this id, so nothing changed and no notifications are raised.
            if(PendingItems.RemoveWhereReverse(i => i.Id == id) == 0) return;
            _Update();
        }
        private void _ClearPendingItems() {
            // Returning when already empty avoids raising notifications for no change.
            if(PendingItems.Count == 0) return;
            PendingItems.Clear();
            _Update();
        }
    }
}
