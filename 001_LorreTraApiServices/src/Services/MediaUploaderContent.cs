/*
 * Uploads a local media file to the item's upload URI as a blob with the Azure Storage SDK, after
 * checking the item, its URI and that the file still exists. Byte counts from the SDK become
 * percentages for the caller's progress. It returns true once the upload finishes, and failures
 * come through as exceptions.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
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
    public class MediaUploaderContent : IMediaUploaderContent
    {
        private IMediaUploaderPath MediaUploaderPath { get; }

        public MediaUploaderContent(IMediaUploaderState mediaUploaderState, IMediaUploaderPath mediaUploaderPath)
        {
            MediaUploaderPath = mediaUploaderPath ?? throw new ArgumentNullException(nameof(mediaUploaderPath));
        }

        public async Task<bool> UploadAsync(MediaUploadItem mediaUploadItem, IProgress<double> progress, IDictionary<string, string> metadata, CancellationToken cancellationToken)
        {
            if (mediaUploadItem == null) throw new ArgumentNullException(nameof(mediaUploadItem));

            var uploadUri = mediaUploadItem.UploadUri;
            if (string.IsNullOrWhiteSpace(uploadUri)) throw new ArgumentOutOfRangeException(nameof(mediaUploadItem.UploadUri));

            var fullPath = MediaUploaderPath.ToFullPath(mediaUploadItem);
            if (string.IsNullOrWhiteSpace(fullPath)) throw new ArgumentOutOfRangeException(nameof(mediaUploadItem.FilePath));

            if (!File.Exists(fullPath)) throw new FileNotFoundException("Media file no longer exists", fullPath);

            // Turns off the SDK's logging, telemetry and tracing for this client.
            var blobClientOptions = new BlobClientOptions()
            {
                Diagnostics =
                {
                    IsLoggingEnabled = false,
                    IsTelemetryEnabled = false,
                    IsDistributedTracingEnabled = false,
                    IsLoggingContentEnabled = false,
                }
            };

            // No credential is given, so any access must come from the URI itself, such as a SAS
            // query. A relative or malformed URI makes the Uri constructor throw.
            var blobUpload = new BlobClient(new Uri(uploadUri), blobClientOptions);

            var uploadProgress = new Progress<long>(bytes =>
            {
                // Reports the percentage of ContentLength: 2,500,000 bytes of 10,000,000 reports
                // 25.
                progress?.Report(bytes * 100d / mediaUploadItem.ContentLength);
            });

            // Headers, conditions, access tier and transfer options stay at their defaults, and
            // only the caller's metadata is sent with the blob.
            await blobUpload.UploadAsync(fullPath, (BlobHttpHeaders) null, metadata, (BlobRequestConditions) null, uploadProgress, default, default, cancellationToken);

            return true;
        }
    }
}
