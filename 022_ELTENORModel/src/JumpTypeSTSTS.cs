/*
 * Describes a Functional test with identifier STSTS, performed on both limbs, that needs body
 * weight. Its single entered parameter is CHAIR_HEIGHT, with no default or bounds. Its results
 * cover a standing phase and a stand-to-sit phase, each with peak and mean forces and BM_REL
 * variants.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ELTENOR.Model
{
    public class JumpTypeSTSTS : JumpType
    {
        public new const string TYPE_ID = "STSTS";

        private static readonly Result[] SUPPORTED_RESULTS = new Result[]
        {
            Result.STS_START_OF_MOVEMENT,
            Result.STS_END_OF_MOVEMENT,
            Result.STS_STABILISED,
            Result.STS_TIME_TO_STAND,
            Result.STS_PEAK_STANDING_FORCE,
            Result.STS_BM_REL_PEAK_STANDING_FORCE,
            Result.STS_TIME_TO_PEAK_STANDING_FORCE,
            Result.STS_MEAN_STANDING_FORCE,
            Result.STS_BM_REL_MEAN_STANDING_FORCE,
            Result.STS_PEAK_STANDING_RFD_10MS,
            Result.STS_BM_REL_PEAK_STANDING_RFD_10MS,
            Result.STS_PEAK_STANDING_RFD_100MS,
            Result.STS_BM_REL_PEAK_STANDING_RFD_100MS,
            Result.STS_START_OF_STAND_TO_SIT,
            Result.STS_TIME_TO_SIT,
            Result.STS_PEAK_SITTING_FORCE,
            Result.STS_BM_REL_PEAK_SITTING_FORCE,
            Result.STS_MEAN_SITTING_FORCE,
            Result.STS_BM_REL_MEAN_SITTING_FORCE
        };

        /// <summary>
        /// Built through the Result overload, so the term is tied to the Both limb and the default,
        /// minimum and maximum stay null.
        /// </summary>
        private static readonly ParameterDefinition[] SUPPORTED_PARAMETERS = new ParameterDefinition[]
        {
            new ParameterDefinition(Result.CHAIR_HEIGHT)
        };

        public JumpTypeSTSTS()
            : base(possibleLimbs: PossibleLimbs.Both)
        {
        }

        public override string TypeId { get { return TYPE_ID; } }
        
        public override string TypeName { get { return Properties.Resources.JUMP_TYPE_STSTS; } }
        
        public override TestClass TestClass => TestClass.Functional;

        /// <summary>
        /// Matches the only entry in JumpParameters.
        /// </summary>
        public override Result JumpParamType => Result.CHAIR_HEIGHT;

        public override ParameterDefinition[] JumpParameters => SUPPORTED_PARAMETERS;

        public override bool RequiresBodyWeight => true;

        /// <summary>
        /// No IsRepeatTest override here, so the base value applies.
        /// </summary>
        public override bool IsJumpTest => false;

        public override IEnumerable<Result> SupportedResults => SUPPORTED_RESULTS;
    }
}
