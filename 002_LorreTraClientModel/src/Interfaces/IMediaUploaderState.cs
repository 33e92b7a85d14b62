/*
 * Publishes media upload item changes through the Updated event. The persist flag on NotifyUpdated
 * defaults to true.
 */
using System;
using LorreTra.ClientModel.Events;

namespace LorreTra.ClientModel.Interfaces
{
	public interface IMediaUploaderState
	{
		event EventHandler<MediaUploadItemEventArgs> Updated;

		void NotifyUpdated(MediaUploadItem mediaUploadItem, bool isPersist = true);
	}
}
