/*
 * Describes the Jump-class test SLHJ, which offers left and right as its limbs and supports auto
 * weighing and auto detection. It takes REPEAT_TOP_N as its parameter with a default of 5. It
 * reports body-mass, movement-start, repeat and hop results. The hop results repeat one set of
 * measures in best, mean, fatigue and per-hop groups.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ELTENOR.Model
{
    public class JumpTypeSLHJ : JumpType
    {
        public new const string TYPE_ID = "SLHJ";

        /// <summary>
        /// LeftRight is passed here, unlike the Both option that the other repeat tests in this
        /// document use.
        /// </summary>
        public JumpTypeSLHJ()
            : base(possibleLimbs: PossibleLimbs.LeftRight)
        {
        }
        
        public override string TypeId { get { return TYPE_ID; } }
        
        public override string TypeName { get { return Properties.Resources.JUMP_TYPE_SLHJ; } }

        public override TestClass TestClass => TestClass.Jump;

        public override Result JumpParamType => Result.REPEAT_TOP_N;

        /// <summary>
        /// REPEAT_TOP_N defaults to 5, returned as a nullable double like the other parameter
        /// defaults.
        /// </summary>
        public override double? JumpParamDefaultValue => 5;
        
        public override bool SupportsAutoWeight => true;
        
        public override bool SupportsAutoDetect => true;

        /// <summary>
        /// Both IsJumpTest and IsRepeatTest are true, whereas PUSHUPT and SLSQT are repeat tests
        /// but not jump tests.
        /// </summary>
        public override bool IsJumpTest => true;

        public override bool IsRepeatTest => true;


        /// <summary>
        /// Ordered as body mass, movement start, repeat bookkeeping, then hop results grouped as
        /// BEST, MEAN, FATIGUE and per-hop. Peak and average power appear only in the per-hop group
        /// at the end.
        /// </summary>
        private static readonly Result[] SUPPORTED_RESULTS = new Result[]
        {
            Result.BODY_MASS,
            Result.AUTO_BODY_MASS_START,
            Result.AUTO_BODY_MASS_END,
            Result.CORRECTED_BODY_MASS,
            Result.START_OF_MOVEMENT,
            Result.START_OF_MOVEMENT_THRESHOLD,
            Result.REPEAT_COUNT,
            Result.REPEAT_START,
            Result.HOP_REPEAT_TAKEOFF,
            Result.REPEAT_END,
            Result.REPEAT_DURATION,
            Result.REPEAT_NUMBER_ORDER,
            Result.REPEAT_FATIGUE_WINDOW,
            Result.HOP_BEST_LANDING,
            Result.HOP_BEST_AVERAGE_FORCE,
            Result.HOP_BEST_LANDING_RFD,
            Result.HOP_BEST_TIME_TO_PEAK_FORCE,
            Result.HOP_BEST_CONTACT_TIME,
            Result.HOP_BEST_FLIGHT_TIME,
            Result.HOP_BEST_JUMP_HEIGHT,
            Result.HOP_BEST_IMPULSE,
            Result.HOP_BEST_PEAK_FORCE,
            Result.HOP_BEST_RSI,
            Result.HOP_BEST_RSI_JH,
            Result.HOP_BEST_STIFFNESS,
            Result.HOP_MEAN_AVERAGE_FORCE,
            Result.HOP_MEAN_LANDING_RFD,
            Result.HOP_MEAN_TIME_TO_PEAK_FORCE,
            Result.HOP_MEAN_CONTACT_TIME,
            Result.HOP_MEAN_FLIGHT_TIME,
            Result.HOP_MEAN_JUMP_HEIGHT,
            Result.HOP_MEAN_IMPULSE,
            Result.HOP_MEAN_PEAK_FORCE,
            Result.HOP_MEAN_RSI,
            Result.HOP_MEAN_RSI_JH,
            Result.HOP_MEAN_STIFFNESS,
            Result.HOP_FATIGUE_AVERAGE_FORCE,
            Result.HOP_FATIGUE_LANDING_RFD,
            Result.HOP_FATIGUE_TIME_TO_PEAK_FORCE,
            Result.HOP_FATIGUE_CONTACT_TIME,
            Result.HOP_FATIGUE_FLIGHT_TIME,
            Result.HOP_FATIGUE_JUMP_HEIGHT,
            Result.HOP_FATIGUE_IMPULSE,
            Result.HOP_FATIGUE_PEAK_FORCE,
            Result.HOP_FATIGUE_RSI,
            Result.HOP_FATIGUE_RSI_JH,
            Result.HOP_FATIGUE_STIFFNESS,
            Result.HOP_AVERAGE_FORCE,
            Result.HOP_LANDING_RFD,
            Result.HOP_TIME_TO_PEAK_FORCE,
            Result.HOP_CONTACT_TIME,
            Result.HOP_FLIGHT_TIME,
            Result.HOP_JUMP_HEIGHT,
            Result.HOP_IMPULSE,
            Result.HOP_PEAK_FORCE,
            Result.HOP_RSI,
            Result.HOP_RSI_JH,
            Result.HOP_STIFFNESS,
            Result.HOP_PEAK_POWER,
            Result.HOP_AVERAGE_POWER,
        };

        /// <summary>
        /// Returns the shared static array, so callers should not modify it.
        /// </summary>
        public override IEnumerable<Result> SupportedResults => SUPPORTED_RESULTS;
    }
}
