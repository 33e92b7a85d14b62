/*
 * Stores each list block as a gzip-compressed BinaryFormatter snapshot inside a private handle,
 * and rebuilds the list when it is retrieved. Store serializes the list through a GZipStream into
 * a memory buffer. Retrieve expects a handle made by this converter, then decompresses,
 * deserializes and casts the result back to List<T>. Both methods ignore the block index.
 */
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace ELTENOR.Library {
  public class CompressBlockListConverter<T> : IBlockListConverter<T> {
    class Handle : IBlockListHandle {
      bool IsDisposed = false;

      public byte[] Data { get; set; }

      public Handle(byte[] data) {
        Data = data;
      }

      public override string ToString() {
        if(Data != null) {
          return string.Format("Compressed ({0} bytes)", Data.Length);
        } else {
          return "Compressed (NULL)";
        }
      }

      protected virtual void Dispose(bool disposing) {
        if(!IsDisposed) {
          // Dropping the buffer reference lets it be collected, and ToString then reports NULL.
          Data = null;
          IsDisposed = true;
        }
      }

      public void Dispose() {
        Dispose(true);
      }
    }

    public System.Collections.Generic.List<T> Retrieve(IBlockListHandle handle, int blockIndex) {
      var info = handle as Handle;
      var unpack = Decompress(info.Data);
      // The as cast gives null instead of throwing when the deserialized object is not a List<T>.
      var listinfo = unpack as System.Collections.Generic.List<T>;
      return listinfo;
    }

    public IBlockListHandle Store(System.Collections.Generic.List<T> list, int blockIndex) {
      var pack = Compress(list);
      var handle = new Handle(pack);
      return handle;
    }

    public void Clear()
    {
    }
    static byte[] Compress(object data) {
      using(var stream = new MemoryStream()) {
        using(var compress = new GZipStream(stream, CompressionMode.Compress, true)) {
          var formatter = new BinaryFormatter();
          formatter.Serialize(compress, data);
          // Closing the gzip stream writes its final compressed block before ToArray reads the
          // buffer. Passing leaveOpen as true keeps the MemoryStream usable after that close.
          compress.Close();

          byte[] raw = stream.ToArray();

          return raw;
        }
      }
    }

    static object Decompress(byte[] buffer) {
      var raw = new MemoryStream(buffer);
      raw.Position = 0;

      using(var stream = raw) {
        using(var decompress = new GZipStream(stream, CompressionMode.Decompress, true)) {
          var formatter = new BinaryFormatter();
          var data = formatter.Deserialize(decompress);
          decompress.Close();

          return data;
        }
      }
    }

    public void Dispose() {
    }
  }
}
