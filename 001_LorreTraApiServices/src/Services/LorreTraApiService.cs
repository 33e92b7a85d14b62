/*
 * Builds request objects for permissions, sync, actions, records, attribute types, athletes,
 * media, recordings and tests by handing each call to one BaseLorreTraApiService. Every method
 * returns an IApiRequest from the base service, and none awaits or sends anything itself. The base
 * service is either built inside from the API parts or passed in ready made.
 */
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;
using Newtonsoft.Json;
using ELTENOR.Model;
using System;

namespace LorreTra.ApiServices.Services
{
    /// <summary>
    /// Thin facade over BaseLorreTraApiService: every request method forwards to the base service
    /// unchanged, except the sync methods, which build their ClientSyncInput here.
    /// </summary>
    public class LorreTraApiService : ILorreTraApiService
    {
        /// <summary>
        /// The only state here; either constructor sets it once, and every request method reads it.
        /// </summary>
        private BaseLorreTraApiService BaseService { get; }

        /// <summary>
        /// Builds its own base service from the parts, so the factory does not need to know about
        /// BaseLorreTraApiService.
        /// </summary>
        public LorreTraApiService(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner, IETagService etagService, IApiCreateIdStrategy apiCreateIdStrategy)
        {
            // These arguments are not null-checked here; they go to the base service as given.
            BaseService = new BaseLorreTraApiService(apiState, clientFactory, apiRequestRunner, etagService, apiCreateIdStrategy);
        }

        /// <summary>
        /// Uses the given base service as is, and rejects null at once, unlike the parts taken by
        /// the other constructor.
        /// </summary>
        public LorreTraApiService(BaseLorreTraApiService baseService)
        {
            BaseService = baseService ?? throw new ArgumentNullException(nameof(baseService));
        }

        public void Initialise()
        {
            // Always initialises the base service with the Master entity source; this class offers
            // no other source.
            BaseService.Initialise(EntitySourceType.Master);
        }

        public IApiRequest<EffectivePermissions> CreateGetPermissionsRequest()
        {
            return BaseService.CreateGetPermissionsRequest();
        }

        public IApiRequest<ClientSyncResult> CreateGetSyncRequest(EntityTypeFlag entities)
        {
            // A full load asks for all entities in the flag set with both flags true and a null
            // last argument. It goes through the load request rather than the update request.
            return BaseService.CreateGetSyncLoadRequest(ClientSyncInput.BuildAll(entities, true, true, null));
        }

        public IApiRequest<ClientSyncResult> CreateGetIncrementalSyncRequest(EntityTypeFlag entities, TokenHolder tokens)
        {
            // The tokens are passed first, so the base builds an incremental input from them. The
            // first flag is false here, where the full load passes true, and the request goes
            // through the update path.
            return BaseService.CreateGetSyncUpdateRequest(ClientSyncInput.BuildIncremental(tokens, entities, false, true, null));
        }

        public IApiRequest<ClientActionResult> CreateActionRequest(ClientActionInput action, ClientTransferInput input = null, IDisposable start = null)
        {
            // The optional input and start default to null and are passed through unchanged.
            return BaseService.CreateActionRequest(action, input, start);
        }

        public IApiRequest<ClientActionResult> CreateGetRecordByIdRequest(EntityId recordId)
        {
            return BaseService.CreateGetRecordByIdRequest(recordId);
        }

        public IApiRequest<ClientTransferResult> CreateGetAttributeTypesByScopeRequest(AttributeScope scope)
        {
            return BaseService.CreateGetAttributeTypesByScopeRequest(scope);
        }

        public IApiRequest<ClientTransferResult> CreateGetAttributeValuesByAttributeTypeIdRequest(Guid attributeTypeId)
        {
            return BaseService.CreateGetAttributeValuesByAttributeTypeIdRequest(attributeTypeId);
        }

        public IApiRequest<ClientTransferResult> CreateGetAthletesRequest()
        {
            return BaseService.CreateGetAthletesRequest();
        }

        public IApiRequest<ClientTransferResult> CreateGetAthleteMediaByAthleteIdRequest(Guid athleteId)
        {
            return BaseService.CreateGetAthleteMediaByAthleteIdRequest(athleteId);
        }

        public IApiRequest<ClientTransferResult> CreateGetRecordingsByAthleteIdRequest(Guid athleteId)
        {
            return BaseService.CreateGetRecordingsByAthleteIdRequest(athleteId);
        }

        public IApiRequest<ClientTransferResult> CreateGetTestsByRecordingIdRequest(Guid recordingId)
        {
            return BaseService.CreateGetTestsByRecordingIdRequest(recordingId);
        }

        public IApiRequest<ClientTransferResult> CreateGetTestsByAthleteIdRequest(Guid athleteId)
        {
            return BaseService.CreateGetTestsByAthleteIdRequest(athleteId);
        }

        public IApiRequest<byte[]> CreateGetAthleteMediaDataByIdRequest(Guid athleteMediaId)
        {
            // Returns raw bytes rather than a transfer result, unlike the list requests around it.
            return BaseService.CreateGetAthleteMediaDataByIdRequest(athleteMediaId);
        }

        public IApiRequest<RecordingFile> CreateGetRecordingDataByIdRequest(Guid recordingId)
        {
            // The base service types recording data as a RecordingFile and test data as a
            // ClientJump, each with its own typed request.
            return BaseService.CreateGetRecordingDataByIdRequest(recordingId);
        }

        public IApiRequest<ClientJump> CreateGetTestDataByIdRequest(Guid testId)
        {
            return BaseService.CreateGetTestDataByIdRequest(testId);
        }

        public IApiRequest<ClientTransferResult> CreateGetRecordingMediasByRecordingIdRequest(Guid recordingId)
        {
            return BaseService.CreateGetRecordingMediasByRecordingIdRequest(recordingId);
        }

        public IApiRequest<ClientActionResult> CreateUploadRefreshRecordingMediaRequest(Guid recordingMediaId, string uploadUrl)
        {
            return BaseService.CreateUploadRefreshRecordingMediaRequest(recordingMediaId, uploadUrl);
        }

        /// <summary>
        /// A null duration and the long content length both reach the base service unchanged.
        /// </summary>
        public IApiRequest<ClientActionResult> CreateUploadCompleteRecordingMediaRequest(Guid recordingMediaId, long contentLength, double? duration)
        {
            return BaseService.CreateUploadCompleteRecordingMediaRequest(recordingMediaId, contentLength, duration);
        }
    }
}
