using System;
using System.Threading.Tasks;

namespace ELTENOR.Library
{
    /// <summary>
    /// AsyncFlag provides a very simple, single thread, method for testing a flag (e.g. a button or action trigger) only once without blocking
    /// and preventing subsequent test until the flag clears after a small delay
    /// </summary>
    /// <remarks>
    /// This is an ultra-simple implementation as it assumes AsyncFlag access from a single thread only. Does not use
    /// locks or other complex measures to prevent multiple thread interactions
    /// </remarks>
    public class AsyncFlag
    {
        /// <summary>
        /// Construct an AsyncFlag object with optional flag hold delay
        /// </summary>
        /// <param name="delay">Flag hold delay in milliseconds. If the flag is set, 
        /// the next flag set test will not succeed until after this delay has passed.</param>
        public AsyncFlag(int delay = 1)
        {
            // The delay is in milliseconds. A value of -1 makes Task.Delay wait forever, so the
            // flag never clears. Other negative values make Task.Delay throw.
            _delay = delay;
        }

        /// <summary>
        /// Asynchronously test and set the flag - returns 'false' at once if the flag is already set, otherwise sets it,
        /// holds it for the delay, clears it and returns 'true'
        /// </summary>
        public async Task<bool> GetFlag()
        {
            // A call made while an earlier one is still inside its delay returns false at once.
            // For example, two clicks within the delay give false for the second immediately, and
            // true for the first once the delay ends.
            if (_flag)
                return false;
            _flag = true;
            // Because of ConfigureAwait(false), the flag may be cleared on a thread-pool thread
            // rather than the caller's thread.
            await Task.Delay(_delay).ConfigureAwait(false);
            _flag = false;
            return true;
        }

        #region Internal Fields
        bool _flag = false;
        int _delay;
        #endregion
    }
}
