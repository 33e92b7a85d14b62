using System.Collections.Generic;
using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    /// <summary>
    /// This class is to handle Auto detection of jump type.
    /// </summary>
    public class JumpTypeAutoDetect : JumpType
    {
        #region Jump Type ID

        /// <summary>
        /// The <see cref="JumpType"/> id.
        /// </summary>
        public const string TYPE_ID = "AUTO";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the JumpTypeAutoDetect class.
        /// </summary>
        public JumpTypeAutoDetect()
            : base(PossibleLimbs.BothLeftRight)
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
        public override string TypeName => Resources.JUMP_TYPE_AUTO;

        /// <summary>
        /// Gets the test class for this jump type.
        /// </summary>
        public override TestClass TestClass => TestClass.Unclassified;

        /// <summary>
        /// Gets a value indicating whether this test is actually a jump test.
        /// </summary>
        public override bool IsJumpTest => false;

        /// <summary>
        /// Gets a value indicating whether the user can select this jump type for a subject's body mass; FALSE indicates that the user should not see/have access to this value.
        /// </summary>
        public override bool IsHidden => true;
        #endregion

        #region Static Fields

        /// <summary>
        /// The list of possible results for this device.
        /// </summary>
        private static readonly Result[] SUPPORTED_RESULTS = { };

        #endregion
        #region Methods

        /// <summary>
        /// Gets possible measures that could be produced by this test.
        /// </summary>
        public override IEnumerable<Result> SupportedResults => SUPPORTED_RESULTS;

        #endregion
    }
}
