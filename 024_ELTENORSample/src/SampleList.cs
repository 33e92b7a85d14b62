/*
 * Adds time-based lookup and slicing to List<T> so it satisfies ISampleList<T>; all storage and
 * list behaviour come from List<T>.
 */
using System.Collections.Generic;

namespace ELTENOR.Sample
{
    /// <summary>
    /// Just a wrapper around List{T} where T : ISample
    /// </summary>
    public class SampleList<T> : List<T>, ISampleList<T>
        where T : ISample
    {
        #region CONSTRUCTION

        public SampleList()
         : base()
        {
        }

        public SampleList(int capacity)
         : base(capacity)
        {
        }

        public SampleList(IEnumerable<T> collection)
         : base(collection)
        {
        }

        #endregion

        #region METHODS
        public int IndexByTime(double time)
        {
            // The small leeway lets times that differ only by rounding count as a match.
            int idx = this.BinarySearchForTimeIndex(time, 0.00001);
            // A miss becomes its insertion point, which can equal Count for a time after the last
            // sample.
            idx = idx < 0 ? ~idx : idx;
            return idx;
        }
        #endregion
        #region ISampleList<T> Members

        public ISampleList<T> Slice(int index, int count)
        {
            // GetRange copies element references, so the slice shares its sample objects with this
            // list.
            return new SampleList<T>(this.GetRange(index, count));
        }

        void ISampleList<T>.RemoveRange(int index, int count)
        {
            this.RemoveRange(index, count);
        }

        #endregion
    }
}
