using System;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Data Service Raw Buffer Event Arguments
    /// </summary>
    public class DataServiceRawBufferEventArgs : EventArgs
    {
        /// <summary>
        /// The platform index (0-based)
        /// </summary>
        public int PlatformIdx { get; }

        /// <summary>
        /// The data points
        /// </summary>
        public ISampleList<DataPoint> DataPoints { get; }

        /// <summary>
        /// The recording parameters file
        /// </summary>
        public RecordingFile RecordingFile { get; }

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public DataServiceRawBufferEventArgs(int platformIdx, ISampleList<DataPoint> dataPoints, RecordingFile recordingFile)
        {
            // The index is 0-based here with no "all platforms" value, unlike the points-received
            // arguments.
            PlatformIdx = platformIdx;
            // The sample list is stored by reference, so handlers see the list the raising code
            // passed in.
            DataPoints = dataPoints;
            RecordingFile = recordingFile;
        }
    }
}
