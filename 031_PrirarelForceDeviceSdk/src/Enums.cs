using System;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Enum of the sample marker states in packet streaming
    /// </summary>
    public enum SampleMarkerRegion
    {
        /// <summary>
        /// signifies a single isolated packet
        /// </summary>
        Single = 0,
        /// <summary>
        /// signifies the beginning of a packet set
        /// </summary>
        Start = 1,
        /// <summary>
        /// signifies the end of a packet set
        /// </summary>
        End = 2
    }

    /// <summary>
    /// state for the sample range
    /// </summary>
    public enum SampleRange : byte
    {
        /// <summary>
        /// 2's complement sample
        /// </summary>
        Signed = 0,
        /// <summary>
        /// binary offset sample
        /// </summary>
        Positive = 1
    }

    /// <summary>
    /// State for sample format
    /// </summary>
    [FlagsAttribute]
    public enum SampleFormat : byte
    {
        /// <summary>
        /// Sample per channel (normal operation when a single channel is in use)
        /// </summary>
        SamplePerChannel = 0,

        /// <summary>
        /// Average of the plate including tail (ie Dynamo calculations)
        /// </summary>
        SampleAveragePerPlate = 1,

        /// <summary>
        /// Full Sample
        /// </summary>
        SampleSizeFull = 0,

        /// <summary>
        /// Delta Sample
        /// </summary>
        SampleSizeDelta = 16,
    }
}
