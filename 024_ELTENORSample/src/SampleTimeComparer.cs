using System;
using System.Collections.Generic;

namespace ELTENOR.Sample
{
    /// <summary>
    /// Comparer that compares two sample objects based on the Time
    /// </summary>
    public class SampleTimeComparer<T> : IComparer<T> where T : ISample
    {
        /// <summary>
        /// Times closer than this compare as equal. Zero or less means exact comparison.
        /// </summary>
        public double Leway { get; set; }

        #region IComparer<T> Members

        /// <summary>
        /// A null sorts before any sample.
        /// </summary>
        public int Compare(T x, T y)
        {
            // Same instance comparison
            if (ReferenceEquals(x, y))
                return 0;

            // Null argument comparison
            if (ReferenceEquals(x, null))
                return -1;

            if (ReferenceEquals(y, null))
                return 1;

            // Actual time comparison
            if (Leway <= 0)
            {
                if (x.Time == y.Time)
                    return 0;
            }
            else if (Math.Abs(x.Time - y.Time) < Leway)
            {
                return 0;
            }

            return (x.Time < y.Time) ? -1 : 1;
        }
        #endregion
    }
}
