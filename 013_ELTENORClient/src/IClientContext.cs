using System;
using ELTENOR.Library.Interfaces;

namespace LorreTra.ClientModel.Interfaces
{
    /// <summary>
    /// A named, cancellable operation scope of the client service; disposed when the operation ends.
    /// </summary>
    public interface IClientContext : ICancel, ICancellor, IClientActionContext, IDisposable
    {
        string Name { get; }
    }
}
