/*
 * Watches the action log service's LinearLog and raises AutoScroll with the log's last item after
 * a change, throttled to one pending callback at a time. The first change queues a dispatcher
 * callback that waits 100 ms, and later changes are ignored until that callback finishes.
 * _isAutoScrolling marks the pending callback. Turning IsAutoScroll off or unlinking clears it, so
 * a waiting callback returns without raising anything. The dispatcher is the one current on the
 * thread that built the model.
 */
using ELTENOR.Client; using ELTENOR.Library; using System;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace ELTENOR.WPFClientLibrary
{
    public class ClientActionLogViewModel
        : ClientBaseViewModel
    {
        private Dispatcher Dispatcher { get; }
        public IClientActionLogService Service { get; }

        // +++++++++++++++++++++++++++++++++++++++++++++++++++++++++++
        public bool IsAutoScroll
        {
            get { return _isAutoScroll; }
            private set
            {
                // Clearing the flag cancels a callback that is already waiting.
                if (!value) { _isAutoScrolling = false; }
                SetProperty<bool>(ref _isAutoScroll, value);
            }
        }
        //------------------------------------------------------------
        public event EventHandler<ClientActionLogEventArgs> AutoScroll;
        //------------------------------------------------------------
        private bool _isAutoScroll = true;
        private bool _isAutoScrolling;

        //------------------------------------------------------------
        public ClientActionLogViewModel(IClientActionLogService clientActionLogService,
            IClientService clientService, IClientDebugService debugService) : base(clientService, debugService)
        {
            Dispatcher = Dispatcher.CurrentDispatcher;

            Service = clientActionLogService;

            // The service holds this handler until Unlink removes it.
            Service.LinearLog.CollectionChanged += LinearLog_CollectionChanged;
        }
        //------------------------------------------------------------
        private void LinearLog_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For example, five additions within 100 ms produce a single AutoScroll event,
            // carrying whatever item is last when the delay ends.
            if (!IsAutoScroll || _isAutoScrolling) { return; }

            _isAutoScrolling = true;
            Dispatcher?.BeginInvoke(new Action(async () =>
            {
                await System.Threading.Tasks.Task.Delay(100);
                // The flag is checked again after the delay because IsAutoScroll or Unlink may
                // have cleared it in the meantime.
                if (!_isAutoScrolling) { return; }

                var item = Service.LinearLog.LastItem();
                // On an empty log the flag is cleared and no scroll is raised.
                if (item == null) { _isAutoScrolling = false; return; }

                AutoScroll?.Invoke(this, new ClientActionLogEventArgs(item));
                _isAutoScrolling = false;
            }));
        }
        //------------------------------------------------------------
        override protected void Unlink()
        {
            Service.LinearLog.CollectionChanged -= LinearLog_CollectionChanged;
            _isAutoScrolling = false;
        }
        //------------------------------------------------------------
    }
}
