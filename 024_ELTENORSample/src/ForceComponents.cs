/*
 * Holds the per-sensor readings of one plate: four vertical values Fz1 to Fz4 and the horizontal
 * pairs Fx12, Fx34, Fy14 and Fy23, with NaN marking an unset value. The operators follow the same
 * NaN rules as Force, but every field here defaults to NaN, Fz values included. Each operator
 * starts from new ForceComponents(), whose eight values are all NaN, and writes a field only when
 * the inputs have it. ToCOP turns the four vertical values into a centre-of-pressure point using
 * plate width and depth. SamplePoint uses DeepCopy and DivideFz to copy these objects and split
 * them between sides.
 */
using System;

namespace ELTENOR.Sample
{
    /// <summary>
    /// Custom force object.
    /// </summary>
    [Serializable]
    public class ForceComponents
    {
        #region PRIVATE DATA MEMBERS

        public double Fz1 { get; set; }
        public double Fz2 { get; set; }
        public double Fz3 { get; set; }
        public double Fz4 { get; set; }

        /// <summary>
        /// The horizontal values default to NaN here, so the four-argument constructor leaves them
        /// unset.
        /// </summary>
        public double Fx12 { get; set; } = double.NaN;
        public double Fx34 { get; set; } = double.NaN;

        public double Fy14 { get; set; } = double.NaN;
        public double Fy23 { get; set; } = double.NaN;
        #endregion

        #region CTOR

        /// <summary>
        /// Every argument is optional and defaults to NaN, so new ForceComponents() gives an
        /// instance with all eight values unset; the operators use this as their blank result.
        /// </summary>
        public ForceComponents(double fz1 = double.NaN,
                               double fz2 = double.NaN,
                               double fz3 = double.NaN,
                               double fz4 = double.NaN)
        {
            Fz1 = fz1;
            Fz2 = fz2;
            Fz3 = fz3;
            Fz4 = fz4;
        }

        public ForceComponents(double fz1,
                               double fz2,
                               double fz3,
                               double fz4,
                               double fx12,
                               double fx34,
                               double fy14,
                               double fy23)
        {
            Fz1 = fz1;
            Fz2 = fz2;
            Fz3 = fz3;
            Fz4 = fz4;
            Fx12 = fx12;
            Fx34 = fx34;
            Fy14 = fy14;
            Fy23 = fy23;
        }
        #endregion

        #region OPERATORS

        /// <summary>
        /// Neither operand is null-checked, so both must be non-null. A field is summed only when
        /// both sides have it and otherwise stays NaN; for example Fz1 of 10 plus NaN gives NaN.
        /// </summary>
        public static ForceComponents operator +(ForceComponents lhs,
                                                 ForceComponents rhs)
        {
            ForceComponents cmpts = new ForceComponents();
            if (!double.IsNaN(lhs.Fz1) && !double.IsNaN(rhs.Fz1))
            {
                cmpts.Fz1 = lhs.Fz1 + rhs.Fz1;
            }
            if (!double.IsNaN(lhs.Fz2) && !double.IsNaN(rhs.Fz2))
            {
                cmpts.Fz2 = lhs.Fz2 + rhs.Fz2;
            }
            if (!double.IsNaN(lhs.Fz3) && !double.IsNaN(rhs.Fz3))
            {
                cmpts.Fz3 = lhs.Fz3 + rhs.Fz3;
            }
            if (!double.IsNaN(lhs.Fz4) && !double.IsNaN(rhs.Fz4))
            {
                cmpts.Fz4 = lhs.Fz4 + rhs.Fz4;
            }
            if (!double.IsNaN(lhs.Fx12) && !double.IsNaN(rhs.Fx12))
            {
                cmpts.Fx12 = lhs.Fx12 + rhs.Fx12;
            }
            if (!double.IsNaN(lhs.Fx34) && !double.IsNaN(rhs.Fx34))
            {
                cmpts.Fx34 = lhs.Fx34 + rhs.Fx34;
            }
            if (!double.IsNaN(lhs.Fy14) && !double.IsNaN(rhs.Fy14))
            {
                cmpts.Fy14 = lhs.Fy14 + rhs.Fy14;
            }
            if (!double.IsNaN(lhs.Fy23) && !double.IsNaN(rhs.Fy23))
            {
                cmpts.Fy23 = lhs.Fy23 + rhs.Fy23;
            }
            return cmpts;
        }

