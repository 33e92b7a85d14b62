using ELTENOR.Model;


namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Event Args format for new weight results.
    /// </summary>
    public class WeightResultEventArgs : LiveJumpEventArgs
    {
        /// <summary>
        /// The newly generated weight result.
        /// </summary>
        public WeightResult Result { get; }

        /// <summary>
        /// The platform index goes to the base arguments, so handlers can tell which platform
        /// produced the result.
        /// </summary>
        public WeightResultEventArgs(int platformIdx, WeightResult result) : base(platformIdx)
        {
            Result = result;
        }
    }
}
