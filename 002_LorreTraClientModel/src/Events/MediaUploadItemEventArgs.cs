/*
 * Event data for one media upload item plus a persist flag. The constructor throws
 * ArgumentNullException on a null item, so handlers can read MediaUploadItem without a null check.
 */
using System;

namespace LorreTra.ClientModel.Events
{
	public class MediaUploadItemEventArgs : EventArgs
	{
		public MediaUploadItem MediaUploadItem { get; }

		public bool IsPersist { get; }

		public MediaUploadItemEventArgs(MediaUploadItem mediaUploadItem, bool isPersist)
		{
			this.MediaUploadItem = mediaUploadItem ?? throw new ArgumentNullException(nameof(mediaUploadItem));
			this.IsPersist = isPersist;
		}
	}
}
