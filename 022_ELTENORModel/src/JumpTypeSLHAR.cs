/*
 * Describes one test type as a set of fixed answers: it runs on the left or the right limb,
 * belongs to the Jump test class, supports automatic weighing and automatic detection, and lists
 * the results it can produce. Every property returns a constant, so all instances behave the same
 * and need no setup beyond the parameterless constructor.
 */
using ELTENOR.Model.Properties;
using ELTENOR.Sample;
using System.Collections.Generic;

namespace ELTENOR.Model
{
    public class JumpTypeSLHAR : JumpType
    {
        public const string TYPE_ID = "SLHAR";

        public JumpTypeSLHAR()
            : base(PossibleLimbs.LeftRight)
        { }

        public override string TypeId
        {
            get { return TYPE_ID; }
        }

        public override string TypeName
        {
            get { return Resources.JUMP_TYPE_SLHAR; }
        }

        public override TestClass TestClass
        {
            get { return ELTENOR.Model.TestClass.Jump; }
        }

        /// <summary>
        /// Returns false even though TestClass returns Jump, so a check on one of these properties
        /// says nothing about the other for this type.
        /// </summary>
        public override bool IsJumpTest
        {
            get { return false; }
        }

        public override bool SupportsAutoWeight
        {
            get { return true; }
        }

        public override bool SupportsAutoDetect
        {
            get { return true; }
        }

        /// <summary>
        /// Built once and shared by every instance, then handed out unchanged by SupportedResults,
        /// so callers see the results in this order: takeoff and landing events first, then phase
        /// timings, forces and impulses.
        /// </summary>
        private static readonly ELTENOR.Model.Result[] SUPPORTED_RESULTS = new ELTENOR.Model.Result[] {
            Result.BODY_MASS,
            Result.AUTO_BODY_MASS_START,
            Result.AUTO_BODY_MASS_END,
            Result.FIRST_TAKEOFF,
            Result.FIRST_LANDING,
            Result.SECOND_TAKEOFF,
            Result.SECOND_LANDING,
            Result.START_OF_MOVEMENT,
            Result.BEGIN_FIRST_CONCENTRIC_PHASE,
            Result.BEGIN_SECOND_CONCENTRIC_PHASE,
            Result.ECCENTRIC_TIME,
            Result.CONCENTRIC_DURATION,
            Result.ECCENTRIC_CONCENTRIC_DURATION_RATIO,
            Result.CONTACT_TIME,
            Result.PEAK_FIRST_LANDING_FORCE,
            Result.PEAK_SECOND_TAKEOFF_FORCE,
            Result.CONCENTRIC_IMPULSE,
            Result.LANDING_TIME_TO_STABILISATION,
            Result.BM_REL_ABS_CON_IMPULSE
        };

        public override IEnumerable<ELTENOR.Model.Result> SupportedResults
        {
            get { return SUPPORTED_RESULTS; }
        }
    }
}
