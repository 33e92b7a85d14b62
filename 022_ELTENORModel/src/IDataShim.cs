/*
 * Asynchronous data access contract: read attribute types and values, athletes, recordings and
 * jumps by id or name, count jumps and trials, and add or update entities. Most getters take a
 * RegisterType that defaults to RegisterType.No, and some take a flag saying whether to load
 * heavier data as well. Implementations must also be disposed, since the interface extends
 * IDisposable.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    public interface IDataShim : IDisposable
    {
        Task<AttributeType> GetAttributeTypeAsync(Guid typeId,
                     RegisterType register = RegisterType.No);
        Task<AttributeValue> GetAttributeValueAsync(Guid valueId,
                     RegisterType register = RegisterType.No);
        Task<Guid> GetAttributeValueIdByNameAsync(Guid attributeTypeId, string name);
        Task<Guid> GetAttributeValueIdByTypeValueNamesAsync(AttributeScope scope, string attributeTypeName, string attributeValueName);
        Task<Guid> GetAttributeTypeIdByNameAsync(AttributeScope scope, string name);

        Task<Athlete> GetAthleteByIdAsync(Guid athleteId,
                     RegisterType register = RegisterType.No);
        /// <summary>
        /// Looks up by the athlete's source id instead of its own id.
        /// </summary>
        Task<Athlete> GetAthleteBySourceIdAsync(Guid sourceId,  // no loader
                     RegisterType register = RegisterType.No);
        Task<Athlete> GetAthleteByNameAsync(string name,
                RegisterType register = RegisterType.No);

        Task<Recording> GetRecordingByIdAsync(Guid recordingId,
                     bool loadData = false,
                     RegisterType register = RegisterType.No);
        /// <summary>
        /// The from flags default to Cache only; Source, or All (Cache | Source), select other
        /// origins.
        /// </summary>
        Task<Jump> GetJumpByIdAsync(Guid jumpId,
                     bool loadTrialResults = false,
                     RegisterType register = RegisterType.No,
                     EntityFromType from = EntityFromType.Cache);

        Task<Jump> GetJumpWithResultsAsync(Guid jumpId,
                    RegisterType register = RegisterType.No);
        Task<JumpRecording> GetJumpRecordingByIdAsync(Guid jumpId,
                    bool loadData = false,
                    RegisterType register = RegisterType.No);

        Task<int> CountMatchingJumpsAsync(Guid athleteId,
                        DateTime recordingDate, string jumpTypeId);

        /// <summary>
        /// Progress may be left null, and an omitted token is a default CancellationToken, which
        /// never cancels.
        /// </summary>
        Task<Tuple<int, int, int>> CountMaxTrialsInJumpsAsync(
            List<Guid> jumpIds,
            IProgress progress = null,
            System.Threading.CancellationToken cancelToken = new System.Threading.CancellationToken());

        // ---------------------------------------------------------------
        // Creation and update

        Task<Guid> AddAttributeTypeAsync(AttributeType attributeType);
        Task<Guid> AddAttributeValueAsync(AttributeValue attributeValue);

        Task<Guid> AddAthleteAsync(Athlete newAthlete);
        /// <summary>
        /// part takes EntityPart flags, for example EntityParts.All = Members | Attributes |
        /// Embedded | Data = 15.
        /// </summary>
        Task<Guid> AddRecordingAsync(Recording recording, EntityPart part);
        Task<Guid> AddJumpAsync(Jump jump);
        Task UpdateJumpAsync(Jump jump, EntityPart part);
    }
}
