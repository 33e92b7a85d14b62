namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Enum to specify how much of an evaluation result container to output
    /// </summary>
    public enum EvaluationResultContainerOutput
    {
        /// <summary>
        /// Only the results are output, with no characteristic points.
        /// </summary>
        ResultsOnly,
        CharPoints,
        Full,
        None
    }
}
