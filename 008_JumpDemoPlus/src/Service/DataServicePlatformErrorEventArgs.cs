using System;
using ELTENOR.Measurement;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Data Service Platform Error Event Arguments
    /// </summary>
    public class DataServicePlatformErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The kind of source (platform, monitor, file) that failed
        /// </summary>
        public DataServicePlatformEnum PlatformType { get; }

        /// <summary>
        /// The sampling error, holding the platform indexes, message and exception
        /// </summary>
        public MuxedSamplingErrorEventArgs SamplingError { get; }

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public DataServicePlatformErrorEventArgs(DataServicePlatformEnum platformType, MuxedSamplingErrorEventArgs samplingError)
        {
            PlatformType = platformType;
            SamplingError = samplingError;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("{0} error: {1}", PlatformType, SamplingError);
        }
    }
}
