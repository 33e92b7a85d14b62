/*
 * Contract for storing a list block, getting it back through the returned handle and block index,
 * and clearing stored blocks.
 */
using System;
using System.Collections.Generic;

namespace ELTENOR.Library
{
    public interface IBlockListConverter<T> : IDisposable
    {
        IBlockListHandle Store(List<T> list, int blockIndex);
        List<T> Retrieve(IBlockListHandle handle, int blockIndex);
        void Clear();
    }
}
