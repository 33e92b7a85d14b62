using System;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Result of a <see cref="Device.DeviceGetSubjectMark"/> request to indicate a region of
    /// sample data after a <see cref="Device.DeviceMarkSample"/> command. 
    /// </summary>
    public class SampleMarker
    {
        /// <summary>
        /// Sample index
        /// </summary>
        public int SampleIndex { get; set; }

        /// <summary>
        /// Plate index
        /// </summary>
        public int? PlateIndex { get; set; }

        /// <summary>
        /// Channel index
        /// </summary>
        public int? ChannelIndex { get; set; }

        /// <summary>
        /// Did this marker indicate the start or end of this region?
        /// </summary>
        public SampleMarkerRegion Region { get; set; }

        /// <summary>
        /// Source if supplied
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// Message string if supplied
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Description of this item
        /// </summary>
        public override string ToString() => $"Index={SampleIndex}, Plate={(PlateIndex.HasValue ? PlateIndex.Value.ToString() : "All")}, Channel={(ChannelIndex.HasValue ? ChannelIndex.Value.ToString() : "All")}, {Region} {(string.IsNullOrWhiteSpace(From) ? "Unknown" : From)}{(string.IsNullOrWhiteSpace(Message) ? "" : ", Message=" + Message)}";
    }
}
