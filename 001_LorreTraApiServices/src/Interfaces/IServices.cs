/*
 * Declares the per-area services of one API connection and the factories that build them. Each of
 * the five service factories takes the same three parts: the shared IApiState, an
 * IApiClientFactory for the HttpClients and an IApiRequestRunner that sends the requests. Services
 * built from one state therefore share its login, location and team. The media uploader factory
 * instead builds on an ILorreTraApiService.
 */
using System.Collections.Generic;
using ELTENOR.Library;
using LorreTra.ApiServices.Dto;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using LorreTra.ClientModel.Requests;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// Connection requests: availability, login, software update and client identity.
    /// </summary>
    public interface IConnectionApiService
    {
        /// <summary>
        /// Initialise and Close act at once and return a ClientResult rather than a request; the
        /// progress updater is optional.
        /// </summary>
        ClientResult Initialise(IProgressUpdater updater = null);
        ClientResult Close(IProgressUpdater updater = null);
        IApiRequest<NoResult> CreateCheckAvailableRequest();
        IApiRequest<NoResult> CreateLoginRequest(bool isInitial);
        IApiRequest<ELTENOR.Model.SoftwareUpdate> CreateSoftwareUpdateRequest(string appId);
        /// <summary>
        /// Unlike the other members here, this returns a plain IClientRequest, not an IApiRequest,
        /// so it exposes no API request context or retry count.
        /// </summary>
        IClientRequest<IClientIdentity> CreateClientIdentityRequest();
    }

    /// <summary>
    /// Per-app key/value data on the server.
    /// </summary>
    public interface IAppDataApiService
    {
        /// <summary>
        /// App data is addressed by app id and key; the caller chooses the value type, and set and
        /// delete return NoResult.
        /// </summary>
        IApiRequest<TValue> CreateGetAppDataRequest<TValue>(string appId, string key);
        IApiRequest<NoResult> CreateSetAppDataRequest<TValue>(string appId, string key, TValue value);
        IApiRequest<NoResult> CreateDeleteAppDataRequest<TValue>(string appId, string key);
    }

    /// <summary>
    /// Per-app settings on the server.
    /// </summary>
    public interface ISettingApiService
    {
        /// <summary>
        /// Same shape as the app data requests: app id and key, caller-chosen value type, NoResult
        /// for set and delete.
        /// </summary>
        IApiRequest<TValue> CreateGetSettingRequest<TValue>(string appId, string key);
        IApiRequest<NoResult> CreateSetSettingRequest<TValue>(string appId, string key, TValue value);
        IApiRequest<NoResult> CreateDeleteSettingRequest<TValue>(string appId, string key);
    }

    /// <summary>
    /// Test queries on the server.
    /// </summary>
    public interface IQueryApiService
    {
        IApiRequest<List<TestQueryItem>> CreateTestQueryRequest(TestQuery query);
    }

    public interface IConnectionApiServiceFactory
    {
        IConnectionApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner);
    }

    public interface IAppDataApiServiceFactory
    {
        IAppDataApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner);
    }

    public interface ISettingApiServiceFactory
    {
        ISettingApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner);
    }

    public interface IQueryApiServiceFactory
    {
        IQueryApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner);
    }

    public interface ILorreTraApiServiceFactory
    {
        ILorreTraApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner);
    }

    public interface IMediaUploaderServiceFactory
    {
        /// <summary>
        /// Takes the data-server service rather than the state, client factory and runner.
        /// </summary>
        IMediaUploaderService Create(ILorreTraApiService lorreTraApiService);
    }
}
