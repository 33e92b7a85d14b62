using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ELTENOR.Library
{
    /// <summary>
    /// Implements IList behaviour with the option to store blocks of items
    /// outside of memory
    /// </summary>
    /// <typeparam name="T">
    /// Item type
    /// </typeparam>
    public class BlockList<T> : IList<T>, IReadOnlyList<T>, IDisposable
    {
        #region Fields

        /// <summary>
        /// Blocks hold BlockSize items each. A data index plus Offset gives the absolute item
        /// position, so removing from the front only advances Offset and releases whole blocks.
        /// Every public member takes Locker, and the private helpers assume it is already held;
        /// that is why the private Count setter does no locking.
        /// </summary>
        int _Count;
        /// <summary>
        /// Counts consecutive StoreBlock failures. Any successful store resets it to zero.
        /// </summary>
        int _StoreErrorCount;

        bool IsDisposed = false;

        #endregion

        #region Public getters/setters

        /// <summary>
        /// Null means blocks are never stored: Manage returns at once and every block stays in
        /// memory.
        /// </summary>
        public IBlockListConverter<T> Converter
        {
            get;
        }

        public bool IsConverter
        {
            get { return Converter != null; }
        }

        /// <summary>
        /// Only used to presize the block lists. AppendData never checks it, so more than Capacity
        /// items can be added.
        /// </summary>
        public int Capacity
        {
            get;
        }

        /// <summary>
        /// Number of blocks needed for Capacity, rounded up: 1 &lt;&lt; 20 items with 10 block bits
        /// gives 1024.
        /// </summary>
        public int BlockCapacity
        {
            get;
        }

        public int BlockSize
        {
            get;
        }

        public int BlockBits
        {
            get;
        }

        /// <summary>
        /// Equals BlockSize - 1 and gives the position inside a block with a bitwise and.
        /// </summary>
        public int BlockMask
        {
            get;
        }

        /// <summary>
        /// Get or set to keep a block handle when a block is available, that
        /// is stored separately as well so it can be quickly stored again
        /// </summary>
        public bool IsKeepStored
        {
            // Only full blocks are ever stored, and a full block never takes more items. A kept
            // handle therefore still matches the list, and StoreBlock can drop the list without
            // calling the converter again.
            get;
            set;
        }

        /// <summary>
        /// Get or set to keep the first block available in memory
        /// </summary>
        public bool IsKeepFirstBlockAvailable
        {
            // Only Manage reads this, when choosing which block to store. The first block is the
            // one at BlockOffset.
            get;
            set;
        }

        /// <summary>
        /// Get or set to keep the last block available in memory
        /// </summary>
        public bool IsKeepLastBlockAvailable
        {
            get;
            set;
        }
        
        /// <summary>
        /// Get the number of blocks available in memory that aren't stored
        /// separately
        /// </summary>
        public int AvailableBlockCount
        {
            get
            {
                lock (Locker)
                {
                    return AvailableBlocks.Count;
                }
            }
        }
        
        /// <summary>
        /// Maximum number of blocks that can be available
        /// </summary>
        public int AvailableBlockLimit
        {
            // Manage stores blocks until the available count is at most this for an existing
            // block, or at most AvailableBlockLevel right after a new block is created.
            get;
            set;
        } = 10;

        /// <summary>
        /// This is the lower target used when a block has just been appended, so appending keeps
        /// fewer blocks in memory than reading does.
        /// </summary>
        public int AvailableBlockLevel
        {
            get;
            set;
        } = 5;

        /// <summary>
        /// Zero or negative disables the cutoff. Otherwise, once this many stores in a row have
        /// failed, no further store is attempted. Only a successful store resets the count, so
        /// storing then stays off for the life of the list.
        /// </summary>
        public int StoreErrorLimit
        {
            get;
            set;
        } = 10;

        #endregion

        #region Storage

        /// <summary>
        /// Number of items removed from the front since the last clear. It is added to every data
        /// index.
        /// </summary>
        int Offset
        {
            get;
            set;
        }

        /// <summary>
        /// Index of the first block still in use. Entries of Blocks below it are null.
        /// </summary>
        int BlockOffset
        {
            get;
            set;
        }
        
        /// <summary>
        /// Get the number of block cached in the list
        /// </summary>
        public int BlockCount
        {
            get
            {
                lock (Locker)
                {
                    return Blocks.Count - BlockOffset;
                }
            }
        }
        
        /// <summary>
        /// Released front blocks are set to null rather than removed. A block's position in this
        /// list therefore always equals its BlockIndex, and a new block gets Blocks.Count.
        /// </summary>
        List<Block> Blocks
        {
            get;
        }

        /// <summary>
        /// Blocks held in memory, ordered from least to most recently used. Manage stores from the
        /// front.
        /// </summary>
        List<Block> AvailableBlocks
        {
            get;
        }
        
        Block FirstBlock
        {
            get;
            set;
        }

        Block LastBlock
        {
            get;
            set;
        }

        /// <summary>
        /// Holds one entry per block in use, namely its first item, in block order. Search runs
        /// findFunc on it to pick a block, so it must stay aligned with Blocks from BlockOffset on.
        /// </summary>
        List<T> FirstItems
        {
            get;
        }

        object Locker
        {
            get;
        } = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a Block List
        /// </summary>
        /// <param name="converter">
        /// Optional converter, required to store blocks outside of memory
        /// </param>
        /// <param name="blockBits">
        /// Optional block bits - smaller value improves top/end operations,
        /// large value improves centre operations: default 10 
        /// </param>
        public BlockList(IBlockListConverter<T> converter = null,
            int blockBits = 10)
        {
            Converter = converter;
            // Clamped to 4..20, so blocks hold 16 to 1048576 items.
            if (blockBits < 4)
            {
                blockBits = 4;
            }
            else if (blockBits > 20)
            {
                blockBits = 20;
            }
            BlockBits = blockBits;
            // With the default 10, BlockSize is 1024 and BlockMask is 1023.
            BlockSize = 1 << blockBits;
            BlockMask = BlockSize - 1;

            Capacity = 1 << 20;
            BlockCapacity = ((Capacity - 1) >> BlockBits) + 1;

            Blocks = new List<Block>(BlockCapacity);
            AvailableBlocks = new List<Block>();
            FirstItems = new List<T>(BlockCapacity);
        }

        /// <summary>
        /// Creates a Block List with capacity hint
        /// </summary>
        /// <param name="capacity">
        /// Expected capacity (used to allocate arrays, should be larger than
        /// count to avoid resizing)
        /// </param>
        /// <param name="converter">
        /// Optional converter, required to store blocks outside of memory
        /// </param>
        /// <param name="blockBits">
        /// Optional block bits - smaller value improves top/end operations,
        /// large value improves centre operations: default 10 
        /// </param>
        public BlockList(int capacity, IBlockListConverter<T> converter = null,
            int blockBits = 10)
        {
            Converter = converter;
            if (blockBits < 4)
            {
                blockBits = 4;
            }
            else if (blockBits > 20)
            {
                blockBits = 20;
            }
            BlockBits = blockBits;
            BlockSize = 1 << blockBits;
            BlockMask = BlockSize - 1;

            Capacity = capacity;
            // A negative capacity can make this negative; for example, -5000 with 10 bits gives
            // -4, and the List constructors below then throw.
            BlockCapacity = ((Capacity - 1) >> BlockBits) + 1;

            Blocks = new List<Block>(BlockCapacity);
            AvailableBlocks = new List<Block>();
            FirstItems = new List<T>(BlockCapacity);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// ToString override
        /// </summary>
        /// <returns>
        /// Block list description
        /// </returns>
        public override string ToString()
        {
            int count, blockCount, availableCount;
            // The three figures are read under one lock so they describe the same state. The
            // nested property locks re-enter on the same thread.
            lock (Locker)
            {
                count = Count;
                blockCount = BlockCount;
                availableCount = AvailableBlockCount;
            }
            return String.Format("{0} item{1} in {2} block{3} of size {4}{5}",
                count, (count == 1) ? "" : "s",
                blockCount, (blockCount == 1) ? "" : "s", BlockSize,
                (availableCount == blockCount) ? "" : String.Format(
                " - {0} block{1} available", availableCount,
                (availableCount == 1) ? "" : "s"));
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Convert a data index to a block index
        /// </summary>
        /// <param name="dataIndex">
        /// Data item index
        /// </param>
        /// <returns>
        /// Block index
        /// </returns>
        int DataIndexToBlockIndex(int dataIndex)
        {
            if (dataIndex < 0)
            {
                return -1;
            }
            // Example with 4 block bits and Offset 3: data index 20 is absolute position 23, which
            // is block 1, position 7.
            return (dataIndex + Offset) >> BlockBits;
        }

        /// <summary>
        /// Convert a data index to a block data index
        /// </summary>
        /// <param name="dataIndex">
        /// Data item index
        /// </param>
        /// <returns>
        /// Block data index
        /// </returns>
        int DataIndexToBlockDataIndex(int dataIndex)
        {
            if (dataIndex < 0)
            {
                return -1;
            }
            return (dataIndex + Offset) & (BlockMask);
        }

        /// <summary>
        /// Convert a block index to a data index
        /// </summary>
        /// <param name="blockIndex">
        /// Block index
        /// </param>
        /// <returns>
        /// Data item index
        /// </returns>
        int BlockIndexToDataIndex(int blockIndex)
        {
            if (blockIndex < 0)
            {
                return -1;
            }
            // This can be negative for the first block when Offset is not a multiple of BlockSize;
            // for example, block 0 with Offset 3 gives -3.
            return (blockIndex << BlockBits) - Offset;
        }

        /// <summary>
        /// Retrieve a block using it's stored handle
        /// </summary>
        /// <param name="block">
        /// Block list block
        /// </param>
        void RetrieveBlock(Block block)
        {
            // Retrieval failures are traced and rethrown, which leaves the block unavailable with
            // its handle intact.
            if (block.IsAvailable)
            {
                return;
            }
            IBlockListHandle handle = block.Handle;
            if (handle == null)
            {
                throw new InvalidOperationException(
                    "Cannot retrieve block without a handle");
            }
            if (Converter == null)
            {
                throw new InvalidOperationException(
                    "Cannot retrieve block without a converter");
            }
            try
            {
                // Convert from handle to list
                List<T> list = Converter.Retrieve(handle, block.BlockIndex);
                block.List = list;
            }
            catch (Exception ex)
            {
                Trace.TraceError("BlockList.RetrieveBlock exception: " +
                    ex.Message);
                throw;
            }
            // With IsKeepStored set, the handle stays, so storing this block again needs no
            // conversion.
            if (IsKeepStored)
            {
                return;
            }

            // Drop handle
            block.Handle = null;
            // The handle is disposed only after the list was retrieved, so a failed retrieval
            // keeps the data reachable.
            handle.Dispose();
        }

        /// <summary>
        /// Store a block's list
        /// </summary>
        /// <param name="block">
        /// Block list block
        /// </param>
        /// <returns>
        /// True if the block was successfully stored
        /// </returns>
        bool StoreBlock(Block block)
        {
            // A handle left by IsKeepStored still matches the block's content, so the list can
            // simply be dropped.
            if (block.Handle != null)
            {
                // Already stored
                block.List = null;
                return true;
            }
            if (Converter == null)
            {
                // Cannot store
                return false;
            }
            int errorLimit = StoreErrorLimit;
            // A zero or negative limit means no cutoff.
            if (errorLimit > 0 && _StoreErrorCount >= errorLimit)
            {
                // Tried and failed too many times
                return false;
            }
            try
            {
                // Convert from list to handle
                block.Handle = Converter.Store(block.List, block.BlockIndex);
                _StoreErrorCount = 0;
            }
            catch (Exception ex)
            {
                _StoreErrorCount++;
                Trace.TraceError("BlockList.StoreBlock exception: " +
                    ex.Message);
                // A failed store leaves the list in place, so the block stays available.
                block.Handle = null;
                return false;
            }
            // The converter returned null without throwing. This failure is not added to
            // _StoreErrorCount.
            if (block.Handle == null)
            {
                // Silent failure
                return false;
            }

            // Drop list
            block.List = null;
            return true;
        }

        /// <summary>
        /// Get a data item by dataIndex
        /// (this is a fast operation)
        /// </summary>
        /// <param name="dataIndex">
        /// Item index
        /// </param>
        /// <returns>
        /// Corresponding item
        /// </returns>
        T GetData(int dataIndex)
        {
            int blockIndex = DataIndexToBlockIndex(dataIndex);
            // Rejects indexes in released front blocks or past the last block. The position check
            // below catches indexes past Count in the last, partly filled block.
            if (blockIndex < BlockOffset ||
                blockIndex >= Blocks.Count)
            {
                throw new ArgumentOutOfRangeException("dataIndex");
            }
            Block block = Blocks[blockIndex];
            int blockDataIndex = DataIndexToBlockDataIndex(dataIndex);
            if (blockDataIndex < 0 ||
                blockDataIndex >= block.Count)
            {
                throw new ArgumentOutOfRangeException("dataIndex");
            }
            if (!block.IsAvailable)
            {
                RetrieveBlock(block);
            }
            // Marks the block as most recently used, which may store other blocks.
            Manage(block, false);
            return block.List[blockDataIndex];
        }

        /// <summary>
        /// Get a data item from a known block and data index
        /// (this is a fast operation)
        /// </summary>
        /// <param name="block">
        /// Block list block
        /// </param>
        /// <param name="blockDataIndex">
        /// Block data item index
        /// </param>
        /// <returns>
        /// Corresponding item
        /// </returns>
        T GetData(Block block, int blockDataIndex)
        {
            if (block == null)
            {
                throw new ArgumentNullException("block");
            }
            if (blockDataIndex < 0 ||
                blockDataIndex >= block.Count)
            {
                throw new ArgumentOutOfRangeException("blockDataIndex");
            }
            if (!block.IsAvailable)
            {
                RetrieveBlock(block);
            }
            Manage(block, false);
            return block.List[blockDataIndex];
        }

        /// <summary>
        /// Append a data item
        /// </summary>
        /// <param name="item">
        /// Item to append
        /// </param>
        void AppendData(T item)
        {
            Block lastBlock = LastBlock;
            bool isNewBlock = false;
            // A new block is started only when the last one is full, so every block except the
            // last holds exactly BlockSize items.
            if (lastBlock == null || lastBlock.Count == BlockSize)
            {
                // Create a new block
                lastBlock = new Block(Blocks.Count, BlockSize, item);
                isNewBlock = true;
                if (FirstBlock == null)
                {
                    FirstBlock = lastBlock;
                }
                LastBlock = lastBlock;
                Blocks.Add(lastBlock);
                // FirstItems gets one entry per block, in the same order as Blocks.
                FirstItems.Add(item);
            }
            else if (!lastBlock.IsAvailable)
            {
                // Need to retrieve last block
                RetrieveBlock(lastBlock);
            }

            lastBlock.List.Add(item);
            lastBlock.Count++;
            // Because isNewBlock is set, the Manage call below trims to AvailableBlockLevel
            // instead of AvailableBlockLimit.
            Count++;

            // Trim available blocks/store blocks
            Manage(lastBlock, isNewBlock);
        }

        /// <summary>
        /// Remove items from the front of the list
        /// (this will forget how many have been removed so if they're needed
        /// again they'll have to be regenerated)
        /// </summary>
        /// <param name="remove">.
        /// Number to remove from the front
        /// </param>
        void OffsetData(int remove)
        {
            if (remove == 0)
            {
                return;
            }
            if (remove < 0)
            {
                throw new ArgumentOutOfRangeException("remove");
            }
            int count = Count;
            // Removing everything clears the list. That also resets Offset, so indexes start again
            // from block 0, and clears the converter.
            if (remove == count)
            {
                ClearData();
                return;
            }
            if (remove > count)
            {
                throw new ArgumentOutOfRangeException("remove");
            }
            // Example with 4 block bits and Offset 0: removing 20 gives Offset 20 and BlockOffset
            // 1, releasing block 0. Block 1 stays even though its first four items are gone.
            Offset += remove;
            Count -= remove;

            int oldBlockOffset = BlockOffset;
            int newBlockOffset = BlockOffset = DataIndexToBlockIndex(0);
            if (oldBlockOffset >= newBlockOffset)
            {
                return;
            }
            // Removes the same number of entries from the front of FirstItems, keeping it aligned
            // with Blocks from BlockOffset.
            FirstItems.RemoveRange(0, newBlockOffset - oldBlockOffset);
            FirstBlock = Blocks[newBlockOffset];
            for (int i = oldBlockOffset; i < newBlockOffset; i++)
            {
                // Dispose of actual block if present
                Blocks[i]?.Handle?.Dispose();
                // Nulled rather than removed, so BlockIndex keeps matching the list position.
                Blocks[i] = null;
            }
            // Trim available blocks
            AvailableBlocks.RemoveAll(ablock =>
            {
                // Released blocks leave the available list too, so Manage no longer counts or
                // stores them.
                return ablock.BlockIndex < newBlockOffset;
            });
        }

        /// <summary>
        /// Clear the list
        /// </summary>
        void ClearData()
        {
            // Handles are disposed before the converter is cleared. Offset returns to zero, so the
            // next item starts block 0.
            AvailableBlocks.Clear();
            Blocks.ForEach(block => block?.Handle?.Dispose());
            LastBlock = null;
            FirstBlock = null;
            FirstItems.Clear();
            Blocks.Clear();
            BlockOffset = 0;
            Count = 0;
            Offset = 0;
            Converter?.Clear();
        }

        /// <summary>
        /// Manage a block by checking whether it can be stored or needs more
        /// space in memory
        /// (this can be a slow operation)
        /// </summary>
        /// <param name="block">
        /// Block list block
        /// </param>
        /// <param name="isNewBlock">
        /// True if the block was recently created
        /// </param>
        void Manage(Block block, bool isNewBlock)
        {
            // Without a converter nothing can be stored, so the available list is not maintained
            // at all.
            if (block == null ||
                Converter == null)
            {
                return;
            }
            if (!block.IsAvailable)
            {
                return;
            }
            if (AvailableBlocks.LastItem() == block)
            {
                // Already the most recent block
                return;
            }
            // Moving the block to the end keeps AvailableBlocks in least to most recently used
            // order.
            AvailableBlocks.Remove(block);
            AvailableBlocks.Add(block);

            // The count includes blocks that cannot be stored, such as partly filled or kept ones,
            // so the list can stay above this target.
            int minBlockSize = (isNewBlock) ?
                AvailableBlockLevel : AvailableBlockLimit;
            if (AvailableBlocks.Count <= minBlockSize)
            {
                return;
            }

            // Store oldest block
            bool isKeepFirstAvailable = IsKeepFirstBlockAvailable;
            bool isKeepLastAvailable = IsKeepLastBlockAvailable;
            int firstBlockIndex = BlockOffset;
            int lastBlockIndex = Blocks.Count - 1;
            int index = 0;
            // The index bound ends the loop when every remaining block is skipped.
            while (index < AvailableBlocks.Count &&
                minBlockSize < AvailableBlocks.Count)
            {
                Block ablock = AvailableBlocks[index];
                // Partly filled blocks can still grow, so only full blocks are stored. This is
                // what lets IsKeepStored reuse a handle.
                bool isDirty = (ablock.Count != BlockSize);
                if (isDirty ||
                    ablock == block)
                {
                    // - still being filled
                    // - about to be removed
                    index++;
                    continue;
                }
                int blockIndex = ablock.BlockIndex;
                if ((isKeepFirstAvailable &&
                    blockIndex == firstBlockIndex) ||
                    (isKeepLastAvailable &&
                    blockIndex == lastBlockIndex))
                {
                    // Keep these blocks available
                    index++;
                    continue;
                }
                if (!StoreBlock(ablock))
                {
                    // Stops at the first failure instead of trying every block; the error count
                    // limits later attempts.
                    break;
                }
                // Remove stored block
                AvailableBlocks.RemoveAt(index);
            }
        }

        /// <summary>
        /// Copy a range of data items to a list
        /// </summary>
        /// <param name="to">
        /// Destination list
        /// </param>
        /// <param name="toOffset">
        /// Item offset in destination list
        /// </param>
        /// <param name="index">
        /// Item index in source list
        /// </param>
        /// <param name="count">
        /// Number of items to copy
        /// </param>
        void CopyTo(IList<T> to, int toOffset, int index, int count)
        {
            if (to == null)
            {
                throw new ArgumentOutOfRangeException("to");
            }
            if (toOffset < 0)
            {
                throw new ArgumentOutOfRangeException("toOffset");
            }
            if (toOffset + count > to.Count)
            {
                throw new ArgumentException();
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (index + count > Count)
            {
                throw new ArgumentException();
            }
            if (count == 0)
            {
                return;
            }

            // This is complicated because we will want to copy from
            // unavailable as well as available blocks without re-allocating
            // any available blocks which would trigger a Manage() call
            int toIndex = index + count - 1;
            // toIndex is the last item copied, inclusive.
            int fromBlockIndex = DataIndexToBlockIndex(index);
            int toBlockIndex = DataIndexToBlockIndex(toIndex);

            // Records the blocks copied in the first pass. Retrievals in the second pass can store
            // them, so their availability cannot be checked again.
            HashSet<int> availableIndexes = new HashSet<int>();

            // First copy from any blocks which are currently available
            for (int blockIndex = fromBlockIndex, toCopyIndex = toOffset;
                blockIndex <= toBlockIndex;
                blockIndex++)
            {
                Block block = Blocks[blockIndex];
                if (block == null)
                {
                    // Unexpected
                    throw new NullReferenceException("Source block is null");
                }
                // The first block starts at the position of index and later blocks start at 0. The
                // last block ends at the position of toIndex; earlier blocks end at BlockMask
                // because they are full.
                int i1 = (blockIndex == fromBlockIndex) ?
                    DataIndexToBlockDataIndex(index) : 0;
                int i2 = (blockIndex == toBlockIndex) ?
                    DataIndexToBlockDataIndex(toIndex) : BlockMask;
                if (!block.IsAvailable)
                {
                    // Skips the destination slots this block will fill in the second pass, so
                    // positions line up.
                    toCopyIndex += (i2 - i1) + 1;
                    continue;
                }
                availableIndexes.Add(blockIndex);
                for (int i3 = i1; i3 <= i2; i3++)
                {
                    to[toCopyIndex] = block.List[i3];
                    toCopyIndex++;
                }
            }

            // Then copy from any blocks which are currently un-available
            for (int blockIndex = fromBlockIndex, toCopyIndex = toOffset;
            blockIndex <= toBlockIndex;
            blockIndex++)
            {
                Block block = Blocks[blockIndex];
                if (block == null)
                {
                    // Unexpected
                    throw new NullReferenceException("Source block is null");
                }
                int i1 = (blockIndex == fromBlockIndex) ?
                    DataIndexToBlockDataIndex(index) : 0;
                int i2 = (blockIndex == toBlockIndex) ?
                    DataIndexToBlockDataIndex(toIndex) : BlockMask;
                if (availableIndexes.Contains(blockIndex))
                {
                    toCopyIndex += (i2 - i1) + 1;
                    continue;
                }
                if (!block.IsAvailable)
                {
                    RetrieveBlock(block);
                }
                // Marks the block as recently used. This can store other blocks, which is why
                // available ones were copied first.
                Manage(block, false); // must have retrieved
                for (int i3 = i1; i3 <= i2; i3++)
                {
                    to[toCopyIndex] = block.List[i3];
                    toCopyIndex++;
                }
            }
        }

        #endregion

        #region IList<T> implementation

        /// <summary>
        /// Get the number of items in the list
        /// </summary>
        public int Count
        {
            get
            {
                lock (Locker)
                {
                    return _Count;
                }
            }
            // Only set by helpers that already hold Locker.
            private set
            {
                _Count = value;
            }
        }

        /// <summary>
        /// Get non-read-only value
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        /// Indexed getter/setter
        /// (setter has no effect)
        /// </summary>
        public T this[int index]
        {
            get
            {
                lock (Locker)
                {
                    return GetData(index);
                }
            }
            // Always throws NotImplementedException; items cannot be replaced.
            set
            {
                throw new NotImplementedException(String.Format(
                    "BlockList: indexed setter is not available - {0}", this));
            }
        }

        /// <summary>
        /// Not implemented - throws NotImplementedException
        /// </summary>
        public int IndexOf(T item)
        {
            throw new NotImplementedException(String.Format(
                "BlockList: 'IndexOf' is not available - {0}", this));
        }

        /// <summary>
        /// Not implemented - throws NotImplementedException
        /// </summary>
        public void Insert(int index, T item)
        {
            throw new NotImplementedException(String.Format(
                "BlockList: 'Insert' is not available - {0}", this));
        }

        /// <summary>
        /// Remove a list item by index
        /// (only 0 is allowed)
        /// </summary>
        public void RemoveAt(int index)
        {
            // Only front removal is possible, because removal works by advancing Offset.
            if (index == 0)
            {
                lock (Locker)
                {
                    OffsetData(1);
                }
            }
            else
            {
                throw new NotImplementedException(String.Format(
                    "BlockList: 'RemoveAt' is not available for non-zero " +
                    "indexes - {0}", this));
            }
        }

        /// <summary>
        /// Remove a range of items from the list
        /// (only index 0 is allowed)
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            if (index == 0)
            {
                lock (Locker)
                {
                    // OffsetData rejects a negative count or one larger than Count.
                    OffsetData(count);
                }
            }
            else
            {
                throw new NotImplementedException(String.Format(
                    "BlockList: 'RemoveRange' is not available for non-zero " +
                    "indexes - {0}", this));
            }
        }

        /// <summary>
        /// Add a list item
        /// </summary>
        public void Add(T item)
        {
            lock (Locker)
            {
                AppendData(item);
            }
        }

        /// <summary>
        /// Add a range to the list
        /// </summary>
        /// <param name="values">
        /// Values to copy from
        /// </param>
        public void AddRange(IEnumerable<T> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            lock (Locker)
            {
                // Apply the new values
                foreach (T value in values)
                {
                    // The whole enumeration runs under one lock. An exception part way through
                    // leaves the earlier items added.
                    AppendData(value);
                }
            }
        }

        /// <summary>
        /// Clear the list
        /// </summary>
        public void Clear()
        {
            lock (Locker)
            {
                ClearData();
            }
        }

        /// <summary>
        /// Not implemented - throws NotImplementedException
        /// </summary>
        public bool Contains(T item)
        {
            throw new NotImplementedException(String.Format(
                "BlockList: 'Contains' is not available - {0}", this));
        }

        /// <summary>
        /// Copy from the list
        /// </summary>
        /// <param name="array">
        /// Array to copy to
        /// </param>
        /// <param name="arrayIndex">
        /// Index in array to start copying at
        /// </param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (Locker)
            {
                // The private CopyTo throws ArgumentException when the array has fewer than Count
                // slots from arrayIndex on.
                CopyTo(array, arrayIndex, 0, Count);
            }
        }

        /// <summary>
        /// Not implemented - throws NotImplementedException
        /// </summary>
        public bool Remove(T item)
        {
            throw new NotImplementedException(String.Format(
                "BlockList: 'Remove' is not available - {0}", this));
        }

        /// <summary>
        /// Get an enumerator
        /// </summary>
        /// <returns>
        /// IEnumerator
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            // The enumerator records Count and Offset now. Any later Add, removal or Clear that
            // changes them makes MoveNext throw.
            return new Enumerator(this);
        }

        /// <summary>
        /// Get an enumerator
        /// </summary>
        /// <returns>
        /// IEnumerator
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Workhorse getter, principally for use using the searcher
        /// </summary>
        /// <param name="index">
        /// Item index
        /// </param>
        /// <param name="count">
        /// Number of items to get
        /// </param>
        public IList<T> GetRange(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            // CopyTo checks this again under the lock; this early check only avoids allocating for
            // an obviously bad range.
            if (index + count > Count)
            {
                throw new ArgumentException();
            }
            // Returns a copy, so changes to it do not affect the list.
            T[] array = new T[count];
            lock (Locker)
            {
                CopyTo(array, 0, index, count);
            }
            return array;
        }

        /// <summary>
        /// Search for an item using the supplied search method (must accept
        /// and return a List<T>)
        /// (only checks the first block and adds it to memory, the rest are
        /// stored)
        /// </summary>
        /// <param name="findFunc">
        /// Search method
        /// </param>
        /// <returns>
        /// Data item index, see Array.BinarySearch() for details
        /// </returns>
        public int Search(Func<List<T>, int> findFunc)
        {
            if (findFunc == null)
            {
                throw new InvalidOperationException("Null searcher");
            }
            lock (Locker)
            {
                if (Count == 0 ||
                    FirstItems.Count == 0)
                {
                    return -1;
                }
                // findFunc must behave like List.BinarySearch, and the items must be sorted, for
                // this result to pick the right block.
                int result = findFunc(FirstItems);
                if (result >= 0)
                {
                    // An exact match on a block's first item is that block's first data index.
                    return BlockIndexToDataIndex(result + BlockOffset);
                }
                result = ~result;
                // ~result is the number of first items smaller than the target. Zero means the
                // target precedes the first block, and -1 equals ~0, an insertion at the front.
                if (result <= 0)
                {
                    return -1;
                }
                // The target belongs in the last block whose first item is smaller. Example with
                // 16-item blocks and first items 10, 26, 42: searching for 30 gives ~2, so block
                // 1.
                int blockIndex = result + BlockOffset - 1;
                if (blockIndex >= Blocks.Count)
                {
                    return ~Count;
                }
                Block block = Blocks[blockIndex];
                if (block == null)
                {
                    return -1;
                }
                if (!block.IsAvailable)
                {
                    RetrieveBlock(block);
                }
                Manage(block, false); // must have retrieved
                int result2 = findFunc(block.List);
                bool isExactMatch = (result2 >= 0);
                if (!isExactMatch)
                {
                    result2 = ~result2;
                }
                // Continuing the example: block 1 starts at data index 16 when Offset is 0, so a
                // position of 4 gives 20.
                int dataIndex = BlockIndexToDataIndex(blockIndex) + result2;
                // This is negative when the position lies in the removed front part of the first
                // block.
                if (dataIndex < 0)
                {
                    return -1;
                }
                if (isExactMatch)
                {
                    return dataIndex;
                }
                return ~dataIndex;
            }
        }

        /// <summary>
        /// Search for an item using a comparer
        /// (only checks the first block and adds it to memory, the rest are
        /// stored)
        /// </summary>
        /// <param name="item">
        /// Value to search for
        /// </param>
        /// <param name="comparer">
        /// IComparer
        /// </param>
        /// <returns>
        /// Data item index, see Array.BinarySearch() for details
        /// </returns>
        public int BinarySearch(T item, IComparer<T> comparer)
        {
            if (comparer == null)
            {
                throw new InvalidOperationException("Null comparer");
            }
            // The items must be sorted by comparer.
            return Search(list =>
            {
                return list.BinarySearch(item, comparer);
            });
        }

        /// <summary>
        /// Dispose of this object and anything that can be disposed of
        /// </summary>
        public void Dispose()
        {
            lock (Locker)
            {
                // Repeat calls do nothing. ClearData disposes handles before the converter is
                // disposed.
                if (IsDisposed)
                {
                    return;
                }
                ClearData();
                Converter?.Dispose();
                IsDisposed = true;
            }
        }

        #endregion

        #region Block class

        class Block
        {
            #region Public getters/setters

            /// <summary>
            /// Fixed absolute block number, equal to the block's position in Blocks.
            /// </summary>
            public int BlockIndex
            {
                get;
            }

            /// <summary>
            /// Get the number of items available in the block
            /// (which might be less than BlockSize)
            /// </summary>
            public int Count
            {
                // Kept separately because List is null while the block is stored.
                get;
                set;
            }

            /// <summary>
            /// Get the list if it's been retrieved
            /// </summary>
            public List<T> List
            {
                get;
                set;
            }

            /// <summary>
            /// Get the first item
            /// </summary>
            public T FirstItem
            {
                // Set at construction and never changed, even after front removal.
                get;
            }

            /// <summary>
            /// Get true if the list has been retrieved
            /// </summary>
            public bool IsAvailable
            {
                get { return List != null; }
            }

            /// <summary>
            /// Get the stored handle
            /// </summary>
            public IBlockListHandle Handle
            {
                get;
                set;
            }

            /// <summary>
            /// Get true if a handle is available
            /// </summary>
            public bool IsStored
            {
                get { return Handle != null; }
            }

            /// <summary>
            /// Get true if we know about this block, it's either stored or
            /// available
            /// </summary>
            public bool IsValid
            {
                get { return IsAvailable || IsStored; }
            }

            #endregion

            #region Construction

            /// <summary>
            /// Construct a block
            /// </summary>
            /// <param name="blockIndex">
            /// Block index
            /// </param>
            /// <param name="capacity">
            /// Block size
            /// </param>
            /// <param name="firstItem">
            /// First item in the block
            /// </param>
            public Block(int blockIndex, int capacity, T firstItem)
            {
                BlockIndex = blockIndex;
                List = new List<T>(capacity);
                FirstItem = firstItem;
            }

            #endregion

            #region Overrides

            /// <summary>
            /// ToString override
            /// </summary>
            /// <returns>
            /// Block description
            /// </returns>
            public override string ToString()
            {
                return String.Format(
                    "Block {0} - {1} item{2}{3}{4}{5} - First={6}",
                    BlockIndex, Count, (Count == 1) ? "" : "s",
                    (IsAvailable ? " - Available" : ""),
                    (IsStored ? String.Format(" - Stored - {0}", Handle) : ""),
                    (IsValid ? "" : " - Invalid"), FirstItem);
            }

            #endregion
        }

        #endregion

        #region Enumerator class

        /// <summary>
        /// IEnumerator
        /// </summary>
        class Enumerator : IEnumerator<T>
        {
            #region Fields

            /// <summary>
            /// Absolute block number of Block; -1 before the first MoveNext.
            /// </summary>
            int BlockIndex { get; set; } = -1;
            /// <summary>
            /// Position inside Block. It starts at the Offset position in the first block, so
            /// removed items are skipped.
            /// </summary>
            int Index { get; set; } = -1;

            #endregion

            #region Construction

            /// <summary>
            /// Construct the enumerator
            /// </summary>
            /// <param name="list">
            /// Block list
            /// </param>
            public Enumerator(BlockList<T> list)
            {
                List = list ?? throw new ArgumentNullException("list");
                Locker = List.Locker;
                lock (Locker)
                {
                    // Snapshot that MoveNext and Reset compare against to detect changes to the
                    // list.
                    ListCount = List.Count;
                    ListOffset = List.Offset;
                    // Copied so MoveNext can test for the end of a full block.
                    BlockMask = List.BlockMask;
                }
            }

            #endregion

            #region Private properties

            BlockList<T> List
            {
                get; set;
            }

            object Locker
            {
                get;
            }

            int ListCount
            {
                get;
            }

            int ListOffset
            {
                get;
            }

            int BlockMask
            {
                get;
            }

            Block Block
            {
                get;
                set;
            }

            #endregion

            #region IEnumerator implementation

            /// <summary>
            /// IEnumerator implementation
            /// </summary>
            public T Current
            {
                get
                {
                    // Returns default(T) before the first MoveNext, after the end, or after
                    // Dispose.
                    if (Block == null ||
                        Index < 0)
                    {
                        return default(T);
                    }
                    T value;
                    lock (Locker)
                    {
                        // Goes through GetData, so a stored block is retrieved and marked as
                        // recently used.
                        value = List.GetData(Block, Index);
                    }
                    return value;
                }
            }

            /// <summary>
            /// IEnumerator implementation
            /// </summary>
            object IEnumerator.Current
            {
                get
                {
                    if (Block == null ||
                        Index < 0)
                    {
                        return default(T);
                    }
                    lock (Locker)
                    {
                        return List.GetData(Block, Index);
                    }
                }
            }

            #endregion

            #region Public functions

            /// <summary>
            /// Dispose of this object and anything that can be disposed of
            /// </summary>
            public void Dispose()
            {
                lock (Locker)
                {
                    if (List == null)
                    {
                        return;
                    }
                    _Reset();
                    // After this, MoveNext returns false and Current returns default(T).
                    List = null;
                }
            }

            /// <summary>
            /// Move to the next item in the list
            /// </summary>
            /// <returns>
            /// False when the end of the list has been reached
            /// </returns>
            public bool MoveNext()
            {
                lock (Locker)
                {
                    if (List == null)
                    {
                        return false;
                    }
                    if (ListCount != List.Count ||
                        ListOffset != List.Offset)
                    {
                        throw new InvalidOperationException(String.Format(
                            "Block list was modified before enumerator move " +
                            "- {0}", this));
                    }
                    if (Block == null)
                    {
                        // First item
                        Block block = List.FirstBlock;
                        if (block == null ||
                            block.Count == 0)
                        {
                            // Empty list
                            return false;
                        }
                        Block = block;
                        BlockIndex = List.BlockOffset;
                        // Starts past the items removed from the first block; for example, Offset
                        // 3 starts at position 3.
                        Index = List.DataIndexToBlockDataIndex(0);
                        return true;
                    }
                    // Every block before the last is full, so reaching BlockMask means the block
                    // is done.
                    if (Index == BlockMask)
                    {
                        // Move to the next block
                        Block block =
                            ((++BlockIndex) >= List.Blocks.Count) ?
                                null : List.Blocks[BlockIndex];
                        if (block == null ||
                            block.Count == 0)
                        {
                            // End of list
                            _Reset();
                            return false;
                        }
                        Block = block;
                        Index = 0;
                        return true;
                    }
                    // Ends at the last block's Count, which can be below BlockSize.
                    if ((++Index) < Block.Count)
                    {
                        return true;
                    }

                    // Empty block
                    _Reset();
                    return false;
                }
            }

            /// <summary>
            /// Reset the enumerator, as though it had just been constructed
            /// </summary>
            public void Reset()
            {
                lock (Locker)
                {
                    if (List == null)
                    {
                        return;
                    }
                    if (ListCount != List.Count ||
                        ListOffset != List.Offset)
                    {
                        throw new InvalidOperationException(String.Format(
                            "Block list was modified before enumerator " +
                            "reset - {0}", this));
                    }
                    _Reset();
                }
            }

            #endregion
            #region Private functions

            void _Reset()
            {
                Block = null;
                BlockIndex = -1;
                Index = -1;
            }

            #endregion

            #region Overrides

            /// <summary>
            /// ToString override
            /// </summary>
            /// <returns>
            /// Enumerator description
            /// </returns>
            public override string ToString()
            {
                int index;
                string description;
                bool isDefault;
                lock (Locker)
                {
                    index = Index;
                    description = Block?.ToString();
                    isDefault = (Block == null);
                }
                if (!isDefault)
                {
                    return String.Format(
                        "BlockList Enumerator - Index {0} in {1}", index,
                        description);
                }
                return String.Format("BlockList Enumerator - DEFAULT");
            }

            #endregion
        }

        #endregion
    }
}
