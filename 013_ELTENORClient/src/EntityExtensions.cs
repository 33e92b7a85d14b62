/*
 * Extension helpers for entities, entity links and entity ids: they build display text, fetch an
 * entity again through its Access object, make a placeholder copy, pass attribute display settings
 * to entities that accept them, and translate link ids.
 */
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Client
{
  public static class EntityExtensions
  {
    #region IEntity

    public static string GetInfo(this IEntity self, EntityInfoFlag flags = EntityInfoFlag.Type)
    {
      // Short wins over Full, and InfoName is used when neither is set; with Type and Quote the
      // result looks like "<type> '<info>'".
      var info = flags.HasFlag(EntityInfoFlag.Short) ? self.Name : flags.HasFlag(EntityInfoFlag.Full) ? self.FullName : self.InfoName;
      if (flags.HasFlag(EntityInfoFlag.Type))
      {
        var type = self.Entity.ToValueString();
        info = flags.HasFlag(EntityInfoFlag.Quote) ? (type + " '" + info + "'") : (type + " " + info);
      }
      return info;
    }

    #endregion

    #region Entity

    public static T GetEntityRecord<T>(this T entity, EntityPart copy, RegisterType register) where T : class, IEntity
    {
      // Gives null when the entity or its Access is null, or when the fetched record is not a T.
      return entity?.Access?.GetEntity(entity.EntityId, copy, register) as T;
    }

    public static EntityPlaceholder ToPlaceholder(this IEntity entity)
    {
      if (entity == null) { return null; }

      // Non-loadable entities count as Loaded and entities that are not embedded parents get an
      // embedded count of 0.
      var placeholder = new EntityPlaceholder(
        entity.Entity,
        entity.Id,
        entity.Name,
        entity.FullName,
        entity.Owner,
        entity.Info,
        (entity as ILoadableEntity)?.DataState ?? DataState.Loaded,
        (entity as IEmbeddedParentEntity)?.EmbeddedCount ?? 0,
        entity.IsGenerated);
      placeholder.SetAccess(entity.Access, true);
      return placeholder;
    }

    public static void SetShowAttributes(this IEntity entity, IShowAttributes showAttributes)
    {
      // Entities without attributes are left unchanged.
      if (entity is IAttributesEntity attributesEntity)
      {
        attributesEntity.ShowAttributes = showAttributes;
      }
    }

    #endregion

    #region EntityLink

    public static EntityLink Translate(this EntityLink self, Func<EntityId, IClientTranslate, EntityId> translate, IEntityAccess access, IClientTranslate context)
    {
      // Gives null when no translate function is given; otherwise a link is built from the
      // translated id, with the source link passed along.
      return translate != null ? EntityLink.FromTranslate(translate(self.EntityId, context), access, self) : null;
    }

    public static EntityLink<T> Translate<T>(this EntityLink<T> self, Func<EntityId, IClientTranslate, EntityId> translate, IEntityAccess access, IClientTranslate context) where T : class, IEntity
    {
      return translate != null ? EntityLink<T>.FromTranslate(translate(self.EntityId, context), access, self) : null;
    }

    #endregion

    #region EntityId

    public static string TypeCountString(this IEnumerable<EntityId> ids)
    {
      // Counts ids by entity type with plural labels, the same format SelectInfo uses, with "No
      // records" supplied as the empty text.
      return ids.Select(id => id.Entity).TypeCountString(null, (t, c) => t.ToValueString(c == 1 ? "" : "Plural"), ", ", "No records", true);
    }

    #endregion
  }
}
