namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Enum to specify how much athlete detail to write to JSON output
    /// </summary>
    public enum AthleteJsonOutput
    {
        /// <summary>
        /// This gives the most athlete detail; IdOnly gives the least.
        /// </summary>
        FullAthlete,
        BasicInfo,
        IdOnly
    }
}
