/*
 * Gives one named operation a cancellation token, a reason for cancelling, and a Cancelled event.
 * The constructor registers the context with the client service, and Dispose unregisters it once.
 * Cancel records the reason, cancels the token and raises Cancelled, in that order. CheckCancel
 * turns a cancelled token into a ClientCancelException carrying that reason and the calling
 * member's name.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;

using ELTENOR.Library;
using ELTENOR.Library.Interfaces;

using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;


namespace ELTENOR.Client
{
    internal sealed class ClientContext : IClientContext
    {
        private ClientService _service;
        private CancellationTokenSource _cancel;
        private bool _disposed;


        public string Name { get; }

        private static TraceSource Trace => ClientTrace.Source;


        
        public ClientContext(ClientService service, string name)
        {
            _service = service ?? throw new ArgumentNullException(nameof(service));
            Name = name;
            _cancel = new CancellationTokenSource();
            // The token is captured here so the property still returns it after Dispose has
            // released the source.
            CancellationToken = _cancel.Token;

            _service.RegisterContext(this, true);

            Trace.TraceVerbose("ClientContext Created: " + Name);
        }

        public void Dispose()
        {
            // Repeated Dispose calls do nothing, so the context is unregistered only once.
            if (_disposed) return;

            _disposed = true;
            Unlink();

            Trace.TraceVerbose("ClientContext Disposed: " + Name);
        }

        private void Unlink()
        {
            _cancel.Dispose();
            _cancel = null;
            _service.RegisterContext(this, false);
            _service = null;
        }


        public void Cancel(string reason)
        {
            // Only the first Cancel on a live context takes effect, and later calls keep the first
            // reason.
            if (_disposed || _cancel == null || _cancel.IsCancellationRequested) return;

            // The reason is set before the token is cancelled, so code reacting to the token can
            // read it.
            CancellationReason = reason;
            Trace.TraceVerbose("ClientContext Cancel: " + Name + " - " + reason);

            _cancel.Cancel();
            Cancelled?.Invoke(this, EventArgs.Empty);
        }

        public CancellationToken CancellationToken { get; }

        /// <summary>
        /// A disposed context counts as cancelled even if Cancel was never called.
        /// </summary>
        public bool IsCancelled => (_disposed ? true : CancellationToken.IsCancellationRequested);

        public string CancellationReason { get; private set; }

        public void CheckCancel([CallerMemberName] string op = null)
        {
            if (CancellationToken.IsCancellationRequested)
            {
                throw new ClientCancelException(CancellationReason, op);
            }
        }

        public event EventHandler Cancelled;


        public override string ToString()
        {
            return $"{Name} Context";
        }
    }
}
