/*
 * Wraps a versioned REST API for permissions, sync, attribute types and values, athletes and their
 * media, recordings and their media, and tests, with one async method per call. Each call follows
 * the same pattern: get a fresh HttpClient from the base context, then build a request whose URL
 * is a resource path, optionally followed by an id and a suffix. The request is sent through the
 * base Request or RequestStream together with the caller's IApiRequestContext, and the reply is
 * either decoded from JSON into a DTO or, for binary content, streamed into memory or a temp file.
 * Request bodies are passed as factory lambdas, so encoding happens inside the base request call,
 * and GETs pass null. Updates and deletes also hand the caller's Tag to the request builder.
 */
using LorreTra.ApiServices.Context;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Dto;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ELTENOR.Library.Interfaces;
using Athlete = LorreTra.ApiServices.Dto.Athlete;
using AthleteMedia = LorreTra.ApiServices.Dto.AthleteMedia;
using AttributeType = LorreTra.ApiServices.Dto.AttributeType;
using AttributeValue = LorreTra.ApiServices.Dto.AttributeValue;
using Permission = LorreTra.ApiServices.Dto.Permission;
using Recording = LorreTra.ApiServices.Dto.Recording;
using RecordingMedia = LorreTra.ApiServices.Dto.RecordingMedia;

namespace LorreTra.ApiServices.Services
{
	/// <summary>
	/// Layers endpoint-specific calls over ApiContext and keeps no instance state of its own, so
	/// initialisation, authentication, URL roots and tracing all come from the base class.
	/// </summary>
	public class LorreTraApiContext : ApiContext
	{
		/// <summary>
		/// Only forwards the state, client factory and request runner to the base. Until the
		/// context reports IsInitialised, _BuildRequestIds throws, so none of the Fetch…Ids calls
		/// can build a URL.
		/// </summary>
		public LorreTraApiContext(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner) : base(apiState, clientFactory, apiRequestRunner)
		{

		}

		/// <summary>
		/// Resource roots under the versioned API. Each one is handed to a URL builder, which
		/// places it after the data root. For example, ATHLETE_ENDPOINT plus an id addresses one
		/// athlete.
		/// </summary>
		static readonly string PERMISSIONS_ENDPOINT = "/api/v1/permissions";
		static readonly string SYNC_CORE_ENDPOINT = "/api/v1/sync/core";
		static readonly string SYNC_TESTS_ENDPOINT = "/api/v1/sync/tests";
		static readonly string ATTRIBUTETYPE_ENDPOINT = "/api/v1/attributetypes";
		static readonly string ATTRIBUTEVALUE_ENDPOINT = "/api/v1/attributevalues";
		static readonly string ATHLETE_ENDPOINT = "/api/v1/athletes";
		static readonly string ATHLETEMEDIA_ENDPOINT = "/api/v1/athletemedia";
		static readonly string RECORDING_ENDPOINT = "/api/v1/recordings";
		static readonly string RECORDINGMEDIA_ENDPOINT = "/api/v1/recordingmedia";
		static readonly string TEST_ENDPOINT = "/api/v1/tests";

		/// <summary>
		/// Suffixes placed after a root or after a root plus id. _BuildRequestIds joins its pieces
		/// by plain concatenation, so each suffix carries its own leading slash.
		/// </summary>
		static readonly string APPEND_IDS_ENDPOINT = "/ids";
		static readonly string APPEND_PHOTO_ENDPOINT = "/photo";
		static readonly string APPEND_MEDIA_ENDPOINT = "/media";
		static readonly string APPEND_UPLOADREFRESH_ENDPOINT = "/uploadrefresh";
		static readonly string APPEND_UPLOADCOMPLETE_ENDPOINT = "/uploadcomplete";
		static readonly string APPEND_ATTRIBUTEVALUES_ENDPOINT = "/attributevalues";
		static readonly string APPEND_TESTS_ENDPOINT = "/tests";

		// Util

