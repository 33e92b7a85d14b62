using System;

namespace ELTENOR.Library
{
    /// <summary>
    /// Handle to a block moved to storage by an IBlockListConverter; disposing it releases the stored block.
    /// </summary>
    public interface IBlockListHandle : IDisposable
    {
    }
}
