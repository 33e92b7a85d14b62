/*
 * Keeps each block in memory unchanged. Store wraps the caller's own list in a handle without
 * copying it, and Retrieve returns that same list, so later edits to it show through. The block
 * index is unused.
 */
using System.Collections.Generic;

namespace ELTENOR.Library {
  public class DummyBlockListConverter<T> : IBlockListConverter<T> {
    class Handle : IBlockListHandle {
      bool IsDisposed = false;

      public List<T> List { get; set; } = null;

      public Handle(List<T> list) {
        List = list;
      }

      public override string ToString() {
        if (List != null) {
          return string.Format("Dummy ({0})", List.Count);
        } else {
          return "Dummy (NULL)";
        }
      }

      protected virtual void Dispose(bool disposing) {
        if (!IsDisposed) {
          // Once disposed, the handle no longer refers to the list, so Retrieve on it returns
          // null.
          List = null;
          IsDisposed = true;
        }
      }

      public void Dispose() {
        Dispose(true);
      }
    }

    public List<T> Retrieve(IBlockListHandle handle, int blockIndex) {
      var info = handle as Handle;
      return info.List;
    }

    public IBlockListHandle Store(List<T> list, int blockIndex) {
      var handle = new Handle(list);
      return handle;
    }

    public void Clear() {
    }

    public void Dispose() {
    }
  }
}
