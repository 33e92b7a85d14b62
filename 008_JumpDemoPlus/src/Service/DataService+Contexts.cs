/*
 * Keeps per-context recording state for DataService. Each DataServiceContext holds one context's
 * Recording, a block-limited DataBuffer, a live exporter and an optional LiveJumpMonitor.
 * AppendPoints sends incoming points into the buffer and the exporter, unless a copy buffer is
 * open; then they wait until RemoveCopyBuffer flushes them, so jump evaluation can slice a buffer
 * that is not growing. CopyLocker guards the copy buffer and DataLocker guards the buffer,
 * exporter and file; the one nested acquisition, in RemoveCopyBuffer, takes CopyLocker first. The
 * outer helpers snapshot the contexts, collect their weight results and reduce them to one weigh
 * state.
 */
using Newtonsoft.Json;


using ELTENOR.Client;
using ELTENOR.Measurement;
using ELTENOR.Evaluation;
using ELTENOR.ImportExport;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;


namespace JumpDemoPlus.Service
{
    public partial class DataService : IDataService, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// One instance exists per context index. _CreateContexts creates it and _UnlinkContexts
        /// disposes it, so every resource it holds ends with that context.
        /// </summary>
        private class DataServiceContext : IDisposable
        {
            private DataService DataService { get; }

            /// <summary>
            /// The constructor writes this backing field directly because no detector exists at
            /// that point; later changes go through the Index setter so the detector follows.
            /// </summary>
            private int _Index;

            public Recording Recording { get; }

            /// <summary>
            /// RemoveDataBuffer and Dispose set this to null, so every reader below checks it for
            /// null while holding DataLocker.
            /// </summary>
            public ISampleList<DataPoint> DataBuffer { get; private set; }

            private ELTENOR.Library.Locker CopyLocker { get; }

            /// <summary>
            /// Non-null only between CreateCopyBuffer and RemoveCopyBuffer; while it exists,
            /// AppendPoints diverts incoming points here instead of DataBuffer.
            /// </summary>
            private List<DataPoint> CopyBuffer { get; set; }

            private ELTENOR.Library.Locker DataLocker { get; }

            private RecordingLiveExporter RecordingExporter { get; set; }
            /// <summary>
            /// Set once by SetRecordingFile and kept there; RemoveDataBuffer detaches it without
            /// deleting it.
            /// </summary>
            public RecordingFile RecordingFile { get; private set; }

            public LiveJumpMonitor JumpDetector { get; set; }

            private JumpTypeParam _JumpTypeParam = null;

            /// <summary>
            /// Starts true so a context that never gets a jump detector cannot hold up
            /// _CheckCompleted; _EnsureJumpDetector sets it false and _RemoveJumpDetector sets it
            /// back to true.
            /// </summary>
            public bool IsCompleted { get; set; } = true;
            
            /// <summary>
            /// Flipped by the first points received for this context, so that RecordingStarted is
            /// raised only once per context.
            /// </summary>
            public bool IsStarted { get; set; } = false;

            /// <summary>
            /// Set by the detector's LoadStart handler and cleared by its LoadEnd handler.
            /// </summary>
            public bool IsLoaded { get; set; } = false;

            /// <summary>
            /// Reindexing after contexts are inserted or removed goes through this setter, so the
            /// detector's PlatformIdx keeps matching the context's position in the list.
            /// </summary>
            public int Index
            {
                get => _Index;
                set
                {
                    _Index = value;

                    if (JumpDetector == null)
                        return;

                    JumpDetector.PlatformIdx = value;                   
                }
            }

            /// <summary>
            /// Reassigned by _UpdateDetectJumpTypeParamContexts whenever the parameter list or the
            /// context order changes; the value is pushed into an attached detector as well.
            /// </summary>
            public JumpTypeParam JumpTypeParam
            {
                get => _JumpTypeParam;
                set
                {
                    _JumpTypeParam = value;
                    if (JumpDetector == null)
                        return;

                    JumpDetector.JumpTypeParam = value;
                }
            }

            public WeightResult WeightResult { get; private set; }

