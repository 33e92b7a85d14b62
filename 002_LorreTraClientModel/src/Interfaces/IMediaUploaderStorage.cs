/*
 * Storage contract for media upload items: read all, or one by id; create; modify; and delete by
 * id. It also has a Refresh event that carries no item data.
 */
using System;
using System.Threading.Tasks;

namespace LorreTra.ClientModel.Interfaces
{
	public interface IMediaUploaderStorage
	{
		event EventHandler Refresh;

		Task<MediaUploadItem[]> GetMediaUploadItemsAsync();

		Task<MediaUploadItem> GetMediaUploadItemAsync(Guid mediaUploadItemId);

		Task CreateMediaUploadItemAsync(MediaUploadItem mediaUploadItem);

		Task ModifyMediaUploadItemAsync(MediaUploadItem mediaUploadItem);

		Task DeleteMediaUploadItemAsync(Guid mediaUploadItemId);
	}
}
