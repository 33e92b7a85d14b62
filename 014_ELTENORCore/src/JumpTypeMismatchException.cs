using ELTENOR.Evaluation;

namespace ELTENOR.Core
{
    /// <summary>
    /// Exception thrown when an analyser recognises a 
    /// particular raw box recording file type, but a
    /// template jump in the analysis specification is
    /// of a different type.
    /// </summary>
    public class JumpTypeMismatchException : AnalysisException
    {
        /// <summary>
        /// Derives from AnalysisException so handlers catching the base type also catch this one.
        /// </summary>
        public JumpTypeMismatchException(string message)
            : base(message)
        {
        }
    }
    /// <summary>
    /// Exception thrown when the analysis of a csv recording
    /// indicates that the recording already exists in the database
    /// </summary>
    public class RecordingExistsException : AnalysisException
    {
        /// <summary>
        /// The bulk analyser tests for this type to count a file as ignored and archive it under
        /// Existing instead of Failed.
        /// </summary>
        public RecordingExistsException(string message) : base(message)
        {
        }
    }
}