        /// <summary>
        /// Same pairing rule as addition, applied to subtraction of each of the eight fields.
        /// </summary>
        public static ForceComponents operator -(ForceComponents lhs,
                                                 ForceComponents rhs)
        {
            ForceComponents cmpts = new ForceComponents();
            if (!double.IsNaN(lhs.Fz1) && !double.IsNaN(rhs.Fz1))
            {
                cmpts.Fz1 = lhs.Fz1 - rhs.Fz1;
            }
            if (!double.IsNaN(lhs.Fz2) && !double.IsNaN(rhs.Fz2))
            {
                cmpts.Fz2 = lhs.Fz2 - rhs.Fz2;
            }
            if (!double.IsNaN(lhs.Fz3) && !double.IsNaN(rhs.Fz3))
            {
                cmpts.Fz3 = lhs.Fz3 - rhs.Fz3;
            }
            if (!double.IsNaN(lhs.Fz4) && !double.IsNaN(rhs.Fz4))
            {
                cmpts.Fz4 = lhs.Fz4 - rhs.Fz4;
            }
            if (!double.IsNaN(lhs.Fx12) && !double.IsNaN(rhs.Fx12))
            {
                cmpts.Fx12 = lhs.Fx12 - rhs.Fx12;
            }
            if (!double.IsNaN(lhs.Fx34) && !double.IsNaN(rhs.Fx34))
            {
                cmpts.Fx34 = lhs.Fx34 - rhs.Fx34;
            }
            if (!double.IsNaN(lhs.Fy14) && !double.IsNaN(rhs.Fy14))
            {
                cmpts.Fy14 = lhs.Fy14 - rhs.Fy14;
            }
            if (!double.IsNaN(lhs.Fy23) && !double.IsNaN(rhs.Fy23))
            {
                cmpts.Fy23 = lhs.Fy23 - rhs.Fy23;
            }
            return cmpts;
        }

        /// <summary>
        /// Scales each set field, and unset fields remain NaN in the result. The operand must be
        /// non-null.
        /// </summary>
        public static ForceComponents operator *(ForceComponents cmpts,
                                                 double multiplier)
        {
            ForceComponents cmpnts = new ForceComponents();
            if (!double.IsNaN(cmpts.Fz1))
            {
                cmpnts.Fz1 = cmpts.Fz1 * multiplier;
            }
            if (!double.IsNaN(cmpts.Fz2))
            {
                cmpnts.Fz2 = cmpts.Fz2 * multiplier;
            }
            if (!double.IsNaN(cmpts.Fz3))
            {
                cmpnts.Fz3 = cmpts.Fz3 * multiplier;
            }
            if (!double.IsNaN(cmpts.Fz4))
            {
                cmpnts.Fz4 = cmpts.Fz4 * multiplier;
            }
            if (!double.IsNaN(cmpts.Fx12))
            {
                cmpnts.Fx12 = cmpts.Fx12 * multiplier;
            }
            if (!double.IsNaN(cmpts.Fx34))
            {
                cmpnts.Fx34 = cmpts.Fx34 * multiplier;
            }
            if (!double.IsNaN(cmpts.Fy14))
            {
                cmpnts.Fy14 = cmpts.Fy14 * multiplier;
            }
            if (!double.IsNaN(cmpts.Fy23))
            {
                cmpnts.Fy23 = cmpts.Fy23 * multiplier;
            }
            return cmpnts;
        }

