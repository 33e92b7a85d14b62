// Stand-in for DynamicDataDisplay's ObservableDataSource<T> (a WPF chart renderer, not served),
// written from this project's callers (026 JumpGraphPoints, 028 ObservableDataSourceSuspender): it
// holds the points in Collection and raises DataChanged on each change, or once on ResumeUpdate for
// all changes made while updates were suspended.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public class ObservableDataSource<T> : IPointDataSource
    {
        bool _suspended;
        bool _changedWhileSuspended;

        public ObservableDataSource()
        {
            Collection.CollectionChanged += OnCollectionChanged;
        }

        public ObservableCollection<T> Collection { get; } = new ObservableCollection<T>();

        public event EventHandler DataChanged;

        public void SuspendUpdate()
        {
            _suspended = true;
        }

        public void ResumeUpdate()
        {
            _suspended = false;
            if (_changedWhileSuspended)
            {
                _changedWhileSuspended = false;
                DataChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_suspended)
            {
                _changedWhileSuspended = true;
            }
            else
            {
                DataChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
