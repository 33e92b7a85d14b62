/*
 * Exposes whether trace logging by id or by group is on, reading ClientTrace on each access. It
 * captures the dispatcher of the thread that creates it, and when ClientTrace reports a change it
 * queues a notification for all three properties on that dispatcher. Unlink detaches from the
 * static Changed event.
 */
using System;
using System.Windows.Threading;

using ELTENOR.Library;


namespace ELTENOR.Client
{
    public class ClientDebugService : BaseService, IClientDebugService
    {
        protected Dispatcher Dispatcher { get; }

        public bool IsDebug => IsDebugId || IsDebugGroup;

        public bool IsDebugId => ClientTrace.IsTraceLogId;

        public bool IsDebugGroup => ClientTrace.IsTraceLogGroup;


        public ClientDebugService()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            ClientTrace.Changed += ClientTrace_Changed;
        }

        private void ClientTrace_Changed(object sender, EventArgs e)
        {
            // BeginInvoke queues the notification without waiting, so the raising thread does not
            // block on the dispatcher thread.
            Dispatcher?.BeginInvoke((Action)
                (() =>
                {
                    OnPropertiesChanged(
                        nameof(IsDebug) + "," +
                        nameof(IsDebugId) + "," +
                        nameof(IsDebugGroup));
                })
            );
        }

        protected override void Unlink()
        {
            ClientTrace.Changed -= ClientTrace_Changed;
        }
    }
}
