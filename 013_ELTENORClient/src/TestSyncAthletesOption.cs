namespace ELTENOR.Client
{
    /// <summary>
    /// The user choice on what to do with tests from a second athletes file.
    /// </summary>
    public enum TestSyncAthletesOption
    {
        /// <summary>
        /// Make no change to the tests.
        /// </summary>
        NoChange,

        /// <summary>
        /// Set the athletes from the second file and update (sync) the tests
        /// found in the second athletes file.
        /// </summary>
        SetAthletesAndSync,

        /// <summary>
        /// Append the athletes from the second file and append but not update (sync) the tests
        /// found in the second athletes file.
        /// </summary>
        AppendAthletesAndSync
    }
}
