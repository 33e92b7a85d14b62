using DataServerLib;
using ELTENOR.Sample;

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// One force plate of a platform: its definition, the data server's plate and its zero.
   /// </summary>
   internal class KistlerPlate
   {
      private int _zeroScans;
      private double _zeroFz, _zeroFx, _zeroFy;
      private ForceComponents _zeroComponentsSum;

      public KistlerPlate( KistlerForcePlate forcePlate, object device )
      {
         ForcePlate = forcePlate;
         Device = device as IKistlerPlate ?? throw new KistlerException( $"Kistler force plate {forcePlate.Name} was not found by the data server" );
         InitTare();
      }

      public KistlerForcePlate ForcePlate { get; }

      public IKistlerPlate Device { get; }

      /// <summary>
      /// Gets the zero forces (the centre of pressure has a zero of 0); null until tared.
      /// </summary>
      public Force ZeroForce { get; private set; }

      /// <summary>
      /// Gets the zero force components; null until tared.
      /// </summary>
      public ForceComponents ZeroComponents { get; private set; }

      /// <summary>
      /// Clears the tare sums; the zero in use stays until CompleteTare.
      /// </summary>
      public void InitTare()
      {
         _zeroScans = 0;
         _zeroFz = _zeroFx = _zeroFy = 0;
         _zeroComponentsSum = new ForceComponents( 0, 0, 0, 0, 0, 0, 0, 0 );
      }

      /// <summary>
      /// Adds the unzeroed scans <paramref name="scanStart"/> to <paramref name="scanEnd"/> to the tare sums.
      /// </summary>
      public void BufferTare( int scanStart, int scanEnd )
      {
         var samples = KistlerSamples.DecodeData( Device, scanStart, scanEnd, false, false, false, false );
         if( samples?.Forces == null )
         {
            return;
         }
         for( int i = 0; i < samples.Forces.Length; i++ )
         {
            _zeroFz += samples.Forces[i].Fz;
            _zeroFx += samples.Forces[i].Fx;
            _zeroFy += samples.Forces[i].Fy;
            if( samples.Components != null )
            {
               _zeroComponentsSum += samples.Components[i];
            }
         }
         _zeroScans += samples.Forces.Length;
      }

      /// <summary>
      /// Sets the zero to the mean of the buffered scans.
      /// </summary>
      public void CompleteTare()
      {
         if( _zeroScans == 0 )
         {
            return;
         }
         ZeroForce = new Force( _zeroFz / _zeroScans, _zeroFx / _zeroScans, _zeroFy / _zeroScans, 0, 0 );
         ZeroComponents = _zeroComponentsSum / _zeroScans;
      }

      /// <summary>
      /// Decodes the zeroed scans <paramref name="scanStart"/> to <paramref name="scanEnd"/>.
      /// </summary>
      public KistlerSamples DecodeSamples( int scanStart, int scanEnd, bool includeCustomComponents )
      {
         return KistlerSamples.DecodeData( Device, scanStart, scanEnd, includeCustomComponents, true, false, false, ZeroForce, ZeroComponents );
      }
   }
}
