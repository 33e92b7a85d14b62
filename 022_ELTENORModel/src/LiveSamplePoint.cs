/*
 * Holds one timed force sample made of left and right channels plus two optional auxiliary
 * channels, with arithmetic that combines samples channel by channel. Time, left and right default
 * to NaN, which IsInvalid detects. The auxiliary channels are nullable, so an absent channel is
 * distinct from a stored NaN, yet both read back as NaN. The operators keep an auxiliary value
 * only where the inputs carry it.
 */
using ELTENOR.Sample;
using System;
using System.Linq;

namespace ELTENOR.Model
{
    public class LiveSamplePoint : ILiveSamplePoint
    {
        public double Time { get; set; } = double.NaN;
        /// <summary>
        /// A null value means the channel is absent; HasAuxA and HasAuxB report this.
        /// </summary>
        private double? _ZAuxA;
        private double? _ZAuxB;
        public double ZLeft { get; set; } = double.NaN;
        public double ZRight { get; set; } = double.NaN;
        /// <summary>
        /// Computed on each read, so Z is NaN whenever either side is NaN.
        /// </summary>
        public double Z => ZLeft + ZRight;

        /// <summary>
        /// The auxiliary channels are not checked, so a point with absent auxiliary channels can
        /// still be valid.
        /// </summary>
        public bool IsInvalid => double.IsNaN(Time) || double.IsNaN(ZLeft) || double.IsNaN(ZRight);
        public bool IsValid => !IsInvalid;
        public bool HasAuxA => _ZAuxA.HasValue;
        public bool HasAuxB => _ZAuxB.HasValue;

        public double ZAuxA
        {
            get { return !_ZAuxA.HasValue ? double.NaN : _ZAuxA.Value; }
            // Any assignment, even NaN, marks the channel as present.
            set { _ZAuxA = value; }
        }

        public double ZAuxB
        {
            get { return !_ZAuxB.HasValue ? double.NaN : _ZAuxB.Value; }
            set { _ZAuxB = value; }
        }

        public LiveSamplePoint()
        {
        }

        public LiveSamplePoint(double time, double zLeft, double zRight)
        {
            Time = time;
            ZLeft = zLeft;
            ZRight = zRight;
        }

        public LiveSamplePoint(double time, double zCombined)
        {
            Time = time;
            // Splits the combined value evenly: 800 gives 400 per side, so Z returns 800.
            ZLeft = ZRight = zCombined / 2.0;
        }

        public LiveSamplePoint(ILiveSamplePoint from)
        {
            // A null source leaves the NaN defaults in place, which yields an invalid point
            // instead of throwing.
            if (from == null)
            {
                return;
            }
            Time = from.Time;
            ZLeft = from.ZLeft;
            ZRight = from.ZRight;
            // Copied only when present, so an absent channel stays absent rather than becoming a
            // stored NaN.
            if (from.HasAuxA)
            {
                ZAuxA = from.ZAuxA;
            }
            if (from.HasAuxB)
            {
                ZAuxB = from.ZAuxB;
            }
        }

        public override string ToString()
        {
            // Auxiliary parts appear only when present, for example "Z:800.0 (L:400.0, R:400.0) @
            // 1.250".
            return $"Z:{Z:F1} (L:{ZLeft:F1}, R:{ZRight:F1}){(HasAuxA ? $", A:{ZAuxA:F1}" : "")}{(HasAuxB ? $", B:{ZAuxB:F1}" : "")} @ {Time:F3}";
        }

        public static LiveSamplePoint operator +(LiveSamplePoint lhs, ILiveSamplePoint rhs)
        {
            // The result takes the later of the two times and sums left and right side by side.
            var result = new LiveSamplePoint {
                Time = Math.Max(lhs.Time, rhs.Time),
                ZLeft = lhs.ZLeft + rhs.ZLeft,
                ZRight = lhs.ZRight + rhs.ZRight
            };
            // An auxiliary channel is kept only when both operands have it; otherwise it stays
            // absent in the result.
            if (lhs.HasAuxA && rhs.HasAuxA)
            {
                result.ZAuxA = lhs.ZAuxA + rhs.ZAuxA;
            }
            if (lhs.HasAuxB && rhs.HasAuxB)
            {
                result.ZAuxB = lhs.ZAuxB + rhs.ZAuxB;
            }
            return result;
        }

        public static LiveSamplePoint operator -(LiveSamplePoint lhs, ILiveSamplePoint rhs)
        {
            // Like addition, this keeps the later time, so the order of operands affects the
            // values but not the timestamp.
            var result = new LiveSamplePoint
            {
                Time = Math.Max(lhs.Time, rhs.Time),
                ZLeft = lhs.ZLeft - rhs.ZLeft,
                ZRight = lhs.ZRight - rhs.ZRight
            };
            if (lhs.HasAuxA && rhs.HasAuxA)
            {
                result.ZAuxA = lhs.ZAuxA - rhs.ZAuxA;
            }
            if (lhs.HasAuxB && rhs.HasAuxB)
            {
                result.ZAuxB = lhs.ZAuxB - rhs.ZAuxB;
            }
            return result;
        }

        public static LiveSamplePoint operator *(LiveSamplePoint point, double multiplier)
        {
            // The time is kept and only the values are scaled; multiplying by 0.5 turns L 400 and
            // R 300 into 200 and 150.
            var result = new LiveSamplePoint {
                Time = point.Time,
                ZLeft = point.ZLeft * multiplier,
                ZRight = point.ZRight * multiplier
            };
            if (point.HasAuxA)
            {
                result.ZAuxA = point.ZAuxA * multiplier;
            }
            if (point.HasAuxB)
            {
                result.ZAuxB = point.ZAuxB * multiplier;
            }
            return result;
        }

        public static LiveSamplePoint operator /(LiveSamplePoint point, double divisor)
        {
            // A divisor of 0 follows double arithmetic and gives infinity or NaN, unlike the
            // channel-wise overload below.
            var result = new LiveSamplePoint
            {
                Time = point.Time,
                ZLeft = point.ZLeft / divisor,
                ZRight = point.ZRight / divisor
            };
            if (point.HasAuxA)
            {
                result.ZAuxA = point.ZAuxA / divisor;
            }
            if (point.HasAuxB)
            {
                result.ZAuxB = point.ZAuxB / divisor;
            }
            return result;
        }

        public static LiveSamplePoint operator /(LiveSamplePoint point, ILiveSamplePoint divisor)
        {
            // Each channel is divided by the matching channel of the divisor, and a zero channel
            // gives NaN: L 400/200 is 2, while R 300/0 is NaN.
            var result = new LiveSamplePoint
            {
                Time = point.Time,
                ZLeft = (divisor.ZLeft == 0) ? double.NaN : point.ZLeft / divisor.ZLeft,
                ZRight = (divisor.ZRight == 0) ? double.NaN : point.ZRight / divisor.ZRight
            };
            // Computed only when both points carry the channel; otherwise the result leaves it
            // absent.
            if (point.HasAuxA && divisor.HasAuxA)
            {
                result.ZAuxA = (divisor.ZAuxA == 0) ? double.NaN : point.ZAuxA / divisor.ZAuxA;
            }
            if (point.HasAuxB && divisor.HasAuxB)
            {
                result.ZAuxB = (divisor.ZAuxB == 0) ? double.NaN : point.ZAuxB / divisor.ZAuxB;
            }
            return result;
        }
    }
}
