/*
 * Describes a timed Balance test with identifier QSB that records vertical force and both
 * centre-of-pressure axes. It reports centre-of-pressure and mean-force results. Its exercise
 * length defaults to 15 and is capped at 60, and three platform coordinate parameters default to
 * 0. JumpTypeTSB inherits all of this and changes only the identifier and the name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
    public class JumpTypeQSB : JumpType
    {
        /// <summary>
        /// The default is shared by the EXERCISE_LENGTH definition and JumpParamDefaultValue, so
        /// the two values stay in step.
        /// </summary>
        private const double DEFAULT_EXERCISE_LENGTH = 15.0;
        private const double MAX_EXERCISE_LENGTH = 60.0;

        private static readonly Result[] SUPPORTED_RESULTS = new Result[]
        {
            Result.BAL_COP_TOTAL_EXCURSION,
            Result.BAL_COP_MEAN_VELOCITY,
            Result.BAL_COP_MEAN_VELOCITY_MEDLAT,
            Result.BAL_COP_MEAN_VELOCITY_ANTPOST,
            Result.BAL_COP_RANGE_MEDLAT,
            Result.BAL_COP_RANGE_ANTPOST,
            Result.BAL_COP_ELLIPSE_AREA,
            Result.BAL_MEAN_FORCE
        };

        /// <summary>
        /// No entry sets a minimum, so the exercise length is the only parameter with a bound.
        /// </summary>
        private static readonly ParameterDefinition[] SUPPORTED_PARAMETERS = new ParameterDefinition[]
        {
            new ParameterDefinition(Result.EXERCISE_LENGTH, DEFAULT_EXERCISE_LENGTH, maxValue: MAX_EXERCISE_LENGTH),
            new ParameterDefinition(Result.BAL_PLATFORM_COORD_X, 0),
            new ParameterDefinition(Result.BAL_PLATFORM_COORD_Y, 0),
            new ParameterDefinition(Result.BAL_PLATFORM_COORD_Z, 0)
        };

        public new const string TYPE_ID = "QSB";

        public JumpTypeQSB()
            : base(possibleLimbs: PossibleLimbs.Both)
        {
        }

        public override string TypeId { get { return TYPE_ID; } }
        
        public override string TypeName { get { return Properties.Resources.JUMP_TYPE_QSB; } }

        public override TestClass TestClass => TestClass.Balance;

        public override Result JumpParamType => Result.EXERCISE_LENGTH;

        public override double? JumpParamDefaultValue => DEFAULT_EXERCISE_LENGTH;

        public override ParameterDefinition[] JumpParameters => SUPPORTED_PARAMETERS;

        public override bool RequiresBodyWeight => false;

        public override bool IsJumpTest => false;

        public override bool IsTimedTest => true;

        /// <summary>
        /// The three flags are OR-ed into a single mask naming ForceZ and both centre-of-pressure
        /// axes.
        /// </summary>
        public override RecordingOutput MinimumRequiredRecordingOutput { get { return RecordingOutput.ForceZ | RecordingOutput.CentreOfPressureX | RecordingOutput.CentreOfPressureY; } }

        public override IEnumerable<Result> SupportedResults => SUPPORTED_RESULTS;
    }
}
