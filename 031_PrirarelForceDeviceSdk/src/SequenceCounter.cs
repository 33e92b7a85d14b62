namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// The Sequence Counter
    /// </summary>
    public enum SequenceCounter : byte
    {
        /// <summary>
        /// no counter (for setups/responses)
        /// </summary>
        None = 0,

        /// <summary>
        /// 8 bit counter in frame
        /// </summary>
        EightBit = 1,

        /// <summary>
        /// 16 bit counter in frame
        /// </summary>
        SixteenBit = 2,

        /// <summary>
        /// 32 bit counter in frame
        /// </summary>
        ThirtyTwoBit = 3,
    }
}
