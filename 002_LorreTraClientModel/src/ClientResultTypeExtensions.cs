using ELTENOR.Library;

namespace LorreTra.ClientModel
{
   public static class ClientResultTypeExtensions
   {
      /// <summary>
      /// Ok maps to the caller's state, null by default, so a success can leave progress unchanged;
      /// any other value, Error included, becomes Error.
      /// </summary>
      public static ProgressState? ToProgressState( this ClientResultType self,
                                                    ProgressState?        okState = null )
      {
         switch( self )
         {
            case ClientResultType.Ok:
               return okState;

            case ClientResultType.Warning:
               return ProgressState.Warning;

            default:
               return ProgressState.Error;
         }
      }

      /// <summary>
      /// Unlike ToProgressState, Ok always yields Success; any non-Ok, non-Warning value counts as
      /// Error.
      /// </summary>
      public static ProgressState ToState( this ClientResultType self )
      {
         switch( self )
         {
            case ClientResultType.Ok:
               return ProgressState.Success;

            case ClientResultType.Warning:
               return ProgressState.Warning;

            default:
               return ProgressState.Error;
         }
      }
   }


}
