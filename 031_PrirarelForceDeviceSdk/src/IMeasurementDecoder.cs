using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Decodes one measurement type from a packet stream. Each decode call writes into the caller's
    /// sample and returns the bytes it consumed, so the caller advances its read index by that
    /// count before decoding the next measurement. DataStreamPacketLength selects FullPacketLength
    /// or DeltaPacketLength to match the packet being read.
    /// </summary>
    internal interface IMeasurementDecoder
    {
        /// <summary>
        /// Gets the measurement type produced by the decoder
        /// </summary>
        MeasurementType MeasurementType { get; }

        /// <summary>
        /// Gets the measurement count per measurement
        /// </summary>
        int MeasurementCount { get; }

        /// <summary>
        /// Gets the packet length of a full data set
        /// </summary>
        int FullPacketLength { get; }

        /// <summary>
        /// Gets the packet length of a delta data set
        /// </summary>
        int DeltaPacketLength { get; }

        /// <summary>
        /// Gets the strema packet length, different depending on if delta is in use or not
        /// </summary>
        /// <param name="isDelta"></param>
        /// <returns></returns>
        int DataStreamPacketLength(bool isDelta);

        /// <summary>
        /// Decodes a full packet of data
        /// </summary>
        /// <param name="packetData">packet data to be decoded</param>
        /// <param name="startIndex">start index of decoding</param>
        /// <param name="deviceSample">device sample reference to decode to</param>
        /// <returns>decoded byte count</returns>
        int DecodeFullPacket(byte[] packetData, int startIndex, ref DeviceSample deviceSample);

        /// <summary>
        /// Decodes a delta packet of data
        /// </summary>
        /// <param name="packetData">packet data to be decoded</param>
        /// <param name="startIndex">start index of decoding</param>
        /// <param name="deviceSample">device sample reference to decode to</param>
        /// <returns>decoded byte count</returns>
        int DecodeDeltaPacket(byte[] packetData, int startIndex, ref DeviceSample deviceSample);
    }
}
