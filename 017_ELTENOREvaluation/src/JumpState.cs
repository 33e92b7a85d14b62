using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Defines the state of a jump or trial.
    /// </summary>
    internal enum JumpState
    {
        /// <summary>
        /// Members take values in declaration order, starting from Unloaded as 0.
        /// </summary>
        Unloaded,
        Loaded,
        BodyLoad,
        InFlight,
        InJump,
        Complete
    }
}
