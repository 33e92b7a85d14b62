/*
 * Tracks local media files queued for upload and moves each one through three phases: create a
 * recording-media record through the API service, push the file content with retries, then report
 * completion. Each state change is written to the storage dependency and announced through the
 * state dependency's NotifyUpdated. A failure leaves the item in the Error state with the
 * exception message. One service-wide cancellation source is replaced whenever storage raises
 * Refresh, which cancels the upload runs already in progress. A lock-guarded map keeps snapshots
 * of items reported by persisted Updated events, keyed by item id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using LorreTra.ClientModel.Extensions;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Model;
using Serilog;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace LorreTra.ApiServices.Services
{
    /// <summary>
    /// Implements IDisposable so it can detach its event handlers and cancel running uploads; an
    /// instance that is not disposed stays subscribed to the storage and state dependencies.
    /// </summary>
    public class MediaUploaderService : IMediaUploaderService, IDisposable
    {
        private readonly ILogger _logger = Log.ForContext<MediaUploaderService>();
        /// <summary>
        /// Guards every read and write of _updatedStates below.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Maps an item id to the CopyState result from the latest persisted Updated event for that
        /// id. A later event overwrites the entry, and ClearState or UpdateState removes it.
        /// </summary>
        private readonly IDictionary<Guid, MediaUploadItem> _updatedStates = new Dictionary<Guid, MediaUploadItem>();

        /// <summary>
        /// Not readonly because UpdateCancel swaps in a fresh source; each UploadAsync links to
        /// whichever source is current when it starts.
        /// </summary>
        private CancellationTokenSource _cts;
        private bool _isDisposed;

        private IMediaUploaderStorage MediaUploaderStorage { get; }
        private IMediaUploaderContent MediaUploaderContent { get; }
        private IMediaUploaderState MediaUploaderState { get; }
        private IMediaUploaderPath MediaUploaderPath { get; }
        private ILorreTraApiService LorreTraApiService { get; }

        /// <summary>
        /// Every dependency is required. The Refresh and Updated subscriptions made here last until
        /// Dispose removes them.
        /// </summary>
        public MediaUploaderService(
            IMediaUploaderStorage mediaUploaderStorage,
            IMediaUploaderContent mediaUploaderContent,
            IMediaUploaderState mediaUploaderState,
            IMediaUploaderPath mediaUploaderPath,
            ILorreTraApiService lorreTraApiService)
        {
            MediaUploaderStorage = mediaUploaderStorage ?? throw new ArgumentNullException(nameof(mediaUploaderStorage));
            MediaUploaderContent = mediaUploaderContent ?? throw new ArgumentNullException(nameof(mediaUploaderContent));
            MediaUploaderState = mediaUploaderState ?? throw new ArgumentNullException(nameof(mediaUploaderState));
            MediaUploaderPath = mediaUploaderPath ?? throw new ArgumentNullException(nameof(mediaUploaderPath));
            LorreTraApiService = lorreTraApiService ?? throw new ArgumentNullException(nameof(lorreTraApiService));

            _cts = new CancellationTokenSource();
            MediaUploaderStorage.Refresh += MediaUploaderStorage_Refresh;
            MediaUploaderState.Updated += MediaUploaderState_Updated;
        }

        public void Dispose()
        {
            // Second and later calls return at once.
            if (_isDisposed) return;
            _isDisposed = true;

            MediaUploaderState.Updated -= MediaUploaderState_Updated;
            MediaUploaderStorage.Refresh -= MediaUploaderStorage_Refresh;

            // Cancelling after unsubscribing stops any upload still running at its next
            // cancellation check.
            UpdateCancel();
        }

        /// <summary>
        /// Never returns null: a null result from storage or any exception yields an empty array,
        /// so a caller cannot tell a storage failure from an empty queue.
        /// </summary>
        public async Task<MediaUploadItem[]> GetMediaUploadItemsAsync()
        {
            try
            {
                var mediaUploadItems = await MediaUploaderStorage.GetMediaUploadItemsAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);
                return mediaUploadItems ?? new MediaUploadItem[0];
            }
            catch (Exception)
            {
                return new MediaUploadItem[0];
            }
        }

        /// <summary>
        /// Validates the input, checks that the file exists at the resolved full path and records
        /// its size, then persists a new item in the Initial state and announces it. athleteId,
        /// startTime, duration and notes are stored without checks.
        /// </summary>
        public async Task<MediaUploadItem> AddAsync(MediaClass mediaClass, string filePath, Guid recordingId,
            Guid athleteId, double startTime, double? duration, string notes)
        {
            if (mediaClass == MediaClass.Undefined) throw new ArgumentOutOfRangeException(nameof(mediaClass));
            if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentOutOfRangeException(nameof(filePath));
            if (recordingId == Guid.Empty) throw new ArgumentOutOfRangeException(nameof(recordingId));

            // FilePath keeps the caller's value; only the existence check and the size use the
            // path returned by ToFullPath.
            var fullPath = MediaUploaderPath.ToFullPath(filePath);
            if (!File.Exists(fullPath)) throw new FileNotFoundException("Media file does not exist", fullPath);
            var info = new FileInfo(fullPath);
            var contentLength = info.Length;
            // Zero-length files are rejected, so every added item has a ContentLength of at least
            // 1.
            if (contentLength <= 0) throw new ArgumentOutOfRangeException(nameof(contentLength));

            // Created and Modified share one timestamp, so a new item reads as never modified.
            var created = DateTimeOffset.Now;
            var mediaUploadItem = new MediaUploadItem
            {
                Id = Guid.NewGuid(),
                MediaClass = mediaClass,
                FilePath = filePath,
                RecordingId = recordingId,
                AthleteId = athleteId,
                ContentLength = contentLength,
                Created = created,
                Modified = created,
                StartTime = startTime,
                Duration = duration,
                Notes = notes,
                State = MediaUploadState.Initial,
                ErrorMessage = null
            };
            // If storage creation throws, the exception reaches the caller and no update is
            // announced.
            await MediaUploaderStorage.CreateMediaUploadItemAsync(mediaUploadItem).ConfigureAwait(continueOnCapturedContext: false);
            NotifyUpdated(mediaUploadItem);
            return mediaUploadItem;
        }

        /// <summary>
        /// Marks the item as failed in memory first, so the caller's object and the announcement
        /// carry the Error state and message even when persisting fails.
        /// </summary>
        public async Task SetMediaUploadItemErrorStateAsync(MediaUploadItem mediaUploadItem, Exception ex)
        {
            mediaUploadItem.ErrorMessage = ex.Message;
            mediaUploadItem.State = MediaUploadState.Error;
            mediaUploadItem.Modified = DateTimeOffset.Now;
            try
            {
                await MediaUploaderStorage.ModifyMediaUploadItemAsync(mediaUploadItem)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                // Eat any exceptions around update state
            }
            NotifyUpdated(mediaUploadItem);
        }

        /// <summary>
        /// Returns null when the id is not in storage or when any step throws. The pending snapshot
        /// for the id is cleared in both cases because ClearState runs first.
        /// </summary>
        public async Task<MediaUploadItem> RemoveAsync(Guid mediaUploadItemId)
        {
            try
            {
                ClearState(mediaUploadItemId);
                var mediaUploadItem = await MediaUploaderStorage.GetMediaUploadItemAsync(mediaUploadItemId).ConfigureAwait(continueOnCapturedContext: false);
                if (mediaUploadItem == null) return null;
                // Removed is set only on the fetched item that is announced and returned; the
                // stored record is deleted right after.
                mediaUploadItem.State = MediaUploadState.Removed;
                await MediaUploaderStorage.DeleteMediaUploadItemAsync(mediaUploadItemId).ConfigureAwait(continueOnCapturedContext: false);
                NotifyUpdated(mediaUploadItem);
                return mediaUploadItem;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null both when storage has no items and when no delete succeeds, never an empty
        /// array; otherwise it returns only the items whose delete succeeded. Example: with three
        /// stored items where the second delete throws, the result has two items, and only those
        /// two are announced.
        /// </summary>
        public async Task<MediaUploadItem[]> ClearMediaUploadItemsAsync()
        {
            try
            {
                var mediaUploadItems = await MediaUploaderStorage.GetMediaUploadItemsAsync().ConfigureAwait(continueOnCapturedContext: false);
                // A null array from storage throws here and is caught below, which gives null.
                if (mediaUploadItems.Length == 0) return null;
                var removed = new List<MediaUploadItem>();
                foreach (var mediaUploadItem in mediaUploadItems)
                {
                    try
                    {
                        if (mediaUploadItem == null) continue;
                        ClearState(mediaUploadItem.Id);
                        // State is set before the delete, so an item whose delete throws keeps
                        // Removed in memory but is neither returned nor announced.
                        mediaUploadItem.State = MediaUploadState.Removed;
                        await MediaUploaderStorage.DeleteMediaUploadItemAsync(mediaUploadItem.Id).ConfigureAwait(continueOnCapturedContext: false);
                        removed.Add(mediaUploadItem);
                        NotifyUpdated(mediaUploadItem);
                    }
                    catch (Exception)
                    {
                        // Eat any exceptions around removing item
                    }
                }
                return removed.Count == 0 ? null : removed.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false for a null item or after recording an Error state. Returns true when no
        /// exception escapes the three phases, including when conflict recovery succeeds.
        /// </summary>
        public async Task<bool> UploadAsync(MediaUploadItem mediaUploadItem, IProgress<double> progress,
            CancellationToken cancellationToken)
        {
            if (mediaUploadItem == null) return false;

            // Disposed in finally, which releases its registrations on both source tokens.
            var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, cancellationToken);
            try
            {
                // Captured once so a storage Refresh mid-upload cancels this run, and linked
                // with the caller's token so the caller can cancel it too.
                var uploaderCancellationToken = linkedCts.Token;

                // Dropping any stored snapshot and the old error message starts this run from the
                // item's current fields.
                ClearState(mediaUploadItem.Id);
                mediaUploadItem.ErrorMessage = null;

                // Phase one, create recording media metadata for content ready to be uploaded
                if (!mediaUploadItem.IsServerRecord)
                {
                    // Runs only while IsServerRecord is false; the conflict handler below depends
                    // on the same flag.
                    mediaUploadItem.Modified = DateTimeOffset.Now;
                    mediaUploadItem.State = MediaUploadState.Creating;
                    NotifyUpdated(mediaUploadItem);

                    // The record is built with Guid.Empty, and the item's MediaId comes from the
                    // record the request returns. An Undefined class is sent as Other and a
                    // missing duration as 0; AddAsync rejects Undefined, so that case comes only
                    // from items created elsewhere.
                    var model = new RecordingMedia(Guid.Empty)
                    {
                        RecordingId = mediaUploadItem.RecordingId,
                        MediaClass = mediaUploadItem.MediaClass == MediaClass.Undefined
                            ? MediaClass.Other
                            : mediaUploadItem.MediaClass,
                        FileName = mediaUploadItem.FilePath,
                        Duration = mediaUploadItem.Duration ?? 0,
                        Status = MediaStatus.Empty,
                        Notes = mediaUploadItem.Notes,
                        StartTime = mediaUploadItem.StartTime
                    };

                    var request = LorreTraApiService.CreateActionRequest(
                        new ClientActionInput(null, UpdateType.Created, model, null, EntityParts.All, null, false));
                    // ExecuteAsync takes no token, so cancellation is observed only at these
                    // explicit checks and inside the content upload.
                    uploaderCancellationToken.ThrowIfCancellationRequested();

                    var result = await request.ExecuteAsync().ConfigureAwait(continueOnCapturedContext: false);
                    result.ThrowIfErrorOrNoValue();
                    var resultRecord = result.Value.Value as RecordingMedia;
                    if (resultRecord == null)
                        throw new NullReferenceException("Did not create recording media metadata");

                    // The returned record supplies the upload target, its expiry and the ETag that
                    // later goes into the blob metadata. The upload flags are reset so that phase
                    // two runs.
                    mediaUploadItem.MediaId = resultRecord.Id;
                    mediaUploadItem.UploadUri = resultRecord.ContentUrl;
                    mediaUploadItem.UploadUriExpires = resultRecord.ContentUrlExpires;
                    mediaUploadItem.MediaETag = result.Value.Tag?.String;
                    mediaUploadItem.IsUploaded = false;
                    mediaUploadItem.IsCompleted = false;
                    mediaUploadItem.Modified = DateTimeOffset.Now;
                    mediaUploadItem.State = MediaUploadState.Created;
                    // A cancellation here leaves the created server record reflected only in
                    // memory, not in storage.
                    uploaderCancellationToken.ThrowIfCancellationRequested();
                    await MediaUploaderStorage.ModifyMediaUploadItemAsync(mediaUploadItem)
                        .ConfigureAwait(continueOnCapturedContext: false);
                    NotifyUpdated(mediaUploadItem);
                }

                // Phase two, start content upload to storage
                for (var i = 0; i < 3 && mediaUploadItem.IsUploaded == false; i++)
                {
                    // The loop makes at most three attempts per call and stops as soon as
                    // IsUploaded is true. AttemptCount is not reset here, so it keeps counting
                    // across calls: if the first call used three attempts, the second call starts
                    // at 4.
                    mediaUploadItem.AttemptCount++;
                    // The Uploading announcement is sent once, not on every retry.
                    if (mediaUploadItem.State != MediaUploadState.Uploading)
                    {
                        mediaUploadItem.Modified = DateTimeOffset.Now;
                        mediaUploadItem.State = MediaUploadState.Uploading;
                        NotifyUpdated(mediaUploadItem);
                    }
                    // AttemptUploadAsync handles an expired URL and an existing blob without
                    // throwing; any other exception ends the loop and the run. Example: attempt 1
                    // refreshes the URL, gets a 403 and refreshes again; attempt 2 uploads and
                    // sets IsUploaded, so the loop stops.
                    await AttemptUploadAsync(mediaUploadItem, progress, uploaderCancellationToken);
                }

                // Phase three, update storage marking upload complete
                if (mediaUploadItem.IsUploaded)
                {
                    // Skipped when every attempt ended without setting IsUploaded.
                    mediaUploadItem.Modified = DateTimeOffset.Now;
                    mediaUploadItem.State = MediaUploadState.Completing;
                    NotifyUpdated(mediaUploadItem);

                    // Reports the byte size captured in AddAsync and the optional duration.
                    var request = LorreTraApiService.CreateUploadCompleteRecordingMediaRequest(
                        mediaUploadItem.MediaId, mediaUploadItem.ContentLength, mediaUploadItem.Duration);
                    uploaderCancellationToken.ThrowIfCancellationRequested();

                    var result = await request.ExecuteAsync().ConfigureAwait(continueOnCapturedContext: false);
                    result.ThrowIfErrorOrNoValue();
                    var resultRecord = result.Value.Value as RecordingMedia;
                    if (resultRecord == null)
                        throw new NullReferenceException("Did not set completion info recording media metadata");

                    mediaUploadItem.MediaETag = result.Value.Tag?.String;
                    mediaUploadItem.IsCompleted = true;
                    mediaUploadItem.State = MediaUploadState.Completed;
                    mediaUploadItem.Modified = DateTimeOffset.Now;
                    uploaderCancellationToken.ThrowIfCancellationRequested();
                    await MediaUploaderStorage.ModifyMediaUploadItemAsync(mediaUploadItem)
                        .ConfigureAwait(continueOnCapturedContext: false);
                    NotifyUpdated(mediaUploadItem);
                }

                return true;
            }
            catch (ClientException ex) when (mediaUploadItem.IsServerRecord && ClientExceptionIsConflict(ex))
            {
                // The filter admits only 409 or 403 API failures for items that already count as
                // server records. Successful recovery turns the failure into a true result with no
                // Error state.
                _logger.Warning(ex, "MediaUpload conflict/failure for {MediaUploadItem}, attempting recovery", mediaUploadItem.ToString());
                if (await AttemptMediaUploadRecoveryAsync(mediaUploadItem).ConfigureAwait(continueOnCapturedContext: false))
                    return true;

                // Recovery failed or found an unfinished record, so the original conflict becomes
                // the recorded error.
                await SetMediaUploadItemErrorStateAsync(mediaUploadItem, ex);
                return false;
            }
            catch (Exception ex)
            {
                // An OperationCanceledException caused by a Refresh, by Dispose or by the caller
                // also arrives here, so cancellation is recorded as an Error like any other
                // failure.
                _logger.Warning(ex, "MediaUpload failed for {MediaUploadItem} - {ErrorMessage}", mediaUploadItem, ex.Message);
                await SetMediaUploadItemErrorStateAsync(mediaUploadItem, ex);
                return false;
            }
            finally
            {
                linkedCts.Dispose();
            }
        }

        /// <summary>
        /// True only when the inner exception is an ApiResponseException with a 409 or 403 status;
        /// any other inner exception type gives false.
        /// </summary>
        private static bool ClientExceptionIsConflict(ClientException ex)
        {
            return (ex.InnerException is ApiResponseException response) &&
                   (response.ServerResponse == HttpStatusCode.Conflict ||
                    response.ServerResponse == HttpStatusCode.Forbidden);
        }

        /// <summary>
        /// Reads the server's copy of the media record. A status of Uploading or Uploaded counts as
        /// done, and the item is marked Completed without an upload-complete request. Any other
        /// status, or any failure while reading, is logged and returns false.
        /// </summary>
        private async Task<bool> AttemptMediaUploadRecoveryAsync(MediaUploadItem mediaUploadItem)
        {
            // Make sure we're recovering records that may (partially) exist
            if (mediaUploadItem?.IsServerRecord != true) return false;
            try
            {
                var entityId = EntityId.FromValue(EntityType.RecordingMedia, mediaUploadItem.MediaId);
                var recoveryRequest = LorreTraApiService.CreateGetRecordByIdRequest(entityId);
                var recoveryResult = await recoveryRequest.ExecuteAsync().ConfigureAwait(continueOnCapturedContext: false);
                recoveryResult.ThrowIfErrorOrNoValue();
                var existing = recoveryResult.Value.Value as RecordingMedia;

                // Success if completed or in progress
                if (existing.Status == MediaStatus.Uploading ||
                    existing.Status == MediaStatus.Uploaded)
                {
                    mediaUploadItem.MediaETag = recoveryResult.Value.Tag?.String;
                    mediaUploadItem.IsCompleted = true;
                    mediaUploadItem.State = MediaUploadState.Completed;
                    mediaUploadItem.Modified = DateTimeOffset.Now;
                    await MediaUploaderStorage.ModifyMediaUploadItemAsync(mediaUploadItem)
                        .ConfigureAwait(continueOnCapturedContext: false);
                    NotifyUpdated(mediaUploadItem);
                    return true;
                }

                Log.ForContext<BaseLorreTraApiService>().Warning("MediaUpload recovery failed for {MediaId} - existing record status {MediaStatus}",
                    mediaUploadItem.MediaId, existing.Status);
            }
            catch (Exception ex)
            {
                Log.ForContext<BaseLorreTraApiService>().Warning(ex, "MediaUpload recovery failed for {MediaId} - {ExceptionMessage}",
                    mediaUploadItem.MediaId, ex.InnermostMessage());
            }
            return false;
        }

        /// <summary>
        /// Makes one content upload attempt and reports success only by setting IsUploaded; it
        /// returns no failure value.
        /// </summary>
        private async Task AttemptUploadAsync(MediaUploadItem mediaUploadItem, IProgress<double> progress,
            CancellationToken cancellationToken)
        {
            try
            {
                // The values come from the item; mediatagkey is null when the server returned no
                // tag.
                var blobMetaData = new Dictionary<string, string>
                {
                    { "recordingid", mediaUploadItem.RecordingId.ToString() },
                    { "mediaid", mediaUploadItem.MediaId.ToString() },
                    { "mediatagkey", mediaUploadItem.MediaETag }
                };
                // Refreshes only when AttemptCount is exactly 1, the item's first attempt overall,
                // so the first upload uses a newly issued URL. Later attempts reuse the stored URL
                // unless an expired-URL failure replaces it.
                if (mediaUploadItem.AttemptCount == 1 && mediaUploadItem.AttemptCount != 0)
                {
                    // Refresh upload uri and try again
                    await RefreshUploadUrl(mediaUploadItem, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                }

                var startTime = DateTime.Now;
                await MediaUploaderContent.UploadAsync(mediaUploadItem, progress, blobMetaData, cancellationToken).ConfigureAwait(false);
                _logger.Debug("Uploaded MediaId {MediaId} RecordingId {RecordingId} AthleteId {AthleteId} Duration {Duration} ContentLength " +
                              "{ContentLength} Took {Minutes:N3}  Min(s)",
                    mediaUploadItem.MediaId, mediaUploadItem.RecordingId, mediaUploadItem.AthleteId,
                    mediaUploadItem.Duration, mediaUploadItem.ContentLength,
                    (DateTime.Now - startTime).TotalMinutes);
                mediaUploadItem.IsUploaded = true;
            }
            catch (RequestFailedException ex) when (IsExpiredException(ex))
            {
                // Something is wrong with the URL, refresh it and record
                _logger.Warning(ex, "Uploading MediaId {MediaId} Status {Status} ErrorCode {ErrorCode} ExceptionMessage {ExceptionMessage}", mediaUploadItem.MediaId, ex.Status, ex.ErrorCode, ex.InnermostMessage());
                // IsUploaded stays false, so the caller's loop retries with the new URL if
                // attempts remain. If the refresh itself fails, its exception goes out to
                // UploadAsync.
                await RefreshUploadUrl(mediaUploadItem, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (RequestFailedException ex) when (ex.Status == 409 && ex.ErrorCode == BlobErrorCode.BlobAlreadyExists)
            {
                // Blob's already exist that must mean it was uploaded, consider it a success
                _logger.Warning(ex, "Failed uploading MediaId {MediaId} Status {Status} ErrorCode {ErrorCode} ExceptionMessage {ExceptionMessage}", mediaUploadItem.MediaId, ex.Status, ex.ErrorCode, ex.InnermostMessage());
                // A 409 with BlobAlreadyExists counts as uploaded, so phase three still runs.
                mediaUploadItem.IsUploaded = true;
            }
        }

        /// <summary>
        /// Statuses 404, 401 and 403 all lead to a URL refresh; any other status does not match.
        /// </summary>
        private static bool IsExpiredException(RequestFailedException ex)
        {
            return ex.Status == 404 || ex.Status == 401 || ex.Status == 403;
        }

        /// <summary>
        /// Asks the API for a new upload URL for the media id, passing the current one, then
        /// persists and announces the new URL, its expiry and the ETag.
        /// </summary>
        private async Task RefreshUploadUrl(MediaUploadItem mediaUploadItem, CancellationToken cancellationToken)
        {
            var request = LorreTraApiService.CreateUploadRefreshRecordingMediaRequest(mediaUploadItem.MediaId, mediaUploadItem.UploadUri);
            cancellationToken.ThrowIfCancellationRequested();

            var result = await request.ExecuteAsync().ConfigureAwait(continueOnCapturedContext: false);
            result.ThrowIfErrorOrNoValue();
            var resultRecord = result.Value.Value as RecordingMedia;
            if (resultRecord == null) throw new NullReferenceException("Unable to refresh upload url");

            mediaUploadItem.UploadUri = resultRecord.ContentUrl;
            mediaUploadItem.UploadUriExpires = resultRecord.ContentUrlExpires;
            mediaUploadItem.MediaETag = result.Value.Tag?.String;
            mediaUploadItem.Modified = DateTimeOffset.Now;

            // A cancellation here leaves the new URL on the in-memory item but not in storage.
            cancellationToken.ThrowIfCancellationRequested();
            await MediaUploaderStorage.ModifyMediaUploadItemAsync(mediaUploadItem).ConfigureAwait(continueOnCapturedContext: false);
            NotifyUpdated(mediaUploadItem);
        }

        /// <summary>
        /// Cancels every run linked to the old source; runs started afterwards link to the new one.
        /// </summary>
        private void MediaUploaderStorage_Refresh(object sender, EventArgs e)
        {
            UpdateCancel();
        }

        /// <summary>
        /// Create a new cancellation and cancel/dispose the old one
        /// </summary>
        private void UpdateCancel()
        {
            // Replacing _cts before calling Cancel means any link made afterwards uses the fresh
            // source, while runs linked to the old source are cancelled.
            var cts = _cts;
            _cts = new CancellationTokenSource();
            cts.Cancel();
            cts.Dispose();
        }

        private void NotifyUpdated(MediaUploadItem mediaUploadItem)
        {
            // Every announcement from this class goes through here and passes false as the second
            // argument.
            MediaUploaderState.NotifyUpdated(mediaUploadItem, false);
        }

        private void MediaUploaderState_Updated(object sender, MediaUploadItemEventArgs e)
        {
            // Only persisted updates for items with a non-empty id are recorded.
            if (!e.IsPersist) return;
            var item = e.MediaUploadItem;
            if (item.Id == Guid.Empty) return;
            lock (_locker)
            {
                _updatedStates[item.Id] = item.CopyState();
            }
        }

        /// <summary>
        /// Applies and removes the stored snapshot for the item's id, if there is one; the copy
        /// onto the item happens outside the lock.
        /// </summary>
        private void UpdateState(MediaUploadItem mediaUploadItem)
        {
            if (mediaUploadItem == null || mediaUploadItem.Id == Guid.Empty) return;
            MediaUploadItem updatedState;
            lock (_locker)
            {
                updatedState = _updatedStates.FindValue(mediaUploadItem.Id);
                if (updatedState == null) return;
                _updatedStates.Remove(mediaUploadItem.Id);
            }
            updatedState.CopyStateTo(mediaUploadItem);
        }

        private void ClearState(Guid mediaUploadItemId)
        {
            // Empty ids are ignored, matching the Updated handler, which never stores them.
            if (mediaUploadItemId == Guid.Empty) return;
            lock (_locker)
            {
                _updatedStates.Remove(mediaUploadItemId);
            }
        }
    }
}
