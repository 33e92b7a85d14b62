/*
 * Holds one platform's left and right force plates and DAQ plate numbers while they are edited.
 * Only the two plate numbers raise change notifications, so changes to Name or the plate objects
 * do not update bindings by themselves.
 */
using ELTENOR.Library;

namespace ELTENOR.KistlerProvider
{
   public class PlatformEditItem : BindableBase
   {
      private int _leftDAQPlateNo;
      private int _rightDAQPlateNo;

      // Platform name
      public string Name { get; set; }
      
      // left context
      public KistlerForcePlate LeftPlate { get; set; }
      public int LeftDAQPlateNo
      {
         get => _leftDAQPlateNo;
         set => SetProperty( ref _leftDAQPlateNo, value );
      }

      // right context
      public KistlerForcePlate RightPlate { get; set; }
      public int RightDAQPlateNo
      {
         get => _rightDAQPlateNo;
         set => SetProperty( ref _rightDAQPlateNo, value );
      }
   }
}
