/*
 * Describes a Functional repeat test with identifier SLSQT, offered per limb as left or right. It
 * takes BAR_MASS as its parameter and needs body weight. Its result list matches JumpTypePUSHUPT
 * entry for entry. Only the identifier, the name and the limb option differ between the two types.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace ELTENOR.Model
{
    public class JumpTypeSLSQT : JumpType
    {
        public new const string TYPE_ID = "SLSQT";

        /// <summary>
        /// LeftRight replaces the Both option that JumpTypePUSHUPT passes; this is the main
        /// behavioural difference between the two types.
        /// </summary>
        public JumpTypeSLSQT()
            : base(possibleLimbs: PossibleLimbs.LeftRight)
        {
        }

        public override string TypeId { get { return TYPE_ID; } }
        
        public override string TypeName { get { return Properties.Resources.JUMP_TYPE_SLSQT; } }

        public override TestClass TestClass => TestClass.Functional;

        public override Result JumpParamType => Result.BAR_MASS;

        public override bool RequiresBodyWeight => true;

        public override bool IsJumpTest => false;

        /// <summary>
        /// Repeat test but not a jump test, the same pairing as JumpTypePUSHUPT.
        /// </summary>
        public override bool IsRepeatTest => true;


        /// <summary>
        /// Same per-repeat entries in the same order as JumpTypePUSHUPT, so any change here likely
        /// needs matching there.
        /// </summary>
        private static readonly Result[] SUPPORTED_RESULTS = new Result[]
        {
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
            Result.GEN_TRIAL_DURATION
        };

        /// <summary>
        /// Returns the shared static array, so callers should not modify it.
        /// </summary>
        public override IEnumerable<Result> SupportedResults => SUPPORTED_RESULTS;
    }
}