            /// <summary>
            /// Caches the detector's AnyWeightResult so _GetContextWeightResults can read it
            /// without touching the detector; the cached value is left unchanged when no detector
            /// is attached.
            /// </summary>
            public void UpdateWeightResult()
            {
                if (JumpDetector == null)
                    return;

                WeightResult = JumpDetector.AnyWeightResult;
            }

            /// <summary>
            /// Index and JumpTypeParam are stored into their fields rather than through the
            /// setters, because JumpDetector is attached later by _EnsureJumpDetector.
            /// </summary>
            public DataServiceContext(DataService dataService, int platformIdx, JumpTypeParam jumpTypeParam)
            {
                DataService = dataService;
                Recording = new Recording(Guid.NewGuid());
                CopyLocker = new ELTENOR.Library.Locker("DataServiceContextCopy");
                DataLocker = new ELTENOR.Library.Locker("DataServiceContextData");
                DataBuffer = new ELTENOR.Model.DataPointBlockList()
                {
                    AvailableBlockLimit = 50,
                    AvailableBlockLevel = 50
                };
                RecordingExporter = new ELTENOR.ImportExport.RecordingLiveExporter();                                
                _Index = platformIdx;
                _JumpTypeParam = jumpTypeParam;
            }

            /// <summary>
            /// The detector is disposed first, outside any lock. Then the buffer, the exporter and
            /// a temporary recording file are released under DataLocker. Last, a pending copy
            /// buffer is dropped under CopyLocker without being flushed.
            /// </summary>
            public virtual void Dispose()
            {
                if (JumpDetector != null)
                {
                    JumpDetector.Dispose();
                    JumpDetector = null;
                }

                using (DataLocker.Lock())
                {
                    if (DataBuffer != null)
                    {
                        DataBuffer.Clear();
                        DataBuffer = null;
                    }
                    if (RecordingExporter != null)
                    {
                        RecordingExporter.Clear();
                        RecordingExporter = null;
                    }
                    if (RecordingFile != null)
                    {
                        // A file that was handed out through RawBuffer has already been detached
                        // by RemoveDataBuffer, so it is not deleted here.
                        RecordingFile.DeleteIfTemporary();
                        RecordingFile = null;
                    }
                }

                using (CopyLocker.Lock())
                {
                    if (CopyBuffer != null)
                    {
                        CopyBuffer.Clear();
                        CopyBuffer = null;
                    }
                }
            }

            /// <summary>
            /// Idempotent: a second call keeps the existing copy buffer and any points already held
            /// in it.
            /// </summary>
            public void CreateCopyBuffer()
            {
                using (CopyLocker.Lock())
                {
                    if (CopyBuffer != null)
                        return;

                    CopyBuffer = new List<DataPoint>();
                }
            }

            /// <summary>
            /// Holding CopyLocker across the flush means an AppendPoints call waiting on it resumes
            /// only after CopyBuffer is null. Its points then land in DataBuffer after the held
            /// ones, which keeps arrival order.
            /// </summary>
            public void RemoveCopyBuffer()
            {
                using (CopyLocker.Lock())
                {
                    if (CopyBuffer == null)
                        return;

                    if (CopyBuffer.Count > 0)
                    {
                        using (DataLocker.Lock())
                        {
                            DataBuffer?.AddRange(CopyBuffer);
                            RecordingExporter?.AddPoints(CopyBuffer.ToSamplePoints());
                        }
                    }

                    CopyBuffer = null;
                }
            }

            /// <summary>
            /// Duration follows the time of the last point in each batch. For example, a batch
            /// ending with a point at Time 3.2 sets Duration to 3.2, whatever earlier batches
            /// reached.
            /// </summary>
            public void AppendPoints(IList<DataPoint> points)
            {
                if (points == null)
                    return;

                var lastpoint = points.LastItem();
                if (lastpoint != null)
                    Recording.Duration = lastpoint.Time;

                // CopyLocker is released before DataLocker is taken, so the two locks are never
                // nested on this path.
                using (CopyLocker.Lock())
                {
                    if (CopyBuffer != null)
                    {
                        CopyBuffer.AddRange(points);
                        return;
                    }
                }

                using (DataLocker.Lock())
                {
                    DataBuffer?.AddRange(points);
                    RecordingExporter?.AddPoints(points.ToSamplePoints());
                }
            }

