/*
 * Bundles everything measured at one time stamp: left and right forces, optional per-sensor
 * components and custom data for each side, and two optional auxiliary forces. ForceLeft and
 * ForceRight start as blank Force objects, and the first constructor fills those in place. The
 * other constructors replace them with deep copies, which can be null. The operators combine
 * points member by member through the Force and ForceComponents operators and keep the later time;
 * none of them carries custom data.
 */
using System;

namespace ELTENOR.Sample
{
    /// <summary>
    /// Amalgamation of a time reference (Time), and data points (Samples) received from both plates.  
    /// </summary>
    [Serializable]
    public class SamplePoint : ISample
    {
        public const int NDP_TIME = 6;
        public const int NDP_FORCE = 6;
        public const int NDP_COP = 6;
        public const int NDP_CMPTS = 6;

        #region PUBLIC PROPERTIES

        public double Time { get; set; }
        public ForceComponents ComponentsLeft { get; set; }
        public ForceComponents ComponentsRight { get; set; }
        public Force ForceAuxA { get; set; }
        public Force ForceAuxB { get; set; }

        public ICustomComponents CustomLeft { get; set; }
        public ICustomComponents CustomRight { get; set; }

        /// <summary>
        /// Reads ForceLeft and ForceRight directly, so both must be non-null; the same holds for
        /// the two flags below.
        /// </summary>
        public bool HasXValues => ForceLeft.HasXValue && ForceRight.HasXValue;
        public bool HasYValues => ForceLeft.HasYValue && ForceRight.HasYValue;
        public bool HasCOPValues => ForceLeft.HasCOPValues && ForceRight.HasCOPValues;
        /// <summary>
        /// These initializers run before any constructor body, giving Fz 0 and every other field
        /// NaN.
        /// </summary>
        public Force ForceLeft { get; set; } = new Force();
        public Force ForceRight { get; set; } = new Force();

        public bool HasForceComponents => ComponentsLeft != null && ComponentsRight != null;
        public bool HasCustomComponents => CustomLeft != null && CustomRight != null;
        public bool HasAuxA => ForceAuxA != null;
        public bool HasAuxB => ForceAuxB != null;
        #endregion
        #region CTOR

        /// <summary>
        /// CTOR.
        /// </summary>
        public SamplePoint()
        {
        }

        /// <summary>
        /// CTOR
        /// You can use NaN to denote no value for a sample from the corresponding plate.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="zLeft"></param>
        /// <param name="zRight"></param>
        /// <param name="xLeft"></param>
        /// <param name="xRight"></param>
        /// <param name="yLeft"></param>
        /// <param name="yRight"></param>
        /// <param name="cmptsLeft"></param>
        /// <param name="cmptsRight"></param>
        /// <param name="customLeft"></param>
        /// <param name="customRight"></param>
        public SamplePoint(double time = 0,
                           double zLeft = 0,
                           double zRight = 0,
                           double xLeft = double.NaN,
                           double xRight = double.NaN,
                           double yLeft = double.NaN,
                           double yRight = double.NaN,
                           ForceComponents cmptsLeft = null,
                           ForceComponents cmptsRight = null,
                           ICustomComponents customLeft = null,
                           ICustomComponents customRight = null)
        {
            // Writes into the Force objects created by the property initializers; COP stays NaN
            // because no parameter sets it.
            Time = time;
            ForceLeft.Fz = zLeft;
            ForceRight.Fz = zRight;
            ForceLeft.Fx = xLeft;
            ForceRight.Fx = xRight;
            ForceLeft.Fy = yLeft;
            ForceRight.Fy = yRight;
            ComponentsLeft = cmptsLeft;
            ComponentsRight = cmptsRight;
            CustomLeft = customLeft;
            CustomRight = customRight;
        }

        // CTOR taking separate left and right objects, which are deep-copied
        public SamplePoint(double time,
                           Force forceLeft,
                           Force forceRight,
                           ForceComponents cmptsLeft = null,
                           ForceComponents cmptsRight = null,
                           ICustomComponents customLeft = null,
                           ICustomComponents customRight = null)
        {
            Time = time;
            // A null argument leaves that side null rather than a blank Force. The copies keep the
            // caller's objects separate from this point.
            ForceLeft = forceLeft?.DeepCopy();
            ForceRight = forceRight?.DeepCopy();
            ComponentsLeft = cmptsLeft?.DeepCopy();
            ComponentsRight = cmptsRight?.DeepCopy();
            CustomLeft = customLeft?.DeepCopy();
            CustomRight = customRight?.DeepCopy();
        }

