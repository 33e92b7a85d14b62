using System;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Library
{
    /// <summary>
    /// SemaphoreLock provides a simple using()-based lock, usually embedded in a class instance that needs locking against multiple thread access.
    /// </summary>
    /// <remarks>
    /// NB: SemaphoreLock instances are not intended, in general, to be disposed of. If disposed, they will likely be unusable
    /// </remarks>
    public class SemaphoreLock
    {
        /// <summary>
        /// Wait for this SemaphoreLock to become available and return a SemaphoreLocker object to lock access with
        /// </summary>
        /// <returns>An IDisposable SemaphoreLocker to lock this SemaphoreLock against other threads.
        /// The SemaphoreLocker instance should be used in a using() statement to place/release the lock.
        /// </returns>
        public async Task<IDisposable> LockAsync()
        {
            // Each call gets a new locker on the shared semaphore, and disposing the returned
            // object frees the slot. The lock is not re-entrant: calling LockAsync again while
            // still holding it waits forever.
            SemaphoreLocker locker = new SemaphoreLocker(_semaphore);
            await locker.LockAsync().ConfigureAwait(false);
            return locker;
        }

        #region Fields
        /// <summary>
        /// Initial and maximum count are both 1, so there is only ever one holder at a time.
        /// </summary>
        private SemaphoreSlim _semaphore { get; } = new SemaphoreSlim(1, 1);
        #endregion
    }
}
