/*
 * Tracks pending items by string id, each with a message, as an observable collection plus a
 * count, a flag, and messages either combined or listed.
 */
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ELTENOR.Client
{
    public interface IClientPendingService : INotifyPropertyChanged, IDisposable
    {
        ObservableCollectionEx<PendingItem> PendingItems { get; }

        bool IsPending { get; }

        int PendingCount { get; }

        string CombinedMessage { get; }

        List<string> Messages { get; }

        /// <summary>
        /// RemovePendingItem goes by the same string id that was added here.
        /// </summary>
        void AddPendingItem(string id, string message);

        void RemovePendingItem(string id);

        void ClearPendingItems();
    }
}