		private string _BuildRequestIds(string endpoint)
		{
			// The initialisation check runs before the argument check, so an uninitialised context
			// reports that even when the endpoint is also blank.
			if (!IsInitialised)
				throw new InvalidOperationException("Not initialised");
			if (string.IsNullOrWhiteSpace(endpoint))
				throw new ArgumentException("Invalid request endpoint", "endpoint");
			// With ATHLETE_ENDPOINT this yields DataUri followed by "/api/v1/athletes/ids". No id
			// segment is inserted, unlike the Guid builders.
			return DataUri + endpoint + APPEND_IDS_ENDPOINT;
		}
		/// <summary>
		/// Photo URLs use the id-plus-suffix form with "/photo". The id is nullable, so
		/// AddAthletePhoto can pass input.AthleteId straight through, and _BuildRequestGuidAppend
		/// decides what a null id does.
		/// </summary>
		private string _BuildRequestPhoto(string endpoint, Guid? id)
		{
			return _BuildRequestGuidAppend(endpoint, id, APPEND_PHOTO_ENDPOINT);
		}

		// Authentication

		public async Task CheckLoginAsync(bool force, ICancel cancel)
		{
			// Pure pass-through to the base Authentication object; force and cancel are handed on
			// unchanged.
			await Authentication.CheckLoginAsync(force, cancel).ConfigureAwait(false);
		}

		public async Task<List<Permission>> GetPermissions(IApiRequestContext requestContext)
		{
			// A new HttpClient is made for this call and disposed when it ends. The inner request
			// is disposed first, after the awaited reply has been decoded.
			using (HttpClient client = CreateClient())
			{
				// GET with a null body factory, so nothing is encoded. The reply decodes to a list
				// of Permission DTOs.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestRoot(PERMISSIONS_ENDPOINT)))
				{
					// ConfigureAwait(false) lets decoding continue without returning to the
					// caller's synchronization context. Every await in this class does the same.
					return DecodeJson<List<Permission>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		// Sync

		public async Task<SyncResponseCore> LoadCore(SyncRequestCore input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestRoot(SYNC_CORE_ENDPOINT)))
				{
					// Trace is null-conditional, so with no tracer neither log line runs. When a
					// tracer is present, input and response are rendered by string interpolation.
					Trace?.TraceVerbose($"Web Client: LoadCore Request - {input}");
					// The body is supplied as a lambda, so input is encoded only when the base
					// Request invokes it, not at this point.
					var response = DecodeJson<SyncResponseCore>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
					Trace?.TraceVerbose($"Web Client: LoadCore Response - {response}");
					return response;
				}
			}
		}

