/*
 * A SampleBlockList of DataPoint that forwards both base constructors; ToDataPoints builds one
 * when useBlockList is set.
 */
using ELTENOR.Library;

namespace ELTENOR.Model {
    public class DataPointBlockList : SampleBlockList<DataPoint> {
        public DataPointBlockList() : base() { }
        public DataPointBlockList(int capacity) : base(capacity) { }
    }
}
