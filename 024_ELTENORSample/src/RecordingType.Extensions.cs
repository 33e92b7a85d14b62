namespace ELTENOR.Sample
{
    /// <summary>
    /// Extension methods for <see cref="RecordingType"/> enumeration
    /// </summary>
    public static class RecordingTypeExtensions
    {
        /// <summary>
        /// Calculates total number of platforms needed to capture all force plates required by the <paramref name="recordingType"/>,
        /// assuming that main force platforms occupy a contiguous block a platforms at the beginning of the platform sequence, followed by platforms for the auxiliary force plates.
        /// </summary>
        public static int PlateCount(this RecordingType recordingType)
        {
            // Dual takes precedence over Single and AuxDual over AuxSingle, so setting both flags
            // of a pair counts 2, not 3. Example: Dual|AuxSingle gives 3.
            return (recordingType.HasFlag(RecordingType.Dual) ? 2 : (recordingType.HasFlag(RecordingType.Single) ? 1 : 0)) +
                   (recordingType.HasFlag(RecordingType.AuxDual) ? 2 : (recordingType.HasFlag(RecordingType.AuxSingle) ? 1 : 0));
        }
    }
}
