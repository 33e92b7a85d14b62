/*
 * Keeps an in-memory action log for display, fed by the client status ActionLog event. The
 * constructor subscribes the handler and Unlink removes it. Each event item is queued onto the
 * dispatcher with BeginInvoke, so Append and every change to the bound collections run on that
 * thread. Append adds the item to the linear list, the grouped list or both, depending on the two
 * flags.
 */
using System;
using System.Windows.Threading;
using ELTENOR.Library;

namespace ELTENOR.Client
{
    /// <summary>
    /// Keeps the client's action log as a linear list and/or grouped by grouper, filled from the
    /// client status ActionLog event on the dispatcher thread.
    /// </summary>
    public class ClientActionLogService : BaseService, IClientActionLogService
    {
        public ObservableCollectionEx<ClientActionLogItem> LinearLog { get; } = new ObservableCollectionEx<ClientActionLogItem>();

        public ObservableCollectionEx<ClientActionLogGroup> GroupedLog { get; } = new ObservableCollectionEx<ClientActionLogGroup>();

        public bool IsLinearLog { get; }

        public bool IsGroupedLog { get; }

        private IClientStatus ClientStatus { get; }

        private Dispatcher Dispatcher { get; }

        public ClientActionLogService(bool isLinearLog, bool isGroupedLog, IClientStatus clientStatus, Dispatcher dispatcher = null)
        {
            IsLinearLog = isLinearLog;
            IsGroupedLog = isGroupedLog;
            ClientStatus = clientStatus ?? throw new ArgumentNullException(nameof(clientStatus));
            // Without a given dispatcher, the dispatcher of the thread that constructs the service
            // is used, and every Append runs there.
            Dispatcher = dispatcher ?? Dispatcher.CurrentDispatcher;
            ClientStatus.ActionLog += ClientStatus_ActionLog;
        }

        protected override void Unlink()
        {
            ClientStatus.ActionLog -= ClientStatus_ActionLog;
        }

        private void ClientStatus_ActionLog(object sender, ClientActionLogEventArgs e)
        {
            if (e?.Item == null) return;
            // BeginInvoke does not wait, so the event source is not blocked by the collection
            // update.
            Dispatcher.BeginInvoke(new Action(() => Append(e.Item)));
        }

        internal void Append(ClientActionLogItem item)
        {
            // Items queued before Unlink can still arrive here; once the service is unlinked they
            // are dropped.
            if (IsUnlinked) return;
            if (IsLinearLog) LinearLog.Add(item);
            if (IsGroupedLog)
            {
                var group = GroupedLog.Count > 0 ? GroupedLog[GroupedLog.Count - 1] : null;
                // A new group starts when there is no group yet, when the item's grouper is 0, or
                // when it differs from the last group's grouper. For example, groupers 5,5,0,0,5
                // give the groups [5,5], [0], [0], [5]: only consecutive items with the same
                // non-zero grouper are joined.
                if (group == null || item.Grouper == 0 || group.Grouper != item.Grouper)
                {
                    group = new ClientActionLogGroup(item.Grouper);
                    GroupedLog.Add(group);
                }
                group.Items.Add(item);
            }
        }
    }
}
