using System;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    /// <summary>
    /// Link to an entity that may be held directly or resolved by id.
    /// </summary>
    public interface IEntityLink
    {
        EntityId EntityId { get; }   // from sub-class, entity type and id
        EntityType Entity { get; }

        Guid Id { get; }
        IEntity Direct { get; }

        bool IsDirect { get; }
        bool IsNamed { get; }

        string Name { get; }    // may be null
        string FullName { get; }    // may be empty
    }

    public interface IEntityAccess
    {
        // Local or offline
        EntitySourceType SourceType { get; }

        // What does access support
        Locker Locker { get; }

        /// <summary>
        /// Callers choose which parts to copy and whether the result is registered as a referrer.
        /// </summary>
        IEntity GetEntity(EntityId entityId,
                            EntityPart copy,
                            RegisterType register);

        // Ask if entity is for local lock hidden
        bool IsHidden(EntityId entityId);
    }


    // Base interface for entities
    //
    // Reprezent audited/lockable entity with an app maintained uniuqe Id.
    // Uniqueness should be maintained both in memory and database.
    //
    // Entity is expected to have an internal name.
    // 
    // Access link and method to set point entity to its immediate container
    // information needed to resolve any in-memory relations.
    // 
    // Referrers list can be built against reverse access lins to enable
    // notifications when data/members of the referred entity has changed.
    // 
    // To develop entity chain to refer each other - an entity will expose
    // as an interface IEntity, instead of similar entities.
    // This will allow recursive hierrarchies of entities enclosing each other.

    public interface IEntity
    {
        /// <summary>
        /// Combines Entity and Id into one key.
        /// </summary>
        EntityId EntityId { get; }
        EntityType Entity { get; }

        Guid Id { get; set; }
        string Name { get; }

        string FullName { get; }
        string InfoName { get; }

        IEntityLink Owner { get; }  // link to direct container, Null if no parent
        EntityInfo Info { get; set; }

        IEntityAccess Access { get; }   // as direct resolver that owns it
        void SetAccess(IEntityAccess access, bool keepDirect);  // for standalones

        bool IsPlaceholder { get; }   // as a 'null' entity
        bool IsGenerated { get; }

        /// <summary>
        /// Setting this controls whether the entity registers with what it refers to.
        /// </summary>
        RegisterType RegisterType { get; set; }   // Conditonal referrer registering

        // Create a copy of self
        // Makes a flat copy, no clone entities
        // Some copy parts may not be supported, check DataState
        IEntity CopyEntity(EntityPart part = EntityParts.All);


        // Assign self values from given entity
        // Copies members only, linking parent and children remains unchanged
        bool CopyFromEntity(IEntity entity,
                    EntityPart part = EntityParts.All);

        // Entity current data state
        DataState DataState { get; }
    }
}
