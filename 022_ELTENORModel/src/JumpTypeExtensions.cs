using System;
using ELTENOR.Model.Properties;

namespace ELTENOR.Model
{
    public static class JumpTypeExtensions
    {
        /// <summary>
        /// Gets the type order of the jump.
        /// </summary>
        /// <param name="jumpType">This jump.</param>
        /// <returns>The order (ascending) that the jump should be displayed in list boxes.</returns>
        public static int TypeOrder(this JumpType jumpType)
        {
            try
            {
                // Display order comes from a resource string keyed by type id, e.g.
                // "JUMP_ORDER_CMRJ"; a missing or non-integer entry yields -1.
                return int.TryParse(Resources.ResourceManager.GetString("JUMP_ORDER_" + jumpType.TypeId,
                    Resources.Culture), out var order) ? order : -1;
            }
            catch (Exception)
            {
                // Any resource lookup failure also yields -1, so unlisted types sort before all
                // listed ones.
                return -1;
            }
        }
    }
}
