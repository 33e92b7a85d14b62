using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ELTENOR.Library
{
    /// <summary>
    /// Records data in files on disk, recording the position of 
    /// each block in a position file.  Intented for when too much communication data
    /// is held in memory. The concurancy is simple synchronisation with memory.
    /// </summary>
    public abstract class BaseFileBlockListConverter<T> : IBlockListConverter<T>, IDisposable
    {
        /// <summary>
        /// Override to provide a serialization mechanism.
        /// </summary>
        protected abstract void Serialize(Stream stream, object data);
        /// <summary>
        /// Override to provide the deserialisation mechanism.
        /// </summary>
        protected abstract object Deserialize(Stream stream);

        #region Open and Close

        /// <summary>
        /// The current file path being used for recording blocks.
        /// </summary>
        public string FilePath { get; private set; }

        private FileStream Stream { get; set; }

        /// <summary>
        /// Whether the storage has been used.
        /// </summary>
        public bool IsInitialised { get; private set; }

        /// <summary>
        /// Marks the storage as used before anything can fail, so a failed setup is not retried on
        /// every write; only Clear resets the flag and allows another attempt.
        /// </summary>
        private void Initialise()
        {
            IsInitialised = true;

            string folder;
            try
            {
                folder = PathUtils.CreateTempFolder("BlockList", true, true);
            }
            catch (Exception)
            {
                // If no temp folder can be created the stream stays null, IsOpen is false and
                // every later Store returns null.
                return;
            }

            // The file name takes the first 8 characters of a Base32-encoded new Guid, so each
            // instance writes to its own file.
            FilePath = Path.Combine(folder, "Block-" + Base32.ToBase32String(Guid.NewGuid(), false).Left(8) + ".tmp");

            try
            {
                Stream = new FileStream(FilePath, FileMode.Create, FileAccess.ReadWrite);
                if (!Stream.CanWrite)
                    throw new InvalidOperationException();
                if (!Stream.CanSeek)
                    throw new InvalidOperationException();
                if (!Stream.CanRead)
                    throw new InvalidOperationException();
                Stream.Position = 0;
            }
            catch (Exception)
            {
                // On any failure to open or on a stream lacking read, write or seek support,
                // closes and deletes the partial file, leaving IsOpen false.
                Finish();
            }
        }
        /// <summary>
        /// Each step swallows its own exceptions so a failed close still lets the file be deleted,
        /// and both properties end up null so a second call does nothing.
        /// </summary>
        private void Finish()
        {
            try
            {
                if (Stream != null)
                {
                    Stream.Close();
                    Stream.Dispose();
                    Stream = null;
                }
            }
            catch (Exception) { }
            try
            {
                if (FilePath != null)
                {
                    if (!FilePath.IsEmptyOrWhiteSpace())
                        File.Delete(FilePath);
                    FilePath = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Whether the file stream is open.
        /// </summary>
        public bool IsOpen
        {
            get { return Stream != null; }
        }

        #endregion

        #region IDisposable

        private bool IsDisposed;

        /// <remarks/>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed) return;
            Finish();
            IsDisposed = true;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~BaseFileBlockListConverter()
        {
            // Runs from the finalizer, so the temp file is still deleted when Dispose was never
            // called.
            Dispose(false);
        }

        /// <remarks/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IFileBlockList

        /// <summary>
        /// Recall a block from the storage.
        /// </summary>
        /// <param name="handle">A list handle (used for recording position data in the index).</param>
        /// <param name="blockIndex">The index of the block.</param>
        /// <returns>The stored block.</returns>
        public List<T> Retrieve(IBlockListHandle handle, int blockIndex)
        {
            // Throws if the handle was not made by this class or is null, because the cast yields
            // null before Position is read.
            return ReadFile((handle as Handle).Position) as List<T>;
        }

        /// <summary>
        /// Store a block in the storage and return its position handle.
        /// </summary>
        /// <param name="list">The block to store.</param>
        /// <param name="blockIndex">The index of the block.</param>
        public IBlockListHandle Store(List<T> list, int blockIndex)
        {
            // Blocks are appended, so earlier handles keep pointing at unchanged data.
            var position = WriteFile(list);
            if (position >= 0)
                return new Handle(position);
            // A null handle means the block was not stored because the file could not be opened.
            return null;
        }
        /// <summary>
        /// Clear the storage.
        /// </summary>
        public void Clear()
        {
            // Deletes the file and every stored block with it; handles issued before this no
            // longer refer to valid data.
            Finish();
            IsInitialised = false;
        }


        /// <summary>
        /// Write data to the file stream.
        /// </summary>
        private long WriteFile(Object data)
        {
            if (!IsInitialised)
                Initialise();
            if (!IsOpen)
                return -1;
            // The position returned is where this block starts, read back later by seeking to the
            // same offset.
            var position = Stream.Seek(0, SeekOrigin.End);
            Serialize(Stream, data);
            return position;
        }
        /// <summary>
        /// Read a block from the file stream.
        /// </summary>
        private Object ReadFile(long position)
        {
            if (!IsOpen)
                return null;
            // Retrieve moves the shared stream position, so WriteFile must seek to the end rather
            // than rely on the current position.
            Stream.Position = position;
            return Deserialize(Stream);
        }

        /// <summary>
        /// The position in the file.  Immutable.
        /// </summary>
        class Handle : IBlockListHandle, IDisposable
        {
            public long Position { get; private set; }

            public Handle(long position)
            {
                this.Position = position;
            }
            public override string ToString()
            {
                if (Position >= 0)
                    return Position.ToString();
                else
                    return "Disposed";
            }
            protected virtual void Dispose(bool disposing)
            {
                // Disposal only sets Position to -1, which ToString reports as "Disposed".
                if (Position < 0) return;
                Position = -1;
            }
            public void Dispose()
            {
                Dispose(true);
            }
        }

        #endregion

    }
}
