/*
 * Runs the same checks as the content uploader on the item, its upload URI and the file on disk.
 * It then sends no data, reports no progress and returns true, as a finished upload does.
 */
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Extensions;
using LorreTra.ClientModel.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace LorreTra.ApiServices.Services
{
    public class MediaUploaderNoContent : IMediaUploaderContent
    {
        private IMediaUploaderPath MediaUploaderPath { get; }

        public MediaUploaderNoContent(IMediaUploaderPath mediaUploaderPath)
        {
            MediaUploaderPath = mediaUploaderPath ?? throw new ArgumentNullException(nameof(mediaUploaderPath));
        }

        public async Task<bool> UploadAsync(MediaUploadItem mediaUploadItem, IProgress<double> progress, IDictionary<string, string> metadata, CancellationToken cancellationToken)
        {
            if (mediaUploadItem == null) throw new ArgumentNullException(nameof(mediaUploadItem));

            if (string.IsNullOrWhiteSpace(mediaUploadItem.UploadUri)) throw new ArgumentOutOfRangeException(nameof(mediaUploadItem.UploadUri));

            var fullPath = MediaUploaderPath.ToFullPath(mediaUploadItem);
            if (string.IsNullOrWhiteSpace(fullPath)) throw new ArgumentOutOfRangeException(nameof(mediaUploadItem.FilePath));

            // A missing file fails here just as it would before a real upload.
            if (!File.Exists(fullPath)) throw new FileNotFoundException("Media file no longer exists", fullPath);

            // Cancellation is still honoured after the checks, as an OperationCanceledException.
            cancellationToken.ThrowIfCancellationRequested();

            // The task is already complete, so the method finishes synchronously and never reads
            // the metadata.
            await Task.CompletedTask.ConfigureAwait(false);

            return true;
        }
    }
}
