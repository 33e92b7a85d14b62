/*
 * Supplies the online side of a client by building a media uploader over caller-supplied or
 * in-memory storage and by handing out software-update and client-identity requests from the
 * connection service. InitialiseStorage must run before MediaUploaderService can be used, because
 * that property stays null until then; Dispose releases the uploader and clears it.
 */
using LorreTra.ApiServices.Requests;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using LorreTra.ClientModel.Services;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Threading.Tasks;

namespace ELTENOR.WebClient
{
    internal class WebClientOnline : IClientOnline, IDisposable
    {
        private TraceSource Trace { get; }
        private WebClientConnectionApiService ConnectionApiService { get; }
        private WebClientLorreTraApiService LorreTraApiService { get; }
        /// <summary>
        /// Null until InitialiseStorage succeeds, and null again after Dispose.
        /// </summary>
        public IMediaUploaderService MediaUploaderService { get; private set; }

        public WebClientOnline(TraceSource trace,
            WebClientConnectionApiService connectionApiService,
            WebClientLorreTraApiService lorreTraApiService)
        {
            Trace = trace;
            // Both API services are required, but the trace may be null, so each trace call uses
            // the null-conditional operator.
            this.ConnectionApiService = connectionApiService ?? throw new ArgumentNullException("connectionApiService");
            this.LorreTraApiService = lorreTraApiService ?? throw new ArgumentNullException("lorreTraApiService");
            Trace?.TraceVerbose("WebClientOnline: Created");
        }

        /// <summary>
        /// Works before InitialiseStorage too: the cast and null-conditional call skip disposal
        /// when there is no uploader or it isn't IDisposable.
        /// </summary>
        public void Dispose()
        {
            (MediaUploaderService as IDisposable)?.Dispose();
            MediaUploaderService = null;

            Trace?.TraceVerbose("WebClientOnline: Disposed");
        }

        public Task<ClientResult> InitialiseStorage(IMediaUploaderStorage mediaUploaderStorage)
        {
            try
            {
                // The state and path objects are passed to both the content and the service, so
                // both share one upload state.
                var mediaUploaderState = new MediaUploaderState();
                var mediaUploaderPath = new NoMediaUploaderPath();
                var mediaUploaderContent = new LorreTra.ApiServices.Services.MediaUploaderContent(mediaUploaderState, mediaUploaderPath);

                var storage = mediaUploaderStorage;
                // A null storage argument falls back to storage held in memory.
                if (storage == null)
                {
                    storage = new MediaUploaderMemoryStorage();
                }

                this.MediaUploaderService =
                    new MediaUploaderService(storage, mediaUploaderContent,mediaUploaderState, mediaUploaderPath,
                                    new LorreTraApiService(LorreTraApiService));

                // Completes synchronously, and any exception is returned inside a ClientResult
                // rather than thrown.
                return Task.FromResult(ClientResult.Ok);
            }
            catch (Exception e)
            {
                return Task.FromResult(new ClientResult(e));
            }
        }

        public IClientRequest<SoftwareUpdate> CreateSoftwareUpdateRequest(string appId)
        {
            // If the service yields null, the caller still gets a request object, which reports
            // "API not available".
            return ConnectionApiService?.CreateSoftwareUpdateRequest(appId) ??
                new ApiErrorRequest<SoftwareUpdate>("Software update check", "API not available");
        }

        public IClientRequest<IClientIdentity> CreateClientIdentityRequest()
        {
            return ConnectionApiService?.CreateClientIdentityRequest() ??
                new ApiErrorRequest<IClientIdentity>("Client identity", "API not available");
        }
    }
}
