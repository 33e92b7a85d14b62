using System.Collections.Generic;

using ELTENOR.Library;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
    /// <summary>
    /// A block list of samples in time order, for long recordings.
    /// </summary>
    public class SampleBlockList<T> : BlockList<T>, ISampleList<T> where T : ISample
    {
        public SampleBlockList() : base() { }
        public SampleBlockList(int capacity) : base(capacity) { }

        /// <summary>
        /// The index of the sample at the time, or the insertion point (Count when past the last
        /// sample), as SampleList gives it.
        /// </summary>
        public int IndexByTime(double time)
        {
            int idx = this.BinarySearchForTimeIndex(time, 0.00001);
            return idx < 0 ? ~idx : idx;
        }

        public ISampleList<T> Slice(int index, int count)
        {
            return new SampleList<T>(GetRange(index, count));
        }
    }

    /// <summary>
    /// Block list specialised for SamplePoint samples.
    /// </summary>
    public class SamplePointBlockList : SampleBlockList<SamplePoint>
    {
        public SamplePointBlockList() : base() { }
        public SamplePointBlockList(int capacity) : base(capacity) { }
    }
}
