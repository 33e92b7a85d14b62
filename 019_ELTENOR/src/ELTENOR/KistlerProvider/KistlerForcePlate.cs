using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// A force plate definition: its name, type and serial number, its physical size and its
   /// sensitivities for each measuring range, with the shear (XY) and vertical (Z) ranges in use
   /// (1 based).
   /// </summary>
   public class KistlerForcePlate : IDeepCopyable<KistlerForcePlate>
   {
      public string Name { get; set; } = "";
      public string Type { get; set; } = "";
      public string SerialNumber { get; set; } = "";
      public KistlerPhysical Physical { get; set; } = new KistlerPhysical();
      public List<KistlerSensitivities> Sensitivities { get; set; } = new List<KistlerSensitivities>();
      public int ShearRange { get; set; } = 1;
      public int VerticalRange { get; set; } = 1;

      /// <summary>
      /// A new plate with one measuring range.
      /// </summary>
      public static KistlerForcePlate Default()
      {
         return new KistlerForcePlate
         {
            Name = "Force plate",
            Sensitivities = new List<KistlerSensitivities> { new KistlerSensitivities() },
         };
      }

      public void Validate()
      {
         if( string.IsNullOrWhiteSpace( Name ) )
         {
            throw new InvalidOperationException( "Force plate name required" );
         }
         if( ShearRange < 1 || ShearRange > Sensitivities.Count || VerticalRange < 1 || VerticalRange > Sensitivities.Count )
         {
            throw new InvalidOperationException( $"Force plate {Name} has no sensitivities for its selected range" );
         }
      }

      /// <summary>
      /// The device of this plate for the data server, on the eight channels from <paramref name="amp"/>.
      /// </summary>
      public KistlerDevice ToKistlerDevice( int amp, string deviceName )
      {
         return new KistlerDevice
         {
            Name = deviceName,
            Type = Type,
            SerialNumber = SerialNumber,
            AmpChannel = amp,
            InternalAmp = new KistlerInternalAmp
            {
               Physical = Physical.DeepCopy(),
               Sensitivities = new KistlerSensitivities( Sensitivities[ShearRange - 1], Sensitivities[VerticalRange - 1] ),
               Control = new KistlerControl { ShearRange = ShearRange, VerticalRange = VerticalRange },
            },
         };
      }

      public KistlerForcePlate DeepCopy()
      {
         return new KistlerForcePlate
         {
            Name = Name,
            Type = Type,
            SerialNumber = SerialNumber,
            Physical = Physical.DeepCopy(),
            Sensitivities = Sensitivities.Select( s => s.DeepCopy() ).ToList(),
            ShearRange = ShearRange,
            VerticalRange = VerticalRange,
         };
      }

      public override string ToString() => Name;
   }
}