		public async Task<SyncResponseTests> LoadTests(SyncRequestTests input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestRoot(SYNC_TESTS_ENDPOINT)))
				{
					Trace?.TraceVerbose($"Web Client: LoadTests Request - {input}");
					// Same POST-and-trace sequence as LoadCore, but against the tests sync path,
					// decoding into SyncResponseTests.
					var response = DecodeJson<SyncResponseTests>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
					Trace?.TraceVerbose($"Web Client: LoadTests Response - {response}");
					return response;
				}
			}
		}

		// AttributeTypes

		public async Task<List<Guid>> FetchAttributeTypeIds(IdsRequest input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// POST rather than GET, because the IdsRequest filter travels in the JSON body.
				// The reply is only a list of Guids, not full DTOs.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestIds(ATTRIBUTETYPE_ENDPOINT)))
				{
					return DecodeJson<List<Guid>>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<AttributeType> AddAttributeType(AttributeTypeAdd input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Creation posts to the bare collection path, and the AttributeType in the reply
				// is decoded and returned.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestRoot(ATTRIBUTETYPE_ENDPOINT)))
				{
					return DecodeJson<AttributeType>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<AttributeType> UpdateAttributeType(AttributeTypeMod input, Guid id, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// NewRequestJsonMatch receives the caller's Tag along with method and URL. The id
				// goes into the path while the changes go into the body.
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Put, _BuildRequestGuid(ATTRIBUTETYPE_ENDPOINT, id), tag))
				{
					return DecodeJson<AttributeType>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task DeleteAttributeType(Guid id, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Delete, _BuildRequestGuid(ATTRIBUTETYPE_ENDPOINT, id), tag))
				{
					// Delete still supplies a body factory, EmptyJson, and discards whatever
					// Request returns. The caller learns only that the awaited call completed.
					await Request(client, request, () => EmptyJson(), requestContext).ConfigureAwait(false);
				}
			}
		}

		public async Task<AttributeType> GetAttributeType(Guid id, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// GET for one item: the id goes in the path and no body factory is passed.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuid(ATTRIBUTETYPE_ENDPOINT, id)))
				{
					return DecodeJson<AttributeType>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<List<AttributeType>> GetAttributeTypes(IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Lists the whole collection with no filter. FetchAttributeTypeIds is the filtered
				// route that returns ids only.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestRoot(ATTRIBUTETYPE_ENDPOINT)))
				{
					return DecodeJson<List<AttributeType>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		// AttributeValues

		public async Task<List<Guid>> FetchAttributeValueIds(IdsRequest input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Same ids-only POST as for attribute types, using the attribute-value root.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestIds(ATTRIBUTEVALUE_ENDPOINT)))
				{
					return DecodeJson<List<Guid>>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<AttributeValue> AddAttributeValue(AttributeValueAdd input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestRoot(ATTRIBUTEVALUE_ENDPOINT)))
				{
					return DecodeJson<AttributeValue>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<AttributeValue> UpdateAttributeValue(AttributeValueMod input, Guid id, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Update follows the attribute-type pattern: id in the path, Tag to the request
				// builder, and the changed fields encoded from input.
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Put, _BuildRequestGuid(ATTRIBUTEVALUE_ENDPOINT, id), tag))
				{
					return DecodeJson<AttributeValue>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task DeleteAttributeValue(Guid id, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Delete, _BuildRequestGuid(ATTRIBUTEVALUE_ENDPOINT, id), tag))
				{
					await Request(client, request, () => EmptyJson(), requestContext).ConfigureAwait(false);
				}
			}
		}

		public async Task<AttributeValue> GetAttributeValue(Guid id, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuid(ATTRIBUTEVALUE_ENDPOINT, id)))
				{
					return DecodeJson<AttributeValue>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<List<AttributeValue>> GetAttributeValues(IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestRoot(ATTRIBUTEVALUE_ENDPOINT)))
				{
					return DecodeJson<List<AttributeValue>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<List<AttributeValue>> GetAttributeValuesByAttributeTypeId(Guid attributeTypeId, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Nested route under the attribute type, not the attribute-value root. The path is
				// the type root, then attributeTypeId, then "/attributevalues".
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuidAppend(ATTRIBUTETYPE_ENDPOINT, attributeTypeId, APPEND_ATTRIBUTEVALUES_ENDPOINT)))
				{
					return DecodeJson<List<AttributeValue>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		// Athletes

		public async Task<List<Guid>> FetchAthleteIds(IdsRequest input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Ids-only athlete lookup. The filter goes in the body, and _BuildRequestIds adds
				// "/ids" to the athlete root.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestIds(ATHLETE_ENDPOINT)))
				{
					return DecodeJson<List<Guid>>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<Athlete> AddAthlete(AthleteAdd input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestRoot(ATHLETE_ENDPOINT)))
				{
					return DecodeJson<Athlete>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<Athlete> UpdateAthlete(AthleteMod input, Guid id, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Put, _BuildRequestGuid(ATHLETE_ENDPOINT, id), tag))
				{
					return DecodeJson<Athlete>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task DeleteAthlete(Guid id, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Athlete deletion, like the other deletes, passes the Tag, sends EmptyJson and
				// returns no data.
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Delete, _BuildRequestGuid(ATHLETE_ENDPOINT, id), tag))
				{
					await Request(client, request, () => EmptyJson(), requestContext).ConfigureAwait(false);
				}
			}
		}

		public async Task<Athlete> GetAthlete(Guid id, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuid(ATHLETE_ENDPOINT, id)))
				{
					return DecodeJson<Athlete>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<List<Athlete>> GetAthletes(IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestRoot(ATHLETE_ENDPOINT)))
				{
					return DecodeJson<List<Athlete>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<List<AthleteMedia>> GetAthleteMediaByAthleteId(Guid athleteId, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Lists one athlete's media through the athlete root with "/media" appended.
				// Single items and their bytes are read through the athletemedia root instead.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuidAppend(ATHLETE_ENDPOINT, athleteId, APPEND_MEDIA_ENDPOINT)))
				{
					return DecodeJson<List<AthleteMedia>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		// Athlete Photo

		public async Task<AthleteMedia> AddAthletePhoto(AthleteMediaAdd input, byte[] data, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// The target URL comes from input.AthleteId, so the DTO itself must carry the
				// owning athlete's id.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestPhoto(ATHLETE_ENDPOINT, input.AthleteId)))
				{
					// EncodeJsonAndData receives the metadata, the raw bytes, and the ContentType
					// and FileName taken from the same input. The lambda captures data by
					// reference, so the array is read only when the body is built.
					return DecodeJson<AthleteMedia>(await Request(client, request, () => EncodeJsonAndData(input, data, input.ContentType, input.FileName), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task DeleteAthletePhoto(Guid athleteId, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Addressed by athlete id, not media id, using the same "/photo" path that
				// AddAthletePhoto posts to. The Tag still goes to the request builder.
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Delete, _BuildRequestPhoto(ATHLETE_ENDPOINT, athleteId), tag))
				{
					await Request(client, request, () => EmptyJson(), requestContext).ConfigureAwait(false);
				}
			}
		}

		public async Task<AthleteMedia> GetAthleteMedia(Guid id, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Returns the JSON description of one media item. GetAthleteMediaData requests the
				// same URL for its bytes.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuid(ATHLETEMEDIA_ENDPOINT, id)))
				{
					return DecodeJson<AthleteMedia>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<byte[]> GetAthleteMediaData(Guid id, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Built with NewRequest rather than NewRequestJson, because the reply is copied as
				// raw bytes instead of being decoded.
				using (HttpRequestMessage request = NewRequest(HttpMethod.Get, _BuildRequestGuid(ATHLETEMEDIA_ENDPOINT, id)))
				{
					// The whole payload is buffered in memory. ToArray then copies it out, so two
					// full-size buffers exist briefly before the stream is disposed.
					using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
					{
						await RequestStream(client, request, null, requestContext, stream).ConfigureAwait(false);
						return stream.ToArray();
					}
				}
			}
		}

		// Recordings

		public async Task<List<Guid>> FetchRecordingIds(IdsRequest input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Ids-only recording lookup, following the same POST-to-"/ids" pattern as the
				// other resources.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestIds(RECORDING_ENDPOINT)))
				{
					return DecodeJson<List<Guid>>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<Recording> AddRecording(RecordingAdd input, Func<System.IO.Stream> getDataStream, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestRoot(RECORDING_ENDPOINT)))
				{
					// getDataStream is not called here. It is handed, together with input, to
					// EncodeJsonAndStream inside the body factory.
					return DecodeJson<Recording>(await Request(client, request, () => EncodeJsonAndStream(input, getDataStream), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<Recording> UpdateRecording(RecordingMod input, Guid id, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Recording update keeps the id in the path and hands the Tag to the request
				// builder. There is no delete call for recordings in this class.
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Put, _BuildRequestGuid(RECORDING_ENDPOINT, id), tag))
				{
					return DecodeJson<Recording>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<Recording> GetRecording(Guid id, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuid(RECORDING_ENDPOINT, id)))
				{
					// Returns the JSON form of the recording, from the same URL that
					// GetRecordingFile streams.
					return DecodeJson<Recording>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<RecordingFile> GetRecordingFile(Guid id, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Same URL as GetRecording, but built with NewRequest and read as a stream, so the
				// content goes to a temporary file instead of being decoded.
				using (HttpRequestMessage request = NewRequest(HttpMethod.Get, _BuildRequestGuid(RECORDING_ENDPOINT, id)))
				{
					string filePath;
					// CreateTempFileStream returns the chosen path through filePath, and that path
					// is what the returned RecordingFile refers to.
					using (System.IO.FileStream stream = RecordingFile.CreateTempFileStream(out filePath, true))
					{
						await RequestStream(client, request, null, requestContext, stream).ConfigureAwait(false);
						// Flush pushes any buffered bytes to the file before Length is read and
						// before the stream is disposed.
						stream.Flush();
						// The RecordingFile is built while the stream is still open. The using
						// block disposes the stream as the method returns.
						return new RecordingFile(filePath, stream.Length, true, true);
					}
				}
			}
		}

		public async Task<List<Recording>> GetRecordings(IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestRoot(RECORDING_ENDPOINT)))
				{
					// Lists every recording with no filter; FetchRecordingIds is the filtered,
					// ids-only route.
					return DecodeJson<List<Recording>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		// Recording Medias

		public async Task<RecordingMedia> AddRecordingMedia(RecordingMediaAdd input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// The parent recording comes from input.RecordingId, which selects the nested
				// "/media" path under that recording.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestGuidAppend(RECORDING_ENDPOINT, input.RecordingId, APPEND_MEDIA_ENDPOINT)))
				{
					return DecodeJson<RecordingMedia>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<RecordingMedia> UpdateRecordingMedia(RecordingMediaMod input, Guid recordingId, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Addressed by recording id on the same nested path as AddRecordingMedia, not by
				// media id. The Tag goes to the request builder as in the other updates.
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Put, _BuildRequestGuidAppend(RECORDING_ENDPOINT, recordingId, APPEND_MEDIA_ENDPOINT), tag))
				{
					return DecodeJson<RecordingMedia>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<RecordingMedia> UploadRefreshRecordingMedia(MediaUploadRefresh input, Guid mediaId, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Upload refresh is a POST action on the recordingmedia root keyed by media id,
				// unlike add and update, which key on the recording.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestGuidAppend(RECORDINGMEDIA_ENDPOINT, mediaId, APPEND_UPLOADREFRESH_ENDPOINT)))
				{
					return DecodeJson<RecordingMedia>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<RecordingMedia> UploadCompleteRecordingMedia(MediaUploadComplete input, Guid mediaId, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Upload complete uses the same media-id route with the "/uploadcomplete" suffix
				// and returns the updated RecordingMedia.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestGuidAppend(RECORDINGMEDIA_ENDPOINT, mediaId, APPEND_UPLOADCOMPLETE_ENDPOINT)))
				{
					return DecodeJson<RecordingMedia>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<List<RecordingMedia>> GetRecordingMediasByRecordingId(Guid recordingId, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Same nested path as AddRecordingMedia but with GET, listing the recording's
				// media entries.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuidAppend(RECORDING_ENDPOINT, recordingId, APPEND_MEDIA_ENDPOINT)))
				{
					return DecodeJson<List<RecordingMedia>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<RecordingMedia> GetRecordingMedia(Guid mediaId, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Reads one media entry directly by its own id, through the recordingmedia root.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuid(RECORDINGMEDIA_ENDPOINT, mediaId)))
				{
					return DecodeJson<RecordingMedia>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		// Tests

		public async Task<List<Guid>> FetchTestIds(IdsRequest input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Ids-only test lookup, using the same POST-to-"/ids" pattern with the filter in
				// the body.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestIds(TEST_ENDPOINT)))
				{
					return DecodeJson<List<Guid>>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<Test> AddTest(TestAdd input, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Post, _BuildRequestRoot(TEST_ENDPOINT)))
				{
					return DecodeJson<Test>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<Test> UpdateTest(TestMod input, Guid id, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Test update follows the shared pattern: id in the path, Tag to the request
				// builder, and changes encoded from input.
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Put, _BuildRequestGuid(TEST_ENDPOINT, id), tag))
				{
					return DecodeJson<Test>(await Request(client, request, () => EncodeJson(input), requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task DeleteTest(Guid id, Tag tag, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJsonMatch(HttpMethod.Delete, _BuildRequestGuid(TEST_ENDPOINT, id), tag))
				{
					// Deletes a test with an EmptyJson body and returns no data.
					await Request(client, request, () => EmptyJson(), requestContext).ConfigureAwait(false);
				}
			}
		}

		public async Task<Test> GetTest(Guid id, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuid(TEST_ENDPOINT, id)))
				{
					return DecodeJson<Test>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<List<Test>> GetTests(IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Lists every test from the tests root with no filter.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestRoot(TEST_ENDPOINT)))
				{
					return DecodeJson<List<Test>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}

		public async Task<List<Test>> GetTestsByRecordingId(Guid recordingId, IApiRequestContext requestContext)
		{
			using (HttpClient client = CreateClient())
			{
				// Tests for a recording come from the recordings root with "/tests" appended, not
				// from the tests root. The reply decodes into the same Test DTO list as GetTests.
				using (HttpRequestMessage request = NewRequestJson(HttpMethod.Get, _BuildRequestGuidAppend(RECORDING_ENDPOINT, recordingId, APPEND_TESTS_ENDPOINT)))
				{
					return DecodeJson<List<Test>>(await Request(client, request, null, requestContext).ConfigureAwait(false));
				}
			}
		}
	}
}
