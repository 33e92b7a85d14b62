/*
 * Holds the three moments Mx, My and Mz in one array whose order matches the shared headings, and
 * combines samples by element-wise arithmetic that returns new instances.
 */
using System;
using ELTENOR.Sample;

namespace ELTENOR.AMTIProvider
{
    /// <summary>
    /// The moments about the plate's X, Y and Z axes (N.m) of an AMTI plate sample.
    /// </summary>
    [Serializable]
    public class AMTICustomComponents : ICustomComponents
    {
        /// <summary>
        /// Names returns this one static array, so a caller writing into it changes the headings of
        /// every instance.
        /// </summary>
        private static readonly string[] HEADINGS = { "Mx", "My", "Mz" };

        public AMTICustomComponents(double mx = 0, double my = 0, double mz = 0)
        {
            Values = new[] { mx, my, mz };
        }

        public string[] Names => HEADINGS;

        public double[] Values { get; }

        public double Mx => Values[0];
        public double My => Values[1];
        public double Mz => Values[2];

        public ICustomComponents DeepCopy()
        {
            return new AMTICustomComponents(Mx, My, Mz);
        }

        public static AMTICustomComponents operator +(AMTICustomComponents lhs, AMTICustomComponents rhs)
        {
            return new AMTICustomComponents(lhs.Mx + rhs.Mx, lhs.My + rhs.My, lhs.Mz + rhs.Mz);
        }

        public static AMTICustomComponents operator -(AMTICustomComponents lhs, AMTICustomComponents rhs)
        {
            return new AMTICustomComponents(lhs.Mx - rhs.Mx, lhs.My - rhs.My, lhs.Mz - rhs.Mz);
        }

        /// <summary>
        /// Divides each moment, so (2, 4, 6) / 2 gives (1, 2, 3); a zero divisor gives infinities
        /// or NaN as double division does.
        /// </summary>
        public static AMTICustomComponents operator /(AMTICustomComponents cmpts, double divisor)
        {
            return new AMTICustomComponents(cmpts.Mx / divisor, cmpts.My / divisor, cmpts.Mz / divisor);
        }
    }
}
