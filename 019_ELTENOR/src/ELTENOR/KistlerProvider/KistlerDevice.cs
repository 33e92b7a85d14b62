/*
 * Describes a force plate device in the layout of DeviceConfiguration.xml as plain classes that
 * XmlSerializer writes by property name. A device holds its name, type, serial number, first
 * amplifier channel and an internal amplifier block, which groups physical dimensions, per-channel
 * sensitivities, range selection and offsets. Offset_mV is written as repeated elements rather
 * than a wrapped list. Physical and sensitivity data can be deep-copied, so copies do not share
 * them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ELTENOR.Library;

namespace ELTENOR.KistlerProvider
{
   // Configure the physical characteristics of a LorreTra platform
   public class KistlerPhysical : IDeepCopyable<KistlerPhysical>
   {
      public int Width_mm { get; set; }
      public int Length_mm { get; set; }
      public int a_mm { get; set; }
      public int b_mm { get; set; }
      public int Azx_mm { get; set; }

      public KistlerPhysical DeepCopy()
      {
         return new KistlerPhysical
         {
            Width_mm = Width_mm,
            Length_mm = Length_mm,
            a_mm = a_mm,
            b_mm = b_mm,
            Azx_mm = Azx_mm,
         };
      }
   }

   // Sensitivities (mV/N)
   public class KistlerSensitivities : IDeepCopyable<KistlerSensitivities>
   {
      public double Sx12_mVperN { get; set; }
      public double Sx34_mVperN { get; set; }
      public double Sy14_mVperN { get; set; }
      public double Sy23_mVperN { get; set; }
      public double Sz1_mVperN { get; set; }
      public double Sz2_mVperN { get; set; }
      public double Sz3_mVperN { get; set; }
      public double Sz4_mVperN { get; set; }

      public KistlerSensitivities() { }

      /// <summary>
      /// Merges two sensitivity sets: the X and Y values come from rangeXY and the Z values from
      /// rangeZ. Both arguments must be non-null.
      /// </summary>
      public KistlerSensitivities( KistlerSensitivities rangeXY, KistlerSensitivities rangeZ )
      {
         Sx12_mVperN = rangeXY.Sx12_mVperN;
         Sx34_mVperN = rangeXY.Sx34_mVperN;
         Sy14_mVperN = rangeXY.Sy14_mVperN;
         Sy23_mVperN = rangeXY.Sy23_mVperN;
         Sz1_mVperN = rangeZ.Sz1_mVperN;
         Sz2_mVperN = rangeZ.Sz2_mVperN;
         Sz3_mVperN = rangeZ.Sz3_mVperN;
         Sz4_mVperN = rangeZ.Sz4_mVperN;
      }

      public KistlerSensitivities DeepCopy()
      {
         return new KistlerSensitivities
         {
            Sx12_mVperN = Sx12_mVperN,
            Sx34_mVperN = Sx34_mVperN,
            Sy14_mVperN = Sy14_mVperN,
            Sy23_mVperN = Sy23_mVperN,
            Sz1_mVperN = Sz1_mVperN,
            Sz2_mVperN = Sz2_mVperN,
            Sz3_mVperN = Sz3_mVperN,
            Sz4_mVperN = Sz4_mVperN,
         };
      }
   }

   // Range selection (disables channels associated with greater range values)
   public class KistlerControl
   {
      public string RangeXY { get; set; } = "Range1";
      /// <summary>
      /// Setting ShearRange to 2 sets RangeXY to "Range2". Because it has no getter, XmlSerializer
      /// does not write it; only RangeXY appears in the output.
      /// </summary>
      public int ShearRange
      {
         set
         {
            RangeXY = "Range" + value.ToString();
         }
      }
      public string RangeZ { get; set; } = "Range1";
      /// <summary>
      /// Works the same way for the vertical range: a value of 3 sets RangeZ to "Range3".
      /// </summary>
      public int VerticalRange
      {
         set
         {
            RangeZ = "Range" + value.ToString();
         }
      }
   }

   // Offsets
   public class KistlerOffsets
   {
      /// <summary>
      /// A new offsets block starts with automatic adjustment on and no offset values.
      /// </summary>
      public bool AutoAdjustOffsets { get; set; } = true;

      // Offsets
      [XmlElement( "Offset_mV" )]
      public List<double> Offset_mV { get; set; } = new List<double>();
   }

   // Internal amplifier
   public class KistlerInternalAmp
   {
      public KistlerPhysical Physical { get; set; } = new KistlerPhysical();
      public KistlerSensitivities Sensitivities { get; set; } = new KistlerSensitivities();
      public KistlerControl Control { get; set; } = new KistlerControl();
      public KistlerOffsets Offsets { get; set; } = new KistlerOffsets();
   }

}

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// A force plate as a Device of the data server's DeviceConfiguration.xml: the name the server
   /// knows it by, its type and serial number, its first DAQ (amplifier) channel and its internal
   /// amplifier settings.
   /// </summary>
   public class KistlerDevice
   {
      public string Name { get; set; }
      public string Type { get; set; }
      public string SerialNumber { get; set; }
      /// <summary>
      /// KistlerConfig computes the amp value it passes when building a device as (DAQPlateNo - 1)
      /// * 8. For example, DAQ plate 2 gives 8 and plate 1 gives 0.
      /// </summary>
      public int AmpChannel { get; set; }
      /// <summary>
      /// All sub-blocks are created up front, so callers can set nested values directly without
      /// allocating them first.
      /// </summary>
      public KistlerInternalAmp InternalAmp { get; set; } = new KistlerInternalAmp();
   }
}
