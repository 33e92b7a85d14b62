using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    /// <summary>
    /// This class represents isometric mid thigh pull test metrics.
    /// </summary>
    public class JumpTypeIMTP : JumpTypeISOT
    {
        #region Jump Type ID

        /// <summary>
        /// The <see cref="JumpType"/> id.
        /// </summary>
        public new const string TYPE_ID = "IMTP";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type id which uniquely identifies this object type from any other.
        /// </summary>
        public override string TypeId => TYPE_ID;

        /// <summary>
        /// Gets the friendly name of this object type.
        /// </summary>
        public override string TypeName => Resources.JUMP_TYPE_IMTP;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the IMTP class.
        /// </summary>
        public JumpTypeIMTP()
        {
        }

        /// <summary>
        /// Gets a value indicating whether this jump supports an auto-detecting jump algorithm.
        /// </summary>
        public override bool SupportsAutoDetect => false;

        #endregion
    }

}
