using System;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Library
{
    /// <summary>
    /// Class to aide usage of SemaphoreSlim item locking support through using() disposable statements.
    /// </summary>
    public class SemaphoreLocker : IDisposable
    {
        /// <summary>
        /// Construct a SemaphoreLocker item using the given SemaphoreSlim instance
        /// </summary>
        /// <param name="semaphore">SemaphoreSlim instance to use for locking</param>
        public SemaphoreLocker(SemaphoreSlim semaphore)
        {
            if (semaphore is null)
                throw new ArgumentNullException(nameof(semaphore));
            _semaphore = semaphore;
        }
        /// <summary>
        /// Construct a SemaphoreLocker item using the given SemaphoreSlim instance
        /// </summary>
        /// <param name="semaphore">SemaphoreSlim instance to use for locking</param>
        /// <param name="cancel">CancellationToken instance used to cancel locker wait</param>
        public SemaphoreLocker(SemaphoreSlim semaphore, CancellationToken cancel)
        {
            if (semaphore is null)
                throw new ArgumentNullException(nameof(semaphore));
            _semaphore = semaphore;
            // The single-argument constructor leaves this as the default token, which never
            // cancels.
            _cancel = cancel;
        }

        /// <summary>
        /// Boolean flag indicating if the underlying semaphore is currently locked (by this or any other holder)
        /// </summary>
        public bool IsLocked => _semaphore.CurrentCount == 0;

        /// <summary>
        /// Boolean flag indicating if this object currently has a lock
        /// </summary>
        public bool HasLock => _hasLock;

        /// <summary>
        /// Async wait to lock this instance
        /// </summary>
        /// <returns></returns>
        public async Task LockAsync()
        {
            // A repeated LockAsync on the same locker is a no-op, so one locker holds at most one
            // semaphore slot. A different locker on the same semaphore still waits.
            if (_hasLock)
                return;
            // If the token is cancelled, WaitAsync throws OperationCanceledException and _hasLock
            // stays false. A later Dispose then releases nothing.
            await _semaphore.WaitAsync(_cancel).ConfigureAwait(false);
            _hasLock = true;
        }

        /// <summary>
        /// Release the lock on this SemaphorelLocker instance
        /// </summary>
        public void Release()
        {
            if (!_hasLock)
                return;
            // The flag is cleared before releasing, so repeated Release or Dispose calls release
            // the semaphore only once per successful lock.
            _hasLock = false;
            _semaphore.Release();
        }

        #region IDispose interface

        /// <summary>
        /// Release resources associated with this SemaphoreLocker instance, including releasing the lock if currently held
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            // Dispose only gives back the slot. It never disposes the semaphore, which remains
            // owned by whoever passed it in.
            _disposed = true;
            Release();
        }

        #endregion

        #region Fields
        private bool _disposed;
        SemaphoreSlim _semaphore;
        CancellationToken _cancel;
        private bool _hasLock;
        #endregion
    }
}
