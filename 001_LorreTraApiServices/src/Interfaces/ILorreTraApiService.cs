/*
 * Describes the data-server service as a set of request builders. Each Create method only builds
 * an IApiRequest that carries its own request context (retry count and cancel) and a typed result,
 * so building a request is kept apart from running it. Record reads come back as
 * ClientTransferResult batches or, for media, recordings and tests by id, as their raw data.
 * Actions, sync and permissions have their own result types, and Initialise is the one member that
 * is not a request builder.
 */
using System;
using ELTENOR.Model;
using LorreTra.ClientModel;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// Requests on the data server: permissions, sync, actions and record reads.
    /// </summary>
    public interface ILorreTraApiService
    {
        void Initialise();
        IApiRequest<EffectivePermissions> CreateGetPermissionsRequest();
        IApiRequest<ClientSyncResult> CreateGetSyncRequest(EntityTypeFlag entities);
        IApiRequest<ClientSyncResult> CreateGetIncrementalSyncRequest(EntityTypeFlag entities, TokenHolder tokens);
        /// <summary>
        /// The transfer input and the start handle are optional and default to null.
        /// </summary>
        IApiRequest<ClientActionResult> CreateActionRequest(ClientActionInput action, ClientTransferInput input = null, IDisposable start = null);
        IApiRequest<ClientActionResult> CreateGetRecordByIdRequest(EntityId recordId);
        IApiRequest<ClientTransferResult> CreateGetAttributeTypesByScopeRequest(AttributeScope scope);
        IApiRequest<ClientTransferResult> CreateGetAttributeValuesByAttributeTypeIdRequest(Guid attributeTypeId);
        IApiRequest<ClientTransferResult> CreateGetAthletesRequest();
        IApiRequest<ClientTransferResult> CreateGetAthleteMediaByAthleteIdRequest(Guid athleteId);
        IApiRequest<ClientTransferResult> CreateGetRecordingsByAthleteIdRequest(Guid athleteId);
        IApiRequest<ClientTransferResult> CreateGetTestsByRecordingIdRequest(Guid recordingId);
        IApiRequest<ClientTransferResult> CreateGetTestsByAthleteIdRequest(Guid athleteId);
        /// <summary>
        /// These three by-id reads each return the data of a single record in its own type: bytes,
        /// a recording file or a jump.
        /// </summary>
        IApiRequest<byte[]> CreateGetAthleteMediaDataByIdRequest(Guid athleteMediaId);
        IApiRequest<RecordingFile> CreateGetRecordingDataByIdRequest(Guid recordingId);
        IApiRequest<ClientJump> CreateGetTestDataByIdRequest(Guid testId);
        IApiRequest<ClientTransferResult> CreateGetRecordingMediasByRecordingIdRequest(Guid recordingId);
        /// <summary>
        /// A recording media upload uses these two requests: refresh takes the media id with an
        /// upload URL, and complete reports the uploaded length with an optional duration.
        /// </summary>
        IApiRequest<ClientActionResult> CreateUploadRefreshRecordingMediaRequest(Guid recordingMediaId, string uploadUrl);
        IApiRequest<ClientActionResult> CreateUploadCompleteRecordingMediaRequest(Guid recordingMediaId, long contentLength, double? duration);
    }
}
