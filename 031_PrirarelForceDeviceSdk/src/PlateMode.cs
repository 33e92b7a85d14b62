namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Defines the mode of a force frame plate
    /// </summary>
    public enum PlateMode : byte
    {
        /// <summary>
        /// Plate mode primary only with no secondaries attatched, no children frames
        /// </summary>
        PrimaryOnly = 0x00,

        /// <summary>
        /// Plate mode for primary with secondary plates attached, no children frames
        /// </summary>
        PrimaryWithSecondaries = 0x01,

        /// <summary>
        /// Intermediate mode, full subordinate node with children and parent
        /// </summary>
        IntermediateSecondary = 0x02,

        /// <summary>
        /// Plate mode for the final secondary at the end of a chain, no children frames
        /// </summary>
        FinalSecondary = 0x03,
    }
}
