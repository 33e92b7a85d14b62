using System.Windows;
using System.Windows.Controls;

using ELTENOR.Library;
using ELTENOR.Platform;

namespace ELTENOR.AccuPowerProvider
{
    #region Enums .................................................................................

    /// <summary>
    /// Detection state of a platform, from never tried through detecting to detected or failed.
    /// </summary>
    public enum AccuPowerDetectEnum
    {
        Untested,							// We have never inserted this device into any system
        Detecting,							// We are in the process of trying to detect it
        Detected,							// we have detected this one
        Failed								// We tried, but it wouldn't detect
    };

    /// <summary>
    /// Which side holds the master platform; the other side is the slave.
    /// </summary>
    public enum AccuPowerLeftRightEnum
    {
        MasterLeftSlaveRight,
        MasterRightSlaveLeft
    };

    #endregion
}
