/*
 * Describes the SQT test type: it can use either limb or both, is a functional test parameterised
 * by bar mass, needs the body weight, and counts as a repeat test rather than a jump test. The
 * results it supports are per-repetition measures plus trial duration, held in one static array
 * shared by every instance. The display name is looked up from the project resources.
 */
using System.Collections.Generic;

namespace ELTENOR.Model
{
    public class JumpTypeSQT : JumpType
    {
        public const string TYPE_ID = "SQT";

        public JumpTypeSQT() : base(PossibleLimbs.Both) { }
        public override string TypeId => TYPE_ID;
        public override string TypeName => Properties.Resources.JUMP_TYPE_SQT;
        public override TestClass TestClass => TestClass.Functional;
        public override Result JumpParamType => Result.BAR_MASS;
        public override bool RequiresBodyWeight => true;
        public override bool IsJumpTest => false;
        public override bool IsRepeatTest => true;
        /// <summary>
        /// Returns the shared array itself instead of a copy.
        /// </summary>
        public override IEnumerable<Result> SupportedResults => SUPPORTED_RESULTS;

        /// <summary>
        /// Per-repetition timing, force, power, velocity, displacement and impulse results, plus
        /// the trial duration, the only entry that isn't per repetition.
        /// </summary>
        private static readonly Result[] SUPPORTED_RESULTS = new Result[]{
            Result.REPEAT_COUNT,
            Result.REPEAT_START,
            Result.REPEAT_END,
            Result.REPEAT_DURATION,
            Result.REPEAT_END_OF_INTEGRATION,
            Result.REPEAT_EFFECTIVE_SYSTEM_MASS,
            Result.REPEAT_PEAK_FORCE,
            Result.REPEAT_BEGIN_CONCENTRIC_PHASE,
            Result.REPEAT_MIN_DISPLACEMENT,
            Result.REPEAT_PEAK_ECCENTRIC_FORCE,
            Result.REPEAT_PEAK_CONCENTRIC_FORCE,
            Result.REPEAT_PEAK_ECCENTRIC_POWER,
            Result.REPEAT_BM_REL_PEAK_ECCENTRIC_POWER,
            Result.REPEAT_PEAK_CONCENTRIC_POWER,
            Result.REPEAT_BM_REL_PEAK_CONCENTRIC_POWER,
            Result.REPEAT_MEAN_ECCENTRIC_FORCE,
            Result.REPEAT_MEAN_CONCENTRIC_FORCE,
            Result.REPEAT_PEAK_ECCENTRIC_VELOCITY,
            Result.REPEAT_PEAK_CONCENTRIC_VELOCITY,
            Result.REPEAT_MEAN_ECCENTRIC_VELOCITY,
            Result.REPEAT_MEAN_CONCENTRIC_VELOCITY,
            Result.REPEAT_MEAN_ECCENTRIC_POWER,
            Result.REPEAT_BM_REL_MEAN_ECCENTRIC_POWER,
            Result.REPEAT_MEAN_CONCENTRIC_POWER,
            Result.REPEAT_BM_REL_MEAN_CONCENTRIC_POWER,
            Result.REPEAT_ECCENTRIC_DECEL_IMPULSE,
            Result.REPEAT_ECCENTRIC_DECEL_RFD,
            Result.REPEAT_BM_REL_ECCENTRIC_DECEL_RFD,
            Result.REPEAT_END_ECCENTRIC_PHASE,
            Result.REPEAT_HOLD_PHASE_DURATION,
            Result.GEN_TRIAL_DURATION,
        };
    }
}