            /// <summary>
            /// Closing the live exporter is preferred. Only if that gives no file is a temporary
            /// file built from DataBuffer. A file set by an earlier call is kept. Errors are logged
            /// to both the trace source and Serilog and are not rethrown.
            /// </summary>
            public void SetRecordingFile()
            {
                try
                {
                    using (DataLocker.Lock())
                    {
                        if (RecordingFile == null && RecordingExporter != null)
                        {
                            RecordingFile = RecordingExporter.Close();
                        }

                        if (RecordingFile == null && DataBuffer != null)
                        {
                            RecordingFile = DataBuffer.ToSamplePoints()?.CreateTempRecordingFile();
                        }
                    }
                }
                catch (Exception x)
                {
                    // Index + 1 shows the context number one-based in the trace text.
                    JumpDemoPlus.Service.DataService.Trace.TraceError($"DataService file conversion error for context {Index + 1} - {x.CompositeMessage()}");
                    DataService._log.Error(x, "DataService file conversion error for {Platform} - {Error}", DataService.GetPlatformName(Index, physical: false), x.Message);
                }
            }

            /// <summary>
            /// Detaches the buffer and the file without clearing or deleting them, so the caller
            /// can pass them on; a later Dispose then finds nulls and leaves them alone.
            /// </summary>
            public void RemoveDataBuffer()
            {
                using (DataLocker.Lock())
                {
                    DataBuffer = null;
                    RecordingFile = null;
                }
            }

            /// <summary>
            /// Returns an inclusive slice between the indexes found for the two times, or null when
            /// there is no buffer or the end index is not after the start. For example, indexes 100
            /// and 250 give Slice(100, 151).
            /// </summary>
            public ISampleList<DataPoint> ExtractPoints(double startTime, double endTime)
            {
                using (DataLocker.Lock())
                {
                    if (DataBuffer == null)
                        return null;

                    var start = DataBuffer.IndexByTime(startTime);
                    var end = DataBuffer.IndexByTime(endTime);

                    if (start >= end)
                        return null;
                                        
                    return DataBuffer.Slice(start, end - start + 1);
                }
            }
        }

        /// <summary>
        /// _InitContexts replaces the whole list, and _GetSafeContexts(remove: true) sets it to
        /// null. Readers copy the reference first and then lock on the list object itself.
        /// </summary>
        private List<DataServiceContext> _contexts = null;

        /// <summary>
        /// Returns one entry per context in list order, keeping null results, or null when there
        /// are no contexts.
        /// </summary>
        private List<ELTENOR.Model.WeightResult> _GetContextWeightResults()
        {
            var safecontexts = _GetSafeContexts();
            if (safecontexts == null)
                return null;

            var results = new List<ELTENOR.Model.WeightResult>();
            foreach (var context in safecontexts)
            {
                results.Add(context.WeightResult);
            }
            return results;
        }

        /// <summary>
        /// The state is Complete when every result is valued. Otherwise it is Partial if
        /// allowPartial is set and at least one result is valued, else Stopped; with no contexts it
        /// is Stopped. For example, 3 contexts with 2 valued give Partial when allowed and Stopped
        /// when not.
        /// </summary>
        private WeighStateTypeEnum _GetContextWeightsState(bool allowPartial)
        {
            var state = WeighStateTypeEnum.Stopped;

            var results = _GetContextWeightResults();
            if (results != null && results.Count > 0)
            {
                var found = 0;
                foreach (var result in results)
                {
                    if (result == null || !result.IsValued)
                        continue;
                    found++;
                }
                state = found == results.Count ? WeighStateTypeEnum.Complete : 
                                    (!allowPartial || found == 0) ? WeighStateTypeEnum.Stopped :
                                                                    WeighStateTypeEnum.Partial;
            }

            return state;
        }
    }
}
