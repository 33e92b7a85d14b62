namespace ELTENOR.Model
{
    /// <summary>
    /// A range of sample indexes, both ends included. An end of -1 means that end was not found.
    /// </summary>
    public class IndexRange
    {
        public int Start { get; }
        public int End { get; }

        public IndexRange(int start, int end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// The range kept within min and max; an end that was not found (-1) becomes the bound on
        /// its side.
        /// </summary>
        public IndexRange Normalise(int min, int max)
        {
            int start = Start < min ? min : (Start > max ? max : Start);
            int end = End < 0 || End > max ? max : (End < min ? min : End);
            return new IndexRange(start, end);
        }

        public override string ToString() => $"[{Start},{End}]";
    }
}
