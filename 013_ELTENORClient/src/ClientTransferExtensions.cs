/*
 * Adds an action to a transfer input together with the extra actions it needs. With a cache,
 * removing an attribute type first queues removals for its attribute values, and creating or
 * modifying first queues creations for hidden parents not yet unhidden. Each extra action goes
 * through this same method, so its own needs are added too. The original action is added last.
 */
using System;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;




using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    public static class ClientTransferExtensions
    {
        internal static void AddInput(this ClientTransferInput input, ClientCache cache, ClientActionInput action, Func<EntityId, IClientActionContext> localToContext = null, bool insertDepends = false, bool insertUnhideParents = true)
        {
            if (action == null) return;
            // Without a cache no dependants can be found, so the action is added on its own.
            if (cache == null)
            {
                input.Add(action);
                return;
            }

            //~~ Add dependant attribute values when removing an attribute type

            if (insertDepends && action.IsRemoved && action.Entity == EntityType.AttributeType)
            {
                foreach (var dependant in cache.GetAttributeValueActionsByTypeId(action.Id))
                {
                    ISync dependantSync = dependant.SourceSync(cache.Access.SourceType, false);
                    // The recursive call keeps localToContext and sets both insert flags to true,
                    // and each removal carries a placeholder value.
                    input.AddInput(cache, new ClientActionInput(dependant.EntityId, UpdateType.Removed, (dependant.Value as AttributeValue)?.ToPlaceholder(), dependantSync, EntityParts.All, localToContext?.Invoke(dependant.EntityId)), localToContext, true, true);
                }
            }

            //~~ Insert hidden parents before the action, so that none are left hidden

            if (insertUnhideParents)

            {
                if (action.Update == UpdateType.Created || action.Update == UpdateType.Modified)
                {
                    // Only parents that are hidden and not yet marked unhidden in this input are
                    // taken, in the reverse of the cache's order.
                    foreach (var hidden in cache.GetDependantActions(action, input.Delegates?.TranslateId, true).Where(a => a.IsHidden && input.IsUnhidden(a.EntityId) == false).Reverse())
                    {
                        ISync hiddenSync = hidden.SourceSync(cache.Access.SourceType, false);
                        // The recursive call passes no context mapping and turns off dependant
                        // removal but keeps unhiding. A hidden parent's own hidden parents are
                        // therefore queued before it.
                        input.AddInput(cache, new ClientActionInput(hidden.EntityId, UpdateType.Created, hidden.Value?.ToPlaceholder(), hiddenSync, EntityParts.All, localToContext?.Invoke(hidden.EntityId)), null, false, true);

                        //~~

                        input.AddUnhidden(hidden.EntityId);
                    }
                }
            }

            //~~

            input.Add(action);
        }
    }
}
