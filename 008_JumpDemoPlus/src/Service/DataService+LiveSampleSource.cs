/*
 * Adapts DataService to ILiveSampleSource by subscribing in its constructor to the service's
 * PropertyChanged, Action, SamplingAction and PointsReceived events and re-raising them with
 * itself as sender. Only PlatformCount and SamplingFrequency property changes are passed on, and
 * only the Started and Stopped actions map to StartedRecording and StoppedRecording. Sampling and
 * point events are translated into the plain live-sample argument types, while both count
 * properties are read from the service each time.
 */
using ELTENOR.Client;
using ELTENOR.Evaluation;
using ELTENOR.ImportExport;
using ELTENOR.Model;
using ELTENOR.Measurement;
using ELTENOR.Sample;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using System;
using System.ComponentModel;
using System.Windows.Threading;


#region DataService<T>

namespace JumpDemoPlus.Service
{
    public partial class DataService
    {
        private class DataServiceLiveSampleSource : ILiveSampleSource, INotifyPropertyChanged
        {
            private DataService DataService { get; }

            public int PlatformCount => DataService.PlatformCount;

            public int SamplingFrequency => DataService.SamplingFrequency;

            public event PropertyChangedEventHandler PropertyChanged;

            public DataServiceLiveSampleSource(DataService dataService)
            {
                // A null service is rejected at once, because every member below reads through it.
                DataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
                DataService.PropertyChanged += DataService_PropertyChanged;
                DataService.Action += DataService_Action;
                DataService.SamplingAction += DataService_SamplingAction;
                DataService.PointsReceived += DataService_PointsReceived;
            }

            private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case nameof(DataService.PlatformCount):
                    case nameof(DataService.SamplingFrequency):
                        
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.PropertyName));
                        break;
                }
            }

            /// <summary>
            /// Other actions, such as pausing, weighing or completion, are not forwarded by this
            /// source.
            /// </summary>
            private void DataService_Action(object sender, DataServiceActionEventArgs e)
            {
                switch (e.Action)
                {
                    case DataServiceActionEnum.Started:
                        StartedRecording?.Invoke(this, EventArgs.Empty);
                        break;
                    case DataServiceActionEnum.Stopped:
                        StoppedRecording?.Invoke(this, EventArgs.Empty);
                        break;
                }
            }

            /// <summary>
            /// The multiplexed arguments are reduced to a plain SamplingActionEventArgs that keeps
            /// only the context index and the action.
            /// </summary>
            private void DataService_SamplingAction(object sender, MuxedSamplingActionEventArgs e)
            {
                SamplingAction?.Invoke(this, new SamplingActionEventArgs(e.PlatformIdx, e.Action));
            }

            /// <summary>
            /// The points arrive already merged and converted to live sample points by DataService
            /// on its dispatcher, so they are forwarded as they are.
            /// </summary>
            private void DataService_PointsReceived(object sender, DataServicePointsReceivedEventArgs e)
            {                
                LiveSamplesReceived?.Invoke(this, new LiveSamplesReceivedEventArgs(e.PlatformIdx, e.LivePoints));
            }

            public event EventHandler StartedRecording;
            public event EventHandler StoppedRecording;
            public event EventHandler<SamplingActionEventArgs> SamplingAction;
            public event EventHandler<LiveSamplesReceivedEventArgs> LiveSamplesReceived;
        }
    }

}
#endregion DataService<T>
