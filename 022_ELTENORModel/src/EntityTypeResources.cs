/*
 * Builds a StringResource for each entity type under an optional prefix, and picks one by entity
 * type and attribute scope. Some resources are taken from EntityType values through EnumUtils, and
 * others from fixed resource names in this assembly. A few combine an enum value with a fixed
 * name. All resources are created once in the constructor. The Get methods then choose among them:
 * attribute types and values are renamed by scope, Athlete giving category and group and Test
 * giving tag type and tag value. Any other scope falls back to the generic names.
 */
using System.Reflection;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    public class EntityTypeResources
    {
        public string Prefix { get; }
        public StringResource None { get; }
        public StringResource Record { get; }
        public StringResource Attribute { get; }
        public StringResource AttributeType { get; }
        public StringResource AttributeValue { get; }
        public StringResource Category { get; }
        public StringResource Group { get; }
        public StringResource Injury { get; }
        public StringResource TagType { get; }
        public StringResource TagValue { get; }
        public StringResource Athlete { get; }
        public StringResource AthleteMedia { get; }
        public StringResource Recording { get; }
        public StringResource RecordingMedia { get; }
        public StringResource Test { get; }
        public StringResource Trial { get; }
        public StringResource TestMedia { get; }
        public StringResource Tokens { get; }

        /// <summary>
        /// This property is private, but GetAttributeValueType still returns it for scopes other
        /// than Athlete and Test.
        /// </summary>
        private StringResource AttributeValueType { get; }
        public StringResource GroupCategory { get; }
        public StringResource TagValueType { get; }
        public StringResource AthleteGroup { get; }
        public StringResource AthleteInjury { get; }
        public StringResource TestTagValue { get; }

        public EntityTypeResources(string prefix = null)
        {
            Prefix = prefix;
            // Named resources are looked up in the assembly that contains this class.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();

            // No entity type and types that don't depend on scope
            None = EnumUtils.ToValueStringResource(EntityType.None, prefix);
            Record = new NamedStringResource("EntityType_Record", prefix, executingAssembly);
            Attribute = new NamedStringResource("EntityType_Attribute", prefix, executingAssembly);
            AttributeType = EnumUtils.ToValueStringResource(EntityType.AttributeType, prefix);
            AttributeValue = EnumUtils.ToValueStringResource(EntityType.AttributeValue, prefix);
            Category = new NamedStringResource("EntityType_Category", prefix, executingAssembly);
            Group = new NamedStringResource("EntityType_Group", prefix, executingAssembly);
            Injury = new NamedStringResource("EntityType_Injury", prefix, executingAssembly);
            TagType = new NamedStringResource("EntityType_TagType", prefix, executingAssembly);
            TagValue = new NamedStringResource("EntityType_TagValue", prefix, executingAssembly);
            Athlete = EnumUtils.ToValueStringResource(EntityType.Athlete, prefix);
            AthleteMedia = EnumUtils.ToValueStringResource(EntityType.AthleteMedia, prefix);
            Recording = EnumUtils.ToValueStringResource(EntityType.Recording, prefix);
            RecordingMedia = EnumUtils.ToValueStringResource(EntityType.RecordingMedia, prefix);
            Test = EnumUtils.ToValueStringResource(EntityType.Test, prefix);
            Trial = EnumUtils.ToValueStringResource(EntityType.Trial, prefix);
            TestMedia = EnumUtils.ToValueStringResource(EntityType.TestMedia, prefix);
            Tokens = EnumUtils.ToValueStringResource(EntityType.Tokens, prefix);

            // Types that do depend on scope
            AttributeValueType = new NamedStringResource("EntityType_AttributeValueType", prefix, executingAssembly);
            GroupCategory = new NamedStringResource("EntityType_GroupCategory", prefix, executingAssembly);
            TagValueType = new NamedStringResource("EntityType_TagValueType", prefix, executingAssembly);

            // Composite types that mix enumeration bases with constant name bases
            AthleteGroup = new EnumAndNamedStringResource<EntityType>(EntityType.Athlete, "EntityType_Group", null, Prefix, executingAssembly);
            AthleteInjury = new EnumAndNamedStringResource<EntityType>(EntityType.Athlete, "EntityType_Injury", null, Prefix, executingAssembly);
            TestTagValue = new EnumAndNamedStringResource<EntityType>(EntityType.Test, "EntityType_TagValue", null, Prefix, executingAssembly);
        }

        /// <summary>
        /// The default scope None makes AttributeType and AttributeValue resolve to their generic
        /// resources.
        /// </summary>
        public StringResource Get(EntityType entityType, AttributeScope scope = AttributeScope.None)
        {
            switch (entityType)
            {
                case EntityType.None:
                    return None;
                case EntityType.AttributeType:
                    // Scope matters only for these two entity types; every other case ignores it.
                    return GetAttributeType(scope);
                case EntityType.AttributeValue:
                    return GetAttributeValue(scope);
                case EntityType.Athlete:
                    return Athlete;
                case EntityType.AthleteMedia:
                    return AthleteMedia;
                case EntityType.Recording:
                    return Recording;
                case EntityType.RecordingMedia:
                    return RecordingMedia;
                case EntityType.Test:
                    return Test;
                case EntityType.Trial:
                    return Trial;
                case EntityType.TestMedia:
                    return TestMedia;
                case EntityType.Tokens:
                    return Tokens;
                default:
                    // Entity types not listed above get a new resource built on each call rather
                    // than a cached one.
                    return EnumUtils.ToValueStringResource(entityType, Prefix);
            }
        }

        /// <summary>
        /// Identical to Get except that EntityType.None yields the Record resource instead of None.
        /// </summary>
        public StringResource GetRecord(EntityType entityType, AttributeScope scope = AttributeScope.None)
        {
            return entityType == EntityType.None ? Record : Get(entityType, scope);
        }

        /// <summary>
        /// For example, Athlete gives Category, Test gives TagType, and None or any other scope
        /// gives the generic AttributeType.
        /// </summary>
        public StringResource GetAttributeType(AttributeScope scope)
        {
            switch (scope)
            {
                case AttributeScope.Athlete:
                    return Category;
                case AttributeScope.Test:
                    return TagType;
                default:
                    return AttributeType;
            }
        }

        public StringResource GetAttributeValue(AttributeScope scope)
        {
            switch (scope)
            {
                case AttributeScope.Athlete:
                    return Group;
                case AttributeScope.Test:
                    return TagValue;
                default:
                    return AttributeValue;
            }
        }

        /// <summary>
        /// Follows the same scope mapping as the two methods above: Athlete gives GroupCategory,
        /// Test gives TagValueType, and anything else gives the private AttributeValueType.
        /// </summary>
        public StringResource GetAttributeValueType(AttributeScope scope)
        {
            switch (scope)
            {
                case AttributeScope.Athlete:
                    return GroupCategory;
                case AttributeScope.Test:
                    return TagValueType;
                default:
                    return AttributeValueType;
            }
        }
    }
}
