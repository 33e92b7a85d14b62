/*
 * Carries the PlatformJumpTrial that a trial click refers to, fixed at construction and read-only
 * afterward.
 */
using System;
using ELTENOR.Model;

namespace ELTENOR.WPFChartLibrary
{
    public class TrialClickedEventArgs : EventArgs
    {
        public PlatformJumpTrial PlatformJumpTrial { get; }

        public TrialClickedEventArgs(PlatformJumpTrial platformJumpTrial)
        {
            PlatformJumpTrial = platformJumpTrial;
        }
    }
}
