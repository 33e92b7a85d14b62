/*
 * Describes one import action: a source entity with its list of source ids, an optional
 * destination with its ids, and the CSV and reanalysis state gathered while the action runs. The
 * constructor copies both id lists, and the entity type of the whole context comes from the source
 * id. The IsMatch overloads decide whether two contexts, or an id and a context, concern the same
 * entities, which lets callers find overlapping work. A context that is not a ClientImportContext
 * never matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ELTENOR.Model;
using ELTENOR.Library;

using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;


namespace ELTENOR.Client
{
    public class ClientImportContext : IClientActionContext
    {
        public EntityId SourceId { get; }

        public IReadOnlyList<EntityId> SourceIds { get; }

        /// <summary>
        /// Multi means more than one id; an empty or single-id list is not multi.
        /// </summary>
        public bool IsSourceMulti => (SourceIds.Count > 1);

        public EntityId DestId { get; }

        public bool IsDest => (DestId != null);

        public IReadOnlyList<EntityId> DestIds { get; }

        public bool IsDestMulti => (DestIds.Count > 1);

        public bool IsMulti => (IsSourceMulti || IsDestMulti);

        public bool IsBothMulti => (IsSourceMulti && IsDestMulti);


        /// <summary>
        /// SourceId is required by the constructor, so this never dereferences null.
        /// </summary>
        public EntityType EntityType => SourceId.Entity;

        public bool IsRecording => (EntityType == EntityType.Recording);


        // CSV Path and Exception data
        public bool IsCsvIrrelevant { get; set; }
        
        public Exception CsvException { get; set; }
         public bool IsCsvError => CsvException != null;

        public string CsvFilePath { get; set; }

        /// <summary>
        /// Valid requires no exception and a non-blank path.
        /// </summary>
        public bool IsCsvValid => ((IsCsvError == false) &&
                                   StringExtensions.IsEmptyOrWhiteSpace(CsvFilePath) == false);

        /// <summary>
        /// Tested once any of the three outcomes is known: irrelevant, error or valid. A blank path
        /// with no error leaves it untested.
        /// </summary>
        public bool IsCsvTested => IsCsvIrrelevant || IsCsvError || IsCsvValid;


        // Reanalysed status.
        public ClientResultType? Reanalysed { get; set; }


        public ClientImportContext(EntityId sourceId, IEnumerable<EntityId> sourceIds,
                                   EntityId destId, IEnumerable<EntityId> destIds)
        {
            SourceId = sourceId ?? throw new ArgumentNullException(nameof(sourceId));

            // ToList copies the input, so later changes to the caller's collection do not change
            // this context.
            List<EntityId> sourceIdList = sourceIds?.ToList();
            SourceIds = sourceIdList ?? throw new ArgumentNullException(nameof(sourceIds));

            DestId = destId;

            List<EntityId> destIdList = destIds?.ToList();
            DestIds = destIdList ?? throw new ArgumentNullException(nameof(destIds));
        }


        public override string ToString()
        {
            bool isDestMulti = IsDestMulti;
            bool isSourceMulti = IsSourceMulti;
            bool isDest = IsDest;
            bool isCsvTested = IsCsvTested;
            // Brackets are added only when there is more than the source to show. A single source
            // with nothing else prints "Source=S", while three sources print "[Source=S, 3
            // sources]".
            bool isData = (isDestMulti || isSourceMulti || isDest || isCsvTested);

            // In the CSV part, irrelevant takes precedence over found, and found requires
            // IsCsvValid.
            return $"{(isData ? "[" : "")}Source={SourceId}" +
                   $"{(isSourceMulti ? $", {SourceIds.Count} sources" : "")}" +
                   $"{(isDest ? $", Dest={DestId}" : "")}" +
                   $"{(isDestMulti ? $", {DestIds.Count} destinations" : "")}" +
                   $"{(isCsvTested ? IsCsvIrrelevant ? ", CSV irrelevant" :
                                     IsCsvValid ? ", CSV found" : ", CSV not found" : "")}" +
                   $"{(isData ? "]" : "")}";
        }

        public static bool IsMatch(IClientActionContext lhs, IClientActionContext rhs)
        {
            // The as casts turn any other context type into null, which the typed overload treats
            // as no match.
            return IsMatch(lhs as ClientImportContext, rhs as ClientImportContext);
        }

        public static bool IsMatch(ClientImportContext lhs, ClientImportContext rhs)
        {
            if (lhs == null || rhs == null) return false;
            // The same instance always matches. Otherwise the types must agree and at least one id
            // must appear in both source lists or in both destination lists. A source id found
            // only among the other context's destinations does not count.
            if (lhs == rhs) return true;

            if (lhs.EntityType != rhs.EntityType) return false;
            if (lhs.SourceIds.Any(id => rhs.SourceIds.Contains(id))) return true;
            if (lhs.DestIds.Any(id => rhs.DestIds.Contains(id))) return true;

            return false;
        }

        public static bool IsMatch(EntityId id, IClientActionContext context)
        {
            return IsMatch(id, context as ClientImportContext);
        }

        public static bool IsMatch(EntityId id, ClientImportContext context)
        {
            if (id == null|| context == null) return false;

            // The id must have the context's entity type and appear in either its source list or
            // its destination list.
            if (id.Entity != context.EntityType) return false;
            if (context.SourceIds.Contains(id)) return true;
            if (context.DestIds.Contains(id)) return true;

            return false;
        }
    }
}
