using System.Collections.Generic;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Channels requested for compact multi-channel measuring. The device answers with the
    /// channels it configured (<see cref="ConfiguredChannels"/>).
    /// </summary>
    public class ChannelConfig
    {
        /// <summary>
        /// Compact packets between two DataStreamCheck packets.
        /// </summary>
        public int CheckPacketCount { get; set; }

        public List<MeasurementChannel> Channels { get; set; } = new List<MeasurementChannel>();
    }

    public class MeasurementChannel
    {
        public MeasurementType MeasurementType { get; set; }

        /// <summary>
        /// Sampling frequency in Hz
        /// </summary>
        public int SamplingFrequency { get; set; }
    }
}
