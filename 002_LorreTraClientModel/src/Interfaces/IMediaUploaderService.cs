/*
 * Contract for queued media uploads. It lists, adds, marks as failed, removes and clears items. It
 * also uploads one item, with optional progress reporting and a cancellation token that default to
 * none. Remove and clear return items, and UploadAsync returns a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Model;

namespace LorreTra.ClientModel.Interfaces
{
	public interface IMediaUploaderService
	{
		Task<MediaUploadItem[]> GetMediaUploadItemsAsync();

		Task<MediaUploadItem> AddAsync(MediaClass mediaClass, string filePath, Guid recordingId, Guid athleteId, double startTime, double? duration, string notes);

		Task SetMediaUploadItemErrorStateAsync(MediaUploadItem mediaUploadItem, Exception ex);

		Task<MediaUploadItem> RemoveAsync(Guid mediaUploadItemId);

		Task<MediaUploadItem[]> ClearMediaUploadItemsAsync();

		Task<bool> UploadAsync(MediaUploadItem mediaUploadItem, IProgress<double> progress = null, CancellationToken cancellationToken = default);
	}
}
