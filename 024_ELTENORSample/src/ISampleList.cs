using System.Collections.Generic;

namespace ELTENOR.Sample
{
    /// <summary>
    /// A list of samples in time order.
    /// </summary>
    public interface ISampleList<T> : IList<T>
        where T : ISample
    {
        /// <summary>
        /// The index of the sample at the time, or the insertion point.
        /// </summary>
        int IndexByTime(double time);

        /// <summary>
        /// A new list holding count samples from index.
        /// </summary>
        ISampleList<T> Slice(int index, int count);

        void RemoveRange(int index, int count);
    }
}
