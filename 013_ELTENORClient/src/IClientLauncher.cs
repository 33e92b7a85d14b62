/*
 * Internal launcher combining IBlipMutex with disposal. It holds a settable context and locks
 * either a bulk mutex by type, Action by default, or a given SemaphoreSlim.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    internal interface IClientLauncher : IBlipMutex, IDisposable
    {
        IClientContext Context { get; set; }

        Task<ClientResult> LockBulkMutex(ClientServiceBulkMutexType type = ClientServiceBulkMutexType.Action);

        Task<ClientResult> LockMutex(SemaphoreSlim semaphore);
    }
}
