/*
 * Keeps the force plate indices stored in platform devices consistent when a force plate
 * definition is removed. A caller first asks IsForcePlateInUse and refuses removal if any platform
 * refers to the plate. Only after deleting an unused plate does it call
 * AdjustRemovedForcePlateIndex, so surviving references still point at the same plates.
 */
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.KistlerProvider
{
   public static class KistlerConfigExtensions
   {
      // Manage force plate definitions
      public static bool IsForcePlateInUse( this IEnumerable<KistlerPlatformConfig> platforms, int forcePlateIdx )
      {
         if( platforms == null )
         {
            throw new System.ArgumentNullException( nameof( platforms ) );
         }

         // A missing device yields a null index, and a null never equals an int, so a platform
         // with no right device can match only on its left device.
         return platforms.Any( p => p.LeftDevice?.ForcePlateIdx == forcePlateIdx || p.RightDevice?.ForcePlateIdx == forcePlateIdx );
      }

      public static void AdjustRemovedForcePlateIndex( this IEnumerable<KistlerPlatformConfig> platforms, int deletedForcePlateIdx )
      {
         if( platforms == null )
         {
            throw new System.ArgumentNullException( nameof( platforms ) );
         }

         // if a device is present and references a force plate above the deleted plate then decrement it
         foreach( var pl in platforms )
         {
            // Example: removing index 1 from plates 0, 1 and 2 turns a reference to 2 into 1.
            // References at or below the deleted index stay unchanged, and null platforms or
            // devices are skipped.
            if( pl?.LeftDevice?.ForcePlateIdx > deletedForcePlateIdx )
            {
               pl.LeftDevice.ForcePlateIdx--;
            }
            if( pl?.RightDevice?.ForcePlateIdx > deletedForcePlateIdx )
            {
               pl.RightDevice.ForcePlateIdx--;
            }
         }
      }

   }
}
