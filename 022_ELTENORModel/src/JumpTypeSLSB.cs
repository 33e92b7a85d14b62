using System;
using System.Collections.Generic;
using ELTENOR.Model.Properties;
using ELTENOR.Sample;

namespace ELTENOR.Model
{
    /// <summary>
    /// This class represents single limb squat balance test metrics.
    /// </summary>
    public class JumpTypeSLSB : JumpType
    {
        #region Constants

        /// <summary>
        /// Default length of test (in seconds)
        /// </summary>
        private const double DEFAULT_EXERCISE_LENGTH = 15;

        /// <summary>
        /// Max exercise length allowed
        /// </summary>
        private const double MAX_EXERCISE_LENGTH = 60;

        #endregion

        #region Jump Type ID

        /// <summary>
        /// The <see cref="JumpType"/> id.
        /// </summary>
        public const string TYPE_ID = "SLSB";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SLSB class.
        /// </summary>
        public JumpTypeSLSB()
            : base(PossibleLimbs.LeftRight)
        {
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the type id which uniquely identifies this object type from any other.
        /// </summary>
        public override string TypeId => TYPE_ID;

        /// <summary>
        /// Gets the friendly name of this object type.
        /// </summary>
        public override string TypeName => Resources.JUMP_TYPE_SLSB;

        /// <summary>
        /// Gets the test class for this jump type.
        /// </summary>
        public override TestClass TestClass => TestClass.Balance;

        /// <summary>
        /// Gets the param type to be used with this jump - for example JumpStandardMass, or BarMass.
        /// </summary>
        /// <value>Type of the jump parameter.</value>
        public override Result JumpParamType => Result.EXERCISE_LENGTH;

        /// <summary>
        ///   Gets the default value of the jump parameter.
        /// </summary>
        public override double? JumpParamDefaultValue => DEFAULT_EXERCISE_LENGTH;

        /// <summary>
        /// Gets the parameters supported by this jump type.
        /// </summary>
        public override ParameterDefinition[] JumpParameters => SUPPORTED_PARAMETERS;

        /// <summary>
        /// Gets a value indicating whether this jump requires a body weight.
        /// </summary>
        public override bool RequiresBodyWeight => false;

        /// <summary>
        /// Gets a value indicating whether this test is actually a jump test.
        /// </summary>
        public override bool IsJumpTest => false;

        /// <summary>
        /// Gets a value indicating whether or not a test of this class type is timed.
        /// </summary>
        public override bool IsTimedTest => true;

        /// <summary>
        /// Gets the minimum required recording output for this test.
        /// </summary>
        /// <value>The device recording output.</value>
        public override RecordingOutput MinimumRequiredRecordingOutput => 
            RecordingOutput.ForceZ | RecordingOutput.CentreOfPressureX | RecordingOutput.CentreOfPressureY;
        #endregion

        #region Static Fields

        /// <summary>
        /// The list of possible results for this device.
        /// </summary>
        private static readonly Result[] SUPPORTED_RESULTS =
        {
            Result.BAL_COP_TOTAL_EXCURSION,
            Result.BAL_COP_MEAN_VELOCITY,
            Result.BAL_COP_MEAN_VELOCITY_MEDLAT,
            Result.BAL_COP_MEAN_VELOCITY_ANTPOST,

            Result.BAL_COP_RANGE_MEDLAT,
            Result.BAL_COP_RANGE_ANTPOST,
            Result.BAL_COP_ELLIPSE_AREA
        };
        /// <summary>
        /// Parameters supported by this jump type
        /// </summary>
        private static readonly ParameterDefinition[] SUPPORTED_PARAMETERS = {
            new ParameterDefinition(
                Result.EXERCISE_LENGTH,
                DEFAULT_EXERCISE_LENGTH, null, null),
            new ParameterDefinition(
                Result.EYES_CLOSED,
                0, null, null),
            new ParameterDefinition(
                Result.UNSTABLE_SURFACE,
                0, null, null),
            new ParameterDefinition(
                Result.SECONDARY_TASK,
                0, null, null)
        };

        #endregion
        #region Methods

        /// <summary>
        /// Gets possible measures that could be produced by this test.
        /// </summary>
        public override IEnumerable<Result> SupportedResults => SUPPORTED_RESULTS;

        #endregion
    }
}
