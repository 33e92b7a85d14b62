using System;
using ELTENOR.Sample;

namespace ELTENOR.KistlerProvider
{
   /// <summary>
   /// The full set of a Kistler plate's sample values: the forces and centre of pressure as
   /// recorded, and the moments, free torque, friction and coefficients of friction.
   /// </summary>
   [Serializable]
   public class KistlerCustomComponents : ICustomComponents
   {
      private static readonly string[] HEADINGS = { "Fz", "Fx", "Fy", "COPx", "COPy", "Mx", "My", "Mz", "Tz", "Ft", "COFx", "COFy", "COFxy" };

      public KistlerCustomComponents( double fz, double fx, double fy, double copX, double copY,
                                      double mx, double my, double mz, double tz, double ft, double cofX, double cofY, double cofXY )
         : this( new[] { fz, fx, fy, copX, copY, mx, my, mz, tz, ft, cofX, cofY, cofXY } )
      {
      }

      private KistlerCustomComponents( double[] values )
      {
         Values = values;
      }

      public string[] Names => HEADINGS;

      public double[] Values { get; }

      public ICustomComponents DeepCopy()
      {
         return new KistlerCustomComponents( (double[])Values.Clone() );
      }
   }
}
