using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Enum to specify how to export data points (split Left/Right, or include both)
    /// </summary>
    public enum DataPointOutput
    {
        /// <summary>
        /// This option splits the output into separate left and right data.
        /// </summary>
        LeftRightOnly,
        LeftRightBothOnly
    }
}