        /// <summary>
        /// CTOR
        /// This version of the CTOR is used when a single measurement is taken across all plates.
        /// The vertical force is split evenly between separate left and right objects.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="force">The measurement from the sum of all platforms.</param>
        /// <param name="cmpts">Optional: The force components of the measurement from the sum of all platforms.</param>
        /// <param name="custom">Optional: The custom measurement from the sum of all platforms.</param>
        public SamplePoint(double time,
                           Force force,
                           ForceComponents cmpts = null,
                           ICustomComponents custom = null)
        {
            Time = time;
            // Only Fz is halved; Fx, Fy and COP are copied unchanged to both sides. For example,
            // Fz 800 with Fx 12 gives each side Fz 400 and Fx 12.
            ForceLeft = force?.DeepCopy();
            ForceLeft?.DivideFz(2);
            // The right side copies the already halved left side, so the two hold equal values
            // without sharing one object.
            ForceRight = ForceLeft?.DeepCopy();

            ComponentsLeft = cmpts?.DeepCopy();
            // DivideFz halves only Fz1 to Fz4, so the horizontal pairs are duplicated at full
            // value on both sides.
            ComponentsLeft?.DivideFz(2);
            ComponentsRight = ComponentsLeft?.DeepCopy();

            // Each side gets its own copy of the custom data, unsplit.
            CustomLeft = custom != null ? custom.DeepCopy() : null;
            CustomRight = custom != null ? custom.DeepCopy() : null;
        }

        #endregion

        #region PUBLIC METHODS
        public SamplePoint DeepCopy()
        {
            // Also copies the auxiliary forces; null members stay null in the copy.
            return new SamplePoint
            {
                Time = Time,
                ForceLeft = ForceLeft?.DeepCopy(),
                ForceRight = ForceRight?.DeepCopy(),
                ComponentsLeft = ComponentsLeft?.DeepCopy(),
                ComponentsRight = ComponentsRight?.DeepCopy(),
                CustomLeft = CustomLeft?.DeepCopy(),
                CustomRight = CustomRight?.DeepCopy(),
                ForceAuxA = ForceAuxA?.DeepCopy(),
                ForceAuxB = ForceAuxB?.DeepCopy(),
            };
        }

        /// <summary>
        /// Swaps contents of the left and right sample / force objects
        /// </summary>
        public void SwapLeftRight()
        {
            // Only the left and right members are swapped; ForceAuxA, ForceAuxB and Time stay
            // where they are.
            var sampleXchg = ForceLeft;
            ForceLeft = ForceRight;
            ForceRight = sampleXchg;

            var cmptsXchg = ComponentsLeft;
            ComponentsLeft = ComponentsRight;
            ComponentsRight = cmptsXchg;

            var customXchg = CustomLeft;
            CustomLeft = CustomRight;
            CustomRight = customXchg;
        }

        public override string ToString()
        {
            // A null side formats as an empty string here, whereas FormatForces prints NULL.
            string str = string.Format("(L:{0:F1}, R:{1:F1}", ForceLeft?.Fz, ForceRight?.Fz);

            // Auxiliary values appear only when set; for example L 400, R 380 and AuxA 50 at time
            // 1.5 give "(L:400.0, R:380.0, A:50.0) @ 1.500".
            if (HasAuxA)
            {
                str += string.Format(", A:{0:F1}", ForceAuxA.Fz);
            }
            if (HasAuxB)
            {
                str += string.Format(", B:{0:F1}", ForceAuxB.Fz);
            }

            str += ") @ " + Time.ToString("F3");

            return str;
        }

        public string FormatForces(string format = "F1")
        {
            // Lists only vertical forces, in the order left, right, AuxA, AuxB, separated by
            // commas.
            var str = (ForceLeft?.Fz.ToString(format) ?? "NULL") + ", " + (ForceRight?.Fz.ToString(format) ?? "NULL");
            if (HasAuxA)
            {
                str += ", " + ForceAuxA.Fz.ToString(format);
            }

            if (HasAuxB)
            {
                str += ", " + ForceAuxB.Fz.ToString(format);
            }

            return str;
        }
        #endregion

