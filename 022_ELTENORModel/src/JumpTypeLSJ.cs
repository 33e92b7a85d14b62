using System.Collections.Generic;
using System.Linq;
using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    /// <summary>
    /// This class defines loaded free-arms squat jump test metrics.
    /// </summary>
    public class JumpTypeLSJ : JumpTypeSJ
    {
        #region Jump Type ID

        /// <summary>
        /// The <see cref="JumpType" /> id.
        /// </summary>
        public new const string TYPE_ID = "LSJ";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="JumpTypeLSJ" /> class.
        /// </summary>
        public JumpTypeLSJ()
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
        public override string TypeName => Resources.JUMP_TYPE_LSJ;

        /// <summary>
        /// Gets the param type to be used with this jump - for example JumpStandardMass, or BarMass.
        /// </summary>
        /// <value>Type of the jump parameter.</value>
        public override Result JumpParamType => Result.BAR_MASS;

        /// <summary>
        /// Gets a value indicating whether this jump requires a body weight.
        /// </summary>
        public override bool RequiresBodyWeight => true;
            
        /// <summary>
        /// Gets a value indicating whether this jump supports a fixed or auto-calculated body weight during bodyweight 
        /// determination.
        /// </summary>
        public override bool SupportsAutoWeight => false;
            
        /// <summary>
        /// Gets a value indicating whether this jump supports an auto-detecting jump algorithm.
        /// </summary>
        public override bool SupportsAutoDetect => true;

        #endregion

        #region Static Fields

        /// <summary>
        /// The list of possible results for this device.
        /// </summary>
        private static readonly IEnumerable<Result> LSJ_SUPPORTED_RESULTS =
            SUPPORTED_RESULTS.Concat(new[] {Result.EFFECTIVE_BAR_MASS});

        #endregion

        #region Methods

        /// <summary>
        /// Gets possible measures that could be produced by this test.
        /// </summary>
        public override IEnumerable<Result> SupportedResults => LSJ_SUPPORTED_RESULTS;
        #endregion
    }
}
