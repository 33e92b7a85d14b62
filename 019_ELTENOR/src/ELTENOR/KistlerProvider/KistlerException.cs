using System;

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// Raised for Kistler configuration and provider failures.
   /// </summary>
   public class KistlerException : Exception
   {
      public KistlerException( string message ) : base( message )
      {
      }
   }
}
