/*
 * Keeps media upload items in an in-memory dictionary keyed by each item's Id, and every access to
 * that dictionary happens under one lock. Each item goes through Copy both when it is stored and
 * when it is returned. Every method finishes synchronously and hands back a task that is already
 * complete. Create needs a key that is absent, while modify and delete need one that is present; a
 * call that breaks this throws InvalidOperationException.
 */
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorreTra.ClientModel.Services
{
    /// <summary>
    /// An implementation of an <see cref="IMediaUploaderStorage" /> that uses memory for storing data.
    /// </summary>
    public class MediaUploaderMemoryStorage : IMediaUploaderStorage
    {
        public event EventHandler Refresh;

        private object Locker
        {
            get;
        }

        private Dictionary<Guid, MediaUploadItem> Map
        {
            get;
        }

        public MediaUploaderMemoryStorage()
        {
            Locker = new object();
            Map = new Dictionary<Guid, MediaUploadItem>();
        }

        /// <summary>
        /// The checks run before any lock is taken: a null item throws ArgumentNullException, and
        /// an empty Guid id throws ArgumentOutOfRangeException.
        /// </summary>
        private static Guid GetKey(MediaUploadItem mediaUploadItem)
        {
            if (mediaUploadItem == null)
            {
                throw new ArgumentNullException(nameof(mediaUploadItem));
            }

            var result = mediaUploadItem.Id;
            if (result == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("Id");
            }

            return result;
        }

        public Task CreateMediaUploadItemAsync(MediaUploadItem mediaUploadItem)
        {
            // Get ID and verify
            var key = GetKey(mediaUploadItem);

            // Check if exists, throw w/ details if so
            lock (Locker)
            {
                // The existence check and the write share one lock, so two creates with the same
                // id cannot both succeed.
                if (Map.ContainsKey(key))
                {
                    throw new InvalidOperationException($"Key already exists - {key}");
                }
                Map[key] = mediaUploadItem.Copy();
            }
            return Task.CompletedTask;
        }

        public Task ModifyMediaUploadItemAsync(MediaUploadItem mediaUploadItem)
        {
            // Get ID and verify
            var key = GetKey(mediaUploadItem);

            // Check if exists, throw w/ details if not
            lock (Locker)
            {
                // Modify only replaces an entry that exists, so a new id has to go through Create
                // first.
                if (!Map.ContainsKey(key))
                {
                    throw new InvalidOperationException($"Key doesn't exist - {key}");
                }
                Map[key] = mediaUploadItem.Copy();
            }
            return Task.CompletedTask;
        }

        public Task DeleteMediaUploadItemAsync(Guid mediaUploadItemId)
        {
            // Check for invalid ID
            if (mediaUploadItemId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(mediaUploadItemId));
            }

            var key = mediaUploadItemId;

            // Check if exists, throw w/ details if not
            lock (Locker)
            {
                // Remove
                if (!Map.ContainsKey(key))
                {
                    throw new InvalidOperationException($"Key doesn't exist - {key}");
                }
                Map.Remove(key);
            }
            return Task.CompletedTask;
        }

        public Task<MediaUploadItem> GetMediaUploadItemAsync(Guid mediaUploadItemId)
        {
            // Check for invalid ID
            if (mediaUploadItemId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(mediaUploadItemId));
            }

            var key = mediaUploadItemId;

            // Get by key, throw w/ details if not found
            MediaUploadItem result;
            lock (Locker)
            {
                // A key mapped to null counts as missing, just like an absent key.
                if (!Map.TryGetValue(key, out result) || result == null)
                {
                    throw new InvalidOperationException($"Key doesn't exist - {key}");
                }
                result = result.Copy();
            }
            return Task.FromResult(result);
        }

        public Task<MediaUploadItem[]> GetMediaUploadItemsAsync()
        {
            // Return all items
            MediaUploadItem[] result;
            lock (Locker)
            {
                // The items are sorted ascending by Modified, and ties keep the dictionary's
                // enumeration order because OrderBy is stable. The copies are taken inside the
                // lock, and an empty map gives an empty array.
                result = Map.Values.OrderBy(v => v.Modified).Select(v => v.Copy()).ToArray();
            }
            return Task.FromResult(result);
        }
    }
}
