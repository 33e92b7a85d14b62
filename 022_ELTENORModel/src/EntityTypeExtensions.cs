using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;

namespace ELTENOR.Model
{
    /// <summary>
    /// Extensions for <see cref="EntityType"/>.
    /// </summary>
    public static class EntityTypeExtensions
    {
        /// <summary>
        /// Highest value returned by DependencyOrder.
        /// </summary>
        public const int MaxDependencyOrderValue = 13;

        /// <summary>
        /// Gets the dependency delete order for the EntityType, lowest value is last
        /// and the highest value is the first to delete in a batch delete operation.
        /// </summary> 
        public static int DependencyOrder(this EntityType self)
        {
            // Values outside the table, including negative casts, get order 0 rather than
            // throwing.
            var index = (int)self;
            // Example: Trial has index 5, so its delete order is 7.
            if (index >= 0 && index < _DependencyOrder.Length) return _DependencyOrder[index];
            return 0;
        }

        /// <summary>
        /// Gets a list of all EntityType.
        /// </summary> 
        public static IEnumerable<EntityType> EntityTypeList()
        {
            // This is the display list, not the enum order; indexes with no entry are left out.
            return _ListOrder;
        }

        /// <summary>
        /// Gets the user sort order for the EntityType.
        /// </summary> 
        public static int SortOrder(this EntityType self)
        {
            // Unknown or out-of-range values share order 0 with the first entry.
            var index = (int)self;
            if (index >= 0 && index < _SortOrder.Length) return _SortOrder[index];
            return 0;
        }

        /// <summary>
        /// Indicates that the EntityType can embed trial content.
        /// </summary> 
        public static bool CanEmbed(this EntityType self)
        {
            return self == EntityType.Test;
        }

        /// <summary>
        /// Indicates that the EntityType is embedded.
        /// </summary> 
        public static bool IsEmbedded(this EntityType self)
        {
            return self == EntityType.Trial;
        }

        /// <summary>
        /// Indicates that the EntityType has data which may be imported and exported.
        /// </summary> 
        public static bool CanLoadData(this EntityType self)
        {
            return self == EntityType.Recording || self == EntityType.Test ||
                self == EntityType.AthleteMedia || self == EntityType.TestMedia || self == EntityType.RecordingMedia;
        }

        /// <summary>
        /// Indicates that the EntityType has data which may be merged with one in the database.
        /// </summary> 
        public static bool CanMergeData(this EntityType self)
        {
            return self == EntityType.Recording || self == EntityType.Test || self == EntityType.Trial || 
                self == EntityType.AthleteMedia || self == EntityType.TestMedia || self == EntityType.RecordingMedia;
        }

        /// <summary>
        /// Indicates that the EntityType is disabled from any modifications.
        /// </summary> 
        public static bool IsModifyDisabled(this EntityType self)
        {
            return self == EntityType.AthleteMedia || self == EntityType.TestMedia || self == EntityType.RecordingMedia;
        }

        /// <summary>
        /// Indicates that the EntityType has media data.
        /// </summary> 
        public static bool IsMedia(this EntityType self)
        {
            return self == EntityType.AthleteMedia || self == EntityType.TestMedia || self == EntityType.RecordingMedia;
        }

        /// <summary>
        /// Indicates that the EntityType has data which is filtered by permissions.
        /// </summary> 
        public static bool IsPermissionFiltered(this EntityType self)
        {
            return self == EntityType.Athlete || self == EntityType.Recording || self == EntityType.Test || self == EntityType.Trial;
        }

        /// <summary>
        /// Indicates that the EntityType can be changed ownership between my and other permissions groups.
        /// </summary> 
        public static bool CanChangeOwner(this EntityType self)
        {
            return self == EntityType.AttributeValue || self == EntityType.Recording || self == EntityType.Test || self == EntityType.Trial;
        }

        /// <summary>
        /// Indicates that the EntityType is the ultimate owner of entities.
        /// </summary> 
        public static bool IsOwnerType(this EntityType self)
        {
            return self == EntityType.Athlete || self == EntityType.AttributeType || self == EntityType.Recording || self == EntityType.Test;
        }

        /// <summary>
        /// Indicates that the EntityType is owned by a referenced entity.
        /// </summary> 
        public static bool IsOwnedType(this EntityType self)
        {
            return self == EntityType.AthleteMedia || self == EntityType.AttributeValue || self == EntityType.Recording ||
                self == EntityType.RecordingMedia || self == EntityType.Test || self == EntityType.TestMedia || self == EntityType.Trial;
        }

        /// <summary>
        /// Converts a Primary entity type into an Entity flag.
        /// Returns None if the input is not a primary entity type.
        /// </summary>
        public static EntityTypeFlag ToFlag(this EntityType self)
        {
            // Indexes with a None entry in the table map to None, so they never match any flag.
            var index = (int)self;
            if (index >= 0 && index < _FlagOrder.Length) return _FlagOrder[index];
            return EntityTypeFlag.None;
       }

        /// <summary>
        /// Converts a sequence of primary entity type into an Entity flag.
        /// </summary>
        public static EntityTypeFlag ToFlags(this IEnumerable<EntityType> self)
        {
            var flags = EntityTypeFlag.None;
            // An empty sequence leaves the result as None.
            foreach (var entityType in self) flags |= entityType.ToFlag();
            return flags;
        }

        /// <summary>
        /// Converts an Entity flag into a list of primary entity types.
        /// </summary>
        public static List<EntityType> ToTypeList(this EntityTypeFlag self)
        {
            var types = new List<EntityType>();
            // Loops over the enum by index up to the table length, so a type with a higher index
            // than the table is never reported.
            for (var entityType = EntityType.Athlete; (int)entityType < _FlagOrder.Length; entityType++)
                if (entityType.MatchFlag(self)) types.Add(entityType);
            return types;
        }

