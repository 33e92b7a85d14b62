namespace ELTENOR.Model
{
    /// <summary>
    /// Enum Class for Test Types
    /// </summary>
    public enum TestClass
    {
        /// <summary>
        /// Unclassified
        /// </summary>
        Unclassified = 0,
        /// <summary>
        /// Jump Test
        /// </summary>
        Jump = 1,
        /// <summary>
        /// Isometric Test
        /// </summary>
        Isometric = 2,
        /// <summary>
        /// Balance Test
        /// </summary>
        Balance = 3,
        /// <summary>
        /// Sit-Stand-Sit
        /// </summary>
        Functional = 4,
        /// <summary>
        /// Other Test
        /// </summary>
        Other = 5
    }
}
