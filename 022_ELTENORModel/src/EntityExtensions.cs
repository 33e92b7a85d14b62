/*
 * Helper extensions for IEntity: link creation, queries on source, registration and load state,
 * and display text. GetEntityLink builds a value link through an entity access when one is
 * available, and a direct link otherwise. EntityToString combines ToStringResource, the Id and
 * InfoName. ToStringResource uses GetAttributeScope so that attribute types and values resolve a
 * scope-specific resource.
 */
using ELTENOR.Library;

namespace ELTENOR.Model {
    #region 'Static' class EntityExtensions



    public static class EntityExtensions {

        //--Methods--

        public static EntityLink<T> GetEntityLink<T>(this T self) where T : class, IEntity {
            // A null entity gives a null link instead of throwing.
            if (self == null) {
                return null;
            }
            if (self.Access != null) {
                return EntityLink<T>.FromValue(self.EntityId, self.Access, self);
            }
            return EntityLink<T>.FromDirect(self);
        }

        public static EntityLink<T> GetEntityLink<T>(this T self, IEntityAccess access) where T : class, IEntity {
            if (self == null) {
                return null;
            }
            // The given access takes precedence; a null access falls back to the entity's own
            // access.
            if (access == null) {
                access = self.Access;
            }
            if (access != null) {
                return EntityLink<T>.FromValue(self.EntityId, access, self);
            }
            return EntityLink<T>.FromDirect(self);
        }

        /// <summary>
        /// An entity with no access reports EntitySourceType.None.
        /// </summary>
        public static EntitySourceType SourceType(this IEntity entity) => entity.Access?.SourceType ?? EntitySourceType.None;

        public static bool IsRegistered(this IEntity entity) => entity.RegisterType != RegisterType.No;

        public static bool IsLoaded(this IEntity entity) => entity.DataState.IsLoaded();
        public static bool IsLoadingFailed(this ILoadableEntity entity) => entity.DataState.IsLoadingFailed();

        public static string EntityToString(this IEntity entity, bool incId = true, bool incPlaceholder = true) {
            string infoName = entity.InfoName;
            // Produces the type text, a space and the Id when incId is set, and " - InfoName" only
            // when InfoName is not blank. A placeholder entity takes its type text from the
            // placeholder resources when incPlaceholder is set.
            return $"{entity.ToStringResource(incPlaceholder && entity.IsPlaceholder ? ModelResources.PlaceholderEntityType : null)}{(incId ? $" {entity.Id}" : "")}{(infoName.IsEmptyOrWhiteSpace() ? "" : " - " + infoName)}";
        }

        public static AttributeScope GetAttributeScope(this IEntity entity) {
            if (entity is null) {
                return AttributeScope.None;
            }
            // The Entity value and the runtime type must agree. For example,
            // EntityType.AttributeType on an object that is not an AttributeType falls through to
            // None.
            switch (entity.Entity) {
                case EntityType.AttributeType: if (entity is AttributeType attributeType) return attributeType.Scope; break;
                case EntityType.AttributeValue: if (entity is AttributeValue attributeValue) return attributeValue.TypeScope; break;
            }
            return AttributeScope.None;
        }

        /// <summary>
        /// A null entity resolves as EntityType.None with scope None.
        /// </summary>
        public static StringResource ToStringResource(this IEntity entity, EntityTypeResources entityTypeResources = null)
            => (entityTypeResources ?? ModelResources.EntityType).Get(entity?.Entity ?? EntityType.None, entity is null ? AttributeScope.None : entity.GetAttributeScope());

        public static StringResource ToStringResource(this EntityType entityType, AttributeScope attributeScope = AttributeScope.None, EntityTypeResources entityTypeResources = null)
            => (entityTypeResources ?? ModelResources.EntityType).Get(entityType, attributeScope);


    }//end of class

    #endregion

}//end of namespace
