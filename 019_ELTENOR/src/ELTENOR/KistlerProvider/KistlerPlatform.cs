using ELTENOR.Sample;

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// A platform of one or two (left and right) Kistler force plates.
   /// </summary>
   internal class KistlerPlatform
   {
      public KistlerPlatform( KistlerPlate leftPlate, KistlerPlate rightPlate )
      {
         PlateLeft = leftPlate;
         PlateRight = rightPlate;
      }

      public KistlerPlate PlateLeft { get; }

      public KistlerPlate PlateRight { get; }

      /// <summary>
      /// The plates' serial numbers, left first, joined by '-'.
      /// </summary>
      public string SerialNumber => PlateLeft.ForcePlate.SerialNumber + (PlateRight == null ? "" : "-" + PlateRight.ForcePlate.SerialNumber);

      /// <summary>
      /// Each plate's type and serial number, left first, the plates separated by ';'.
      /// </summary>
      public string DataSource => _Source( PlateLeft ) + (PlateRight == null ? "" : ";" + _Source( PlateRight ));

      private static string _Source( KistlerPlate plate ) => plate.ForcePlate.Type + "," + plate.ForcePlate.SerialNumber;

      /// <summary>
      /// Gets the zero of the platform; a single plate's zero is split as its samples are.
      /// </summary>
      public SamplePoint CurrentZero
      {
         get
         {
            if( PlateRight == null )
            {
               return new SamplePoint( 0, PlateLeft.ZeroForce, PlateLeft.ZeroComponents );
            }
            return new SamplePoint( 0, PlateLeft.ZeroForce, PlateRight.ZeroForce, PlateLeft.ZeroComponents, PlateRight.ZeroComponents );
         }
      }

      public void InitTare()
      {
         PlateLeft.InitTare();
         PlateRight?.InitTare();
      }

      public void BufferTare( int scanStart, int scanEnd )
      {
         PlateLeft.BufferTare( scanStart, scanEnd );
         PlateRight?.BufferTare( scanStart, scanEnd );
      }

      public void CompleteTare()
      {
         PlateLeft.CompleteTare();
         PlateRight?.CompleteTare();
      }

      /// <summary>
      /// Decodes the scans <paramref name="scanStart"/> to <paramref name="scanEnd"/>, the first at
      /// <paramref name="sampleTime"/>; a single plate's force is split between left and right.
      /// </summary>
      public SamplePoint[] DecodeSamplePoints( double sampleTime, double samplePeriod, int scanStart, int scanEnd,
                                               bool includeComponents, bool includeCustom )
      {
         var left = PlateLeft.DecodeSamples( scanStart, scanEnd, includeCustom );
         var right = PlateRight?.DecodeSamples( scanStart, scanEnd, includeCustom );
         if( left?.Forces == null || (PlateRight != null && right?.Forces == null) )
         {
            return new SamplePoint[0];
         }

         var points = new SamplePoint[left.Forces.Length];
         for( int i = 0; i < points.Length; i++ )
         {
            double time = sampleTime + i * samplePeriod;
            ForceComponents componentsLeft = includeComponents ? left.Components?[i] : null;
            ICustomComponents customLeft = includeCustom ? left.CustomComponents?[i] : null;
            if( right == null )
            {
               points[i] = new SamplePoint( time, left.Forces[i], componentsLeft, customLeft );
            }
            else
            {
               points[i] = new SamplePoint( time, left.Forces[i], right.Forces[i],
                                            componentsLeft, includeComponents ? right.Components?[i] : null,
                                            customLeft, includeCustom ? right.CustomComponents?[i] : null );
            }
         }
         return points;
      }
   }
}
