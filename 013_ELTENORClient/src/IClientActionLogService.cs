/*
 * Exposes the client action log both as a flat list and as grouped entries, with a read-only flag
 * for each view.
 */
using ELTENOR.Library;
using System;
using System.ComponentModel;

namespace ELTENOR.Client
{
    public interface IClientActionLogService : INotifyPropertyChanged, IDisposable
    {
        ObservableCollectionEx<ClientActionLogItem> LinearLog { get; }
        ObservableCollectionEx<ClientActionLogGroup> GroupedLog { get; }

        bool IsLinearLog { get;  }
        bool IsGroupedLog { get;  }
    }
}
