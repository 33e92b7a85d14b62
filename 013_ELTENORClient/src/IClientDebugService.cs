/*
 * Read-only debug switches for general, id and group debugging, with change notification and
 * disposal.
 */
using System;

namespace ELTENOR.Client
{
    public interface IClientDebugService : System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        bool IsDebug { get; }

        bool IsDebugId { get; }

        bool IsDebugGroup { get; }
    }



}
