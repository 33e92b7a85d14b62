using System;
using System.Collections.Generic;

namespace ELTENOR.Model
{
    /// <summary>
    /// Data points received from a platform.
    /// </summary>
    public class PointsReceivedEventArgs : EventArgs
    {
        public int PlatformIdx { get; }
        public IList<DataPoint> DataPoints { get; }

        public PointsReceivedEventArgs(int platformIdx, IList<DataPoint> dataPoints)
        {
            PlatformIdx = platformIdx;
            DataPoints = dataPoints;
        }

        public override string ToString() => $"{(PlatformIdx < 0 ? "All" : $"P{PlatformIdx + 1}")}: {DataPoints?.Count ?? 0} points";
    }

    /// <summary>
    /// Recording was paused (Paused true) or resumed (false).
    /// </summary>
    public class PausedRecordingEventArgs : EventArgs
    {
        public bool Paused { get; }

        public PausedRecordingEventArgs(bool paused)
        {
            Paused = paused;
        }
    }
}
