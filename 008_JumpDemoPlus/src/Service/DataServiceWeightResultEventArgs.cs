using ELTENOR.Evaluation;
using ELTENOR.Model;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Data Service Weight Result Event Arguments
    /// </summary>
    public class DataServiceWeightResultEventArgs : WeightResultEventArgs
    {
        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public DataServiceWeightResultEventArgs(int platformIdx, WeightResult result) : base(platformIdx, result)
        {
        }
    }
}
