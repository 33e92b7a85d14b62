/*
 * Athlete lookups by id, by source id or by name, added to the shared create, modify, delete and
 * observable collection members.
 */
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientAccessAthlete : IClientAccessEntity<Athlete, Athlete>
    {
        Task<Athlete> GetByIdAsync(Guid id, RegisterType register = RegisterType.Basic);

        /// <summary>
        /// Returns only the name and, unlike the other lookups, takes no RegisterType, whose
        /// default elsewhere is Basic.
        /// </summary>
        Task<string> GetNameByIdAsync(Guid id);

        Task<Athlete> GetBySourceIdAsync(Guid sourceId, RegisterType register = RegisterType.Basic);

        Task<Athlete> GetByNameAsync(string name, RegisterType register = RegisterType.Basic);

        Task<IList<Athlete>> GetCollectionAsync(RegisterType register = RegisterType.Basic);
    }
}
