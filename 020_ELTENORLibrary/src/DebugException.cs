using System;

namespace ELTENOR.Library
{
    /// <summary>
    /// Mechanism to throw exceptions for debugging and testing
    /// </summary>
    public class DebugException
    {
        /// <summary>
        /// Number of runs prior to throwing exceptions
        /// </summary>
        public int BeforeCount { get; set; }

        /// <summary>
        /// Number of exceptions to throw
        /// </summary>
        public int ThrowCount { get; set; } = 1;

        /// <summary>
        /// Number of runs after throwing exceptions
        /// </summary>
        public int AfterCount { get; set; }

        /// <summary>
        /// Total count of tests (BeforeCount + ThrowCount + AfterCount)
        /// </summary>
        public int TotalCount => BeforeCount + ThrowCount + AfterCount;

        /// <summary>
        /// Position within list of tests
        /// </summary>
        public int Position { get; private set; }

        /// <summary>
        /// Number of exceptions thrown
        /// </summary>
        public int ExceptionCount { get; private set; }

        /// <summary>
        /// True if exception sequence is repeated
        /// </summary>
        public bool IsRepeat { get; set; }

        /// <summary>
        /// Custom exception generator
        /// </summary>
        public Func<int, Exception> GetException { get; set; }

        /// <summary>
        /// Call this method in position to throw any debug exceptions
        /// </summary>
        public void Run()
        {
            // The pre-increment position is the one tested, so the first call is run 0. Example:
            // BeforeCount 2, ThrowCount 1 means calls 0 and 1 pass and call 2 throws.
            var position = Position;
            Position++;

            // With IsRepeat the cycle wraps to BeforeCount, not zero, so the leading clean runs
            // happen once and only the throw and after phases repeat.
            if(IsRepeat && Position >= TotalCount)
            {
                Position = BeforeCount;
            }

            if(position >= BeforeCount && position < BeforeCount + ThrowCount)
            {
                ExceptionCount++;
                // The index is zero-based within the throw phase, so the default message numbers
                // exceptions from 1.
                var exceptionnumber = position - BeforeCount;
                // A null generator, or one that returns null, falls back to a plain Exception.
                throw GetException?.Invoke(exceptionnumber) ?? new Exception($"Debug Exception {exceptionnumber + 1}");
            }
        }
    }
}
