/*
 * Helpers for live force samples and a time comparer for them. Single-sample methods compute
 * asymmetry and the lowest or highest force across Z, ZLeft and ZRight, adding the aux channels on
 * request. HasAuxA and HasAuxB judge a whole sequence by its first sample. AverageLiveSamplePoint
 * checks the index range and averages it into a new LiveSamplePoint stamped with the time of the
 * range's last sample. LiveSamplePointTimeComparer orders samples by Time and can treat nearby
 * times as equal.
 */
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Model {
    public static class LiveSamplePointExtensions {

        /// <summary>
        /// Berechnet die Asymmetrie des Samples
        /// </summary>
        /// <param name="point"></param>
        /// <returns>double</returns>
        public static double Asymmetry(this ILiveSamplePoint point)  => ELTENOR.Library.MathHelper.Asymmetry(point.ZLeft, point.ZRight);

        /// <summary>
        /// Sucht den Mindest-Kraftwert im Sample
        /// </summary>
        /// <param name="point"></param>
        /// <param name="includeAux"></param>
        /// <returns>double</returns>
        public static double MinForce(this ILiveSamplePoint point, bool includeAux) {
            // Z is included alongside both sides. An aux channel counts only when includeAux is
            // set and the point reports that channel.
            double min = MathHelper.Min(point.ZLeft, point.ZRight, point.Z);
            if (includeAux && point.HasAuxA) {
                min = MathHelper.Min(min, point.ZAuxA);
            }
            if (includeAux && point.HasAuxB) {
                min = MathHelper.Min(min, point.ZAuxB);
            }
            return min;
        }

        /// <summary>
        /// Sucht den maximalen Kraftwert im Sample
        /// </summary>
        /// <param name="point"></param>
        /// <param name="includeAux"></param>
        /// <returns>double</returns>
        public static double MaxForce(this ILiveSamplePoint point, bool includeAux) {
            // Mirrors MinForce: aux channels count only when requested and present.
            double max = MathHelper.Max(point.ZLeft, point.ZRight, point.Z);
            if (includeAux && point.HasAuxA) {
                max = MathHelper.Max(max, point.ZAuxA);
            }
            if (includeAux && point.HasAuxB) {
                max = MathHelper.Max(max, point.ZAuxB);
            }
            return max;
        }


        /// <summary>
        /// The first sample speaks for the whole sequence; an empty sequence gives false.
        /// </summary>
        public static bool HasAuxA(this IEnumerable<ILiveSamplePoint> points) => points.FirstOrDefault()?.HasAuxA ?? false;

        public static bool HasAuxB(this IEnumerable<ILiveSamplePoint> points) => points.FirstOrDefault()?.HasAuxB ?? false;


        public static LiveSamplePoint AverageLiveSamplePoint(this IReadOnlyList<ILiveSamplePoint> points, int left, int right) {
            // Same range checks as the other range methods: both indices must be in bounds and
            // left must not exceed right.
            if (left < 0) {
                throw new ArgumentException(Properties.Resources.ERROR_LEFT_GREATER_ZERO);
            }

            if (right < 0) {
                throw new ArgumentException(Properties.Resources.ERROR_RIGHT_GREATER_ZERO);
            }

            if (left >= points.Count) {
                throw new ArgumentException(Properties.Resources.ERROR_LEFT_OUT_OF_BOUND);
            }

            if (right >= points.Count) {
                throw new ArgumentException(Properties.Resources.ERROR_RIGHT_OUT_OF_BOUND);
            }

            if (left > right) {
                throw new ArgumentException(Properties.Resources.ERROR_RIGHT_SMALLER_THAN_LEFT);
            }


            LiveSamplePoint avg = new LiveSamplePoint(0.0, 0.0, 0.0);
            // The aux channels of the accumulator are set to 0 only when the first point of the
            // range has them.
            if (points[left].HasAuxA) {
                avg.ZAuxA = 0;
            }
            if (points[left].HasAuxB) {
                avg.ZAuxB = 0;
            }

            for (int i = left; i <= right; i++) {
                avg += points[i];
            }
            // Divides by the number of points in the range. For example, left=2 and right=5 gives
            // 4. The time is then overwritten, so the result is stamped at the end of the window.
            avg /= (right - left + 1);
            avg.Time = points[right].Time;
            return avg;
        }


    }//end of class


    /// <summary>
    /// Orders live samples by Time, and nulls sort before any sample.
    /// </summary>
    public class LiveSamplePointTimeComparer : IComparer<ILiveSamplePoint> {

        //--Properties--


        /// <summary>
        /// Zeit
        /// </summary>
        public double Leway { get; set; }



        //--Methods--

        /// <summary>
        /// Vergleich zweier Zeitpunkte
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(ILiveSamplePoint x, ILiveSamplePoint y) {
            if (ReferenceEquals(x, y)) {
                return 0;
            }
            if (x is null) {
                return -1;
            }
            if (y is null) {
                return 1;
            }
            // A Leway of zero or less means exact equality. Otherwise times closer than Leway
            // compare equal: with Leway 0.005, 1.000 against 1.004 gives 0, while 1.000 against
            // 1.006 gives -1.
            if (Leway <= 0) {
                if (x.Time == y.Time) {
                    return 0;
                }
            }
            else {
                if (Math.Abs(x.Time - y.Time) < Leway) {
                    return 0;
                }
            }

            if (x.Time < y.Time) {
                return -1;
            }
            return 1;
        }
    }//end of class






}//end of namespace
