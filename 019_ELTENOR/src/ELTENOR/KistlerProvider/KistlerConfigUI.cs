/*
 * Opens the Kistler configuration window as a modal dialog over the given parent and, when the
 * user confirms, passes the edited configuration back to the provider.
 */
using ELTENOR.Library;
using ELTENOR.Platform;
using System;
using System.Windows;

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// Common config UI
   /// </summary>
   public class KistlerConfigUI : IProviderConfigUI
   {
      // tracing
      public static TraceSource Trace => PlatformTrace.Source;

      public Type PlatformProviderType => typeof( KistlerPlatformProvider );

      public bool EditProviderConfig( IPlatformProvider provider, object parent )
      {
         // Editing is refused while sampling. This exception is thrown outside the try block, so
         // it reaches the caller instead of the message box.
         if (provider.IsSampling)
         {
            throw new InvalidOperationException( Properties.Resources.ERROR_EDIT_CONFIG_SAMPLING );
         }

         try
         {
            var kistlerWindow = new KistlerConfigWindow( provider.ProviderConfig as KistlerConfig );
            kistlerWindow.Owner = parent as Window;
            bool success = kistlerWindow.ShowDialog() == true;

            // The result is true only when the dialog was confirmed and the provider accepted the
            // configuration; a cancelled dialog never calls SetProviderConfig.
            return success && provider.SetProviderConfig( kistlerWindow.Config );
         }
         catch( Exception ex )
         {
            // Any failure, including one from SetProviderConfig, is traced and shown to the user,
            // and the method then returns false.
            Trace.TraceError( "Error editing Kistler configuration - {0}", ex.Message );
            MessageBox.Show( "Error saving Kistler configuration - " + ex.Message );
         }

         return false;
      }

   }
}
