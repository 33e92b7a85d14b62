/*
 * Athlete media access that adds a load by id and a full collection to the shared entity members.
 */
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientAccessAthleteMedia : IClientAccessEntity<AthleteMedia, AthleteMedia>
    {
        /// <summary>
        /// The immediate flag defaults to false.
        /// </summary>
        Task<AthleteMedia> LoadByIdAsync(Guid id, RegisterType register = RegisterType.Basic, bool immediate = false);

        Task<IList<AthleteMedia>> GetCollectionAsync(RegisterType register = RegisterType.Basic);
    }

}