        /// <summary>
        /// Converts an Entity flag into a hash set of primary entity types.
        /// </summary>
        public static HashSet<EntityType> ToTypeHash(this EntityTypeFlag self)
        {
            var types = new HashSet<EntityType>();
            // Same walk as ToTypeList; only types whose own flag is set are added.
            for (var entityType = EntityType.Athlete; (int)entityType < _FlagOrder.Length; entityType++)
                if (entityType.MatchFlag(self)) types.Add(entityType);
            return types;
        }

        /// <summary>
        /// Determines if all flags match.
        /// </summary>
        public static bool MatchAll(this EntityTypeFlag self, EntityTypeFlag flags) => (self & flags) == flags;

        /// <summary>
        /// Determines if any flag matches.
        /// </summary>
        public static bool MatchOne(this EntityTypeFlag self, EntityTypeFlag flags) => (self & flags) != 0;

        /// <summary>
        /// Determines if the type flag matches.
        /// </summary>
        public static bool MatchType(this EntityTypeFlag self, EntityType type) => self.MatchOne(type.ToFlag());

        /// <summary>
        /// Determines if the type flag matches.
        /// </summary>
        public static bool MatchFlag(this EntityType self, EntityTypeFlag flags) => flags.MatchOne(self.ToFlag());

        /// <summary>
        /// Gets a name for the set of flags. Prefixes the list with either "core" or "test" when only one set is defined.
        /// </summary>
        public static string DataName(this EntityTypeFlag self, string data = "data")
        {
            // No flags gives the bare word, with no prefix.
            if (self == EntityTypeFlag.None) return data;
            const EntityTypeFlag core = EntityTypeFlag.Athlete | EntityTypeFlag.AttributeType |
                                 EntityTypeFlag.AttributeValue | EntityTypeFlag.AthleteMedia;
            const EntityTypeFlag test = EntityTypeFlag.Test | EntityTypeFlag.Trial |
                 EntityTypeFlag.Recording | EntityTypeFlag.TestMedia | EntityTypeFlag.RecordingMedia;
            // A set counts as core or test only when it holds every flag of that group.
            var cor = self.MatchAll(core);
            var tst = self.MatchAll(test);
            // Holding both full groups or neither gives the bare word; holding one full group adds
            // its prefix.
            if (cor == tst) return data;
            return cor ? $"core {data}" : $"test {data}";
        }

        /// <summary>
        /// Indexed by the integer value of EntityType, so entries must stay in enum order. Deletion
        /// runs from the highest value to the lowest, and the top value must equal
        /// MaxDependencyOrderValue (13).
        /// </summary>
        private static readonly int[] _DependencyOrder = 
        {
            0,
            3,
            1,
            2,
            6,
            7,
            5,
            0,
            10,
            11,
            12,
            13,
            4,
            9,
            0,
            0,
            8,
        };

        private static readonly EntityType[] _ListOrder = 
        {
            EntityType.Athlete,               
            EntityType.Recording,               
            EntityType.Test,               
            EntityType.Trial,               
            EntityType.AttributeType,               
            EntityType.AttributeValue,               
            EntityType.AthleteMedia,               
            EntityType.RecordingMedia,               
            EntityType.TestMedia,               
            EntityType.Protocol,               
            EntityType.AthleteProtocol,               
            EntityType.ProtocolTest,               
            EntityType.Tokens,               
        };

        /// <summary>
        /// Indexed by enum value like _DependencyOrder; a gap entry gives 0, which ties with the
        /// first type.
        /// </summary>
        private static readonly int[] _SortOrder = 
        {
            0,
            1,
            6,
            7,
            3,
            4,
            2,
            0,
            11,
            12,
            13,
            14,
            8,
            10,
            0,
            0,
            9,
        };

        /// <summary>
        /// Indexed by enum value; each None entry marks a type that is not primary, so ToFlag and
        /// MatchFlag skip it.
        /// </summary>
        private static readonly EntityTypeFlag[] _FlagOrder = 
        {
            EntityTypeFlag.None,
            EntityTypeFlag.Athlete,
            EntityTypeFlag.AttributeType,
            EntityTypeFlag.AttributeValue,
            EntityTypeFlag.Test,
            EntityTypeFlag.Trial,
            EntityTypeFlag.Recording,
            EntityTypeFlag.None,               
            EntityTypeFlag.Protocol,               
            EntityTypeFlag.AthleteProtocol,               
            EntityTypeFlag.ProtocolTest,               
            EntityTypeFlag.Tokens,               
            EntityTypeFlag.AthleteMedia,            
            EntityTypeFlag.TestMedia,             
            EntityTypeFlag.None,               
            EntityTypeFlag.None,               
            EntityTypeFlag.RecordingMedia,               
            EntityTypeFlag.Injury,
        };

        /// <summary>
        /// Maps each type to the attribute scope that applies to it; types with no mapping get
        /// None.
        /// </summary>
        public static AttributeScope ToRelevantAttributeScope(this EntityType entityType)
        {
            switch (entityType)
            {
                case EntityType.Athlete:
                case EntityType.AthleteMedia:
                    return AttributeScope.Athlete;

                case EntityType.Test:
                case EntityType.Trial:
                case EntityType.Recording:
                case EntityType.TestMedia:
                case EntityType.RecordingMedia:
                    return AttributeScope.Test;

                default: return AttributeScope.None;
            }
        }
    }
}
