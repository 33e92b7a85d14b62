/*
 * Describes one sync request. Static Build methods pick a ClientSyncInputType and fill only the
 * fields that type uses, all through a private constructor that abandons the request when no
 * entity types are given. The id-list builders return a blank instance for a null or empty list
 * and mark the filter as removed. BuildIncremental falls back to a full sync when no tokens are
 * held. The Is and Has properties classify the stored type, and Things and ToString turn the
 * matching id list into readable text.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
   public class ClientSyncInput
   {
      public ClientSyncInputType Type { get; }

      public bool IsNone => Type == ClientSyncInputType.None;

      public bool IsTokenRequest => Type == ClientSyncInputType.TokenRequest;

      /// <summary>
      /// Permission counts here alongside full, incremental and token requests, while the four
      /// id-list types do not.
      /// </summary>
      public bool IsSyncOrTokenRequest =>
         Type == ClientSyncInputType.All ||
         Type == ClientSyncInputType.Incremental ||
         Type == ClientSyncInputType.TokenRequest ||
         Type == ClientSyncInputType.Permission;

      public bool IsPermission => Type == ClientSyncInputType.Permission;

      /// <summary>
      /// These four types are built from explicit id lists; of these, only Remote and Local also
      /// count as relevant.
      /// </summary>
      public bool IsFiltered =>
         Type == ClientSyncInputType.Athletes ||
         Type == ClientSyncInputType.Tests ||
         Type == ClientSyncInputType.Remote ||
         Type == ClientSyncInputType.Local;

      public bool IsRelevant => Type == ClientSyncInputType.Remote || Type == ClientSyncInputType.Local;

      public EntityTypeFlag Entities { get; }
      public TokenHolder    Tokens   { get; }

      public bool IsPlaceholders { get; }
      public bool IsFilterRemoved { get; }
      public bool IsDropped       { get; }
      public bool IsEmbed         { get; }

      /// <summary>
      /// Null whenever the builder used takes no athlete ids; All, Permission and Incremental may
      /// also carry athlete ids, not only Athletes.
      /// </summary>
      [CanBeNull]
      public List<EntityId> AthleteIds { get; }

      [CanBeNull]
      public List<EntityId> TestIds { get; }

      [CanBeNull]
      public List<EntityId> RemoteIds { get; }

      [CanBeNull]
      public List<EntityId> LocalIds { get; }


      /// <summary>
      /// False both for a null list and for an empty one.
      /// </summary>
      public bool HasAthleteIds => AthleteIds?.Any() == true;

      public bool HasTestIds => TestIds?.Any() == true;

      public bool HasLocalIds => LocalIds?.Any() == true;
      
      public string Things
      {
         get
         {
            string things = null;
            
            // Only the id list belonging to the current type is summarised. Athlete ids passed to
            // All, Permission or Incremental are never shown, so those types, like TokenRequest,
            // yield an empty string.
            switch ( Type )
            {
               case ClientSyncInputType.Athletes:
                  if ( AthleteIds != null )
                  {
                     // Ids are reduced to their entity types and counted per type. Each type is
                     // named in its plural form unless its count is one, and the names are joined
                     // with commas.
                     things = AthleteIds.Select( id => id.Entity ).TypeCountString<EntityType>( null, ( type, count ) => type.ToValueString( count == 1 ? "" : "Plural" ), ", ", "", true );
                  }
                  break;

               case ClientSyncInputType.Tests:
                  if ( TestIds != null )
                  {
                     things = TestIds.Select( id => id.Entity ).TypeCountString<EntityType>( null, ( type, count ) => type.ToValueString( count == 1 ? "" : "Plural" ), ", ", "", true );
                  }
                  break;

               case ClientSyncInputType.Remote:
                  if ( RemoteIds != null )
                  {
                     things = RemoteIds.Select( id => id.Entity ).TypeCountString<EntityType>( null, ( type, count ) => type.ToValueString( count == 1 ? "" : "Plural" ), ", ", "", true );
                  }
                  break;

               case ClientSyncInputType.Local:
                  if ( LocalIds != null )
                  {
                     things = LocalIds.Select( id => id.Entity ).TypeCountString<EntityType>( null, ( type, count ) => type.ToValueString( count == 1 ? "" : "Plural" ), ", ", "", true );
                  }
                  break;
            }

            // A null or blank summary gives an empty string, so ToString prints the type alone;
            // otherwise the summary is prefixed with " for ".
            return things.IsEmptyOrWhiteSpace() ? string.Empty : " for " + things;
         }
      }


      public override string ToString()
      {
         return $"{Type}{Things}";
      }

      /// <summary>
      /// Every non-empty instance is built here; Tokens and the four id lists are stored as
      /// references to the caller's objects.
      /// </summary>
      private ClientSyncInput( ClientSyncInputType type,
                               EntityTypeFlag      entities,
                               TokenHolder         tokens,
                               List<EntityId>      athleteIds,
                               List<EntityId>      testIds,
                               List<EntityId>      remoteIds,
                               List<EntityId>      localIds,
                               bool                isFilterRemoved,
                               bool                isDropped,
                               bool                isEmbed )
      {
         // With no entity types requested, the constructor returns before any property is set, so
         // the instance matches one from the parameterless constructor.
         if ( entities == EntityTypeFlag.None )
         {
            return;
         }

         Type          = type;
         Entities      = entities;
         Tokens        = tokens;
         AthleteIds    = athleteIds;
         TestIds       = testIds;
         RemoteIds     = remoteIds;
         LocalIds      = localIds;
         IsFilterRemoved = isFilterRemoved;
         IsDropped     = isDropped;
         IsEmbed       = isEmbed;
      }

      /// <summary>
      /// This is the blank instance returned by the id-list builders when they have nothing to
      /// sync; every property keeps its default.
      /// </summary>
      private ClientSyncInput()
      {

      }

      /// <summary>
      /// Builds a full sync; isDropped is always false here.
      /// </summary>
      public static ClientSyncInput BuildAll( EntityTypeFlag entities,
                                              bool           isFilterRemoved = false,
                                              bool           isEmbed         = false,
                                              List<EntityId> athleteIds      = null )
      {
         return new ClientSyncInput( ClientSyncInputType.All, entities, null, athleteIds, null, null, null, isFilterRemoved, false, isEmbed );
      }
      
      /// <summary>
      /// A permission request is never embedded and never marks the filter as removed.
      /// </summary>
      public static ClientSyncInput BuildPermission( EntityTypeFlag entities,
                                                     bool           isDropped  = false,
                                                     List<EntityId> athleteIds = null )
      {
         return new ClientSyncInput( ClientSyncInputType.Permission, entities, null, athleteIds, null, null, null, false, isDropped, false );
      }

      public static ClientSyncInput BuildIncremental( TokenHolder    tokens,
                                                      EntityTypeFlag entities,
                                                      bool           isDropped = false,
                                                      bool           isEmbed   = false,
                                                      List<EntityId> athleteIds = null )
      {
         // Without tokens the request is built as a full sync instead. It keeps isDropped, isEmbed
         // and the athlete ids but leaves Tokens null and the filter not removed.
         if ( tokens == null || tokens.IsEmpty )
         {
            return new ClientSyncInput( ClientSyncInputType.All, entities, null, athleteIds, null, null, null, false, isDropped, isEmbed );
         }
         
         return new ClientSyncInput( ClientSyncInputType.Incremental, entities, tokens, athleteIds, null, null, null, false, isDropped, isEmbed );
      }

      /// <summary>
      /// Carries only the entity types, with no tokens, ids or flags.
      /// </summary>
      public static ClientSyncInput BuildTokenRequest( EntityTypeFlag entities )
      {
         return new ClientSyncInput( ClientSyncInputType.TokenRequest, entities, null, null, null, null, null, false, false, false );
      }

      public static ClientSyncInput BuildAthletes( List<EntityId> athleteIds,
                                                   EntityTypeFlag entities,
                                                   bool           isEmbed = false )
      {
         // A null or empty list yields the blank instance, with no exception.
         if ( athleteIds == null || athleteIds.Count == 0 )
         {
            return new ClientSyncInput();
         }
         
         // isFilterRemoved is passed as true here, as it is in the tests, remote and local
         // builders.
         return new ClientSyncInput( ClientSyncInputType.Athletes, entities, null, athleteIds, null, null, null, true, false, isEmbed );
      }

      public static ClientSyncInput BuildTests( List<EntityId> testIds,
                                                EntityTypeFlag entities )
      {
         if ( testIds == null || testIds.Count == 0 )
         {
            return new ClientSyncInput();
         }
         
         return new ClientSyncInput( ClientSyncInputType.Tests, entities, null, null, testIds, null, null, true, false, false );
      }

      /// <summary>
      /// Only remoteIds is stored; the other id lists stay null, so Things summarises the remote
      /// ids alone.
      /// </summary>
      public static ClientSyncInput BuildRemote( List<EntityId> remoteIds,
                                                 EntityTypeFlag entities )
      {
         if ( remoteIds == null || remoteIds.Count == 0 )
         {
            return new ClientSyncInput();
         }
         
         return new ClientSyncInput( ClientSyncInputType.Remote, entities, null, null, null, remoteIds, null, true, false, false );
      }

      /// <summary>
      /// Mirrors BuildRemote, with the ids stored in LocalIds instead.
      /// </summary>
      public static ClientSyncInput BuildLocal( List<EntityId> localIds,
                                                EntityTypeFlag entities )
      {
         if ( localIds == null || localIds.Count == 0 )
         {
            return new ClientSyncInput();
         }
         
         return new ClientSyncInput( ClientSyncInputType.Local, entities, null, null, null, null, localIds, true, false, false );
      }
   }
}
