/*
 * Maps between the client entity model and the server's DTOs, and runs every server call for one
 * remote entity source: single-record creates, updates and deletes, lookups by id or parent, and
 * incremental sync of core and test data. Each entity type has an add/mod/del/conv family of
 * methods, which a nested action request passes as delegates into the generic _Action; _Action
 * loads missing data, translates the record, picks a create id, calls the delegate and converts
 * the returned DTO back. Sync runs _LoadCore or _UpdateCore, then _LoadTests or _UpdateTests,
 * merges the returned tokens and hands both responses to _ConvertSync, which turns them into
 * ClientActionResult entries. All calls share the Context built in the constructor, and every conv
 * method stamps AvailableDataState, so Initialise must run before any conversion. The Create…
 * factory methods build request objects bound to this instance, and these objects call back into
 * the protected methods here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Entities;
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Requests;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using ELTENOR.Sample;
using Serilog;
using Athlete = ELTENOR.Model.Athlete;
using AthleteMedia = ELTENOR.Model.AthleteMedia;
using AttributeType = ELTENOR.Model.AttributeType;
using AttributeValue = ELTENOR.Model.AttributeValue;
using Recording = ELTENOR.Model.Recording;
using RecordingMedia = ELTENOR.Model.RecordingMedia;
using Trial = ELTENOR.Model.Trial;

namespace LorreTra.ApiServices.Services
{
    public partial class BaseLorreTraApiService
    {
        // BEGIN SERVICE BUILDERS
        #region Convert to server API records and build results
        protected Task<Dto.Athlete> _addAthlete(Guid id, Athlete record, EntityPart part, IApiRequestContext requestContext)
        {
            // The id comes from the caller, and _Action picks it through the create-id strategy. A
            // missing height is sent as NaN rather than null. The task yields the server's copy of
            // the athlete, which _Action hands to _convAthlete.
            return Context.AddAthlete(new AthleteAdd
            {
                Id = id,

                Name = record.Name,
                GivenName = record.GivenName,
                FamilyName = record.FamilyName,

                DateOfBirth = record.DateOfBirth,
                Gender = record.Gender,
                HeightInCM = record.HeightInCM.GetValueOrDefault(Double.NaN),

                ExtId = record.ExtId,
                Notes = record.Notes,

                PhotoAndVideoRecordingAllowed = record.PhotoAndVideoRecordingAllowed,

                AttributeValueIds = record.GetAttributeValueIds(),
            }, requestContext);
        }

        protected Task<Dto.Athlete> _modAthlete(Guid id, Tag tag, Athlete record, EntityPart part, ISync sync, IApiRequestContext requestContext)
        {
            // Unlike the add DTO, a missing date of birth goes out as DateTimeExtensions.MinValue
            // rather than null. The id and tag travel as separate arguments; the tag is the one
            // _Action took from the action's sync info or built with the ETag service.
            return Context.UpdateAthlete(new AthleteMod
            {
                Name = record.Name,
                GivenName = record.GivenName,
                FamilyName = record.FamilyName,

                DateOfBirth = record.DateOfBirth ?? DateTimeExtensions.MinValue,
                Gender = record.Gender,
                HeightInCM = record.HeightInCM.GetValueOrDefault(Double.NaN),

                ExtId = record.ExtId,
                Notes = record.Notes,

                PhotoAndVideoRecordingAllowed = record.PhotoAndVideoRecordingAllowed,

                AttributeValueIds = record.GetAttributeValueIds(),
            }, id, tag, requestContext);
        }

        protected Task _delAthlete(Guid id, Tag tag, EntityId ownerId, IApiRequestContext requestContext)
        {
            // Only the athlete's own id and tag reach the server here.
            return Context.DeleteAthlete(id, tag, requestContext);
        }

        protected ClientAthlete _convAthlete(Dto.Athlete output, ConvEntityFlags flags)
        {
            // Records converted during an initial load (Load flag) are marked Loaded; anything
            // else, including _Action results, starts as Updated. The server's legacy id is
            // wrapped as an athlete EntityId, which keeps the mapping to older local ids.
            var entityInfo = new EntityInfo(flags.HasFlag(ConvEntityFlags.Load) ? UpdateType.Loaded : UpdateType.Updated, Tag.FromString(output.ETag), null,
                output.Created, output.LastModified, EntityId.FromValue(EntityType.Athlete, output.LegacyId));

            // output.Id.Value needs an id. _ConvertSync skips DTOs without one before it calls
            // here, and _Action checks the id only after conversion has finished. A missing gender
            // becomes the enum's default value.
            var result = new ClientAthlete(output.Id.Value)
            {
                GivenName = output.GivenName,
                FamilyName = output.FamilyName,
                Gender = output.Gender.GetValueOrDefault(),
                HeightInCM = output.HeightInCM,
                DateOfBirth = output.DateOfBirth,
                Notes = output.Notes,

                PhotoAndVideoRecordingAllowed = output.PhotoAndVideoRecordingAllowed,

                ExtId = output.ExtId,

                Info = entityInfo,
            };

            // When Name is still blank after the given and family names are assigned, the server's
            // single Name field is applied through SetCombinedName.
            if (result.Name.IsEmptyOrWhiteSpace())
                result.SetCombinedName(output.Name, false);

            // Attribute value ids are appended only when the server sent a list. A null list
            // leaves the collection as the constructor built it.
            if (output.AttributeValueIds != null)
                result.AttributeValueIds.AddRange(output.AttributeValueIds);

            return result;
        }

        protected Task<Dto.AthleteMedia> _addAthleteMedia(Guid id, AthleteMedia record, EntityPart part, IApiRequestContext requestContext)
        {
            // Only photos can be added. Any other athlete media throws before a request is made,
            // so the server never sees it.
            if (!record.IsPhoto) // NOTE: Non-photo media are currently not supported
                throw new ApiTraceException($"Non-photo {ModelResources.EntityType.AthleteMedia.Lower} is currently not implemented");

            // The media bytes go alongside the metadata DTO in the same call. The DTO carries the
            // owning athlete id and no media id of its own.
            return Context.AddAthletePhoto(new AthleteMediaAdd
            {
                AthleteId = record.AthleteId,

                IsPhoto = record.IsPhoto,

                ContentType = record.ContentType,
                ContentLength = record.ContentLength,

                Width = record.Width,
                Height = record.Height,
                Duration = record.Duration,
                FrameRate = record.FrameRate,

                FileName = record.FileName,
                Notes = record.Notes,
            }, record.Content, requestContext);
        }

        /// <summary>
        /// Any Updated or Modified action on athlete media fails here once _Action reaches the mod
        /// delegate.
        /// </summary>
        protected Task<Dto.AthleteMedia> _modAthleteMedia(Guid id, Tag tag, AthleteMedia record, EntityPart part, ISync sync, IApiRequestContext requestContext)
        {
            // NOTE: Media should not be updated
            throw new ApiTraceException($"{EntityType.AthleteMedia.ToValueString()} updating should not be used");
        }

        protected Task _delAthleteMedia(Guid id, Tag tag, EntityId ownerId, IApiRequestContext requestContext)
        {
            // NOTE: Media should be dependent on the owner, so deletion should use the athlete as a key
            if (ownerId == null || ownerId.Entity != EntityType.Athlete)
                throw new ApiTraceException($"Cannot determine {ModelResources.EntityType.Athlete.Lower} identifier");

            // The athlete's id, not the media id, is the key sent to the server.
            return Context.DeleteAthletePhoto(ownerId.Id, tag, requestContext);
        }

        protected AthleteMedia _convAthleteMedia(Dto.AthleteMedia output, ConvEntityFlags flags)
        {
            // The same Load-versus-Updated rule and legacy-id wrapping as the athlete conversion
            // apply here.
            var entityInfo = new EntityInfo(flags.HasFlag(ConvEntityFlags.Load) ? UpdateType.Loaded : UpdateType.Updated, Tag.FromString(output.ETag), null,
                output.Created, output.LastModified, EntityId.FromValue(EntityType.AthleteMedia, output.LegacyId));

            // DataState comes from the source type set in Initialise. IsGenerated is cleared on
            // every record converted here. A missing IsPhoto flag reads as false.
            return new AthleteMedia(output.Id.Value)
            {
                Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, output.AthleteId),
                IsPhoto = output.IsPhoto.GetValueOrDefault(),
                ContentType = output.ContentType,
                ContentLength = output.ContentLength,
                ContentUrl = output.ContentUrl,
                Width = output.Width,
                Height = output.Height,
                Duration = output.Duration,
                FrameRate = output.FrameRate,
                FileName = output.FileName,
                Notes = output.Notes,

                Info = entityInfo,
                DataState = AvailableDataState,
                IsGenerated = false,
            };
        }

        protected Task<Dto.AttributeType> _addAttributeType(Guid id, AttributeType record, EntityPart part, IApiRequestContext requestContext)
        {
            // Only scope and name are sent with the caller-chosen id.
            return Context.AddAttributeType(new AttributeTypeAdd
            {
                Id = id,

                AttributeScope = record.Scope,
                Name = record.Name,

            }, requestContext);
        }

        protected Task<Dto.AttributeType> _modAttributeType(Guid id, Tag tag, AttributeType record, EntityPart part, ISync sync, IApiRequestContext requestContext)
        {
            // The update carries the same two fields. The id and tag identify which server record
            // and version to change.
            return Context.UpdateAttributeType(new AttributeTypeMod
            {
                AttributeScope = record.Scope,
                Name = record.Name,

            }, id, tag, requestContext);
        }

        protected Task _delAttributeType(Guid id, Tag tag, EntityId ownerId, IApiRequestContext requestContext)
        {
            // Deletes by id and tag alone.
            return Context.DeleteAttributeType(id, tag, requestContext);
        }

        protected AttributeType _convAttributeType(Dto.AttributeType output, ConvEntityFlags flags)
        {
            // Same Load-versus-Updated rule and legacy-id mapping as the other conversions.
            var entityInfo = new EntityInfo(flags.HasFlag(ConvEntityFlags.Load) ? UpdateType.Loaded : UpdateType.Updated, Tag.FromString(output.ETag), null,
                output.Created, output.LastModified, EntityId.FromValue(EntityType.AttributeType, output.LegacyId));

            // AttributeScope.Value throws if the server omitted the scope. The record is built
            // through the constructor rather than an initialiser, and only Info is set afterwards.
            return new AttributeType(output.Id.Value, output.AttributeScope.Value, output.Name, true)
            {
                Info = entityInfo,
            };
        }

        protected Task<Dto.AttributeValue> _addAttributeValue(Guid id, AttributeValue record, EntityPart part, IApiRequestContext requestContext)
        {
            // The value is linked to its attribute type through TypeId.
            return Context.AddAttributeValue(new AttributeValueAdd
            {
                Id = id,

                Name = record.Name,
                AttributeTypeId = record.TypeId,

            }, requestContext);
        }

        protected Task<Dto.AttributeValue> _modAttributeValue(Guid id, Tag tag, AttributeValue record, EntityPart part, ISync sync, IApiRequestContext requestContext)
        {
            // The update may move a value to another attribute type, because AttributeTypeId is
            // sent again.
            return Context.UpdateAttributeValue(new AttributeValueMod
            {
                Name = record.Name,
                AttributeTypeId = record.TypeId,

            }, id, tag, requestContext);
        }

        protected Task _delAttributeValue(Guid id, Tag tag, EntityId ownerId, IApiRequestContext requestContext)
        {
            // Deletes by id and tag alone.
            return Context.DeleteAttributeValue(id, tag, requestContext);
        }

        protected AttributeValue _convAttributeValue(Dto.AttributeValue output, ConvEntityFlags flags)
        {
            var entityInfo = new EntityInfo(flags.HasFlag(ConvEntityFlags.Load) ? UpdateType.Loaded : UpdateType.Updated, Tag.FromString(output.ETag), null,
                output.Created, output.LastModified, EntityId.FromValue(EntityType.AttributeValue, output.LegacyId));

            // AttributeTypeId.Value throws when the type id is missing. _ConvertSync filters out
            // values without a type id before calling here.
            return new AttributeValue(output.Id.Value, output.AttributeTypeId.Value, output.Name)
            {
                Info = entityInfo,
            };
        }

        protected EffectivePermission _convPermission(Dto.Permission output)
        {
            // Missing permission bits become 0. The attribute value id and modification time are
            // passed through unchanged.
            return new EffectivePermission(output.Permissions.GetValueOrDefault(0), output.AttributeValueId, output.LastModified);
        }

        /// <summary>
        /// The recording is sent with its data file, when it has one. A conflict means an earlier
        /// add may have reached the server, so the recovery below is tried before failing.
        /// </summary>
        protected async Task<Dto.Recording> _addRecording(Guid id, Recording record, EntityPart part, IApiRequestContext requestContext)
        {
            // Declared outside the try so the conflict handler can give the DTO it built to
            // recovery. If the conflict arrives, the DTO is always set, because it is assigned
            // before the server call.
            RecordingAdd recordingAddDto = null;

            try
            {
                // Recorded is stored as UTC plus a separate offset. UtcToDateTimeOffset combines
                // the two into one DateTimeOffset for the server.
                recordingAddDto = new RecordingAdd
                {
                    Id = id,

                    AthleteId = record.AthleteId,
                    Recorded = record.Recorded.UtcToDateTimeOffset(record.RecordedOffset),
                    RecordedTimezone = record.RecordedTimezone,
                    RecordingInfo = record.RecordingInfo,
                    DataSource = record.DataSource,
                    RecordingType = record.RecordingType,
                    RecordingOutput = record.RecordingOutput,
                    SamplingFrequency = record.SamplingFrequency,
                    Duration = record.Duration,
                };

                // The file is optional. A recording without one is added as metadata only.
                var file = record.File;
                // The stream is passed as a factory, file.OpenRead, instead of an open stream, so
                // the context decides when, and whether, to open it. A null file sends a null
                // factory.
                return await Context.AddRecording(recordingAddDto, file == null ? null : (Func<System.IO.Stream>)file.OpenRead, requestContext).ConfigureAwait(false);
            }
            catch (ApiResponseException ex) when (ex.ServerResponse == HttpStatusCode.Conflict)
            {
                // Only a 409 Conflict reaches this handler. All other API errors propagate
                // unchanged.
                Log.ForContext<BaseLorreTraApiService>().Warning(ex, "AddRecording conflict for {Recording}, attempting recovery", record.ToString());
                // Recovery reads the record back by the same id. When it matches, the earlier add
                // counts as having succeeded.
                var existing = await this._attemptAddConflictRecoveryAsync(recordingAddDto, requestContext).ConfigureAwait(false);
                if (existing != null)
                    return existing;

                // A plain throw rethrows the original conflict with its stack when recovery finds
                // nothing usable.
                throw;
            }
        }

        protected Task<Dto.Recording> _modRecording(Guid id, Tag tag, Recording record, EntityPart part, ISync sync, IApiRequestContext requestContext)
        {
            // Unlike the add, null timezone, info and data source are sent as empty strings, so
            // the update DTO always carries a string for those fields.
            return Context.UpdateRecording(new RecordingMod
            {
                AthleteId = record.AthleteId,
                Recorded = record.Recorded.UtcToDateTimeOffset(record.RecordedOffset),
                RecordedTimezone = record.RecordedTimezone ?? String.Empty,
                RecordingInfo = record.RecordingInfo ?? String.Empty,
                DataSource = record.DataSource ?? String.Empty,
                RecordingType = record.RecordingType,
                RecordingOutput = record.RecordingOutput,
                SamplingFrequency = record.SamplingFrequency,
                Duration = record.Duration,
            }, id, tag, requestContext);
        }

        protected Task _delRecording(Guid id, Tag tag, EntityId ownerId, IApiRequestContext requestContext)
        {
            // Returns a faulted task instead of throwing. _Action awaits it, so the exception
            // still surfaces from the removal branch.
            return Task.FromException(new ApiTraceException("Server does not support direct recording deletion"));
        }

        protected Recording _convRecording(Dto.Recording output, ConvEntityFlags flags)
        {
            // Same Load-versus-Updated rule and legacy-id mapping as the other conversions.
            var entityInfo = new EntityInfo(flags.HasFlag(ConvEntityFlags.Load) ? UpdateType.Loaded : UpdateType.Updated, Tag.FromString(output.ETag), null,
                output.Created, output.LastModified, EntityId.FromValue(EntityType.Recording, output.LegacyId));

            // Missing type, output, sampling frequency and duration become their default values.
            // The athlete link is built from the id alone.
            var result = new Recording(output.Id.Value)
            {
                Athlete = EntityLink<Athlete>.FromId(EntityType.Athlete, output.AthleteId),
                RecordingInfo = output.RecordingInfo,
                DataSource = output.DataSource,
                RecordingType = output.RecordingType.GetValueOrDefault(),
                RecordingOutput = output.RecordingOutput.GetValueOrDefault(),
                SamplingFrequency = output.SamplingFrequency.GetValueOrDefault(),
                Duration = output.Duration.GetValueOrDefault(),

                Info = entityInfo,
                DataState = AvailableDataState,
                IsGenerated = false,
            };

            // SetRecorded splits the server's DateTimeOffset into the local representation. A
            // missing value falls back to the current UTC time.
            result.SetRecorded(output?.Recorded ?? DateTimeOffset.UtcNow, output.RecordedTimezone);

            return result;
        }

        /// <summary>
        /// Resolves a conflict on add by fetching the recording under the same id. A match returns
        /// the server's copy. A mismatch, or any error during the fetch, is logged and yields null,
        /// so the caller rethrows the conflict.
        /// </summary>
        private async Task<Dto.Recording> _attemptAddConflictRecoveryAsync(RecordingAdd recordingAddDto, IApiRequestContext requestContext)
        {
            // A null DTO means nothing was built, so there is nothing to compare.
            if (recordingAddDto == null)
                return null;

            try
            {
                // The id is always set by _addRecording, so the null-forgiving access holds here.
                var existing = await Context.GetRecording(recordingAddDto.Id!.Value, requestContext);

                // The existing record counts as the same recording only when its athlete matches.
                // For example, the same id under athlete B when athlete A was sent is a mismatch.
                if (existing.AthleteId == recordingAddDto.AthleteId)
                    return existing;

                Log.ForContext<BaseLorreTraApiService>().Warning("AddRecording recovery failed for {RecordingId} - existing record mismatch", recordingAddDto.Id!.Value);
            }
            catch (Exception secondaryException)
            {
                // Errors are swallowed on purpose: the original conflict, not this secondary
                // failure, is what the caller sees.
                Log.ForContext<BaseLorreTraApiService>().Warning(secondaryException, "AddRecording recovery failed for {RecordingId} - {ExceptionMessage}", recordingAddDto.Id!.Value, secondaryException.InnermostMessage());
            }

            // Reached on mismatch or after a logged failure.
            return null;
        }

        protected Task<Dto.RecordingMedia> _addRecordingMedia(Guid id, RecordingMedia record, EntityPart part, IApiRequestContext requestContext)
        {
            // Only metadata is sent. Unlike athlete media, no content stream goes with this call.
            return Context.AddRecordingMedia(new RecordingMediaAdd
            {
                Id = id,

                RecordingId = record.RecordingId,

                MediaClass = record.MediaClass,
                StartTime = record.StartTime,

                ContentType = record.ContentType,
                ContentLength = record.ContentLength,

                Width = record.Width,
                Height = record.Height,
                Duration = record.Duration,
                FrameRate = record.FrameRate,

                FileName = record.FileName,
                Notes = record.Notes,

            }, requestContext);
        }

        protected Task<Dto.RecordingMedia> _modRecordingMedia(Guid id, Tag tag, RecordingMedia record, EntityPart part, ISync sync, IApiRequestContext requestContext)
        {
            // The DTO carries the media id, while the call is keyed by the parent recording id
            // taken from the record.
            return Context.UpdateRecordingMedia(new RecordingMediaMod
            {
                Id = id,

                MediaClass = record.MediaClass,
                StartTime = record.StartTime,

                ContentType = record.ContentType,
                ContentLength = record.ContentLength,

                Width = record.Width,
                Height = record.Height,
                Duration = record.Duration,
                FrameRate = record.FrameRate,

                FileName = record.FileName,
                Notes = record.Notes,

            }, record.RecordingId, tag, requestContext);
        }

        /// <summary>
        /// Any Removed action on recording media therefore fails.
        /// </summary>
        protected Task _delRecordingMedia(Guid id, Tag tag, EntityId ownerId, IApiRequestContext requestContext)
        {
            // NOTE: Media should not be deleted
            throw new ApiTraceException($"{EntityType.RecordingMedia.ToValueString()} deletion is not supported");
        }

        protected RecordingMedia _convRecordingMedia(Dto.RecordingMedia output, ConvEntityFlags flags)
        {
            // Same Load-versus-Updated rule and legacy-id mapping as the other conversions.
            var entityInfo = new EntityInfo(flags.HasFlag(ConvEntityFlags.Load) ? UpdateType.Loaded : UpdateType.Updated, Tag.FromString(output.ETag), null,
                output.Created, output.LastModified, EntityId.FromValue(EntityType.RecordingMedia, output.LegacyId));

            // Unlike the other media conversion, Status and ContentUrlExpires are copied and
            // IsGenerated is left untouched. A missing start time becomes the default value.
            return new RecordingMedia(output.Id.Value)
            {
                Recording = EntityLink<Recording>.FromId(EntityType.Recording, output.RecordingId),

                MediaClass = output.MediaClass,
                Status = output.Status,
                StartTime = output.StartTime.GetValueOrDefault(),

                ContentType = output.ContentType,
                ContentLength = output.ContentLength,
                ContentUrl = output.ContentUrl,
                ContentUrlExpires = output.ContentUrlExpires,

                Width = output.Width,
                Height = output.Height,
                Duration = output.Duration,
                FrameRate = output.FrameRate,
                FileName = output.FileName,
                Notes = output.Notes,

                Info = entityInfo,
                DataState = AvailableDataState,
            };
        }

        #endregion /* Convert to server API records and build results */
        // END SERVICE BUILDERS

        #region Sync serialisation

        protected ClientSyncResult _ConvertSync(IProgressUpdater updater, ClientSyncInput input, SyncResponseCore csync, bool isAbsoluteCore, SyncResponseTests tsync, bool isLoad,
            TokenHolder rtokens, EntityTypeFlag include = (EntityTypeFlag)40895, bool isFilterRemoved = false)
        {
            // size counts every entry the server sent across both responses: modified, deleted and
            // removed per type, whatever the include filter says. It feeds the progress messages
            // and is compared with updateOk at the end. For example, 3 modified athletes, 1
            // deleted athlete and 2 removed tests give size 6 and sizeRemoved 3.
            var size = 0;
            var sizeRemoved = 0;

            // updateOk counts only entries actually converted. Entries without ids, types excluded
            // by include, and removals under isFilterRemoved are counted in size but not here,
            // which produces the "Only loaded/retrieved" warning.
            var updateOk = 0;

            if (csync != null)
            {
                // NOTE: Permissions are not counted, the size is only used to report successfully converted entities

                if ((csync.SyncStamp == 0) && ((csync.DeltaId == null) || (csync.DeltaId == Guid.Empty)))
                    throw new ApiTraceException("No core data token received");

                // Deleted and Removed are read as counts whenever the container exists, so both
                // lists must be non-null inside a present container.
                var removedAthletes = (csync.Athletes?.Deleted.Count ?? 0) + (csync.Athletes?.Removed.Count ?? 0);
                var removedAttributeTypes = (csync.AttributeTypes?.Deleted.Count ?? 0) + (csync.AttributeTypes?.Removed.Count ?? 0);
                var removedAttributeValues = (csync.AttributeValues?.Deleted.Count ?? 0) + (csync.AttributeValues?.Removed.Count ?? 0);
                var removedAthleteMedia = (csync.AthleteMedia?.Deleted.Count ?? 0) + (csync.AthleteMedia?.Removed.Count ?? 0);

                var vAthletes = removedAthletes + (csync.Athletes?.Modified.Count ?? 0);
                var vAttributeTypes = removedAttributeTypes + (csync.AttributeTypes?.Modified.Count ?? 0);
                var vAttributeValues = removedAttributeValues + (csync.AttributeValues?.Modified.Count ?? 0);
                var vAthleteMedia = removedAthleteMedia + (csync.AthleteMedia?.Modified.Count ?? 0);

                size += vAthletes + vAttributeTypes + vAttributeValues + vAthleteMedia;
                sizeRemoved += removedAthletes + removedAttributeTypes + removedAttributeValues + removedAthleteMedia;
            }

            if (tsync != null)
            {
                // Test data needs its own position token, checked the same way as the core token.
                if ((tsync.SyncStamp == 0) && ((tsync.DeltaId == null) || (tsync.DeltaId == Guid.Empty)))
                    throw new ApiTraceException("No test data token received");

                // Only tests and recordings are counted from the test response. Trials extracted
                // later add to size separately.
                var removedTests = (tsync.Tests?.Deleted.Count ?? 0) + (tsync.Tests?.Removed.Count ?? 0);
                var removedRecordings = (tsync.Recordings?.Deleted.Count ?? 0) + (tsync.Recordings?.Removed.Count ?? 0);

                var vTests = removedTests + (tsync.Tests?.Modified.Count ?? 0);
                var vRecordings = removedRecordings + (tsync.Recordings?.Modified.Count ?? 0);

                size += vTests + vRecordings;
                sizeRemoved += removedTests + removedRecordings;
            }

            // Token text and the "initial"/"permission change" prefix only appear for sync or
            // token requests.
            var isSyncOrTokenRequest = input.IsSyncOrTokenRequest;

            // Example: an initial sync load gives "initial " plus the entity data name, while a
            // plain update gives the data name alone.
            var datatype = ((isLoad && isSyncOrTokenRequest) ? (input.IsPermission ? $"permission change " : $"initial ") : "") + input.Entities.DataName("data");
            var things = input.Things;
            var itokens = input.Tokens;

            // Empty or missing token holders collapse to null so the message choice below can test
            // one value.
            var itokeninfo = (itokens == null) || itokens.IsEmpty ? null : itokens.ToString();
            var rtokeninfo = (rtokens == null) || rtokens.IsEmpty ? null : rtokens.ToString();

            // Example: no input tokens and returned tokens on a token request give " - TOKENS =>
            // <returned>". Both present give " - <input> => <returned>". Input tokens with nothing
            // returned give " - <input> => NOTOKENS!". Non-sync requests get no token text.
            var tokeninfo = !isSyncOrTokenRequest ? "" :
                (itokeninfo == null) ?
                    (rtokeninfo == null) ? $" - NO TOKENS!" :
                    input.IsTokenRequest ? $" - TOKENS => {rtokeninfo}" : $" - ALL => {rtokeninfo}"
                    :
                    (rtokeninfo == null) ? $" - {itokeninfo} => NOTOKENS!" :
                    $" - {itokeninfo} => {rtokeninfo}";

            // The removal note appears only when at least one entry was deleted or removed.
            var removecount = sizeRemoved == 0 ? "" : $" ({sizeRemoved} removed)";

            // Progress is announced only for loads, or for updates that actually returned entries.
            // The counter is given size + 1 steps.
            if (isLoad || (size > 0))
                updater?.Count(isLoad ? $"Loading {size} {datatype} record{((size == 1) ? "" : "s")}{things}{removecount}{tokeninfo}" :
                    $"Retrieving {size} {datatype} update{((size == 1) ? "" : "s")}{things}{removecount}{tokeninfo}", size + 1);

            // The result is tagged with this service's source type, which Initialise set.
            var result = new ClientSyncResult(SourceType);

            // Process deletions
            Action<List<Guid>, List<Guid>, EntityType> addRemoves = isFilterRemoved ? null : (deletedList, removedList, entity) =>
            {
                // Deleted and Removed entries both become Removed actions with no record, covering
                // members, embedded parts and data.
                foreach (var deletedId in deletedList)
                {
                    // For example, a deleted list [A, empty, B] produces two actions.
                    if (deletedId == Guid.Empty) // NOTE: Server may return empty deleted IDs - must ignore them
                        continue;

                    var entityActionResult = new ClientActionResult(EntityId.FromValue(entity, deletedId), UpdateType.Removed, null, null, null, null, null, null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, true);

                    result.Add(entityActionResult);
                    updater?.Value(entityActionResult.GetValueInfo(" - "), 1);
                    updateOk += 1;
                }

                // The removed list is handled exactly like the deleted one.
                foreach (var removedId in removedList)
                {
                    if (removedId == Guid.Empty) // NOTE: Server may return empty deleted IDs - must ignore them
                        continue;

                    var entityActionResult = new ClientActionResult(EntityId.FromValue(entity, removedId), UpdateType.Removed, null, null, null, null, null, null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, true);

                    result.Add(entityActionResult);
                    updater?.Value(entityActionResult.GetValueInfo(" - "), 1);
                    updateOk += 1;
                }
            };

            // Load marks converted records as Loaded. Updates leave them Updated.
            var flags = isLoad ? ConvEntityFlags.Load : ConvEntityFlags.None;

            if (csync != null)
            {
                // Permissions replace the list wholesale. A container without a Modified list sets
                // PermissionUpdates to null.
                if (csync.Permissions != null)
                    result.PermissionUpdates = csync.Permissions.Modified?.Select(dto => _convPermission(dto)).ToList();

                // isAbsoluteCore is the full-sync flag from the core loader: true when the request
                // started from stamp 0.
                result.IsPermissionAbsolute = isAbsoluteCore;

                // Order matters to consumers: attribute types, then values, athletes and athlete
                // media. Within each type, modifications come before removals. include filters
                // whole types out.
                if ((csync.AttributeTypes != null) && include.MatchOne(EntityType.AttributeType.ToFlag())) // SPECIAL: Attribute types always handled before distinct
                {
                    foreach (var attributeType in csync.AttributeTypes.Modified)
                    {
                        // Entries without a usable id are skipped and not counted in updateOk.
                        if (!attributeType.Id.HasValue || (attributeType.Id.Value == Guid.Empty)) // DEBUG: Don't save values when there is no ID - bad input data
                            continue;

                        var record = _convAttributeType(attributeType, flags);
                        var entityInfo = record.Info;

                        // The action carries the converted record, its tag, the server timestamps
                        // and the legacy id mapping.
                        var entityActionResult = new ClientActionResult(record.EntityId, entityInfo.Update, record, entityInfo.Tag, attributeType.LastModified, attributeType.Created, EntityId.FromValue(EntityType.AttributeType, attributeType.LegacyId), null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, true);
                        result.Add(entityActionResult);
                        updater?.Value(entityActionResult.GetValueInfo(" - "), 1);
                        updateOk += 1;
                    }

                    // Removals for this type follow its modifications.
                    addRemoves?.Invoke(csync.AttributeTypes.Deleted, csync.AttributeTypes.Removed, EntityType.AttributeType);
                }

                if ((csync.AttributeValues != null) && include.MatchOne(EntityType.AttributeValue.ToFlag()))
                {
                    foreach (var attributeValue in csync.AttributeValues.Modified)
                    {
                        if (!attributeValue.Id.HasValue || (attributeValue.Id.Value == Guid.Empty)) // DEBUG: Don't save values when there is no ID - bad input data
                            continue;

                        // A value without its attribute type id would throw in
                        // _convAttributeValue, so it is skipped here.
                        if (!attributeValue.AttributeTypeId.HasValue || (attributeValue.AttributeTypeId.Value == Guid.Empty)) // DEBUG: Don't save values when there is no type ID - bad input data
                            continue;

                        var record = _convAttributeValue(attributeValue, flags);
                        var entityInfo = record.Info;

                        var entityActionResult = new ClientActionResult(record.EntityId, entityInfo.Update, record, entityInfo.Tag, attributeValue.LastModified, attributeValue.Created, EntityId.FromValue(EntityType.AttributeValue, attributeValue.LegacyId), null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, true);
                        result.Add(entityActionResult);
                        updater?.Value(entityActionResult.GetValueInfo(" - "), 1);
                        updateOk += 1;
                    }

                    addRemoves?.Invoke(csync.AttributeValues.Deleted, csync.AttributeValues.Removed, EntityType.AttributeValue);
                }

                // Athletes are converted into ClientAthlete records, including the combined-name
                // fallback.
                if ((csync.Athletes != null) && include.MatchOne(EntityType.Athlete.ToFlag()))
                {
                    foreach (var athlete in csync.Athletes.Modified)
                    {
                        if (!athlete.Id.HasValue || (athlete.Id.Value == Guid.Empty)) // DEBUG: Don't save values when there is no ID - bad input data
                            continue;

                        var record = _convAthlete(athlete, flags);
                        var entityInfo = record.Info;

                        var entityActionResult = new ClientActionResult(record.EntityId, entityInfo.Update, record, entityInfo.Tag, athlete.LastModified, athlete.Created, EntityId.FromValue(EntityType.Athlete, athlete.LegacyId), null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, true);
                        result.Add(entityActionResult);
                        updater?.Value(entityActionResult.GetValueInfo(" - "), 1);
                        updateOk += 1;
                    }

                    addRemoves?.Invoke(csync.Athletes.Deleted, csync.Athletes.Removed, EntityType.Athlete);
                }

                // Athlete media conversion stamps AvailableDataState on each record.
                if ((csync.AthleteMedia != null) && include.MatchOne(EntityType.AthleteMedia.ToFlag()))
                {
                    foreach (var media in csync.AthleteMedia.Modified)
                    {
                        if (!media.Id.HasValue || (media.Id.Value == Guid.Empty)) // DEBUG: Don't save values when there is no ID - bad input data
                            continue;

                        var record = _convAthleteMedia(media, flags);
                        var entityInfo = record.Info;

                        var entityActionResult = new ClientActionResult(record.EntityId, entityInfo.Update, record, entityInfo.Tag, media.LastModified, media.Created, EntityId.FromValue(EntityType.AthleteMedia, media.LegacyId), null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, true);
                        result.Add(entityActionResult);
                        updater?.Value(entityActionResult.GetValueInfo(" - "), 1);
                        updateOk += 1;
                    }

                    addRemoves?.Invoke(csync.AthleteMedia.Deleted, csync.AthleteMedia.Removed, EntityType.AthleteMedia);
                }
            }

            if (tsync != null)
            {
                // Recordings are emitted before tests, so the recording a test links to already
                // appears earlier in the result.
                if ((tsync.Recordings != null) && include.MatchOne(EntityType.Recording.ToFlag())) // SPECIAL: Recordings always handled before tests
                {
                    foreach (var recording in tsync.Recordings.Modified)
                    {
                        if (!recording.Id.HasValue || (recording.Id.Value == Guid.Empty)) // DEBUG: Don't save values when there is no ID - bad input data
                            continue;

                        var record = _convRecording(recording, flags);
                        var entityInfo = record.Info;

                        var entityActionResult = new ClientActionResult(record.EntityId, entityInfo.Update, record, entityInfo.Tag, recording.LastModified, recording.Created, EntityId.FromValue(EntityType.Recording, recording.LegacyId), null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, true);
                        result.Add(entityActionResult);
                        updater?.Value(entityActionResult.GetValueInfo(" - "), 1);
                        updateOk += 1;
                    }

                    addRemoves?.Invoke(tsync.Recordings.Deleted, tsync.Recordings.Removed, EntityType.Recording);
                }

                if ((tsync.Tests != null) && include.MatchOne(EntityType.Test.ToFlag()))
                {
                    // With IsEmbed set, trials are built inside each test record. Otherwise they
                    // go out as separate embedded actions from _extractTest.
                    var isEmbed = input.IsEmbed;
                    // flags here is only Load or None, so the Data flag is never set during sync
                    // and trial result values are not converted.
                    var flagsTest = isEmbed ? ConvEntityFlags.Embedded | flags : flags;

                    foreach (var test in tsync.Tests.Modified)
                    {
                        if (!test.Id.HasValue || (test.Id.Value == Guid.Empty)) // DEBUG: Don't save values when there is no ID - bad input data
                            continue;

                        // Without the Embedded flag, _convTest leaves the trials unset and only
                        // the test fields are filled.
                        var record = _convTest(test, flagsTest); // NOTE: Even if not embedded - still use this conversion
                        var entityInfo = record.Info;

                        // The extracted trial actions also mark the test as having defined trials.
                        var extractActionResults = isEmbed ? null : _extractTest(test, flagsTest, record); // NOTE: Create update actions from embedded for remote work

                        var entityActionResult = new ClientActionResult(record.EntityId, entityInfo.Update, record, entityInfo.Tag, test.LastModified, test.Created, EntityId.FromValue(EntityType.Test, test.LegacyId), null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, true);
                        if (extractActionResults != null)
                        {
                            // Extracted trials are added to both size and updateOk, so they never
                            // cause the count-mismatch warning.
                            entityActionResult.EnsureEmbeddedActions().AddRange(extractActionResults);
                            size += extractActionResults.Count;
                            updateOk += extractActionResults.Count;
                        }

                        result.Add(entityActionResult);
                        updater?.Value(entityActionResult.GetValueInfo(" - "), 1);
                        updateOk += 1;
                    }

                    // Test removals follow the test modifications.
                    addRemoves?.Invoke(tsync.Tests.Deleted, tsync.Tests.Removed, EntityType.Test);
                }
            }

            // The closing message reports success only when every counted entry was converted.
            // Otherwise it warns with both numbers.
            if (isLoad || (size > 0))
            {
                // The summary comes from the result's own transfer info, not from the counters.
                var resultinfo = result.GetInfo(false, ClientTransferInfoFlag.AllBase);
                if (isLoad)
                {
                    if (size == updateOk)
                        updater?.Success($"Loaded {datatype} records{things}{removecount} - {resultinfo}{tokeninfo}");
                    else
                        updater?.Warning($"Only loaded {updateOk} of {size} {datatype} record{((size == 1) ? "" : "s")}{things}{removecount} - {resultinfo}{tokeninfo}", 1);
                }
                else
                {
                    if (size == updateOk)
                        updater?.Success($"Retrieved {size} {datatype} record update{((size == 1) ? "" : "s")}{things}{removecount} - {resultinfo}{tokeninfo}");
                    else
                        updater?.Warning($"Only retrieved {updateOk} of {size} {datatype} record update{((size == 1) ? "" : "s")}{things}{removecount} - {resultinfo}{tokeninfo}", 1);
                }
            }

            return result;
        }

        #endregion /* Sync serialisation */

        #region Test serialisation
        // BEGIN SERVICE BUILDERS

        protected async Task<Dto.Test> _addTest(Guid id, Jump record, EntityPart part, IApiRequestContext requestContext)
        {
            // Declared outside the try so the conflict handler can pass the built DTO to recovery.
            TestAdd testAddDto = null;

            try
            {
                testAddDto = new TestAdd
                {
                    Id = id,

                    TestType = record.JumpTypeId,
                    Param = record.Param,
                    Param2 = record.Param2,
                    ParamJson = record.ParamJson,

                    Weight = record.Weight,
                    Analysed = (record.Analysed ?? DateTime.UtcNow).UtcToDateTimeOffset(record.AnalysedOffset),

                    AnalysedTimezone = record.AnalysedTimezone,
                    AnalysisInfo = record.AnalysisInfo,
                    AnalysedBy = record.AnalysedBy,
                    Notes = record.Notes,

                    RecordingId = record.RecordingId,

                    Trials = _extractTrials(record, true, null),

                    AttributeValueIds = record.GetAttributeValueIds(),
                };

                // Only 409 Conflict is intercepted below. Other failures propagate unchanged.
                return await Context.AddTest(testAddDto, requestContext).ConfigureAwait(false);
            }
            catch (ApiResponseException ex) when (ex.ServerResponse == HttpStatusCode.Conflict)
            {
                Log.ForContext<BaseLorreTraApiService>().Warning(ex, "AddTest conflict for {Test}, attempting recovery", record.ToString());
                // The recovered test must belong to the same recording. See the Dto.Test overload
                // below.
                var existing = await this._attemptAddConflictRecoveryAsync(testAddDto, requestContext).ConfigureAwait(false);
                if (existing != null)
                    return existing;

                // The original conflict is rethrown when recovery yields nothing.
                throw;
            }
        }

        protected Task<Dto.Test> _modTest(Guid id, Tag tag, Jump record, EntityPart part, ISync sync, IApiRequestContext requestContext)
        {
            // The same field mapping as the add, minus id, recording and trials.
            var testModDto = new TestMod
            {
                TestType = record.JumpTypeId,
                Param = record.Param,
                Param2 = record.Param2,
                ParamJson = record.ParamJson,

                Weight = record.Weight,
                Analysed = (record.Analysed ?? DateTime.UtcNow).UtcToDateTimeOffset(record.AnalysedOffset),

                AnalysedTimezone = record.AnalysedTimezone,
                AnalysisInfo = record.AnalysisInfo,
                AnalysedBy = record.AnalysedBy,
                Notes = record.Notes,

                AttributeValueIds = record.GetAttributeValueIds(),
            };

            // Trials are sent only when the action includes embedded parts. Otherwise the update
            // leaves them as they are. The sync map, when it is an ISyncMap, tells _extractTrials
            // which trials are new.
            if (part.HasFlag(EntityPart.Embedded))
                testModDto.Trials = _extractTrials(record, false, sync as ISyncMap);

            return Context.UpdateTest(testModDto, id, tag, requestContext);
        }

        protected Task _delTest(Guid id, Tag tag, EntityId ownerId, IApiRequestContext requestContext)
        {
            return Context.DeleteTest(id, tag, requestContext);
        }

        protected ClientJump _convTest(Dto.Test output, ConvEntityFlags flags)
        {
            // One tag is shared by the test and every trial built from it.
            var tag = Tag.FromString(output.ETag);
            var entityInfo = new EntityInfo(
                flags.HasFlag(ConvEntityFlags.Load) ? UpdateType.Loaded : UpdateType.Updated, tag, null, output.Created, output.LastModified, EntityId.FromValue(EntityType.Test, output.LegacyId));

            var result = new ClientJump(output.Id.Value)
            {
                JumpTypeId = output.TestType,
                Param = output.Param,
                Param2 = output.Param2,
                ParamJson = output.ParamJson,
                Weight = output.Weight.GetValueOrDefault(-1),
                Notes = output.Notes,

                AnalysisInfo = output.AnalysisInfo,
                AnalysedBy = output.AnalysedBy ?? Guid.Empty,

                Recording = EntityLink<Recording>.FromId(EntityType.Recording, output.RecordingId),

                DataState = AvailableDataState,

                Info = entityInfo
            };

            // SetAnalysed splits the server's analysis time and timezone into the local
            // representation.
            result.SetAnalysed(output.Analysed, output.AnalysedTimezone);

            if (output.AttributeValueIds != null)
                result.AttributeValueIds.AddRange(output.AttributeValueIds);

            // Trials are converted only when the Embedded flag is set. Without it, the test
            // carries no trial list.
            if ((output.Trials != null) && ((flags & ConvEntityFlags.Embedded) == ConvEntityFlags.Embedded)) // NOTE: Only convert embedded when flagged
            {
                // Set even when every trial is filtered out below, so an empty list still counts
                // as defined.
                result.IsTrialsDefined = true;

                // NOTE: Jump ID is unknown here as result containers might be created before the jump exists
                var owner = result.GetEntityLink<Jump>();

                foreach (var trial in output.Trials)
                {
                    // Trials without an id are dropped.
                    if ((trial.Id == null) || (trial.Id == Guid.Empty))
                        continue;

                    var trialEntityInfo = new EntityInfo(UpdateType.Updated, tag, null, output.Created, output.LastModified, null);
                    // A trial missing its limb, start or end is left out of the test here.
                    // _extractTest turns the same input into a placeholder.
                    if ((trial.Limb != null) && (trial.StartTime != null) && (trial.EndTime != null))
                    {
                        // NOTE: Only embed trials with seemingly valid data

                        var trialRecord = new Trial(owner, trial.Id.Value)
                        {
                            Limb = trial.Limb.Value,
                            StartTime = trial.StartTime.Value,
                            EndTime = trial.EndTime.Value,

                            Info = trialEntityInfo,
                            DataState = AvailableDataState,
                        };

                        // Result values are converted only with the Data flag. Sync never sets it,
                        // while GetTestDataByIdRequest does.
                        if ((flags & ConvEntityFlags.Data) == ConvEntityFlags.Data) // NOTE: Only convert trial data when flagged
                        {
                            if (trial.Results != null)
                            {
                                // The container is keyed by the jump's metadata and type, plus the
                                // trial's limb and id.
                                var container = new EvaluationResultContainer(result.Metadata, result.JumpType, trialRecord.Limb, trialRecord.Id);
                                foreach (var r in trial.Results)
                                {
                                    // The numeric result id is cast straight to Result, and a
                                    // missing value becomes NaN. For example, ResultId 7 becomes
                                    // (Result)7.
                                    container.AddResult(new EvaluationResult((Result)r.ResultId, r.Limb, r.Value.GetValueOrDefault(Double.NaN), r.Time, r.Repeat));
                                }
                                trialRecord.ResultContainer = container;
                            }
                        }

                        // Trials are added in server order and then sorted once, after all of them
                        // have been added.
                        result.AddTrial(trialRecord);
                    }
                }

                result.SortTrials();
            }

            return result;
        }

        /*
            NOTE: Extracted test records are used to update the local database after preforming a fast-sync.
                  As the result container can not have a valid parent ID, they can only be used as a data source.

                  Ideally the full result container should be embedded as data, but given 64,000 tests would be a million result entries, 
                  this might slow down processing heavily.
        */
        protected List<ClientActionResult> _extractTest(Dto.Test output, ConvEntityFlags flags, ClientJump jump)
        {
            if ((output == null) || (jump == null))
                return null;

            // Trials reuse the tag from the converted jump's Info, which matches the tag _convTest
            // put on it.
            var entityInfo = jump.Info;

            var tag = entityInfo.Tag;
            var results = new List<ClientActionResult>();

            if (output.Trials != null)
            {
                // Marks the jump as having defined trials even if the list holds nothing usable.
                jump.IsTrialsDefined = true;

                // NOTE: Jump ID is unknown here as result containers might be created before the jump exists
                var owner = jump.GetEntityLink<Jump>();

                // count numbers trials from 1 in server order, including placeholders. Skipped
                // empty ids do not advance it. For example, ids [A, empty, B] give A = 1 and B =
                // 2.
                var count = 0;
                foreach (var trial in output.Trials)
                {
                    if ((trial.Id == null) || (trial.Id == Guid.Empty))
                        continue;

                    var trialId = EntityId.FromValue(EntityType.Trial, trial.Id);
                    count += 1;

                    var trialEntityInfo = new EntityInfo(UpdateType.Updated, tag, null, output.Created, output.LastModified, null);
                    // Incomplete trials still produce an action, as a placeholder with only owner
                    // and id, so the local copy learns the trial exists.
                    if ((trial.Limb == null) || (trial.StartTime == null) || (trial.EndTime == null))
                    {
                        var trialRecord = Trial.BuildPlaceholder(owner, trial.Id.Value);
                        trialRecord.Info = trialEntityInfo;
                        trialRecord.DataState = AvailableDataState;

                        var action = new ClientActionResult(trialId, UpdateType.Updated, trialRecord, tag, output.LastModified, output.Created, null, null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, false);
                        results.Add(action);
                    }
                    else
                    {
                        // Complete trials carry their number, limb and time span.
                        var trialRecord = new Trial(owner, trial.Id.Value)
                        {
                            Number = count,
                            Limb = trial.Limb.Value,
                            StartTime = trial.StartTime.Value,
                            EndTime = trial.EndTime.Value,

                            Info = trialEntityInfo,
                            DataState = AvailableDataState,
                        };

                        // Result values are converted only with the Data flag, which sync never
                        // sets.
                        if ((flags & ConvEntityFlags.Data) == ConvEntityFlags.Data) // NOTE: Only convert trial data when flagged
                        {
                            if (trial.Results != null)
                            {
                                var container = new EvaluationResultContainer(jump.Metadata, jump.JumpType, trialRecord.Limb, trialRecord.Id);
                                foreach (var r in trial.Results)
                                {
                                    container.AddResult(new EvaluationResult((Result)r.ResultId, r.Limb, r.Value.GetValueOrDefault(Double.NaN), r.Time, r.Repeat));
                                }
                                trialRecord.ResultContainer = container;
                            }
                        }

                        var action = new ClientActionResult(trialId, UpdateType.Updated, trialRecord, tag, output.LastModified, output.Created, null, null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, false);
                        results.Add(action);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Resolves a conflict on add by fetching the test under the same id. It counts as the
        /// earlier add only if the recording id matches. Otherwise, or on any error, it logs and
        /// returns null so the caller rethrows.
        /// </summary>
        private async Task<Dto.Test> _attemptAddConflictRecoveryAsync(TestAdd testAddDto, IApiRequestContext requestContext)
        {
            if (testAddDto == null)
                return null;

            try
            {
                // The id is always set by _addTest before the call that can conflict.
                var existing = await Context.GetTest(testAddDto.Id!.Value, requestContext);

                // For example, an existing test on recording R1 when R2 was sent is a mismatch.
                if (existing.RecordingId == testAddDto.RecordingId)
                    return existing;

                Log.ForContext<BaseLorreTraApiService>().Warning("AddTest recovery failed for {TestId} - existing record mismatch", testAddDto.Id!.Value);
            }
            catch (Exception secondaryException)
            {
                Log.ForContext<BaseLorreTraApiService>().Warning(secondaryException, "AddTest recovery failed for {TestId} - {ExceptionMessage}", testAddDto.Id!.Value, secondaryException.InnermostMessage());
            }

            return null;
        }

        /// <summary>
        /// Turns a trial's result container into server DTOs. No container or no results gives
        /// null, so the trial goes without results.
        /// </summary>
        protected List<TrialResult> _extractTrialResults(Trial record)
        {
            if (record.ResultContainer?.Results == null)
                return null;

            var results = new List<TrialResult>();
            foreach (var r in record.ResultContainer.Results)
            {
                // Times are rounded to 6 decimals, so 1.23456789 becomes 1.234568. A missing
                // repeat becomes 0.
                results.Add(new TrialResult
                {
                    ResultId = r.ResultId,
                    Limb = r.ResultLimb,
                    Time = Math.Round(r.ResultTime, 6),
                    Repeat = r.ResultRepeat.GetValueOrDefault(),
                    Value = r.ResultValue,
                });
            }

            return results;
        }

        /// <summary>
        /// A jump with no trials gives null rather than an empty list, so the DTO's Trials stays
        /// null.
        /// </summary>
        protected List<Dto.Trial> _extractTrials(Jump record, bool add, ISyncMap sync)
        {
            if (record.Trials.Count == 0)
                return null;

            var trialDtos = new List<Dto.Trial>();
            foreach (var trial in record.Trials)
            {
                // Id rule: on add, no trial carries an id. On update with no sync map, every trial
                // keeps its id. With a map, trials the map reports as new go without an id, so the
                // server creates them.
                trialDtos.Add(new Dto.Trial
                {
                    Id = !add && (sync == null || !sync.GetNew(trial.EntityId)) ? (Guid?)trial.Id : null,
                    Limb = trial.Limb,
                    StartTime = trial.StartTime,
                    EndTime = trial.EndTime,

                    Results = _extractTrialResults(trial),
                });
            };

            return trialDtos;
        }
        // END SERVICE BUILDERS
        #endregion /* Test serialisation */

        public TraceSource Trace => ApiState.Trace;
        /// <summary>
        /// The single API context, created in the constructor, that every server call in this class
        /// and its nested requests goes through.
        /// </summary>
        protected LorreTraApiContext Context { get; }

        public IApiState ApiState => Context.ApiState;
        /// <summary>
        /// May be null. Tags then come only from the action's sync info, and otherwise null is
        /// sent.
        /// </summary>
        protected IETagService ETagService { get; }
        /// <summary>
        /// Required: the constructor throws without it, because create actions always consult it.
        /// </summary>
        protected IApiCreateIdStrategy ApiCreateIdStrategy { get; }

        protected IApiLocation Location => ApiState.Location;
        /// <summary>
        /// Reads false whenever the state or its config is missing.
        /// </summary>
        protected Boolean IsIgnoreDropped => ApiState?.Config?.IsIgnoreDropped ?? false;

        /// <summary>
        /// Falls back to a fixed marker when no location is set.
        /// </summary>
        private String UriName => Location?.DataUri ?? "<NO-LOCATION>";

        public BaseLorreTraApiService(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner, IETagService etagService, IApiCreateIdStrategy apiCreateIdStrategy)
        {
            this.ETagService = etagService;
            // The ETag service may be null, but the create-id strategy may not.
            this.ApiCreateIdStrategy = apiCreateIdStrategy ?? throw new ArgumentNullException(nameof(apiCreateIdStrategy));

            // The context is built from the state, client factory and request runner, and is never
            // replaced.
            this.Context = new LorreTraApiContext(apiState, clientFactory, apiRequestRunner);
        }

        public void Initialise(EntitySourceType sourceType)
        {
            // Must run before any conversion, because the conv methods read AvailableDataState and
            // results carry SourceType.
            this.SourceType = sourceType;

            // Read-only if either the source type or the location says so.
            this.IsReadOnly = sourceType.IsReadOnly() || Location.IsReadOnly;
            AvailableDataState = sourceType.ToAvailableDataState();
        }

        public EntitySourceType SourceType { get; private set; }
        public Boolean IsReadOnly { get; private set; }

        /// <summary>
        /// Set only in Initialise and stamped onto every converted media, recording and test
        /// record.
        /// </summary>
        DataState AvailableDataState { get; set; }

        public override String ToString()
        {
            var name = Location?.ToString() ?? "BaseLorreTraApiService";
            // Example: a set source type, a location and read-only give "<type> - <location> -
            // ReadOnly". With no source type the prefix is dropped.
            return (SourceType == EntitySourceType.None ? "" : $"{SourceType.ToValueString()} - ") + name + (IsReadOnly ? " - ReadOnly" : "");
        }

        #region Methods

        /// <summary>
        /// The request objects only hold this service. Server calls happen when they execute.
        /// </summary>
        internal IApiRequest<EffectivePermissions> CreateGetPermissionsRequest() => new GetPermissionsRequest(this);
        /// <summary>
        /// true selects _Load and false selects _Update when the request runs.
        /// </summary>
        internal IApiRequest<ClientSyncResult> CreateGetSyncLoadRequest(ClientSyncInput input) => new SyncRequest(this, true, input);
        internal IApiRequest<ClientSyncResult> CreateGetSyncUpdateRequest(ClientSyncInput input) => new SyncRequest(this, false, input);

        internal IApiRequest<ClientActionResult> CreateActionRequest(ClientActionInput action, ClientTransferInput input = null, IDisposable start = null)
        {
            // Invalid input becomes an error request rather than an exception, so callers always
            // get a request object back.
            if (action == null)
                return new ApiErrorRequest<ClientActionResult>("Action", "Invalid action");

            if (input == null)
            {
                // Without a transfer input, one is built for this single action with this
                // service's source type.
                input = new ClientTransferInput(SourceType);
                input.Add(action);
            }

            // Each entity type maps to the request that wires its add/mod/del/conv methods into
            // _Action. Types not listed, such as trials, get an error request.
            return action.Entity switch
            {
                EntityType.AttributeType => new AttributeTypeActionRequest(this, new ActionRequestInput(action, input, start)),
                EntityType.AttributeValue => new AttributeValueActionRequest(this, new ActionRequestInput(action, input, start)),
                EntityType.Athlete => new AthleteActionRequest(this, new ActionRequestInput(action, input, start)),
                EntityType.AthleteMedia => new AthleteMediaActionRequest(this, new ActionRequestInput(action, input, start)),
                EntityType.Recording => new RecordingActionRequest(this, new ActionRequestInput(action, input, start)),
                EntityType.RecordingMedia => new RecordingMediaActionRequest(this, new ActionRequestInput(action, input, start)),
                EntityType.Test => new TestActionRequest(this, new ActionRequestInput(action, input, start)),
                _ => new ApiErrorRequest<ClientActionResult>("Action", "Unhandled record type"),
            };
        }

        internal IApiRequest<ClientActionResult> CreateGetRecordByIdRequest(EntityId recordId)
        {
            if (recordId == null)
                return new ApiErrorRequest<ClientActionResult>("Get Record", "Invalid record ID");

            // Same dispatch as actions, but for single-record lookups. Unlisted types get an error
            // request.
            return recordId.Entity switch
            {
                EntityType.AttributeType => new GetAttributeTypeByIdRequest(this, recordId.Id),
                EntityType.AttributeValue => new GetAttributeValueByIdRequest(this, recordId.Id),
                EntityType.Athlete => new GetAthleteByIdRequest(this, recordId.Id),
                EntityType.AthleteMedia => new GetAthleteMediaByIdRequest(this, recordId.Id),
                EntityType.Recording => new GetRecordingByIdRequest(this, recordId.Id),
                EntityType.RecordingMedia => new GetRecordingMediaByIdRequest(this, recordId.Id),
                EntityType.Test => new GetTestByIdRequest(this, recordId.Id),
                _ => new ApiErrorRequest<ClientActionResult>("Get Record", "Unhandled record type"),
            };
        }

        internal IApiRequest<byte[]> CreateGetAthleteMediaDataByIdRequest(Guid athleteMediaId) => new GetAthleteMediaDataByIdRequest(this, athleteMediaId);
        internal IApiRequest<RecordingFile> CreateGetRecordingDataByIdRequest(Guid recordingId) => new GetRecordingDataByIdRequest(this, recordingId);
        internal IApiRequest<ClientJump> CreateGetTestDataByIdRequest(Guid testId) => new GetTestDataByIdRequest(this, testId);

        internal IApiRequest<ClientTransferResult> CreateGetAttributeTypesByScopeRequest(AttributeScope scope) => new GetAttributeTypesByScopeRequest(this, scope);
        internal IApiRequest<ClientTransferResult> CreateGetAttributeValuesByAttributeTypeIdRequest(Guid attributeTypeId) => new GetAttributeValuesByAttributeTypeIdRequest(this, attributeTypeId);
        internal IApiRequest<ClientTransferResult> CreateGetAthletesRequest() => new GetAthletesRequest(this);
        internal IApiRequest<ClientTransferResult> CreateGetAthleteMediaByAthleteIdRequest(Guid athleteId) => new GetAthleteMediaByAthleteIdRequest(this, athleteId);
        internal IApiRequest<ClientTransferResult> CreateGetRecordingsByAthleteIdRequest(Guid athleteId) => new GetRecordingsByAthleteIdRequest(this, athleteId);
        internal IApiRequest<ClientTransferResult> CreateGetTestsByRecordingIdRequest(Guid recordingId) => new GetTestsByRecordingIdRequest(this, recordingId);
        internal IApiRequest<ClientTransferResult> CreateGetTestsByAthleteIdRequest(Guid athleteId) => new GetTestsByAthleteIdRequest(this, athleteId);
        internal IApiRequest<ClientTransferResult> CreateGetRecordingMediasByRecordingIdRequest(Guid recordingId) => new GetRecordingMediasByRecordingIdRequest(this, recordingId);
        internal IApiRequest<ClientActionResult> CreateUploadRefreshRecordingMediaRequest(Guid mediaId, string uploadUrl) => new UploadRefreshRecordingMediaRequest(this, mediaId, uploadUrl);
        internal IApiRequest<ClientActionResult> CreateUploadCompleteRecordingMediaRequest(Guid mediaId, long contentLength, Double? duration) => new UploadCompleteRecordingMediaRequest(this, mediaId, contentLength, duration);

        #endregion

        #region Update Transfer and Action methods

        /// <summary>
        /// Fetches the core sync response. It returns the tokens, the response, and whether this
        /// was a full sync from stamp 0. Errors are reported on its own progress snapshot and
        /// returned inside the result, not thrown.
        /// </summary>
        private async Task<ClientResult<Tuple<TokenHolder, SyncResponseCore, bool>>> _LoadCore(IApiRequestContext requestContext, IProgressUpdater updater, ClientSyncInput input)
        {
            var icoretoken = input.Tokens?.CoreStored;
            // The holder starts with the input core token, so a failed fetch still returns the old
            // position.
            var rtokens = new TokenHolder(icoretoken);

            // Skipped unless the requested entities include all core data types. An empty success
            // result then carries no response.
            if (!input.Entities.MatchAll(EntityTypeFlags.CoreData))
                return new ClientResult<Tuple<TokenHolder, SyncResponseCore, bool>>(new Tuple<TokenHolder, SyncResponseCore, bool>(rtokens, null, false));

            var istokenrequest = input.IsTokenRequest;
            var datatype = ((input.IsSyncOrTokenRequest ? (input.IsPermission ? $"permission change " : $"initial ") : "") + (istokenrequest ? "core position token" : (input.Type == ClientSyncInputType.All) ? "all core data" : "core data"));
            var things = input.Things;

            // The snapshot is disposed on every return path.
            using var spin = updater?.Snapshot();
            try
            {
                spin?.Count($"Loading {datatype}{things}", 1);

                // Null athlete ids in the input are dropped. A missing token means stamp 0.
                var request = new SyncRequestCore
                {
                    AthleteIds = input.AthleteIds?.Where(id => id != null).Select(id => id.Id).ToList(),

                    LastSyncStamp = icoretoken?.ULongValue ?? 0,
                };

                // Stamp 0 asks for everything. _ConvertSync treats permissions from such a
                // response as absolute.
                var isfullsync = (request.LastSyncStamp == 0);

                var ccore = await Context.LoadCore(request, requestContext).ConfigureAwait(false);
                var sync = ccore;
                if (sync == null)
                    throw new ApiTraceException($"No {datatype}{things} response received");

                // The server's new stamp is added to the holder, becoming the next starting
                // position.
                rtokens.AddToken(Token.FromULong("CoreStored", sync.SyncStamp));

                spin?.Sync();
                return new ClientResult<Tuple<TokenHolder, SyncResponseCore, bool>>(new Tuple<TokenHolder, SyncResponseCore, bool>(rtokens, sync, isfullsync));
            }
            catch (Exception ex)
            {
                // A dropped connection on input that expects drops is closed quietly. Anything
                // else is reported as a load failure.
                if (input.IsDropped && ex.ContainsIsDropped())
                    spin?.Sync();
                else
                    spin?.Exception($"Web service {datatype}{things} load failed", ex);

                // The returned result carries the exception plus the tokens, with no response.
                return new ClientResult<Tuple<TokenHolder, SyncResponseCore, bool>>(ex, new Tuple<TokenHolder, SyncResponseCore, bool>(rtokens, null, false));
            }
        }

        /// <summary>
        /// Test counterpart of _LoadCore: the same token, skip and error handling, on the test data
        /// stamp.
        /// </summary>
        private async Task<ClientResult<Tuple<TokenHolder, SyncResponseTests>>> _LoadTests(IApiRequestContext requestContext, IProgressUpdater updater, ClientSyncInput input)
        {
            var itestoken = input.Tokens?.TestsStored;
            var rtokens = new TokenHolder(itestoken);

            // Skipped unless all test data types are requested.
            if (!input.Entities.MatchAll(EntityTypeFlags.TestData))
                return new ClientResult<Tuple<TokenHolder, SyncResponseTests>>(new Tuple<TokenHolder, SyncResponseTests>(rtokens, null));

            var istokenrequest = input.IsTokenRequest;
            var datatype = ((input.IsSyncOrTokenRequest ? (input.IsPermission ? $"permission change " : $"initial ") : "") + (istokenrequest ? "test position token" : (input.Type == ClientSyncInputType.All) ? "all test data" : "test data"));
            var things = input.Things;

            using var spin = updater?.Snapshot();
            try
            {
                spin?.Count($"Loading {datatype}{things}", 1);

                // Trials are always included in tests here. A token request asks only for data
                // recorded after now, which yields a position without payload.
                var request = new SyncRequestTests
                {
                    AthleteIds = input.AthleteIds?.Where(id => id != null).Select(id => id.Id).ToList(),
                    RecordedAfter = istokenrequest ? DateTime.UtcNow : (DateTime?)null, // NOTE: To fetch tokens only need to get from the current time at the server

                    LastSyncStamp = itestoken?.ULongValue ?? 0,
                    IncludeInTests = TestInclude.Trials,
                };

                var ctests = await Context.LoadTests(request, requestContext).ConfigureAwait(false);
                var sync = ctests;
                if (sync == null)
                    throw new ApiTraceException($"No {datatype}{things} response received");

                // The new test stamp is recorded for the next sync.
                rtokens.AddToken(Token.FromULong("TestsStored", sync.SyncStamp));

                spin?.Sync();
                return new ClientResult<Tuple<TokenHolder, SyncResponseTests>>(new Tuple<TokenHolder, SyncResponseTests>(rtokens, sync));
            }
            catch (Exception ex)
            {
                // Dropped connections are quiet only when the input expects them.
                if (input.IsDropped && ex.ContainsIsDropped())
                    spin?.Sync();
                else
                    spin?.Exception($"Web service {datatype}{things} load failed", ex);

                return new ClientResult<Tuple<TokenHolder, SyncResponseTests>>(ex, new Tuple<TokenHolder, SyncResponseTests>(rtokens, null));
            }
        }

        /// <summary>
        /// Runs an initial or token load: core first, then tests, then conversion. Every failure
        /// path returns a ClientSyncResult carrying the error and whatever tokens were collected,
        /// never an exception.
        /// </summary>
        protected async Task<ClientSyncResult> _Load(IProgressUpdater updater, ClientSyncInput input, ICancel cancel)
        {
            var itokens = input?.Tokens;
            // Starts from the input tokens, so a failure keeps the previous positions.
            var rtokens = new TokenHolder(itokens?.CoreStored, itokens?.TestsStored);

            ClientSyncResult result = null;

            var isSyncOrTokenRequest = input?.IsSyncOrTokenRequest == true;

            var datatype = ((isSyncOrTokenRequest ? (input.IsPermission ? $"permission change " : $"initial ") : "") + (input?.Entities.DataName("data") ?? "data"));
            var things = input?.Things ?? "";
            var itokeninfo = (itokens == null) || itokens.IsEmpty ? null : itokens.ToString();
            var tokeninfo = (itokeninfo == null) ? (isSyncOrTokenRequest ? (input.IsTokenRequest ? " - TOKENS" : " - ALL") : "") : $" - {itokeninfo}";

            // logged marks the sub-loader as having already reported the error, so the catch does
            // not report it again.
            var logged = false;
            try
            {
                if (input == null)
                    throw new ApiTraceException("Invalid input");

                updater?.Count($"Loading {datatype}{things}{tokeninfo}", 1);

                // Sync requests are never retried but still honour cancellation.
                var requestContext = ApiRequestContext.NoRetryCancel(cancel);

                var coreResult = await _LoadCore(requestContext, updater, input).ConfigureAwait(false);
                // Tokens are merged before the error check, so a failed core load keeps its token.
                rtokens.AddTokens(coreResult.Value.Item1);

                // A core failure stops here, before tests are requested.
                logged = true;
                coreResult.ThrowIfError();
                logged = false;

                var testResult = await _LoadTests(requestContext, updater, input).ConfigureAwait(false);
                rtokens.AddTokens(testResult.Value.Item1);

                // Conversion runs before the test error check, so core results survive a test
                // failure and are returned with the error attached.
                result = _ConvertSync(updater, input, coreResult.Value.Item2, coreResult.Value.Item3, testResult.Value.Item2, true, rtokens);

                logged = true;
                testResult.ThrowIfError();
                logged = false;

                updater?.Sync();

                result.Tokens = rtokens;
                return result;
            }
            catch (Exception ex)
            {
                // Errors not already reported, and not expected drops, are reported once.
                // Otherwise the updater is just synced.
                if (!logged && (!(input?.IsDropped == true) || !ex.ContainsIsDropped()))
                    updater?.Exception($"Web service {datatype}{things} load failed{tokeninfo}", ex);
                else
                    updater?.Sync();

                // Before conversion there is no result yet, so an empty one carries the tokens and
                // error.
                if (result == null)
                    return new ClientSyncResult(SourceType) { Tokens = rtokens, Result = new ClientResult(ex) };

                // After conversion, the converted entries are kept and only the status is
                // replaced.
                result.Result = new ClientResult(ex);
                result.Tokens = rtokens;
                return result;
            }
        }

        /// <summary>
        /// Same as _LoadCore without the initial progress count. Messages read "update" and never
        /// "initial".
        /// </summary>
        private async Task<ClientResult<Tuple<TokenHolder, SyncResponseCore, bool>>> _UpdateCore(IApiRequestContext requestContext, IProgressUpdater updater, ClientSyncInput input)
        {
            var icoretoken = input.Tokens?.CoreStored;
            var rtokens = new TokenHolder(icoretoken);

            if (!input.Entities.MatchAll(EntityTypeFlags.CoreData))
                return new ClientResult<Tuple<TokenHolder, SyncResponseCore, bool>>(new Tuple<TokenHolder, SyncResponseCore, bool>(rtokens, null, false));

            var istokenrequest = input.IsTokenRequest;
            // Update labels never carry the "initial" prefix.
            var datatype = ((input.IsPermission ? $"permission change " : "") + (istokenrequest ? "core position token" : (input.Type == ClientSyncInputType.All) ? "all core data" : "core data"));
            var things = input.Things;

            using var spin = updater?.Snapshot();
            try
            {
                var request = new SyncRequestCore
                {
                    AthleteIds = input.AthleteIds?.Where(id => id != null).Select(id => id.Id).ToList(),

                    LastSyncStamp = icoretoken?.ULongValue ?? 0,
                };

                // Even an update with no stored token becomes a full sync, and permissions are
                // then absolute.
                var isfullsync = (request.LastSyncStamp == 0);

                var ccore = await Context.LoadCore(request, requestContext).ConfigureAwait(false);
                var sync = ccore;
                if (sync == null)
                    throw new ApiTraceException($"No {datatype}{things} response received");

                // The new core stamp becomes the next starting position.
                rtokens.AddToken(Token.FromULong("CoreStored", sync.SyncStamp));

                spin?.Sync();
                return new ClientResult<Tuple<TokenHolder, SyncResponseCore, bool>>(new Tuple<TokenHolder, SyncResponseCore, bool>(rtokens, sync, isfullsync));
            }
            catch (Exception ex)
            {
                if (input.IsDropped && ex.ContainsIsDropped())
                    spin?.Sync();
                else
                    spin?.Exception($"Web service {datatype}{things} update failed", ex);

                return new ClientResult<Tuple<TokenHolder, SyncResponseCore, bool>>(ex, new Tuple<TokenHolder, SyncResponseCore, bool>(rtokens, null, false));
            }
        }

        /// <summary>
        /// Test counterpart of _UpdateCore, with the same token and error handling.
        /// </summary>
        private async Task<ClientResult<Tuple<TokenHolder, SyncResponseTests>>> _UpdateTests(IApiRequestContext requestContext, IProgressUpdater updater, ClientSyncInput input)
        {
            var itestoken = input.Tokens?.TestsStored;
            var rtokens = new TokenHolder(itestoken);

            if (!input.Entities.MatchAll(EntityTypeFlags.TestData))
                return new ClientResult<Tuple<TokenHolder, SyncResponseTests>>(new Tuple<TokenHolder, SyncResponseTests>(rtokens, null));

            var istokenrequest = input.IsTokenRequest;
            var datatype = ((input.IsPermission ? $"permission change " : "") + (istokenrequest ? "test position token" : (input.Type == ClientSyncInputType.All) ? "all test data" : "test data"));
            var things = input.Things;

            using var spin = updater?.Snapshot();
            try
            {
                // Trials are always requested. A token request limits data to items recorded after
                // now.
                var request = new SyncRequestTests
                {
                    AthleteIds = input.AthleteIds?.Where(id => id != null).Select(id => id.Id).ToList(),
                    RecordedAfter = istokenrequest ? DateTime.UtcNow : (DateTime?)null, // NOTE: To fetch tokens only need to get from the current time at the server

                    LastSyncStamp = itestoken?.ULongValue ?? 0,
                    IncludeInTests = TestInclude.Trials,
                };

                var ctests = await Context.LoadTests(request, requestContext).ConfigureAwait(false);
                var sync = ctests;
                if (sync == null)
                    throw new ApiTraceException($"No {datatype}{things} response received");

                // The new test stamp becomes the next starting position.
                rtokens.AddToken(Token.FromULong("TestsStored", sync.SyncStamp));

                spin?.Sync();
                return new ClientResult<Tuple<TokenHolder, SyncResponseTests>>(new Tuple<TokenHolder, SyncResponseTests>(rtokens, sync));
            }
            catch (Exception ex)
            {
                if (input.IsDropped && ex.ContainsIsDropped())
                    spin?.Sync();
                else
                    spin?.Exception($"Web service {datatype}{things} update failed", ex);

                return new ClientResult<Tuple<TokenHolder, SyncResponseTests>>(ex, new Tuple<TokenHolder, SyncResponseTests>(rtokens, null));
            }
        }

        /// <summary>
        /// Runs an incremental sync. It checks login first, then core, then tests, then converts.
        /// Failures come back inside the ClientSyncResult with the collected tokens.
        /// </summary>
        protected async Task<ClientSyncResult> _Update(IProgressUpdater updater, ClientSyncInput input, ICancel cancel)
        {
            var itokens = input?.Tokens;
            // Starts from the input tokens so that failures preserve them.
            var rtokens = new TokenHolder(itokens?.CoreStored, itokens?.TestsStored);

            ClientSyncResult result = null;

            var logged = false;
            try
            {
                if (input == null)
                    throw new ApiTraceException("Invalid input");

                // NOTE: Only login is required because sync is granular and might use either core or test
                await Context.CheckLoginAsync(true, cancel).ConfigureAwait(false);

                // No retries, but the caller's cancel is honoured.
                var requestContext = ApiRequestContext.NoRetryCancel(cancel);

                var coreResult = await _UpdateCore(requestContext, updater, input).ConfigureAwait(false);
                // Tokens are merged before the error check, as in _Load.
                rtokens.AddTokens(coreResult.Value.Item1);

                logged = true;
                coreResult.ThrowIfError();
                logged = false;

                var testResult = await _UpdateTests(requestContext, updater, input).ConfigureAwait(false);
                rtokens.AddTokens(testResult.Value.Item1);

                // Conversion happens before the test error check, so core entries survive a test
                // failure.
                result = _ConvertSync(updater, input, coreResult.Value.Item2, coreResult.Value.Item3, testResult.Value.Item2, false, rtokens);

                logged = true;
                testResult.ThrowIfError();
                logged = false;

                updater?.Sync();

                result.Tokens = rtokens;
                return result;
            }
            catch (Exception ex)
            {
                // NOTE: Dropped connection are not treated as exceptions but still throw them as the sync will probably fail
                if (logged || (input?.IsDropped is true && ex.ContainsIsDropped()))
                    updater?.Sync();
                else
                {
                    // Message text is built only here, for errors the sub-steps did not report,
                    // for example a failed login check.
                    var isSyncOrTokenRequest = input?.IsSyncOrTokenRequest == true;

                    var datatype = input?.Entities.DataName("data") ?? "data";
                    var things = input?.Things ?? "";
                    var itokeninfo = (itokens == null) || itokens.IsEmpty ? null : itokens.ToString();
                    var tokeninfo = (itokeninfo == null) ? (isSyncOrTokenRequest ? (input.IsTokenRequest ? " - TOKENS" : " - ALL") : "") : $" - {itokeninfo}";

                    updater?.Exception($"Web service {datatype}{things} update failed{tokeninfo}", ex);
                }

                // Before conversion, an empty result carries the tokens and error.
                if (result == null)
                    return new ClientSyncResult(SourceType) { Tokens = rtokens, Result = new ClientResult(ex) };

                result.Result = new ClientResult(ex);
                result.Tokens = rtokens;
                return result;
            }
        }

        /// <summary>
        /// Applies the caller's Translate delegate to the source record. Without a delegate the
        /// record passes through unchanged. The translated value must still be a T, or the action
        /// fails.
        /// </summary>
        private ClientResult<T> _ActionTranslate<T>(ClientActionInput action, T srcRecord, ClientTransferInputDelegates delegates, ICancel cancel)
            where T : class, IEntity
        {
            if (srcRecord == null)
                throw new ApiTraceException("Invalid source record");

            var translateOp = delegates?.Translate;
            if (translateOp == null)
                return new ClientResult<T>(srcRecord);

            // The delegate receives the update type, id, record, sync info and context of the
            // action.
            var translateResult = translateOp(cancel, action.Update, action.Id, srcRecord, action.Sync, action.Context);
            if (translateResult.IsError)
                throw new ApiTraceException(translateResult.IsMessage ? $"Translation failed - {translateResult.Message}" : "Translation failed", translateResult.Exception);

            if (!(translateResult.Value is T newRecord))
                throw new ApiTraceException("Translation failed");

            // Derived keeps the translation's status and messages while swapping in the typed
            // record.
            return translateResult.Derived(newRecord);
        }

        /// <summary>
        /// Generic create/update/delete pipeline used by every action request. It optionally loads
        /// missing data, translates the record, chooses an id for creates or a tag for updates,
        /// calls the type's delegate, then converts and validates the server DTO. The action result
        /// carries the final update type and the load or translation status.
        /// </summary>
        protected async Task<ClientResult<ClientActionResult>> _Action<T, TRES, TDTO>(IApiRequestContext requestContext, ClientActionInput action, ClientTransferInput input, ClientTransferInputDelegates delegates, IProgressUpdater updater, ICancel cancel, IDisposable start,
            Func<Guid, T, EntityPart, IApiRequestContext, Task<TDTO>> add, Func<Guid, Tag, T, EntityPart, ISync, IApiRequestContext, Task<TDTO>> mod, Func<Guid, Tag, EntityId, IApiRequestContext, Task> del, Func<TDTO, ConvEntityFlags, TRES> conv, Boolean loadData)
            where T : class, IEntity
            where TRES : class, IEntity
            where TDTO : class, IDto
        {
            // Removals skip loading and translation. The record is used only to find its owner and
            // to build a tag.
            if (action.IsRemoved)
            {
                var ownerId = action.Value?.Owner?.EntityId;
                // The owner id may be mapped to the server's id space before deletion, which
                // athlete media needs.
                if ((ownerId != null) && (delegates?.TranslateId != null))
                    ownerId = delegates.TranslateId(ownerId, new ClientTranslateOwner(action.Context));

                // Tag source: sync info first, then the ETag service built from the record,
                // otherwise null.
                var dtag = action.Sync?.Tag ?? (ETagService == null ? null : await ETagService.BuildETagAsync(action.Value).ConfigureAwait(false));
                await del(action.Id, dtag, ownerId, requestContext).ConfigureAwait(false);

                // The removal result has no record or tag, only the id and the Removed update.
                var rraction = new ClientActionResult(action.EntityId, UpdateType.Removed, null, null, null, null, null, null, EntityPart.Members | EntityPart.Embedded | EntityPart.Data, false, null, action.Context);
                return new ClientResult<ClientActionResult>(rraction);
            }

            // Only Created, Updated and Modified proceed. Any other update type throws.
            var create = (action.Update == UpdateType.Created);
            if (!create && (action.Update != UpdateType.Updated) && (action.Update != UpdateType.Modified))
                throw new ApiTraceException($"{action.Update.ToValueString("Input")} action is not supported");

            // SPECIAL: We are using either NOTHING as the input or minimal sync info (with LEGACY ID mapping) as an update so get full updates from database
            if (!(action.Value is T srcRecord))
                throw new ApiTraceException("Invalid source record");

            var loadableSrcRecord = srcRecord as ILoadableEntity;
            ClientResult loadresult = null;

            // Data is loaded only for types whose request passes loadData = true (athlete media,
            // recordings, tests), only when the record is not yet loaded, and only when the action
            // asks for embedded parts or data.
            if (loadData && (loadableSrcRecord != null) && !loadableSrcRecord.IsLoaded() && (
                    action.Part.HasFlag(EntityPart.Embedded) ||
                    action.Part.HasFlag(EntityPart.Data)))
            {
                if (delegates?.LoadData == null)
                    throw new ApiTraceException($"Unable to source {action.Entity.ToValueString()} data");

                ILoadableEntity loadableResultRecord = loadableSrcRecord;
                bool loadableResultFull = false;

                // The loader receives the cancel, the action, the record and the start handle. A
                // null task throws.
                var loadDataTask = delegates.LoadData(cancel, action, loadableSrcRecord, start);
                if (loadDataTask == null)
                    throw new ApiTraceException($"Null {action.Entity.ToValueString()} data loader task");

                var loadDataResult = await loadDataTask.ConfigureAwait(false);
                // Load errors throw when errors are not tolerated, when the connection dropped and
                // drops are not ignored, or when the load was cancelled. Otherwise they are kept
                // for the final status.
                if ((delegates.DataErrorAction == ClientTransferErrorAction.Error) || ((loadDataResult is not null) && (
                        (!IsIgnoreDropped && loadDataResult.IsDropped) ||
                        loadDataResult.IsCancelled)))
                    loadDataResult?.ThrowIfError();

                T dataRecord = null;
                if (loadDataResult != null)
                {
                    // Item2 marks a full load, which counts only if a record of type T actually
                    // came back.
                    dataRecord = loadDataResult.Value.Item1 as T;
                    loadableResultFull = (dataRecord != null) && loadDataResult.Value.Item2;
                }

                // With Ignore, a failed load keeps the original record. In every other case the
                // loaded record, possibly null, replaces it.
                if ((dataRecord != null) || (delegates.DataErrorAction != ClientTransferErrorAction.Ignore))
                    loadableResultRecord = dataRecord as ILoadableEntity;

                if (loadableResultRecord == null)
                    throw new ApiException($"Unable to load {action.Entity.ToValueString()} record");

                // An unloaded result is fatal only under the Error action. Otherwise the action
                // continues without data.
                if (!loadableResultRecord.IsLoaded() && (delegates.DataErrorAction == ClientTransferErrorAction.Error))
                    throw new ApiException($"Unable to load {action.Entity.ToValueString()} data");

                // The loaded data is merged into a copy rather than into the record held by the
                // action.
                if (loadableResultRecord.IsLoaded())
                {
                    srcRecord = srcRecord.CopyEntity(EntityPart.Members | EntityPart.Embedded | EntityPart.Data) as T;
                    loadableSrcRecord = srcRecord as ILoadableEntity;

                    if (loadableSrcRecord == null)
                        throw new ApiException($"Unable to copy source {action.Entity.ToValueString()} record for merging data");

                    if (!loadableSrcRecord.MergeLoad(loadableResultRecord, true) && (delegates.DataErrorAction == ClientTransferErrorAction.Error))
                        throw new ApiException($"Unable to merge loaded {action.Entity.ToValueString()} data");

                    // Members and embedded parts, including tags, are taken from the loaded record
                    // only after a full load.
                    if (loadableResultFull) // Only update tags in the source if the data must be applied to the server                               
                        loadableSrcRecord.CopyFromEntity(loadableResultRecord, EntityPart.Members | EntityPart.Embedded);
                }

                // A non-OK load, such as a warning, is kept and reported on the final result.
                if ((loadDataResult != null) && !loadDataResult.IsOk)
                    loadresult = loadDataResult.Derived();
            }

            // Translation sees the merged copy when data was loaded.
            var translateresult = this._ActionTranslate<T>(action, srcRecord, delegates, cancel);
            var newRecord = translateresult.Value;

            Tag etag = null;

            TDTO output;
            if (create)
            {
                EntityId createId;
                // Some entity types need an id fixed before creation, taken from sync info,
                // fetched from the server, or derived for media.
                if (this.ApiCreateIdStrategy.IsFetchIdRequired(action.Entity))
                {
                    // SPECIAL: Create with precalculated ID - used for athlete media which requires a parent athlete ID (temporary until these is multiple media allowed)
                    createId = action.Sync?.EntityId;
                    if (createId == null)
                    {
                        EntityId fetchId = null;
                        // For athlete photos the create id is the athlete's id, because the server
                        // keys the photo by its athlete. Other media use the record's own id or a
                        // new one.
                        if (action.Entity.IsMedia())
                        {
                            // NOTE: No fetch for non-photo athlete media - these are unsupported
                            if (action.Entity == EntityType.AthleteMedia)
                                if (newRecord is AthleteMedia amedia) // SPECIAL: Only get fetched Id for photo athlete media - this is unsupported and will fail
                                    if (amedia.IsPhoto) 
                                        fetchId = EntityId.FromValue(action.Entity, amedia.AthleteId);

                            // Fallback order: the photo's athlete id, then the record's id, then a
                            // fresh id.
                            fetchId ??= newRecord?.EntityId ?? EntityId.NewId(action.Entity);
                        }
                        else
                        {
                            // NOTE: Must fetch required before delegates as the delegates might expect the ID to be set (e.g. uploading media requires media and recording IDs to be set)
                            var fetchIdResult = await this.ApiCreateIdStrategy.FetchIdAsync(action.Entity, this.Context, requestContext, updater).ConfigureAwait(false);
                            // A failed or empty fetch stops the create before PreCreate runs.
                            fetchIdResult.ThrowIfErrorOrNoValue();

                            fetchId = fetchIdResult.Value;
                        }

                        // PreCreate runs with the chosen id, so dependent work such as uploads can
                        // use it. Its error aborts the create.
                        var preCreateTask = delegates?.PreCreate?.Invoke(cancel, action, fetchId, start);
                        if (preCreateTask != null)
                        {
                            var preCreateResult = await preCreateTask.ConfigureAwait(false);
                            preCreateResult?.ThrowIfError();
                        }

                        // If no id was fetched, the strategy generates one from the record's id.
                        createId = fetchId ?? this.ApiCreateIdStrategy.GenerateId(action.Entity, newRecord?.EntityId);
                    }
                }
                else
                    createId = this.ApiCreateIdStrategy.GenerateId(action.Entity, newRecord?.EntityId);

                // A null create id falls back to a random Guid.
                output = await add(createId?.Id ?? Guid.NewGuid(), newRecord, action.Part, requestContext).ConfigureAwait(false);
            }
            else
            {
                // Updates send the sync tag or one built from the translated record.
                etag = action.Sync?.Tag ?? (ETagService == null ? null : await ETagService.BuildETagAsync(newRecord).ConfigureAwait(false));
                output = await mod(action.Id, etag, newRecord, action.Part, action.Sync, requestContext).ConfigureAwait(false);
            }

            // Every DTO must come back with a non-empty id and a parseable tag, or the action
            // fails after the server call.
            if (output == null) throw new ApiTraceException("Invalid output");
            if (!output.Id.HasValue || (output.Id.Value == Guid.Empty)) throw new ApiTraceException("Invalid output Id");

            var rtag = Tag.FromString(output.ETag);
            if (rtag == null) throw new ApiTraceException("Invalid output tag");

            // The returned DTO is always converted with the Embedded flag, so test results include
            // their trials.
            var rvalue = conv(output, ConvEntityFlags.Embedded);

            // An update whose returned tag equals the tag sent is reported as Existed, meaning
            // nothing changed on the server. Otherwise it is Updated. Creates are always Created.
            var rupdate = create ? UpdateType.Created :
                (etag == rtag) ? UpdateType.Existed :
                UpdateType.Updated;

            var legacyId = EntityId.FromValue(action.Entity, output.LegacyId);

            // The conversion's own Info is replaced, so the update type reflects this action
            // rather than Load or Updated.
            rvalue.Info = new EntityInfo(rupdate, rtag, null, output.Created, output.LastModified, legacyId);

            // HACK: Copy full results from passed record even when not loaded by the server to save writing over this object in application
            if (!create && input.IsReturnData && (rvalue != null) && (newRecord != null) && newRecord.IsLoaded() && !rvalue.IsLoaded())
                (rvalue as ILoadableEntity)?.MergeLoad(newRecord as ILoadableEntity, true); // NOTE: For local datasource nothing could be loaded

            // A translation error takes precedence. Otherwise a load warning, if any, becomes the
            // embedded status.
            ClientResult result = translateresult.IsOk && (loadresult != null) ? loadresult : translateresult;

            var raction = new ClientActionResult(rvalue.EntityId, rupdate, rvalue, rtag, output.LastModified, output.Created, legacyId, null, action.Part, false, result.Derived(), action.Context);
            // The outer result likewise prefers the translation status, then the load status.
            var rresult = translateresult.Derived(raction);
            if (rresult.IsOk && (loadresult != null))
                rresult = loadresult.Derived(raction);

            return rresult;
        }

        #endregion /* Update Transfer and Action methods */

        #region Action requests

        internal class AttributeTypeActionRequest : ActionRequest
        {
            public AttributeTypeActionRequest(BaseLorreTraApiService apiService, ActionRequestInput input) : base(apiService, input)
            {
            }

            protected override async Task<ClientResult<ClientActionResult>> ActionAsync()
            {
                // Attribute types are plain records, so no data loading is requested.
                return await ApiService._Action<AttributeType, AttributeType, Dto.AttributeType>(RequestContext, Input?.Action, Input?.Input, Input?.Input?.Delegates, Updater, RequestContext?.Cancel, Input?.Start,
                    ApiService._addAttributeType, ApiService._modAttributeType, ApiService._delAttributeType, ApiService._convAttributeType, false).ConfigureAwait(false);
            }
        }

        internal class AttributeValueActionRequest : ActionRequest
        {
            public AttributeValueActionRequest(BaseLorreTraApiService apiService, ActionRequestInput input) : base(apiService, input)
            {
            }

            protected override async Task<ClientResult<ClientActionResult>> ActionAsync()
            {
                // Attribute values need no data loading.
                return await ApiService._Action<AttributeValue, AttributeValue, Dto.AttributeValue>(RequestContext, Input?.Action, Input?.Input, Input?.Input?.Delegates, Updater, RequestContext?.Cancel, Input?.Start,
                    ApiService._addAttributeValue, ApiService._modAttributeValue, ApiService._delAttributeValue, ApiService._convAttributeValue, false).ConfigureAwait(false);
            }
        }

        internal class AthleteActionRequest : ActionRequest
        {
            public AthleteActionRequest(BaseLorreTraApiService apiService, ActionRequestInput input) : base(apiService, input)
            {
            }

            protected override async Task<ClientResult<ClientActionResult>> ActionAsync()
            {
                // Athletes convert into ClientAthlete, so the result type differs from the input
                // type.
                return await ApiService._Action<Athlete, ClientAthlete, Dto.Athlete>(RequestContext, Input?.Action, Input?.Input, Input?.Input?.Delegates, Updater, RequestContext?.Cancel, Input?.Start,
                    ApiService._addAthlete, ApiService._modAthlete, ApiService._delAthlete, ApiService._convAthlete, false).ConfigureAwait(false);
            }
        }

        internal class AthleteMediaActionRequest : ActionRequest
        {
            public AthleteMediaActionRequest(BaseLorreTraApiService apiService, ActionRequestInput input) : base(apiService, input)
            {
            }

            protected override async Task<ClientResult<ClientActionResult>> ActionAsync()
            {
                // Loading is on, so unloaded photo content is fetched before the add sends it.
                return await ApiService._Action<AthleteMedia, AthleteMedia, Dto.AthleteMedia>(RequestContext, Input?.Action, Input?.Input, Input?.Input?.Delegates, Updater, RequestContext?.Cancel, Input?.Start,
                    ApiService._addAthleteMedia, ApiService._modAthleteMedia, ApiService._delAthleteMedia, ApiService._convAthleteMedia, true).ConfigureAwait(false);
            }
        }

        internal class RecordingActionRequest : ActionRequest
        {
            public RecordingActionRequest(BaseLorreTraApiService apiService, ActionRequestInput input) : base(apiService, input)
            {
            }

            protected override async Task<ClientResult<ClientActionResult>> ActionAsync()
            {
                // Loading is on, so an unloaded recording gets its file before the add attaches
                // it.
                return await ApiService._Action<Recording, Recording, Dto.Recording>(RequestContext, Input?.Action, Input?.Input, Input?.Input?.Delegates, Updater, RequestContext?.Cancel, Input?.Start,
                    ApiService._addRecording, ApiService._modRecording, ApiService._delRecording, ApiService._convRecording, true).ConfigureAwait(false);
            }
        }

        internal class RecordingMediaActionRequest : ActionRequest
        {
            public RecordingMediaActionRequest(BaseLorreTraApiService apiService, ActionRequestInput input) : base(apiService, input)
            {
            }

            protected override async Task<ClientResult<ClientActionResult>> ActionAsync()
            {
                // Recording media carry metadata only, so no loading is requested.
                return await ApiService._Action<RecordingMedia, RecordingMedia, Dto.RecordingMedia>(RequestContext, Input?.Action, Input?.Input, Input?.Input?.Delegates, Updater, RequestContext?.Cancel, Input?.Start,
                    ApiService._addRecordingMedia, ApiService._modRecordingMedia, ApiService._delRecordingMedia, ApiService._convRecordingMedia, false).ConfigureAwait(false);
            }
        }

        internal class TestActionRequest : ActionRequest
        {
            public TestActionRequest(BaseLorreTraApiService apiService, ActionRequestInput input) : base(apiService, input)
            {
            }

            protected override async Task<ClientResult<ClientActionResult>> ActionAsync()
            {
                // Loading is on, so unloaded trials and results are fetched before the test is
                // sent.
                return await ApiService._Action<Jump, ClientJump, Dto.Test>(RequestContext, Input?.Action, Input?.Input, Input?.Input?.Delegates, Updater, RequestContext?.Cancel, Input?.Start,
                    ApiService._addTest, ApiService._modTest, ApiService._delTest, ApiService._convTest, true).ConfigureAwait(false);
            }
        }

        #endregion /* Action requests */

        #region Data requests

        internal class GetAthleteMediaDataByIdRequest : GetDataByIdRequest<byte[]>
        {
            public GetAthleteMediaDataByIdRequest(BaseLorreTraApiService apiService, Guid recordId) : base(apiService, EntityId.FromValue(EntityType.AthleteMedia, recordId))
            {
            }

            protected override async Task<ClientResult<byte[]>> GetDataAsync()
            {
                // Returns the raw media bytes for the id.
                return new ClientResult<byte[]>(await ApiService.Context.GetAthleteMediaData(RecordId.Id, RequestContext).ConfigureAwait(false));
            }
        }

        internal class GetRecordingDataByIdRequest : GetDataByIdRequest<RecordingFile>
        {
            public GetRecordingDataByIdRequest(BaseLorreTraApiService apiService, Guid recordId) : base(apiService, EntityId.FromValue(EntityType.Recording, recordId))
            {
            }

            protected override async Task<ClientResult<RecordingFile>> GetDataAsync()
            {
                // Returns the recording file object for the id.
                return new ClientResult<RecordingFile>(await ApiService.Context.GetRecordingFile(RecordId.Id, RequestContext).ConfigureAwait(false));
            }
        }

        internal class GetTestDataByIdRequest : GetDataByIdRequest<ClientJump>
        {
            public GetTestDataByIdRequest(BaseLorreTraApiService apiService, Guid recordId) : base(apiService, EntityId.FromValue(EntityType.Test, recordId))
            {
            }

            protected override async Task<ClientResult<ClientJump>> GetDataAsync()
            {
                // Converted with Embedded and Data, the only flags in this class that bring in
                // trial result values.
                var result = this.ToActionResult<ClientJump, Dto.Test>(await ApiService.Context.GetTest(RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convTest, null, ConvEntityFlags.Embedded | ConvEntityFlags.Data);
                return (result?.Result ?? new ClientResult()).Derived(result.Value as ClientJump);
            }
        }

        internal class GetPermissionsRequest : BaseLorreTraApiRequest<EffectivePermissions>
        {
            public override string Info => "Permissions request";

            public GetPermissionsRequest(BaseLorreTraApiService apiService) : base(apiService)
            {
            }

            public override async Task<ClientResult<EffectivePermissions>> ExecuteAsync()
            {
                // Progress runs on a snapshot that is disposed when the request ends.
                using (Updater?.Snapshot())
                {
                    try
                    {
                        var permissionDtos = await ApiService.Context.GetPermissions(RequestContext).ConfigureAwait(false);
                        // A null response gives a null array, which is passed on unchanged.
                        var permissions = permissionDtos?.Select(dto => ApiService._convPermission(dto)).ToArray();

                        var result = EffectivePermissions.BuildPermissions(null, true, permissions);
                        return new ClientResult<EffectivePermissions>(result);
                    }
                    catch (Exception ex)
                    {
                        // Failures come back as an error result and are never thrown to the
                        // caller.
                        return new ClientResult<EffectivePermissions>(ex);
                    }
                }
            }
        }

        #endregion /* Data requests */

        #region Record requests

        internal class GetAttributeTypeByIdRequest : GetRecordByIdRequest
        {
            public GetAttributeTypeByIdRequest(BaseLorreTraApiService apiService, Guid recordId) : base(apiService, EntityId.FromValue(EntityType.AttributeType, recordId))
            {
            }

            protected override async Task<ClientActionResult> GetRecordAsync()
            {
                // Single lookups use no flags, so records come back as Updated.
                return this.ToActionResult<AttributeType, Dto.AttributeType>(await ApiService.Context.GetAttributeType(RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convAttributeType, null, ConvEntityFlags.None);
            }
        }

        internal class GetAttributeValueByIdRequest : GetRecordByIdRequest
        {
            public GetAttributeValueByIdRequest(BaseLorreTraApiService apiService, Guid recordId) : base(apiService, EntityId.FromValue(EntityType.AttributeValue, recordId))
            {
            }

            protected override async Task<ClientActionResult> GetRecordAsync()
            {
                return this.ToActionResult<AttributeValue, Dto.AttributeValue>(await ApiService.Context.GetAttributeValue(RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convAttributeValue, null, ConvEntityFlags.None);
            }
        }

        internal class GetAthleteByIdRequest : GetRecordByIdRequest
        {
            public GetAthleteByIdRequest(BaseLorreTraApiService apiService, Guid recordId) : base(apiService, EntityId.FromValue(EntityType.Athlete, recordId))
            {
            }

            protected override async Task<ClientActionResult> GetRecordAsync()
            {
                // Athlete lookups return ClientAthlete records.
                return this.ToActionResult<ClientAthlete, Dto.Athlete>(await ApiService.Context.GetAthlete(RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convAthlete, null, ConvEntityFlags.None);
            }
        }

        internal class GetAthleteMediaByIdRequest : GetRecordByIdRequest
        {
            public GetAthleteMediaByIdRequest(BaseLorreTraApiService apiService, Guid recordId) : base(apiService, EntityId.FromValue(EntityType.AthleteMedia, recordId))
            {
            }

            protected override async Task<ClientActionResult> GetRecordAsync()
            {
                return this.ToActionResult<AthleteMedia, Dto.AthleteMedia>(await ApiService.Context.GetAthleteMedia(RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convAthleteMedia, null, ConvEntityFlags.None);
            }
        }

        internal class GetRecordingByIdRequest : GetRecordByIdRequest
        {
            public GetRecordingByIdRequest(BaseLorreTraApiService apiService, Guid recordId) : base(apiService, EntityId.FromValue(EntityType.Recording, recordId))
            {
            }

            protected override async Task<ClientActionResult> GetRecordAsync()
            {
                // Recording lookups do not load the recording file.
                return this.ToActionResult<Recording, Dto.Recording>(await ApiService.Context.GetRecording(RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convRecording, null, ConvEntityFlags.None);
            }
        }

        internal class GetRecordingMediaByIdRequest : GetRecordByIdRequest
        {
            public GetRecordingMediaByIdRequest(BaseLorreTraApiService apiService, Guid mediaId) : base(apiService, EntityId.FromValue(EntityType.RecordingMedia, mediaId))
            {
            }

            protected override async Task<ClientActionResult> GetRecordAsync()
            {
                return this.ToActionResult<RecordingMedia, Dto.RecordingMedia>(await ApiService.Context.GetRecordingMedia(RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convRecordingMedia, null, ConvEntityFlags.None);
            }
        }

        internal class UploadRefreshRecordingMediaRequest : GetRecordByIdRequest
        {
            /// <summary>
            /// The new content URL to register for the media.
            /// </summary>
            private string UploadUrl { get; }

            public UploadRefreshRecordingMediaRequest(BaseLorreTraApiService apiService, Guid mediaId, string uploadUrl) : base(apiService, EntityId.FromValue(EntityType.RecordingMedia, mediaId))
            {
                UploadUrl = uploadUrl;
            }

            protected override async Task<ClientActionResult> GetRecordAsync()
            {
                var refresh = new MediaUploadRefresh
                {
                    ContentUrl = UploadUrl,
                };

                // The server returns the updated media record, converted like any lookup.
                return this.ToActionResult<RecordingMedia, Dto.RecordingMedia>(await ApiService.Context.UploadRefreshRecordingMedia(refresh, RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convRecordingMedia, null, ConvEntityFlags.None);
            }
        }

        internal class UploadCompleteRecordingMediaRequest : GetRecordByIdRequest
        {
            private long ContentLength { get; }
            private Double? Duration { get; }

            public UploadCompleteRecordingMediaRequest(BaseLorreTraApiService apiService, Guid mediaId, long contentLength, Double? duration) : base(apiService, EntityId.FromValue(EntityType.RecordingMedia, mediaId))
            {
                ContentLength = contentLength;
                Duration = duration;
            }

            protected override async Task<ClientActionResult> GetRecordAsync()
            {
                // Reports the final size and optional duration once the upload is finished.
                var complete = new MediaUploadComplete
                {
                    ContentLength = ContentLength,
                    Duration = Duration,
                };

                return this.ToActionResult<RecordingMedia, Dto.RecordingMedia>(await ApiService.Context.UploadCompleteRecordingMedia(complete, RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convRecordingMedia, null, ConvEntityFlags.None);
            }
        }

        internal class GetTestByIdRequest : GetRecordByIdRequest
        {
            public GetTestByIdRequest(BaseLorreTraApiService apiService, Guid recordId) : base(apiService, EntityId.FromValue(EntityType.Test, recordId))
            {
            }

            protected override async Task<ClientActionResult> GetRecordAsync()
            {
                // Embedded without Data: trials are built but their result values are not.
                return this.ToActionResult<ClientJump, Dto.Test>(await ApiService.Context.GetTest(RecordId.Id, RequestContext).ConfigureAwait(false), ApiService._convTest, null, ConvEntityFlags.Embedded);
            }
        }

        #endregion /* Record requests */

        #region Records requests

        internal class GetAttributeTypesByScopeRequest : GetRecordsByTypeRequest
        {
            private AttributeScope Scope { get; }

            public GetAttributeTypesByScopeRequest(BaseLorreTraApiService apiService, AttributeScope scope) : base(apiService, EntityType.AttributeType)
            {
                Scope = scope;
            }

            protected override async Task<ClientTransferResult> GetRecordsAsync()
            {
                var dtos = await ApiService.Context.GetAttributeTypes(RequestContext).ConfigureAwait(false);
                // All types are fetched and filtered by scope here, not on the server.
                return this.ToTransferResult<AttributeType, Dto.AttributeType>(dtos.Where(dto => dto.AttributeScope == Scope), ApiService._convAttributeType, null, ConvEntityFlags.None);
            }
        }

        internal class GetAttributeValuesByAttributeTypeIdRequest : GetRecordsByTypeRequest
        {
            private Guid AttributeTypeId { get; }

            public GetAttributeValuesByAttributeTypeIdRequest(BaseLorreTraApiService apiService, Guid attributeTypeId) : base(apiService, EntityType.AttributeValue)
            {
                AttributeTypeId = attributeTypeId;
            }

            protected override async Task<ClientTransferResult> GetRecordsAsync()
            {
                return this.ToTransferResult<AttributeValue, Dto.AttributeValue>(await ApiService.Context.GetAttributeValuesByAttributeTypeId(AttributeTypeId, RequestContext).ConfigureAwait(false), ApiService._convAttributeValue, null, ConvEntityFlags.None);
            }
        }

        internal class GetAthletesRequest : GetRecordsByTypeRequest
        {
            public GetAthletesRequest(BaseLorreTraApiService apiService) : base(apiService, EntityType.Athlete)
            {
            }

            protected override async Task<ClientTransferResult> GetRecordsAsync()
            {
                return this.ToTransferResult<ClientAthlete, Dto.Athlete>(await ApiService.Context.GetAthletes(RequestContext).ConfigureAwait(false), ApiService._convAthlete, null, ConvEntityFlags.None);
            }
        }

        internal class GetAthleteMediaByAthleteIdRequest : GetRecordsByTypeRequest
        {
            private Guid AthleteId { get; }

            public GetAthleteMediaByAthleteIdRequest(BaseLorreTraApiService apiService, Guid athleteId) : base(apiService, EntityType.AthleteMedia)
            {
                AthleteId = athleteId;
            }

            protected override async Task<ClientTransferResult> GetRecordsAsync()
            {
                return this.ToTransferResult<AthleteMedia, Dto.AthleteMedia>(await ApiService.Context.GetAthleteMediaByAthleteId(AthleteId, RequestContext).ConfigureAwait(false), ApiService._convAthleteMedia, null, ConvEntityFlags.None);
            }
        }

        internal class GetRecordingsByAthleteIdRequest : GetRecordsByTypeRequest
        {
            private Guid AthleteId { get; }

            public GetRecordingsByAthleteIdRequest(BaseLorreTraApiService apiService, Guid athleteId) : base(apiService, EntityType.Recording)
            {
                AthleteId = athleteId;
            }

            protected override async Task<ClientTransferResult> GetRecordsAsync()
            {
                // An empty athlete id is rejected before any request is made.
                if (AthleteId == Guid.Empty)
                    throw new ArgumentException("Invalid request identifier", nameof(AthleteId));

                // Reuses the sync endpoint from stamp 0 for one athlete without test contents,
                // which yields that athlete's recordings.
                var request = new SyncRequestTests
                {
                    AthleteIds = new List<Guid> { AthleteId },
                    RecordedAfter = null,
                    LastSyncStamp = 0,
                    IncludeInTests = TestInclude.Nothing,
                };

                var response = await ApiService.Context.LoadTests(request, RequestContext).ConfigureAwait(false);

                var input = ClientSyncInput.BuildAthletes(new List<EntityId> { EntityId.FromValue(EntityType.Athlete, AthleteId) }, EntityType.Recording.ToFlag(), true);
                // Converted as a load with no progress, with only recordings included and removals
                // filtered out, so the result holds the athlete's current recordings.
                return ApiService._ConvertSync(null, input, null, false, response, true, null, EntityType.Recording.ToFlag(), true);
            }
        }

        internal class GetTestsByRecordingIdRequest : GetRecordsByTypeRequest
        {
            private Guid RecordingId { get; }

            public GetTestsByRecordingIdRequest(BaseLorreTraApiService apiService, Guid recordingId) : base(apiService, EntityType.Test)
            {
                RecordingId = recordingId;
            }

            protected override async Task<ClientTransferResult> GetRecordsAsync()
            {
                // Tests come back with trials but no result values.
                return this.ToTransferResult<ClientJump, Dto.Test>(await ApiService.Context.GetTestsByRecordingId(RecordingId, RequestContext).ConfigureAwait(false), ApiService._convTest, null, ConvEntityFlags.Embedded);
            }
        }

        internal class GetTestsByAthleteIdRequest : GetRecordsByTypeRequest
        {
            private Guid AthleteId { get; }

            public GetTestsByAthleteIdRequest(BaseLorreTraApiService apiService, Guid athleteId) : base(apiService, EntityType.Test)
            {
                AthleteId = athleteId;
            }

            protected override async Task<ClientTransferResult> GetRecordsAsync()
            {
                // An empty athlete id is rejected before any request is made.
                if (AthleteId == Guid.Empty)
                    throw new ArgumentException("Invalid request identifier", nameof(AthleteId));

                // Full sync from stamp 0 for one athlete, with trials included.
                var request = new SyncRequestTests
                {
                    AthleteIds = new List<Guid> { AthleteId },
                    RecordedAfter = null,
                    LastSyncStamp = 0,
                    IncludeInTests = TestInclude.Trials,
                };

                var response = await ApiService.Context.LoadTests(request, RequestContext).ConfigureAwait(false);

                var include = EntityType.Test.ToFlag() | EntityType.Trial.ToFlag();
                var input = ClientSyncInput.BuildAthletes(new List<EntityId> { EntityId.FromValue(EntityType.Athlete, AthleteId) }, include, true);
                // Only tests and trials are included, and removals are filtered out.
                return ApiService._ConvertSync(null, input, null, false, response, true, null, include, true);
            }
        }

        internal class GetRecordingMediasByRecordingIdRequest : GetRecordsByTypeRequest
        {
            private Guid RecordingId { get; }

            public GetRecordingMediasByRecordingIdRequest(BaseLorreTraApiService apiService, Guid recordingId) : base(apiService, EntityType.RecordingMedia)
            {
                RecordingId = recordingId;
            }

            protected override async Task<ClientTransferResult> GetRecordsAsync()
            {
                // Media for one recording come back converted with no flags.
                return this.ToTransferResult<RecordingMedia, Dto.RecordingMedia>(await ApiService.Context.GetRecordingMediasByRecordingId(RecordingId, RequestContext).ConfigureAwait(false), ApiService._convRecordingMedia, null, ConvEntityFlags.None);
            }
        }

        #endregion /* Records requests */

        #region Sync requests

        internal class SyncRequest : BaseLorreTraApiRequest<ClientSyncResult>
        {
            private bool IsLoad { get; }
            private ClientSyncInput Input { get; }

            public override string Info => $"Sync {(IsLoad ? "load" : "update")} request ({Input?.ToString() ?? "No input"})";

            /// <summary>
            /// Sync requests never retry. Retries are left to the caller.
            /// </summary>
            public SyncRequest(BaseLorreTraApiService apiService, bool isLoad, ClientSyncInput input) : base(apiService, ApiRequestContext.NoRetry)
            {
                IsLoad = isLoad;
                Input = input;
            }

            public override async Task<ClientResult<ClientSyncResult>> ExecuteAsync()
            {
                using (var updater = Updater?.Snapshot())
                {
                    try
                    {
                        // IsLoad picks initial loading or incremental updating. Both usually
                        // report errors inside the returned sync result.
                        var result = IsLoad ?
                            await ApiService._Load(updater, Input, Cancel).ConfigureAwait(false) :
                            await ApiService._Update(updater, Input, Cancel).ConfigureAwait(false);

                        return new ClientResult<ClientSyncResult>(result);
                    }
                    catch (Exception ex)
                    {
                        // Only exceptions that escape _Load or _Update become an error result
                        // here.
                        return new ClientResult<ClientSyncResult>(ex);
                    }
                }
            }
        }

        #endregion /* Sync requests */
    }
}
