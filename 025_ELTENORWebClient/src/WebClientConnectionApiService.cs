/*
 * Exposes the availability check and login of BaseConnectionApiService as public methods that take
 * a progress updater and a cancel token. Construction only passes the shared state, client factory
 * and request runner to the base.
 */
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using System.Threading.Tasks;

namespace ELTENOR.WebClient
{   
    internal class WebClientConnectionApiService: BaseConnectionApiService
    {
        public WebClientConnectionApiService(IApiState apiState, IApiClientFactory apiClientFactory, IApiRequestRunner apiRequestRunner) :
             base(apiState, apiClientFactory, apiRequestRunner)
        {
        }        
        /// <summary>
        /// Thin wrapper: the work is done by the base class's _IsAvailableAsync.
        /// </summary>
        public Task<ClientResult> IsAvailable(IProgressUpdater updater, ICancel cancel)
        {
            return _IsAvailableAsync(updater, cancel);
        }

        public Task<ClientResult> Login(IProgressUpdater updater, ICancel cancel)
        {
            // Passes false as the third argument of the base's _LoginAsync.
            return _LoginAsync(updater, cancel, false);
        }
    }
}
