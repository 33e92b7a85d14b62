using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    /// <summary>
    /// This class defines single limb isometric squat test metrics.
    /// </summary>
    public class JumpTypeSLISOSQT : JumpTypeSLISOT
    {
        /// <summary>
        ///   The <see cref="JumpType" /> id.
        /// </summary>
        public new const string TYPE_ID = "SLISOSQT";

        /// <summary>
        /// Hides the base TYPE_ID with its own, so this type is told apart from the other single
        /// limb isometric tests.
        /// </summary>
        public override string TypeId => TYPE_ID;

        /// <summary>
        /// The display name is read from resources, so it follows the current culture.
        /// </summary>
        public override string TypeName => Resources.JUMP_TYPE_SLISOSQT;

        /// <summary>
        /// Auto-detection is switched off for this test; it must be started explicitly.
        /// </summary>
        public override bool SupportsAutoDetect => false;
    }
}