        /// <summary>
        /// A zero divisor is not checked, so set fields become infinity or NaN by double
        /// arithmetic.
        /// </summary>
        public static ForceComponents operator /(ForceComponents cmpts,
                                                 double divisor)
        {
            ForceComponents cmpnts = new ForceComponents();
            if (!double.IsNaN(cmpts.Fz1))
            {
                cmpnts.Fz1 = cmpts.Fz1 / divisor;
            }
            if (!double.IsNaN(cmpts.Fz2))
            {
                cmpnts.Fz2 = cmpts.Fz2 / divisor;
            }
            if (!double.IsNaN(cmpts.Fz3))
            {
                cmpnts.Fz3 = cmpts.Fz3 / divisor;
            }
            if (!double.IsNaN(cmpts.Fz4))
            {
                cmpnts.Fz4 = cmpts.Fz4 / divisor;
            }
            if (!double.IsNaN(cmpts.Fx12))
            {
                cmpnts.Fx12 = cmpts.Fx12 / divisor;
            }
            if (!double.IsNaN(cmpts.Fx34))
            {
                cmpnts.Fx34 = cmpts.Fx34 / divisor;
            }
            if (!double.IsNaN(cmpts.Fy14))
            {
                cmpnts.Fy14 = cmpts.Fy14 / divisor;
            }
            if (!double.IsNaN(cmpts.Fy23))
            {
                cmpnts.Fy23 = cmpts.Fy23 / divisor;
            }
            return cmpnts;
        }

        #endregion

        /// <summary>
        /// Divides only the four vertical values, in place; the horizontal pairs keep their values.
        /// SamplePoint calls this with 2 to split one combined reading between left and right.
        /// </summary>
        public void DivideFz(double divisor)
        {
            if (!double.IsNaN(Fz1))
                Fz1 /= divisor;

            if (!double.IsNaN(Fz2))
                Fz2 /= divisor;

            if (!double.IsNaN(Fz3))
                Fz3 /= divisor;

            if (!double.IsNaN(Fz4))
                Fz4 /= divisor;
        }

        /// <summary>
        /// Uses this instance's four vertical values; the horizontal pairs play no part in the
        /// result.
        /// </summary>
        public COP ToCOP(double width,
                         double depth)
        {
            return ForceComponentsToCOP(Fz1, Fz2, Fz3, Fz4, width, depth);
        }

        /// <summary>
        /// Computes the point as a weighted balance of the four vertical values. x compares sensors
        /// 2 and 3 against 1 and 4, scaled to half the width; y compares 1 and 2 against 3 and 4,
        /// scaled to half the depth. Example: fz1 = 10, fz2 = 30, fz3 = 30, fz4 = 10 with width 400
        /// gives denom 80, x = 400 × 40 / 160 = 100 and y = 0.
        /// </summary>
        public static COP ForceComponentsToCOP(double fz1,
                                               double fz2,
                                               double fz3,
                                               double fz4,
                                               double width,
                                               double depth)
        {
            // Totals below this value give COP(0, 0) instead of a computed point. This also keeps
            // the division away from a zero or near-zero total.
            const double dblThreshold = 20;

            double denom = fz1 + fz2 + fz3 + fz4;
            // A NaN total fails this comparison, so it falls through and the coordinates come out
            // NaN rather than zero.
            if (denom < dblThreshold)
                return new COP(0.0, 0.0);
            double copx = width * (fz2 + fz3 - fz1 - fz4) / (2 * denom);
            double copy = depth * (fz1 + fz2 - fz3 - fz4) / (2 * denom);
            COP cop = new COP();
            cop.COPx = copx;
            cop.COPy = copy;
            return cop;
        }
        /// <summary>
        /// Copies all eight values into a new instance; the object initializer overwrites the
        /// constructor's NaN defaults.
        /// </summary>
        public ForceComponents DeepCopy()
        {
            return new ForceComponents
            {
                Fz1 = this.Fz1,
                Fz2 = this.Fz2,
                Fz3 = this.Fz3,
                Fz4 = this.Fz4,
                Fx12 = this.Fx12,
                Fx34 = this.Fx34,
                Fy14 = this.Fy14,
                Fy23 = this.Fy23,
            };
        }

        public override string ToString()
        {
            // Unset values print as NaN; vertical values use two decimals and horizontal pairs
            // three.
            return string.Format("Fz1:{0:F2},Fz2:{1:F2},Fz3:{2:F2},Fz4:{3:F2}, Fx12:{4:F3},Fx34:{5:F3}, Fy14:{6:F3},Fy23:{7:F3}",
                                    Fz1, Fz2, Fz3, Fz4, Fx12, Fx34, Fy14, Fy23);
        }
    }
}
