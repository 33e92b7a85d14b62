/*
 * Holds one force reading: a vertical value Fz, optional horizontal values Fx and Fy, and optional
 * COP coordinates, with element-wise arithmetic on it. NaN marks an unset optional value. The
 * constructor defaults every field except Fz to NaN, and the Has* flags test for NaN. Each
 * operator writes a result field only when its inputs are not NaN, so unset fields stay NaN in the
 * result. Fz defaults to 0 and is combined without a NaN test, so a NaN Fz simply propagates.
 * Every operator builds a new instance and leaves its operands untouched.
 */
using System;

namespace ELTENOR.Sample
{
    /// <summary>
    /// Custom force object.
    /// </summary>
    [Serializable]
    public class Force
    {
        #region PRIVATE DATA MEMBERS

        public double Fz { get; set; }
        public double Fx { get; set; }
        public double Fy { get; set; }
        public double COPx { get; set; }
        public double COPy { get; set; }
        #endregion


        #region PUBLIC PROPERTIES

        /// <summary>
        /// Flag indicating whether value of Fx has been assigned
        /// </summary>
        public bool HasXValue => !double.IsNaN(Fx);

        /// <summary>
        /// Flag indicating whether value of Fy has been assigned
        /// </summary>
        public bool HasYValue => !double.IsNaN(Fy);

        /// <summary>
        /// Flag indicating whether values of both COPX and COPY have been assigned
        /// </summary>
        public bool HasCOPValues => !double.IsNaN(COPx) && !double.IsNaN(COPy);

        #endregion

        #region CTOR

        public Force(double fz = 0, double fx = double.NaN, double fy = double.NaN, double copx = double.NaN, double copy = double.NaN)
        {
            Fz = fz;
            Fx = fx;
            Fy = fy;
            COPx = copx;
            COPy = copy;
        }

        #endregion

        /// <summary>
        /// Changes this instance in place, unlike the operators. A NaN Fz is left as is, and a zero
        /// divisor gives infinity or NaN by normal double rules. Fx, Fy and COP are not touched.
        /// </summary>
        public void DivideFz(double divisor)
        {
            if (!double.IsNaN(Fz))
                Fz /= divisor;
        }

        /// <summary>
        /// Returns a new Force with the same five values; the class holds no other state, so the
        /// copy is fully independent.
        /// </summary>
        public Force DeepCopy()
        {
            return new Force(Fz, Fx, Fy, COPx, COPy);
        }

        public static Force operator +(Force lhs, Force rhs)
        {
            if (lhs == null) { throw new ArgumentNullException("lhs"); }
            if (rhs == null) { throw new ArgumentNullException("rhs"); }

            // Fz is summed without a NaN test, so a NaN on either side makes the result's Fz NaN.
            // The other fields start as NaN from the constructor and are filled only below.
            Force point = new Force(lhs.Fz + rhs.Fz);

            // A component is added only when both sides have it; for example lhs.Fx = 2 and rhs.Fx
            // = NaN leaves point.Fx as NaN rather than 2.
            if (!double.IsNaN(lhs.Fx) && !double.IsNaN(rhs.Fx))
            {
                point.Fx = lhs.Fx + rhs.Fx;
            }
            if (!double.IsNaN(lhs.Fy) && !double.IsNaN(rhs.Fy))
            {
                point.Fy = lhs.Fy + rhs.Fy;
            }
            if (!double.IsNaN(lhs.COPx) && !double.IsNaN(rhs.COPx))
            {
                point.COPx = lhs.COPx + rhs.COPx;
            }
            if (!double.IsNaN(lhs.COPy) && !double.IsNaN(rhs.COPy))
            {
                point.COPy = lhs.COPy + rhs.COPy;
            }
            return point;
        }

