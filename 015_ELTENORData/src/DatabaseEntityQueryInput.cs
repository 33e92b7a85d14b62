using System;
using System.Collections.Generic;
using System.Linq;

using ELTENOR.Model;
using ELTENOR.Library.Utils;

namespace ELTENOR.Data
{
    /// <summary>
    /// Indicates the requested linking between foreign entity Guids
    /// and the foreign entity local  properties that have been sent 
    /// and re-instated as a result of an entity query request.
    /// </summary>
    public enum EntityLinkRequest 
    { 
        Id, // set foreign entity Guids only
        Direct // set foreign entity Guids and local properties    
    }

    /// <summary>
    /// Defines the input to a database entity query request.
    /// </summary>
    public class DatabaseEntityQueryInput
    {
        // Query Type (object must be counstructed to receive query type (no default))
        public DatabaseEntityQueryType Type { get; }

        // Is None Query
        public bool IsNone
        {
            get
            {
                return Type == DatabaseEntityQueryType.None;
            }
        }

        // Is Sync Query
        public bool IsSync
        {
            get
            {
                return Type == DatabaseEntityQueryType.All || 
                       Type == DatabaseEntityQueryType.Incremental;
            }
        }

        // Is Ids Query
        public bool IsFiltered
        {
            get
            {
                return Type == DatabaseEntityQueryType.Athletes || 
                       Type == DatabaseEntityQueryType.Tests || 
                       Type == DatabaseEntityQueryType.Remote ||
                       Type == DatabaseEntityQueryType.Local;
            }
        }

        // Entity Type (entity types such that only low bits are set)
        public EntityTypeFlag Entities { get; set; }

        // After Order if Type equals Incremental... not used otherwise
        public long AfterOrder { get; }

        // Athlete Ids if Type equals Athletes... not used otherwise
        public List<Guid> AthleteIds { get; }

        // Test Ids if Type equals Test... not used otherwise
        public List<Guid> TestIds { get; }

        // Remote Ids if Type equals Remote... not used otherwise
        public List<EntityId> RemoteIds { get; }

        // Local Ids if Type equals Local... not used otherwise
        public List<EntityId> LocalIds { get; }

        // Linking request
        public EntityLinkRequest LinkRequest { get; set; }

        // Used to control aborting a query
        public CancelChecker Cancel { get; set; }

        // Requested Tables (< 128)
        // Table types converted into a list of query code file byte values
        internal List<byte> Tables
        {
            get
            {
                // This is recomputed on every get from the current Entities. The byte cast
                // truncates, so each type value must fit in a byte.
                return Entities.ToTypeList().Select(t => (byte)t).ToList();
            }
        }

        // Non Embedded Tables
        // Table types converted into a list of query code file byte values
        internal List<byte> NonEmbeddedTables
        {
            get
            {
                // Clears the bit with value 16 and keeps every other requested type. For example,
                // Entities 0x13 gives the types for 0x1 and 0x2 only.
                return ((EntityTypeFlag)((int)Entities & ~16)).ToTypeList().Select(t => (byte)t).ToList();
            }
        }

        // Constructor for some query
        private DatabaseEntityQueryInput(DatabaseEntityQueryType type,
                                         EntityTypeFlag entities,
                                         long afterOrder,
                                         List<Guid> athleteIds,
                                         List<Guid> testIds,
                                         List<EntityId> remoteIds,
                                         List<EntityId> localIds)
        {
            // Note: Entities must have been built from a list of EntityType,
            // so type_flag must be 0 if the list was empty.
            if (entities == 0)
            {
                // With no entities the requested type is discarded. The object stays a None query:
                // Type None, Entities 0, every id list null, AfterOrder -1.
                AfterOrder = -1;
                return;
            }

            // Only one id list is ever non-null here, and which one depends on the type chosen by
            // the Build method.
            Type = type;
            Entities = entities;

            AfterOrder = afterOrder;
            AthleteIds = athleteIds;
            TestIds = testIds;
            RemoteIds = remoteIds;
            LocalIds = localIds;
        }

