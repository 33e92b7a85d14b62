/*
 * Adds the permission changes from a sync to a transfer result. An absolute flag counts as an
 * update even without a list, but a list of only null entries does not.
 */
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
   public class ClientSyncResult : ClientTransferResult
   {
      public List<EffectivePermission> PermissionUpdates { get; set; }

      public bool IsPermissionAbsolute { get; set; }

      public bool HasPermissionUpdates => IsPermissionAbsolute || PermissionUpdates?.Any( u => u != null ) == true;

      public ClientSyncResult( EntitySourceType sourceType ) : base( sourceType )
      {
      }
   }
}