        #region OPERATORS

        /// <summary>
        /// Every pair is combined without a null test. Force + throws ArgumentNullException when
        /// either Force is null, so both points need every force summed here, auxiliary ones
        /// included. The result takes the later of the two times.
        /// </summary>
        public static SamplePoint operator +(SamplePoint lhs, SamplePoint rhs)
        {
            return new SamplePoint
            {
                Time = Math.Max(lhs.Time, rhs.Time),
                ForceLeft = lhs?.ForceLeft + rhs?.ForceLeft,
                ForceRight = lhs?.ForceRight + rhs?.ForceRight,
                ComponentsLeft = lhs?.ComponentsLeft + rhs?.ComponentsLeft,
                ComponentsRight = lhs?.ComponentsRight + rhs?.ComponentsRight,
                ForceAuxA = lhs?.ForceAuxA + rhs?.ForceAuxA,
                ForceAuxB = lhs?.ForceAuxB + rhs?.ForceAuxB,
            };
        }

        public static SamplePoint operator -(SamplePoint lhs, SamplePoint rhs)
        {
            // Starts from a blank point. A skipped pair therefore leaves ForceLeft and ForceRight
            // as blank Force objects with Fz 0, and the components and auxiliary forces null.
            SamplePoint point = new SamplePoint();
            point.Time = Math.Max(lhs.Time, rhs.Time);
            // Unlike addition, a pair is subtracted only when both points have it.
            if (lhs.ForceLeft != null && rhs.ForceLeft != null)
            {
                point.ForceLeft = lhs.ForceLeft - rhs.ForceLeft;
            }
            if (lhs.ForceRight != null && rhs.ForceRight != null)
            {
                point.ForceRight = lhs.ForceRight - rhs.ForceRight;
            }
            if (lhs.ComponentsLeft != null && rhs.ComponentsLeft != null)
            {
                point.ComponentsLeft = lhs.ComponentsLeft - rhs.ComponentsLeft;
            }
            if (lhs.ComponentsRight != null && rhs.ComponentsRight != null)
            {
                point.ComponentsRight = lhs.ComponentsRight - rhs.ComponentsRight;
            }
            if (lhs.ForceAuxA != null && rhs.ForceAuxA != null)
            {
                point.ForceAuxA = lhs.ForceAuxA - rhs.ForceAuxA;
            }
            if (lhs.ForceAuxB != null && rhs.ForceAuxB != null)
            {
                point.ForceAuxB = lhs.ForceAuxB - rhs.ForceAuxB;
            }
            return point;
        }

        /// <summary>
        /// Time is kept, not scaled. Each member goes to the Force or ForceComponents operator
        /// without a null test, and Force * throws ArgumentNullException on a null Force.
        /// </summary>
        public static SamplePoint operator *(SamplePoint point, double multiplier)
        {
            return new SamplePoint
            {
                Time = point.Time,
                ForceLeft = point?.ForceLeft * multiplier,
                ForceRight = point?.ForceRight * multiplier,
                ComponentsLeft = point?.ComponentsLeft * multiplier,
                ComponentsRight = point?.ComponentsRight * multiplier,
                ForceAuxA = point?.ForceAuxA * multiplier,
                ForceAuxB = point?.ForceAuxB * multiplier
            };
        }

        /// <summary>
        /// Same scheme as multiplication, using division by divisor; a zero divisor is not checked.
        /// </summary>
        public static SamplePoint operator /(SamplePoint point, double divisor)
        {
            return new SamplePoint
            {
                Time = point.Time,
                ForceLeft = point?.ForceLeft / divisor,
                ForceRight = point?.ForceRight / divisor,
                ComponentsLeft = point?.ComponentsLeft / divisor,
                ComponentsRight = point?.ComponentsRight / divisor,
                ForceAuxA = point?.ForceAuxA / divisor,
                ForceAuxB = point?.ForceAuxB / divisor,
            };
        }
        #endregion
    }
}
