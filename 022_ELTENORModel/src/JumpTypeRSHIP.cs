using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    /// <summary>
    /// This class defines a single limb isometric test type.
    /// </summary>
    public class JumpTypeRSHIP : JumpTypeSLISOT
    {
        /// <summary>
        ///   The <see cref="JumpType" /> id.
        /// </summary>
        public new const string TYPE_ID = "RSHIP";

        /// <summary>
        /// Hides the base TYPE_ID with its own, so this type is told apart from other single limb
        /// isometric tests.
        /// </summary>
        public override string TypeId => TYPE_ID;

        /// <summary>
        /// The display name is read from resources, so it follows the current culture.
        /// </summary>
        public override string TypeName => Resources.JUMP_TYPE_RSHIP;

        /// <summary>
        /// Auto-detection is switched off for this test; it must be started explicitly.
        /// </summary>
        public override bool SupportsAutoDetect => false;
    }
}
