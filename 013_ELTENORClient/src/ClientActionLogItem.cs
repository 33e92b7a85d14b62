using System;
using System.Threading;
using ELTENOR.Library;
using ELTENOR.Model;
using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    /// <summary>
    /// One entry of the client action log: an action with its result, or a plain message, with the
    /// process it belongs to and its progress state.
    /// </summary>
    public class ClientActionLogItem
    {
        private static int _lastNumber;

        /// <summary>
        /// Sequential number of the item, starting at 1 (a run of updates is grouped by the number of its first item).
        /// </summary>
        public int Number { get; }

        public DateTime Time { get; }

        public ClientProcessType Process { get; }

        public ProgressState State { get; }

        public string Message { get; }

        /// <summary>
        /// Items with the same non-zero grouper belong to one group (e.g. one location's messages).
        /// </summary>
        public int Grouper { get; }

        public ClientActionInput Input { get; }

        public ClientActionResult Result { get; }

        public EntityId LocalId { get; }

        public EntityId MasterId { get; }

        public int Affected { get; }

        /// <summary>
        /// The sync attempt this item reports (0 when not a sync attempt).
        /// </summary>
        public int Attempt { get; }

        /// <summary>
        /// True when the failed action will be tried again by a later sync.
        /// </summary>
        public bool IsRetry => Attempt > 0 && Attempt < ClientSyncErrors.MaxAttempts && State.IsErrorWarningCancel();

        private ClientActionLogItem(ClientProcessType process, ProgressState state, string message, int grouper,
            ClientActionInput input, ClientActionResult result, EntityId localId, EntityId masterId, int affected, int attempt)
        {
            Number = Interlocked.Increment(ref _lastNumber);
            Time = DateTime.Now;
            Process = process;
            State = state;
            Message = message ?? "";
            Grouper = grouper;
            Input = input;
            Result = result;
            LocalId = localId;
            MasterId = masterId;
            Affected = affected;
            Attempt = attempt;
        }

        /// <summary>
        /// An action item; without a state the state follows the result (or Success for an input only).
        /// </summary>
        public static ClientActionLogItem Build(ClientProcessType process, ClientActionInput input, ClientActionResult result,
            EntityId localId, EntityId masterId, int affected, int attempt, ProgressState? state)
        {
            string message = result != null ? result.GetProgressInfo() : input?.GetProgressInfo();
            if (result?.IsMessage == true && !(message ?? "").Contains(result.Message))
                message = message + " - " + result.Message;
            return new ClientActionLogItem(process, state ?? result?.ResultType.ToState() ?? ProgressState.Success, message, 0,
                input, result, localId ?? input?.EntityId ?? result?.EntityId, masterId, affected, attempt);
        }

        /// <summary>
        /// A message item.
        /// </summary>
        public static ClientActionLogItem Build(ClientProcessType process, ProgressState state, string message, int grouper,
            EntityId localId = null, EntityId masterId = null)
        {
            return new ClientActionLogItem(process, state, message, grouper, null, null, localId, masterId, 0, 0);
        }

        public override string ToString()
        {
            return $"{DateUtility.ToLogTimeString(Time)} {State.ToValueString()} - {Message}";
        }
    }
}
