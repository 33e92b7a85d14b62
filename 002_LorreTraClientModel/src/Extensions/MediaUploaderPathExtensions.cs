/*
 * Resolves a media file path against an uploader's base path, with fallbacks for blank input.
 */
using System.IO;
using LorreTra.ClientModel.Interfaces;

namespace LorreTra.ClientModel.Extensions
{
	public static class MediaUploaderPathExtensions
	{
		public static string ToFullPath(this IMediaUploaderPath mediaUploaderPath, string filePath)
		{
			// A null or blank file path gives null, whatever the base path.
			if(string.IsNullOrWhiteSpace(filePath)) return null;

			var basePath = mediaUploaderPath?.BasePath;

			// A null uploader or a blank base gives the file path unchanged. For example, base
			// C:\media with a.mp4 combines to C:\media\a.mp4.
			if(string.IsNullOrWhiteSpace(basePath)) return filePath;

			return Path.Combine(basePath, filePath);
		}

		public static string ToFullPath(this IMediaUploaderPath mediaUploaderPath, MediaUploadItem mediaUploadItem)
		{
			// A null item passes a null path, so the result is null.
			return ToFullPath(mediaUploaderPath, mediaUploadItem?.FilePath);
		}
	}
}
