using System;

namespace ELTENOR.Client
{
    /// <summary>
    /// A service built on ELTENOR.Library.BaseService: disposed to unlink it.
    /// </summary>
    public interface IBaseService : IDisposable
    {
    }
}
