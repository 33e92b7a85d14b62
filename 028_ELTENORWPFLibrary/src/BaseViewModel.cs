using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using System.Collections.Concurrent;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Base of the view models: BindableBase's notifying setters, plus a one-time Unlink on
    /// Dispose where a view model detaches the handlers it registered.
    /// </summary>
    public abstract class BaseViewModel : BindableBase, System.IDisposable
    {
        protected bool IsUnlinked { get; private set; }

        protected bool IsDisposed { get; private set; }

        /// <summary>
        /// Detaches what the view model linked; called once, from the first Dispose.
        /// </summary>
        protected virtual void Unlink()
        {
        }

        /// <summary>
        /// IsUnlinked is set before Unlink runs, so handlers still firing during it can see it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    IsUnlinked = true;

                    Unlink();
                }

                IsDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
