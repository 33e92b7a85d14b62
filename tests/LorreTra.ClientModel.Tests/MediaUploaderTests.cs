/*
 * Checks the in-memory upload storage and the state notifier. The storage keeps its own copies
 * keyed by item id, so a caller's later changes reach it only through Modify. The notifier raises
 * Updated with a copy of the item and raises nothing for null.
 */
using System;
using System.Linq;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Services;
using Xunit;

namespace LorreTra.ClientModel.Tests
{
    public class MediaUploaderTests
    {
        /// <summary>
        /// Items differ in id and in the minute of Modified, which the storage's item list follows;
        /// two block flags, none set.
        /// </summary>
        private static MediaUploadItem Item(int minutes) =>
            new MediaUploadItem { Id = Guid.NewGuid(), Modified = new DateTimeOffset(2024, 1, 1, 0, minutes, 0, TimeSpan.Zero), State = MediaUploadState.Initial, BlockFlags = new bool[2] };

        [Fact]
        public void MemoryStorage_StoresCopiesAndChecksKeys()
        {
            var storage = new MediaUploaderMemoryStorage();
            var later = Item(5);
            var earlier = Item(1);
            storage.CreateMediaUploadItemAsync(later).Wait();
            storage.CreateMediaUploadItemAsync(earlier).Wait();

            // Changing the caller's item after Create leaves the stored copy unchanged: still
            // Initial with no uploaded blocks.
            later.State = MediaUploadState.Uploading;
            later.BlockFlags[0] = true;
            var stored = storage.GetMediaUploadItemAsync(later.Id).Result;
            Assert.Equal(MediaUploadState.Initial, stored.State);
            Assert.Equal(0, stored.UploadedBlockCount);

            storage.ModifyMediaUploadItemAsync(later).Wait();
            Assert.Equal(MediaUploadState.Uploading, storage.GetMediaUploadItemAsync(later.Id).Result.State);
            // The earlier item comes first though it was added second.
            Assert.Equal(new[] { earlier.Id, later.Id }, storage.GetMediaUploadItemsAsync().Result.Select(i => i.Id));

            // Create of a known id, Modify of an unknown one, Create of an item with an empty id
            // and Get of an empty id each throw.
            Assert.Throws<InvalidOperationException>(() => storage.CreateMediaUploadItemAsync(earlier).Wait());
            Assert.Throws<InvalidOperationException>(() => storage.ModifyMediaUploadItemAsync(Item(2)).Wait());
            Assert.Throws<ArgumentOutOfRangeException>(() => storage.CreateMediaUploadItemAsync(new MediaUploadItem()).Wait());
            Assert.Throws<ArgumentNullException>(() => storage.GetMediaUploadItemAsync(Guid.Empty).Wait());

            storage.DeleteMediaUploadItemAsync(earlier.Id).Wait();
            // After Delete a Get for that id throws, and one item remains.
            Assert.Throws<InvalidOperationException>(() => storage.GetMediaUploadItemAsync(earlier.Id).Wait());
            Assert.Single(storage.GetMediaUploadItemsAsync().Result);
        }

        [Fact]
        public void State_NotifiesCopiesOfUpdatedItems()
        {
            var state = new MediaUploaderState();
            MediaUploadItemEventArgs raised = null;
            state.Updated += (s, e) => raised = e;

            // A null item raises nothing.
            state.NotifyUpdated(null, true);
            Assert.Null(raised);

            var item = Item(0);
            item.State = MediaUploadState.Completed;
            state.NotifyUpdated(item, false);
            // The handler gets a separate copy with the same id and state, and IsPersist carries
            // the flag passed in.
            Assert.NotSame(item, raised.MediaUploadItem);
            Assert.Equal(item.Id, raised.MediaUploadItem.Id);
            Assert.Equal(MediaUploadState.Completed, raised.MediaUploadItem.State);
            Assert.False(raised.IsPersist);
        }
    }
}
