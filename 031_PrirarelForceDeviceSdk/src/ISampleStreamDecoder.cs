using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Turns device responses into samples. While decode is paused, incoming samples are dropped
    /// rather than queued, so nothing is replayed on resume.
    /// </summary>
    internal interface ISampleStreamDecoder
    {
        /// <summary>
        /// Gets paused state
        /// </summary>
        bool IsDecodePaused { get; }

        /// <summary>
        /// Pauses the decoder, which cause the device samples to be dropped
        /// </summary>
        /// <param name="pause"></param>
        void PauseDecode(bool pause);

        /// <summary>
        /// Converts a DeviceResponse to a DeviceSample
        /// </summary>
        /// <param name="response">device response to convert</param>
        DeviceSample DeviceResponseToSample(DeviceResponse response);

    }
}
