/*
 * Creates LorreTraApiService instances that share one ETag service and one create-id strategy,
 * both given at construction. Each Create call supplies its own state, client factory and request
 * runner.
 */
using LorreTra.ApiServices.Interfaces;
using System;

namespace LorreTra.ApiServices.Services
{
    public class LorreTraApiServiceFactory : ILorreTraApiServiceFactory
    {
        private IETagService ETagService { get; }

        private IApiCreateIdStrategy ApiCreateIdStrategy { get; }

        public LorreTraApiServiceFactory(IETagService etagService, IApiCreateIdStrategy apiCreateIdStrategy)
        {
            ETagService = etagService ?? throw new ArgumentNullException(nameof(etagService));

            ApiCreateIdStrategy = apiCreateIdStrategy ?? throw new ArgumentNullException(nameof(apiCreateIdStrategy));
        }

        public ILorreTraApiService Create(IApiState apiState, IApiClientFactory clientFactory, IApiRequestRunner apiRequestRunner)
        {
            // Builds a new service on every call; the per-call arguments are not null-checked
            // here.
            var service = new LorreTraApiService(apiState, clientFactory, apiRequestRunner, ETagService, ApiCreateIdStrategy);
            return service;
        }
    }
}
