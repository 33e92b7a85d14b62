/*
 * Enumerates two platform orderings, LeftRight as 0 and RightLeft as 1, each with a Description
 * attribute.
 */
using System.ComponentModel;

namespace ELTENOR.Measurement
{
    public enum PlatformAssignment
    {
        [Description("PlatformAssignment_LeftRight")]
        LeftRight = 0,
        [Description("PlatformAssignment_RightLeft")]
        RightLeft = 1
    }
}
