/*
 * Export layout choice; Horizontal is zero, so it is the default value.
 */
using System.Resources;

namespace ELTENOR.Report
{
    public enum ExportOrientation
    {
        Horizontal, 
        Vertical,
    }
}