        // Constructor for none query
        private DatabaseEntityQueryInput()
        {
            // -1 means no order position, which matches what the non-incremental builders pass.
            AfterOrder = -1;

            // None Type, no Entities
            // No Athlete Ids, Test Ids, Remote Ids, Local Ids
        }

        // Build None Query
        public static DatabaseEntityQueryInput BuildNone()
        {
            // Returns a None query: IsNone true, IsSync and IsFiltered false, and all id lists
            // null.
            return new DatabaseEntityQueryInput();
        }

        // Build All Query
        public static DatabaseEntityQueryInput BuildAll(EntityTypeFlag entities)
        {
            return new DatabaseEntityQueryInput(DatabaseEntityQueryType.All, entities,
                                                -1, null, null, null, null);
            // All Type, Some Entities (not None)
            // No Athlete Ids, Test Ids, Remote Ids, Local Ids
        }

        // Build Incremental Query
        public static DatabaseEntityQueryInput BuildIncremental(long afterOrder, EntityTypeFlag entities)
        {
            // A negative afterOrder turns the request into an All query. For example, -1 returns
            // every entity, while 0 returns only those after order 0.
            return new DatabaseEntityQueryInput((afterOrder < 0 ? DatabaseEntityQueryType.All : DatabaseEntityQueryType.Incremental),
                                                 entities, afterOrder, null, null, null, null);
            // Incremental Type, Some Entities (not None)
            // No Athlete Ids, Test Ids, Remote Ids, Local Ids

        }

        // Build Athletes Query
        public static DatabaseEntityQueryInput BuildAthletes(List<Guid> athleteIds, EntityTypeFlag entities)
        {
            // A null or empty id list gives a None query, so entities is ignored rather than
            // producing a filtered query with no ids.
            if (athleteIds == null || athleteIds.Count == 0)
            {
                return new DatabaseEntityQueryInput();
            }
            return new DatabaseEntityQueryInput(DatabaseEntityQueryType.Athletes, entities,
                                                -1, athleteIds, null, null, null);
            // Athletes Type, Some Entities (not None)
            // Some Athlete Ids, No Test Ids, Remote Ids, Local Ids
        }

        // Build Tests Query
        public static DatabaseEntityQueryInput BuildTests(List<Guid> testIds, EntityTypeFlag entities)
        {
            // Same rule as BuildAthletes: no test ids gives a None query.
            if (testIds == null || testIds.Count == 0)
            {
                return new DatabaseEntityQueryInput();
            }
            return new DatabaseEntityQueryInput(DatabaseEntityQueryType.Tests, entities,
                                                 -1, null, testIds, null, null);
            // Tests Type, Some Entities (not None)
            // No Athlete Ids, Some Test Ids, No Remote Ids, Local Ids
        }

        // Build Remote Query
        public static DatabaseEntityQueryInput BuildRemote(List<EntityId> remoteIds, EntityTypeFlag entities)
        {
            // Same rule as BuildAthletes: no remote ids gives a None query.
            if (remoteIds == null || remoteIds.Count == 0)
            {
                return new DatabaseEntityQueryInput();
            }
            return new DatabaseEntityQueryInput(DatabaseEntityQueryType.Remote, entities,
                                                 -1, null, null, remoteIds, null);
            // Remote Type, Some Entities (not None)
            // No Athlete Ids, No Test Ids, Some Remote Ids, No Local Ids
        }

        // Build Local Query
        public static DatabaseEntityQueryInput BuildLocal(List<EntityId> localIds, EntityTypeFlag entities)
        {
            // Same rule as BuildAthletes: no local ids gives a None query.
            if (localIds == null || localIds.Count == 0)
            {
                return new DatabaseEntityQueryInput();
            }
            return new DatabaseEntityQueryInput(DatabaseEntityQueryType.Local, entities,
                                                -1, null, null, null, localIds);
            // Local Type, Some Entities (not None)
            // No Athlete Ids, No Tests Ids, No Remote Ids, Some Local Ids
        }
    }
}
