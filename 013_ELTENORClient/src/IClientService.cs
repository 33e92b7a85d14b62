using System;

namespace ELTENOR.Client
{
    /// <summary>
    /// The client service as the programs use it: control, status, permissions, entity access and
    /// registration.
    /// </summary>
    public interface IClientService : IClientControl, IClientStatus, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
    }
}
