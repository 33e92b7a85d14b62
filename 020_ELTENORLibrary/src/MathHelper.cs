/*
 * Numeric helpers for body and movement measurements. Asymmetry gives the difference between a
 * left and a right value as a signed percentage of the larger one. MaxAsymmetry, MinAsymmetry,
 * CompareAsymmetry and FormatAsymmetry then pick, order or print such values by magnitude, ranking
 * NaN or infinite values lowest. Other members cover kilogram–newton and centimetre–inch
 * conversion, jump height from flight time, fatigue as percent change, BMI and a population
 * standard deviation. Doubles are also formatted for CSV, with NaN written as an empty cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Library
{
    public static class MathHelper
    {
        public const double EARTH_GRAVITY = 9.80665; // G = 9.80665
        /// <summary>
        /// Inches2Cms divides by this same factor, so the two conversions invert each other.
        /// </summary>
        public const double CMS_TO_INCHES = 0.393701;

        public static int Square(int value)
        {
            return value * value;
        }

        public static double Square(double value)
        {
            return value * value;
        }

        public static double Hypotenuse(double a,  double b)
        {
            return Math.Sqrt(a * a + b * b);
        }

        /// <summary>
        /// Population form: the squared deviations from the supplied avg are divided by the count
        /// n, not n - 1; e.g. samples 2 and 4 with avg 3 give variance (1 + 1) / 2 = 1 and a result
        /// of 1. Fewer than two samples return 0.
        /// </summary>
        public static double StandardDeviation(double avg, IEnumerable<double> samples)
        {

            // Calculate the expected variance of the samples
            double variance = 0.0; int count = 0;
            foreach (var dv in samples)
            {
                variance += Square(dv - avg);
                count++;
            }

            if (count <= 1)
            {
                return 0.0; // This value is undefined sample size is 1 or none
            }

            // Finialise the mathematical expected variance formulation by dividing by number of samples
            variance *= 1.0 / count;

            // Calculate the resulting standard deviation from the variance (i.e. square root of variance)
            return Math.Sqrt(variance);
        }

        /// <summary>
        /// Enumerates samples twice, once for Average and once in the loop, so a lazy sequence runs
        /// twice. An empty sequence makes Average throw InvalidOperationException before the
        /// zero-count rule is reached.
        /// </summary>
        public static double StandardDeviation(IEnumerable<double> samples)
        {
            return StandardDeviation(samples.Average(), samples);
        }

        /// <summary>
        /// Height is taken in centimetres and converted to metres here; e.g. 70 kg at 175 cm gives
        /// 70 / 1.75² = 70 / 3.0625 ≈ 22.9.
        /// </summary>
        public static double BodyMassIndex(double bodyWeight, double height)
        {
            // BMI is a simple calculation using a person's height and weight.
            // The formula is BMI = kg/m² where kg is a person's weight in kilograms and m² is their height in metres squared.
            return bodyWeight / (Square(height / 100.0));
        }

        public static double PercentageDifference(double left, double right)
        {

            return Asymmetry(left, right);
        }

        /// <summary>
        /// Positive means right is larger and negative means left is larger, scaled by the larger
        /// of the two; e.g. left 80, right 100 gives (100 - 80) / 100 = 0.2, returned as 20, and
        /// swapping them gives -20. When the larger value is 0, including both being 0, it returns
        /// 0 instead of dividing.
        /// </summary>
        public static double Asymmetry(double left, double right)
        {
            double pivot = Math.Max(left, right);
            if (pivot == 0.0)
            {
                return 0.0;
            }

            // For non-negative inputs the ratio already lies in -1..1. Negative inputs can push it
            // out, e.g. left -10, right -1 gives 9 / -1 = -9, which the next step clamps to -1.
            double ratio = (right - left) / pivot; // range is -1 to 1

            // Apply limits to range
            ratio = Math.Min(1.0, Math.Max(-1.0, ratio));

            // Semi per-cent like percent but to 200%
            return 100 * ratio;
        }

        /// <summary>
        /// Returns whichever argument has the larger magnitude, keeping its sign, e.g. -30 against
        /// 20 gives -30. Ties go to right, and when both are invalid right is returned.
        /// </summary>
        public static double MaxAsymmetry(double left, double right)
        {
            if (double.IsNaN(left) || double.IsInfinity(left))
            {
                return right; // is invalid so defer to right
            }
            else if(double.IsNaN(right) || double.IsInfinity(right))
            { 
                return left; // is invalid so defer to left
            }
            else if (Math.Abs(left) > Math.Abs(right))
            {
                return left;
            }
            else
            {
                return right;
            }
        }

        /// <summary>
        /// Mirror of MaxAsymmetry that picks the smaller magnitude; ties also go to right.
        /// </summary>
        public static double MinAsymmetry(double left, double right)
        {
            if (double.IsNaN(left) || double.IsInfinity(left))
            {
                return right; // is invalid so defer to right
            }
            else if (double.IsNaN(right) || double.IsInfinity(right))
            {
                return left; // is invalid so defer to left
            }
            else if (Math.Abs(left) < Math.Abs(right))
            {
                return left;
            }
            else
            {
                return right;
            }
        }

        /// <summary>
        /// Orders by magnitude like the two helpers above. Any finite value ranks above NaN or
        /// infinity, and two invalid values compare equal, so the result fits a
        /// Comparison&lt;double&gt; for sorting asymmetries.
        /// </summary>
        public static int CompareAsymmetry(double left, double right)
        {
            bool leftValid = !double.IsNaN(left) && !double.IsInfinity(left);
            bool rightValid = !double.IsNaN(right) && !double.IsInfinity(right);
            if ((leftValid && rightValid))
            {
                double absLeft = Math.Abs(left);
                double absRight = Math.Abs(right);
                if (absLeft != absRight)
                {
                    return (absLeft > absRight) ? 1 : -1;
                }
                else
                {
                    return 0; // Are equal
                }
            }
            else if (leftValid)
            {
                return 1; // left is considered greater
            }
            else if (rightValid)
            {
                return -1; // right is considered greater
            }

            return 0; // Are equal
        }

        /// <summary>
        /// Percent change from first to final; e.g. 40 then 30 gives 100 * -10 / 40 = -25. A first
        /// value of 0 returns 0 rather than dividing by zero.
        /// </summary>
        public static double Fatigue(double first, double final)
        {
            if (first == 0)
            {
                return 0.0;
            }

            return 100.0 * (final - first)/first;
        }

        public static double JumpHeight(double flightTime)
        {
            // Applies h = g·t²/8 in metres, then multiplies by 100 for centimetres; e.g. 0.5 s
            // gives 9.80665 * 0.25 / 8 ≈ 0.3065 m, about 30.6 cm.
            return 100.0 * ((EARTH_GRAVITY * Math.Pow(flightTime, 2)) / 8.0);
        }

        public static double Kilo2Newton(double kilos)
        {
            return kilos * EARTH_GRAVITY;
        }

        public static double Newton2Kilo(double newtons)
        {
            return newtons / EARTH_GRAVITY;
        }

        public static double Cms2Inches(double cms)
        {
            return cms * CMS_TO_INCHES;
        }

        public static double Inches2Cms(double inches)
        {
            return inches / CMS_TO_INCHES;
        }

        /// <summary>
        /// The sign is tested on the unrounded value, so 0.04 prints "0R" and -0.04 prints "0L",
        /// while exactly 0 prints "0" without a unit even when withUnits is set. Negative values
        /// print their magnitude followed by L, e.g. -12.34 with units gives "12.3%L".
        /// </summary>
        public static string FormatAsymmetry(double value, bool withUnits = false)
        {
            var rounded = Math.Round(value, 1);
            string units = withUnits ? "%" : "";
            if (value > 0)
            {
                return rounded.ToString() + units + "R";
            }
            else if (value < 0)
            {
                return (-rounded).ToString()+ units + "L";
            }
            else
            {
                return "0";
            }
        }


        /// <summary>
        /// With no arguments the starting value Int32.MaxValue is returned; Max likewise returns
        /// Int32.MinValue.
        /// </summary>
        public static int Min(params int[] values)
        {
            int minValue = Int32.MaxValue;
            foreach (var value in values)
            {
                if(value < minValue) minValue = value;
            }
            return minValue;
        }

        public static int Max(params int[] values)
        {
            int minValue = Int32.MinValue;
            foreach (var value in values)
            {
                if (value > minValue) minValue = value;
            }
            return minValue;
        }

        /// <summary>
        /// NaN arguments never replace the running value, because comparisons with NaN are false.
        /// </summary>
        public static double Min(params double[] values)
        {
            double minValue = Double.MaxValue;
            foreach (var value in values)
            {
                if (value < minValue) minValue = value;
            }
            return minValue;
        }

        public static double Max(params double[] values)
        {
            // Double.MinValue is the most negative finite double, not the smallest positive one;
            // an empty call returns it.
            double minValue = Double.MinValue;
            foreach (var value in values)
            {
                if (value > minValue) minValue = value;
            }
            return minValue;
        }


        public static double RoundTo(this double value, int decimals = 0)
        {
            // Math.Round defaults to banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
            return System.Math.Round(value, decimals);
        }

        /// <summary>
        /// Returns empty string if not numeric.
        /// </summary>
        public static string ToCsvString(this double value, int decimals)
        {
            // Only NaN becomes empty; infinities still go through ToString. Formatting uses the
            // current culture, so the decimal separator can be a comma.
            if (double.IsNaN(value))
            {
                return string.Empty;
            }
            else
            {
                return value.RoundTo(decimals).ToString();
            }
        }

        /// <summary>
        /// Returns empty string if not numeric.
        /// </summary>
        public static string ToCsvString(this double value)
        {
            if (double.IsNaN(value))
            {
                return string.Empty;
            }
            else
            {
                return value.ToString();
            }
        }

    }
}
