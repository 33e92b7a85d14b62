/*
 * A progress updater for the client that writes through a Serilog logger bound to this type. It
 * can also pass progress reports to a callback that produces action log items. The adapted
 * callback remembers the last log item it produced, and takes the first item's number as the group
 * number that later calls receive. When the updater is unlinked after a cancel and a group has
 * been started, it sends one closing info line. Snapshot creates a child updater from this one.
 */
using System;

using ELTENOR.Library;

using LorreTra.ClientModel;

using Serilog;

namespace ELTENOR.Client
{
    internal sealed class ClientUpdater : ProgressUpdater
    {
        public ClientUpdater(
           IProgressSequence sequence,
           int initialCount = 0)
        :
            base(sequence, Log.ForContext<ClientUpdater>(), initialCount)
        {
        }

        public ClientUpdater(
           IProgressSequence sequence,
           Func<ProgressState, string, int, ClientProcessType, ClientActionLogItem> run,
           ClientProcessType process = ClientProcessType.None,
           bool runOnlyErrorWarningCancel = false)
        :
            base(sequence, Log.ForContext<ClientUpdater>())
        {
            // Run becomes null when no callback is given, and Unlink's Run?.Invoke then does
            // nothing.
            Run = ConvertRun(run, process, runOnlyErrorWarningCancel);
        }

        /// <summary>
        /// Used only by Snapshot, to build a child updater that takes its share from the parent.
        /// </summary>
        private ClientUpdater(ClientUpdater parent, int take)
        :
            base(parent, take)
        {
        }

        public ClientActionLogItem LastActionLogItem { get; private set; }

        /// <summary>
        /// Zero until a callback returns an item with a number. After that the number is fixed and
        /// passed to every later run call.
        /// </summary>
        public int RunGrouper { get; private set; }

        private Action<ProgressState, string> ConvertRun(
            Func<ProgressState, string, int, ClientProcessType, ClientActionLogItem> run,
            ClientProcessType process = ClientProcessType.None,
            bool runOnlyErrorWarningCancel = false)
        {
            if (run == null)
                return null;

            return (state, info) =>
            {
                // With this option set, reports that are not error, warning or cancel are skipped
                // before the state is recorded.
                if (runOnlyErrorWarningCancel && !state.IsErrorWarningCancel())
                    return;

                // Recorded before the call so that Unlink can see whether the last state reported
                // was a cancel.
                _runState = state;

                var item = run(state, info, RunGrouper, process);

                if (item != null)
                    LastActionLogItem = item;

                // For example, if the first call returns item number 42, RunGrouper becomes 42 and
                // later calls receive 42. If no item has been returned yet, it stays 0 and the
                // next call tries again.
                if (RunGrouper == 0)
                    RunGrouper = LastActionLogItem?.Number ?? 0;
            };
        }

        private ProgressState _runState = ProgressState.Active;

        protected override void Unlink()
        {
            // The closing detail line goes out only if a log group was started and the run was
            // stopped (cancelled).
            if (RunGrouper != 0 && _runState == ProgressState.Cancel)
                Run?.Invoke(ProgressState.Info, "Operation stopped");

            base.Unlink();
        }

        protected override bool IsExceptionCancel(Exception ex)
        {
            // Which exceptions count as a cancel is decided by the IsCancel extension.
            return ex.IsCancel();
        }

        public override IProgressUpdater Snapshot(int take = 0)
        {
            return new ClientUpdater(this, take);
        }
    }
}
