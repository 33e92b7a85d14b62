/*
 * An action sent in as input rather than returned. Because IsInput is true, the base GetInfo adds
 * the "Input" suffix to the update label. The action also carries reload and merge settings for
 * the caller.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System.Collections.Generic;
using System.Linq;

namespace LorreTra.ClientModel
{
    public class ClientActionInput : ClientActionBase
    {
        public override bool IsInput { get => true; }
        public bool IsReload { get; set; }
        public UpdateType MergeType { get; set; } = UpdateType.Existed;
        /// <summary>
        /// Merging applies for Created, Modified, Removed, Hidden and LocalOnly. The default,
        /// Existed, and any other update type mean no merge.
        /// </summary>
        public bool IsMerge { get => ((MergeType == UpdateType.Created) || (MergeType == UpdateType.Modified)
                    || (MergeType == UpdateType.Removed) || (MergeType == UpdateType.Hidden) || (MergeType == UpdateType.LocalOnly)); }

        /// <summary>
        /// The part defaults to EntityParts.All, so an input covers the whole entity unless a
        /// narrower part is given.
        /// </summary>
        public ClientActionInput(EntityId entityId, UpdateType update, IEntity value, ISync sync,
                EntityPart part = EntityParts.All, IClientActionContext context = null, bool isQuiet = false)
            : base(entityId, update, value, sync, part, context, isQuiet)
        {

        }

        public string GetValueInfo(string joiner = " - ")
        {
            return GetInfo(ClientActionInfoFlag.Info, joiner);
        }

        public override string ToString()
        {
            return GetInfo(ClientActionInfoFlag.AllBase);
        }
    }
}
