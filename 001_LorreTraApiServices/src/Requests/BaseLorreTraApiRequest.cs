/*
 * Base for requests against the LorreTra service: holds the required service and converts DTOs
 * into client action and transfer results. Each DTO goes through conv into an entity, through the
 * optional extract into embedded actions, and is wrapped with its ETag, timestamps and legacy id;
 * transfer results are tagged with the service's SourceType.
 */
using LorreTra.ApiServices.Dto;
using LorreTra.ApiServices.Entities;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using ELTENOR.Model;
using System;
using System.Linq;
using System.Collections.Generic;

namespace LorreTra.ApiServices.Requests
{
    internal abstract class BaseLorreTraApiRequest<TResult> : ApiRequest<TResult> where TResult : class
    {
        /// <summary>
        /// Uses the base request's parameterless constructor, so no request context is passed; a
        /// null service throws.
        /// </summary>
        public BaseLorreTraApiRequest(BaseLorreTraApiService apiService)
        {
            ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
        }

        public BaseLorreTraApiRequest(BaseLorreTraApiService apiService, IApiRequestContext requestContext) : base(requestContext)
        {
            ApiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
        }

        internal BaseLorreTraApiService ApiService { get; }

        /// <summary>
        /// A null dto gives null, and conv must return non-null because its EntityId is read; every
        /// action is marked Modified whatever the DTO describes.
        /// </summary>
        protected ClientActionResult ToActionResult<TRES, TDTO>(TDTO dto, Func<TDTO, ConvEntityFlags, TRES> conv, Func<TDTO, ConvEntityFlags, TRES, List<ClientActionResult>> extract, ConvEntityFlags flags)
            where TRES : class, IEntity
            where TDTO : class, IDto
        {
            if (dto == null)
                return null;

            var value = conv(dto, flags);
            var embedded = extract != null ? extract(dto, flags, value) : null;

            // The Members part marks that the action carries the tag, times and legacy id passed.
            var action = new ClientActionResult(value.EntityId, UpdateType.Modified, value, Tag.FromString(dto?.ETag), dto?.LastModified, dto?.Created,
                    EntityId.FromValue(value.Entity, dto?.LegacyId), null, EntityPart.Members, true);

            // Embedded actions from extract are appended through EnsureEmbeddedActions.
            if (embedded != null)
                action.EnsureEmbeddedActions().AddRange(embedded);

            return action;
        }

        protected ClientTransferResult ToTransferResult<TRES, TDTO>(TDTO dto, Func<TDTO, ConvEntityFlags, TRES> conv, Func<TDTO, ConvEntityFlags, TRES, List<ClientActionResult>> extract, ConvEntityFlags flags)
            where TRES : class, IEntity
            where TDTO : class, IDto
        {
            ClientTransferResult et = new ClientTransferResult(ApiService.SourceType);

            // A null dto yields an empty transfer result rather than null.
            if (dto != null)
                et.Add(ToActionResult<TRES, TDTO>(dto, conv, extract, flags));

            return et;
        }

        protected ClientTransferResult ToTransferResult<TRES, TDTO>(IEnumerable<TDTO> dtos, Func<TDTO, ConvEntityFlags, TRES> conv, Func<TDTO, ConvEntityFlags, TRES, List<ClientActionResult>> extract, ConvEntityFlags flags)
            where TRES : class, IEntity
            where TDTO : class, IDto
        {
            ClientTransferResult rt = new ClientTransferResult(ApiService.SourceType);

            // Null entries are skipped, so three DTOs with one null give two actions; dtos itself
            // must not be null.
            foreach (TDTO dto in dtos.Where(dto => dto != null))
                rt.Add(ToActionResult<TRES, TDTO>(dto, conv, extract, flags));

            return rt;
        }
    }
}
