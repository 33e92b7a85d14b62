/*
 * A disposable scope that logs a Start when created and an end entry when disposed. The
 * constructor logs the start and so obtains an ActiveId. It then sets the phase to Finish ahead of
 * time, so ResultPhase can be changed before disposal. An invalid item is never logged and leaves
 * Item null.
 */
using System;

namespace ELTENOR.Library
{
    public class OperationLogStartFinish : IDisposable
    {
        public OperationItem Item { get; private set; }

        public OperationPhase ResultPhase
        {
            get => Item?.Phase ?? OperationPhase.Invalid;
            set
            {
                if (Item != null)
                    Item.Phase = value;
            }
        }

        public OperationLogStartFinish(OperationItem item)
        {
            if (item == null)
                return;

            if (!item.Phase.IsStart())
                item.Phase = OperationPhase.Start;

            if (item.Level == OperationLevel.None)
                item.Level = OperationLevel.Debug;

            if (!item.IsValid)
                return;

            OperationLog.Add(item);

            // The same instance is reused for the end entry and keeps its ActiveId.
            item.Phase = OperationPhase.Finish;
            Item = item;
        }

        public void Dispose()
        {
            var item = Item;
            if (item == null)
                return;

            // Cleared first, so a second Dispose logs nothing.
            Item = null;

            if (!item.Phase.IsEnd())
                item.Phase = OperationPhase.Finish;

            if (!item.IsValid)
                return;

            item.DateTime = DateTime.Now;

            OperationLog.Add(item);
        }
    }
}
