/*
 * Raises Updated with a copy of each reported media upload item and its persist flag.
 */
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Interfaces;
using System;

namespace LorreTra.ClientModel.Services
{
    /// <summary>
    /// An implementation of an <see cref="IMediaUploaderState" />.
    /// </summary>
    public class MediaUploaderState : IMediaUploaderState
    {
        public event EventHandler<MediaUploadItemEventArgs> Updated;

        public void NotifyUpdated(MediaUploadItem mediaUploadItem, bool isPersist)
        {
            // A null item is ignored and raises nothing, and when there are no subscribers no
            // event args are built.
            if (mediaUploadItem == null)
            {
                return;
            }

            Updated?.Invoke(this, new MediaUploadItemEventArgs(mediaUploadItem.Copy(), isPersist));
        }
    }
}