        public static Force operator -(Force lhs, Force rhs)
        {
            if (lhs == null) { throw new ArgumentNullException("lhs"); }
            if (rhs == null) { throw new ArgumentNullException("rhs"); }

            // Same rules as addition: Fz is always subtracted, and the optional fields only when
            // both operands have them.
            Force point = new Force(lhs.Fz - rhs.Fz);
            if (!double.IsNaN(lhs.Fx) && !double.IsNaN(rhs.Fx))
            {
                point.Fx = lhs.Fx - rhs.Fx;
            }
            if (!double.IsNaN(lhs.Fy) && !double.IsNaN(rhs.Fy))
            {
                point.Fy = lhs.Fy - rhs.Fy;
            }
            if (!double.IsNaN(lhs.COPx) && !double.IsNaN(rhs.COPx))
            {
                point.COPx = lhs.COPx - rhs.COPx;
            }
            if (!double.IsNaN(lhs.COPy) && !double.IsNaN(rhs.COPy))
            {
                point.COPy = lhs.COPy - rhs.COPy;
            }
            return point;
        }

        public static Force operator *(Force force, double multiplier)
        {
            if (force == null) { throw new ArgumentNullException("force"); }

            // Scales every field that is set while NaN fields stay NaN; for example Fz 400 and Fx
            // NaN times 0.5 gives Fz 200 and Fx NaN.
            Force point = new Force(force.Fz * multiplier);

            if (!double.IsNaN(force.Fx))
            {
                point.Fx = force.Fx * multiplier;
            }
            if (!double.IsNaN(force.Fy))
            {
                point.Fy = force.Fy * multiplier;
            }
            if (!double.IsNaN(force.COPx))
            {
                point.COPx = force.COPx * multiplier;
            }
            if (!double.IsNaN(force.COPy))
            {
                point.COPy = force.COPy * multiplier;
            }
            return point;
        }

        public static Force operator /(Force force, double divisor)
        {
            if (force == null) { throw new ArgumentNullException("force"); }

            // A zero divisor is not checked here; it yields infinity or NaN per double arithmetic.
            Force point = new Force(force.Fz / divisor);
            if (!double.IsNaN(force.Fx))
            {
                point.Fx = force.Fx / divisor;
            }
            if (!double.IsNaN(force.Fy))
            {
                point.Fy = force.Fy / divisor;
            }
            if (!double.IsNaN(force.COPx))
            {
                point.COPx = force.COPx / divisor;
            }
            if (!double.IsNaN(force.COPy))
            {
                point.COPy = force.COPy / divisor;
            }
            return point;
        }

        /// <summary>
        /// Divides field by field, guarding each division: a field is computed only when both
        /// values are set and the divisor's value is non-zero.
        /// </summary>
        public static Force operator /(Force point, Force divisor)
        {
            if (point == null) { throw new ArgumentNullException("point"); }
            if (divisor == null) { throw new ArgumentNullException("divisor"); }

            // Starting from Force(0) means a skipped Fz ends as 0, while skipped Fx, Fy and COP
            // fields end as NaN; for example Fz 100 divided by Fz 0 gives 0.
            Force divPoint = new Force(0);
            if (!double.IsNaN(point.Fz) && !double.IsNaN(divisor.Fz) && divisor.Fz != 0)
            {
                divPoint.Fz = point.Fz / divisor.Fz;
            }
            if (!double.IsNaN(point.Fx) && !double.IsNaN(divisor.Fx) && divisor.Fx != 0)
            {
                divPoint.Fx = point.Fx / divisor.Fx;
            }
            if (!double.IsNaN(point.Fy) && !double.IsNaN(divisor.Fy) && divisor.Fy != 0)
            {
                divPoint.Fy = point.Fy / divisor.Fy;
            }
            if (!double.IsNaN(point.COPx) && !double.IsNaN(divisor.COPx) && divisor.COPx != 0)
            {
                divPoint.COPx = point.COPx / divisor.COPx;
            }
            if (!double.IsNaN(point.COPy) && !double.IsNaN(divisor.COPy) && divisor.COPy != 0)
            {
                divPoint.COPy = point.COPy / divisor.COPy;
            }
            return divPoint;
        }

        public override string ToString()
        {
            // Unset fields print as NaN; Fz and COP use two decimals, Fx and Fy three.
            return string.Format("Fz:{0:F2}, Fx:{1:F3}, Fy:{2:F3}, COPx:{3:F2}, COPy:{4:F2}", Fz, Fx, Fy, COPx, COPy);
        }
    }
}
