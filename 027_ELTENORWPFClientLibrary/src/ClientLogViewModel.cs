using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.WPFLibrary;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ELTENOR.WPFClientLibrary
{
    public class ClientLogViewModelAutoScrollEventArgs : EventArgs
    {
        public ObservableTraceItem Item { get; set; }
    }
    /// <summary>
    /// A viewmodel for diplaying the client log.  The client log can be displayed by 
    /// adding an instance of the ClientLogControl to a window you want to associate
    /// with this viewmodel.
    /// </summary>
    public class ClientLogViewModel : BaseViewModel
    {
        protected Dispatcher Dispatcher { get; }

        /// <summary>
        /// Take a reference to the log.  Not this will be a List but only
        /// changes to the collection will be detected not changes within
        /// an item in the collection. 
        /// </summary>
        public ObservableCollectionEx<ObservableTraceItem> Log { get; }

        public event EventHandler<ClientLogViewModelAutoScrollEventArgs> AutoScroll;
        /// <summary>
        /// Guards against queuing a second scroll while one is pending; clearing IsAutoScroll also
        /// clears it.
        /// </summary>
        private bool _isAutoScrolling = false;

        private bool _isAutoScroll = true;
        public bool IsAutoScroll
        {
            get => _isAutoScroll;
            private set { if(!value) { _isAutoScrolling = false; } SetProperty(ref _isAutoScroll, value); }
        }

        public ClientLogViewModel(IClientService clientService)
        {
            Dispatcher = Dispatcher.CurrentDispatcher;

            Log = clientService.Log;
            Log.CollectionChanged += Log_CollectionChanged;
        }


        /// <summary>
        /// Bursts of log additions collapse into one scroll: the first change queues a delayed
        /// dispatch and later changes are ignored until it runs.
        /// </summary>
        private void Log_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsAutoScroll || _isAutoScrolling) { return; }

            _isAutoScrolling = true;
            Dispatcher?.BeginInvoke(new Action(async () =>
            {
                // The 100 ms wait lets further entries arrive before the single scroll request is
                // raised.
                await Task.Delay(100);

                // Unlink or turning auto-scroll off during the wait cancels the pending scroll.
                if (!_isAutoScrolling)
                    return;

                var trace = Log.LastItem();
                // An empty log raises no event but still resets the guard so later additions can
                // scroll.
                if (trace == null)
                {
                    _isAutoScrolling = false;
                    return;
                }

                AutoScroll?.Invoke(this, new ClientLogViewModelAutoScrollEventArgs() { Item = trace });


                _isAutoScrolling = false;
            }));
        }
        /// <summary>
        /// Detaches from the shared log, which outlives this view model, and cancels any pending
        /// scroll.
        /// </summary>
        protected override void Unlink()
        {
            Log.CollectionChanged -= Log_CollectionChanged;
            _isAutoScrolling = false;
        }
    }
}
