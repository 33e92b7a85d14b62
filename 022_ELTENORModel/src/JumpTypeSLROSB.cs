using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    /// <summary>
    /// This class represents single limb rapid overhead shot put balance test metrics.
    /// </summary>
    public class JumpTypeSLROSB : JumpTypeSLSB
    {
        #region Jump Type ID

        /// <summary>
        /// The <see cref="JumpType"/> id.
        /// </summary>
        public new const string TYPE_ID = "SLROSB";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SLROSB class.
        /// </summary>
        public JumpTypeSLROSB()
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
        public override string TypeName => Resources.JUMP_TYPE_SLROSB;

        #endregion
    }
}
