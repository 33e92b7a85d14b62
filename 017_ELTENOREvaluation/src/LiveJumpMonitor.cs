/*
 * Watches the point stream of one platform index and turns it into load-start, load-end, jump-end,
 * weight and completion events. Points arriving from the platform are deep-copied into a locked
 * sample buffer, while a short window of the original points (_accumulator) is checked against
 * LoadThreshold to detect load start and end. Once enough points are queued, a background check
 * pass moves them into the analysis buffer, sets up point types, runs weight detection and then
 * trial detection, and trims the buffer. Every stored index is shifted by the trimmed count. A
 * recording start resets all state; a recording stop triggers a final pass that raises Completed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation {
   public class LiveJumpMonitor : EvaluatorServices, IDisposable {
      // ========== ========== ========== ========== ==========
      // DATA MEMBERS

      const double
         LOAD_THRESHOLD = 3,
         LOAD_START_DETECT_WINDOW = 0.5,
         LOAD_END_DETECT_WINDOW = 1.5,
         MAX_IDLE_ANALYSE_BUFFER = 30;

      IPointSource _platform;

      /// <summary>
      /// _IsWeightActiveChanged tells _DetectWeight to restart its weighing indexes.
      /// _IsWeightActiveInitial makes only the very first weighing start at index 0.
      /// </summary>
      bool _isRunning,
           _isCompleted,
           _IsWeightActive,
           _IsWeightActiveChanged,
           _IsWeightActiveInitial = true;
      /// <summary>
      /// Apart from the two detect windows and the two buffer sizes, these are indexes into
      /// _analysePointBuffer, and _RemoveAnalyseBufferRange shifts them down whenever points are
      /// removed from its front.
      /// </summary>
      int _detectLoadPoints,
          _detectUnloadPoints,
          _nextPointToSetup,
          _keepAnalyseBuffer,
          _maxIdleAnalyseBuffer,
          _lastPointWeighed,
          _activePointWeighed,
          _lastJumpEnd,
          _lastNotifiedJumpEnd;
      DataPoint _loadStartPoint,
                _loadEndPoint;
      JumpState _jumpState;

      bool _IsWeightWanted;

      Task _checkTask;
      AutoResetEvent _checkTaskAction;
      CancellationTokenSource _checkTaskAborter;


      /// <summary>
      /// The sample buffer is filled on the receiving thread and drained by the check pass, both
      /// under its lock; the accumulator is only touched by _DetectLoad; the analysis buffer is
      /// read and trimmed under its own lock.
      /// </summary>
      SampleList<DataPoint>
         _samplePointBuffer = new SampleList<DataPoint>(),
         _accumulator = new SampleList<DataPoint>(),
         _analysePointBuffer = new SampleList<DataPoint>();
      /// <summary>
      /// Guards _CheckForJumps so that a pass starting while another runs returns 0 at once.
      /// </summary>
      bool _isChecking;

      // ========== ========== ========== ========== ==========
      // PROPERTIES

      public int PlatformIdx { get; set; }

      public IPointSource Platform {
         get => _platform;
         set => _SetPlatform( value );
      }

      public bool IsLoadActive => _jumpState != JumpState.Unloaded;

      public bool IsJumpActive => _jumpState == JumpState.InFlight ||
                                  _jumpState == JumpState.InJump ||
                                  _jumpState == JumpState.Complete;

      /// <summary>
      /// Turning weighing on also activates it; turning it off forces it inactive, because
      /// IsWeightActive refuses to be true while not wanted.
      /// </summary>
      public bool IsWeightWanted {
         get => _IsWeightWanted;
         set {
            if (_IsWeightWanted == value)
               return;

            _IsWeightWanted = value;
            IsWeightActive = value;
         }
      }

      /// <summary>
      /// When weighing activates, an accepted result is demoted to LastWeightResult so a new
      /// measurement starts. When it deactivates, the last result is promoted to accepted if none
      /// exists. Listeners then get the accepted result, or null when weighing is not wanted.
      /// </summary>
      public bool IsWeightActive {
         get => _IsWeightActive;
         set {
            if (value && !IsWeightWanted)
               value = false;

            if (_IsWeightActive == value)
               return;

            _IsWeightActive = value;
            if (_IsWeightActive) {
               if (AcceptedWeightResult != null) {
                  LastWeightResult = AcceptedWeightResult;
                  AcceptedWeightResult = null;
               }
            } else if (AcceptedWeightResult == null && LastWeightResult != null) {
               AcceptedWeightResult = LastWeightResult;
               LastWeightResult = null;
            }
            OnWeightUpdate( IsWeightWanted ? AcceptedWeightResult : null );


            // Only the switch to active sets the flag, so _DetectWeight restarts its window at the
            // current buffer end.
            if (_IsWeightActive)
               _IsWeightActiveChanged = true;
         }
      }

      public JumpTypeParam JumpTypeParam { get; set; }

      public double LoadThreshold { get; set; } = LOAD_THRESHOLD;

      public IWeightDetector WeightDetector { get; set; }

      public WeightResult AcceptedWeightResult { get; private set; }

      public WeightResult LastWeightResult { get; private set; }

      public WeightResult AnyWeightResult => AcceptedWeightResult ?? LastWeightResult;

      /// <summary>
      /// Returns -1 when neither result exists or the available one is not valued.
      /// </summary>
      public double AnyWeight {
         get {
            var result = AnyWeightResult;
            if (result?.IsValued == true)
               return result.Weight;
            return -1;
         }
      }

      // ========== ========== ========== ========== ==========
      // EVENTS

      public event EventHandler<LoadStartEventArgs> LoadStart;

      public event EventHandler<LoadEndEventArgs> LoadEnd;

      public event EventHandler<JumpEndEventArgs> JumpEnd;

      public event EventHandler<WeightResultEventArgs> WeightUpdate;

      public event EventHandler<LiveJumpEventArgs> Completed;

      // ========== ========== ========== ========== ==========
      // CONSTRUCTOR & TEARDOWN

      public LiveJumpMonitor( int platformIdx, IPointSource platform = null, IWeightDetector weightDetector = null ) : base( 0 ) {
         PlatformIdx = platformIdx;
         // _SetPlatform always calls Reset, so the check task is created here even without a
         // platform.
         _SetPlatform( platform );
         WeightDetector = weightDetector;
      }

      /// <summary>
      /// Unsubscribes first so no new points arrive, then raises Completed if it has not been
      /// raised yet, and stops the check task.
      /// </summary>
      public virtual void Dispose() {
         if (_platform != null) {
            _platform.StartedRecording -= _OnStartedRecording;
            _platform.StoppedRecording -= _OnStoppedRecording;
            _platform.PointsReceived -= _OnPointsReceived;
         }
         _DisposeJumpDetect();
      }


      public void Reset() {
         // With no platform the frequency falls back to 1, which makes both load windows a single
         // point.
         _Init( _platform?.SamplingFrequency ?? 1 );
         _InitJumpDetect();
         // Live detection only counts as running when a platform supplies points.
         _isRunning = _platform != null;
      }

      // ========== ========== ========== ========== ==========
      // PUBLIC METHODS

      public void SetAcceptedWeight( double weight ) {
         // Builds an Accepted result carrying only the weight.
         AcceptedWeightResult = new WeightResult( WeightResultTypeEnum.Accepted, null, null, weight, 0, 100, 0 );

         var notifyRunning = true;
         // Whenever weighing is active it must also be wanted, so the setter call already notifies
         // listeners with the new accepted result. The extra notification below only happens when
         // weighing was not active.
         if (IsWeightActive) {
            IsWeightActive = false;
            notifyRunning = !IsWeightWanted;
         }

         if (notifyRunning)
            OnWeightUpdate( AcceptedWeightResult );
      }

      // ========== ========== ========== ========== ==========
      // PRIVATE/PROTECTED METHODS

      async public Task ManualDetectAsync( ISampleList<DataPoint> dataPoints, int samplingFrequency, CancellationToken cancelToken = new CancellationToken() ) {
         // Only valid with no platform and no live run. It resets without clearing weight results,
         // copies the points and runs one check pass on the thread pool. Because _isRunning is
         // false, that pass treats the data as finished and raises Completed unless it was already
         // raised.
         if (dataPoints == null)
            throw new ArgumentNullException( nameof(dataPoints) );

         if (_platform != null)
            throw new InvalidOperationException( "Cannot manually detect when detecting from a platform" );

         if (_isRunning)
            throw new InvalidOperationException( "Cannot manually detect when running live detection" );

         _Init( samplingFrequency, false );
         await _analysePointBuffer.CopyTask( dataPoints );
         await Task.Run( () => { _CheckForJumps(); } );
      }


      void _Init( int samplingFrequency, bool resetWeight = true ) {
         SamplingFrequency = samplingFrequency;
         _isRunning = false;
         // At frequency 1000: load window max(1, 0.5*1000) = 500 points and unload window 1500; at
         // frequency 1 or below both are 1.
         _detectLoadPoints = SamplingFrequency > 1
            ? (int)Math.Max( 1, LOAD_START_DETECT_WINDOW * SamplingFrequency )
            : 1;
         _detectUnloadPoints = SamplingFrequency > 1
            ? (int)Math.Max( 1, LOAD_END_DETECT_WINDOW * SamplingFrequency )
            : 1;

         _ResetJumpDetect();
         if (resetWeight) {
            AcceptedWeightResult = null;
            LastWeightResult = null;

            // Re-applying the wanted flag sets _IsWeightActiveChanged when this turns weighing on.
            IsWeightActive = IsWeightWanted;
         }
         _ResetJumpState();
      }

      void _InitJumpDetect() {
         if (_checkTask == null) {
            _checkTaskAborter = new CancellationTokenSource();
            _checkTaskAction = new AutoResetEvent( false );
            // The task is created once and given the event and the token; the event is set by this
            // class to request a check pass.
            _checkTask = TaskRepeater.Manual( s => _CheckForJumps(), _checkTaskAborter.Token, _checkTaskAction );
         }

         _ResetJumpDetect();
      }

      void _ResetJumpDetect() {
         // Clears any pending signal so a stale request does not start a pass on the emptied
         // buffers. The accumulator is deliberately left as is.
         _checkTaskAction?.Reset();

         lock (_samplePointBuffer)
            _samplePointBuffer.Clear();

         lock (_analysePointBuffer) {
            _analysePointBuffer.Clear();
            _keepAnalyseBuffer = PointsInPeriod( 1 );
            _maxIdleAnalyseBuffer = PointsInPeriod( MAX_IDLE_ANALYSE_BUFFER );

            _nextPointToSetup = 0;
            _lastPointWeighed = 0;
            _activePointWeighed = 0;
            _lastJumpEnd = 0;
            _lastNotifiedJumpEnd = 0;
         }
      }

      void _DisposeJumpDetect() {
         // Completed is raised at most once per recording; _OnStartedRecording clears the flag
         // again.
         if (!_isCompleted) {
            _isCompleted = true;
            OnCompleted();
         }

         _ResetJumpDetect();

         if (_checkTask != null) {
            _checkTaskAborter.Cancel();
            _checkTaskAborter.Dispose();
            _checkTaskAction.Dispose();
            _checkTaskAborter = null;
            _checkTaskAction = null;
            _checkTask = null;
         }
      }


      void _SetPlatform( IPointSource platform ) {
         // Reset runs after the old platform is unsubscribed and before the new one is subscribed,
         // so no points arrive during the reset.
         if (platform == _platform)
            return;

         if (_platform != null) {
            _platform.StartedRecording -= _OnStartedRecording;
            _platform.StoppedRecording -= _OnStoppedRecording;
            _platform.PointsReceived -= _OnPointsReceived;
         }

         _platform = platform;
         Reset();

         if (platform != null) {
            _platform.StartedRecording += _OnStartedRecording;
            _platform.StoppedRecording += _OnStoppedRecording;
            _platform.PointsReceived += _OnPointsReceived;
         }
      }


      protected virtual void OnLoadStart( double startTime ) {
         LoadStart?.Invoke( this, new LoadStartEventArgs( PlatformIdx, startTime ) );
      }

      protected virtual void OnLoadEnd( double startTime, double endTime ) {
         LoadEnd?.Invoke( this, new LoadEndEventArgs( PlatformIdx, startTime, endTime ) );
      }

      protected virtual void OnJumpEnd( Jump jump, Trial trial, bool isComplete ) {
         JumpEnd?.Invoke( this, new JumpEndEventArgs( PlatformIdx, jump.JumpType, trial.Limb, trial.StartTime, trial.EndTime, isComplete ) );
      }

      protected virtual void OnWeightUpdate( WeightResult result ) {
         WeightUpdate?.Invoke( this, new WeightResultEventArgs( PlatformIdx, result ) );
      }

      protected virtual void OnCompleted() {
         Completed?.Invoke( this, new LiveJumpEventArgs( PlatformIdx ) );
      }


      void _ResetJumpState() {
         // the Load may be active when the idx resets
         _jumpState = IsLoadActive
            ? JumpState.Loaded
            : JumpState.Unloaded;
         _loadStartPoint = null;
         _loadEndPoint = null;
      }

      void _SetJumpState( JumpState state ) {
         // Repeated states are ignored, so each load start or end is announced once.
         if (_jumpState == state)
            return;
         _jumpState = state;
         if (DebugLogEnabled)
            Trace.TraceInformation( $"LIVEJUMPMONITOR JUMPSTATE = {state.ToValueString()}" );

         if (state == JumpState.Loaded) {
            // Walks back through the accumulator to the point where the load began; if none is
            // found it uses the oldest point.
            var startIdx = _accumulator.BackToBelowThreshold( LoadThreshold );
            if (startIdx < 0)
               startIdx = 0;
            _jumpState = JumpState.Loaded;
            _loadStartPoint = _accumulator[startIdx];
            if (DebugLogEnabled)
               Trace.TraceInformation( $"Load Start @ {_loadStartPoint.Time}" );
            OnLoadStart( _loadStartPoint.Time );
         } else if (state == JumpState.Unloaded) {
            var endIdx = _accumulator.BackToAboveThreshold( LoadThreshold );
            _jumpState = JumpState.Unloaded;
            // endIdx + 1 is the first point after the last one above the threshold. The load start
            // time is reported as 0 if no start was recorded.
            _loadEndPoint = _accumulator[endIdx + 1];
            if (DebugLogEnabled)
               Trace.TraceInformation( $"Load End @ {_loadEndPoint.Time}" );
            OnLoadEnd( _loadStartPoint?.Time ?? 0, _loadEndPoint.Time );
         }
      }

      // ========== ========== ========== ========== ==========
      // PRIVATE EVENT METHODS

      void _OnStartedRecording( object sender, EventArgs e ) {
         // A full reset per recording; clearing the flag lets Completed fire again when this
         // recording ends.
         Reset();

         _isCompleted = false;
      }

      void _OnStoppedRecording( object sender, EventArgs e ) {
         // The pass requested here sees _isRunning false, so it switches off weighing and raises
         // Completed.
         _isRunning = false;
         _checkTaskAction?.Set();
      }

      void _OnPointsReceived( object sender, PointsReceivedEventArgs e ) {
         if (e.PlatformIdx != PlatformIdx)
            return;

         var notify = false;
         lock (_samplePointBuffer) {
            // Copies are buffered for the background pass, while load detection below runs
            // synchronously on the original points.
            _samplePointBuffer.AddRange( e.DataPoints.Select( p => p.DeepCopy() ) );

            // A pass is only requested once more than SETUP_POINT_TYPES_LANDING_WINDOW points are
            // queued.
            notify = _samplePointBuffer.Count > SETUP_POINT_TYPES_LANDING_WINDOW;
         }
         _DetectLoad( e.DataPoints );

         if (notify)
            _checkTaskAction?.Set();
      }

      // ========== ========== ========== ========== ==========

      int _CheckForJumps() {
         if (_isChecking)
            return 0;
         _isChecking = true;
         // Snapshot so that a stop arriving mid-pass does not change how this pass treats its data
         // halfway through.
         var runCopy = _isRunning;
         try {
            // After a stop, active weighing is switched off, which promotes the last result to
            // accepted.
            if (!runCopy && IsWeightActive && WeightDetector != null) {
               IsWeightActive = false;
            }

            lock (_samplePointBuffer) {
               if (_samplePointBuffer.Count > 0) {
                  lock (_analysePointBuffer) {
                     _analysePointBuffer.AddRange( _samplePointBuffer );

                     // While no jump is in progress, only the newest _maxIdleAnalyseBuffer points
                     // are kept; at frequency 1000 and PointsInPeriod scaling by it, that would be
                     // 30000.
                     if (!IsJumpActive && _analysePointBuffer.Count > _maxIdleAnalyseBuffer) {
                        _RemoveAnalyseBufferRange( 0, _analysePointBuffer.Count - _maxIdleAnalyseBuffer );
                     }
                  }
                  _samplePointBuffer.Clear();
               }
            }

            var numNotified = 0;
            lock (_analysePointBuffer) {
               if (_analysePointBuffer.Count > 0) {
                  var setup = SetupPointTypes( _analysePointBuffer, _nextPointToSetup, runCopy );

                  // Next time, the setup resumes at the point following the last one it set up
                  // (the returned index); -1 (nothing set up) starts again from 0.
                  _nextPointToSetup = Math.Max( 0, setup );

                  // Weight runs before trial detection so the jump detector is built with the
                  // latest weight.
                  _DetectWeight();

                  _DetectTrials( runCopy );
               }
            }

            if (!runCopy && !_isCompleted) {
               _isCompleted = true;
               OnCompleted();
            }

            return numNotified;
         } catch (Exception ex) {
            Trace.TraceError( $"Exception during live jump check - {ex.Message}" );
            return 0;
         } finally {
            _isChecking = false;
         }
      }

      void _DetectLoad( IList<DataPoint> points ) {
         // The accumulator keeps at most _detectUnloadPoints of the newest points and does nothing
         // until it holds _detectLoadPoints.
         _accumulator.AddRange( points );
         if (_accumulator.Count < _detectLoadPoints)
            return;

         if (_accumulator.Count > _detectUnloadPoints)
            _accumulator.RemoveRange( 0, _accumulator.Count - _detectUnloadPoints );

         // Load starts when every one of the last _detectLoadPoints points exceeds the threshold.
         // Unload needs a full window whose maximum is below it: at frequency 1000, 500 points
         // above versus 1500 points below.
         if (!IsLoadActive) {
            if (_accumulator.Minimum( _accumulator.Count - _detectLoadPoints, _accumulator.Count - 1, ResultLimb.Both ) > LoadThreshold)
               _SetJumpState( JumpState.Loaded );
         } else if (_accumulator.Count >= _detectUnloadPoints) {
            if (_accumulator.Maximum( 0, _accumulator.Count - 1, ResultLimb.Both ) < LoadThreshold)
               _SetJumpState( JumpState.Unloaded );
         }
      }

      int _DetectTrials( bool isRunning ) {
         // A new detector is built each pass from the current weight, 0 when none is known, and
         // the optional jump type parameters.
         var weight = AnyWeightResult?.Weight ?? 0;
         var typeParam = JumpTypeParam;
         IJumpDetector detector = typeParam == null
            ? new JumpDetector( SamplingFrequency, weight )
            : new JumpDetector( SamplingFrequency, weight, typeParam.JumpType, typeParam.AsExtParam, typeParam.Limb );
         var options = (isRunning ? DetectTrialOptions.LiveData : DetectTrialOptions.None) |
                       DetectTrialOptions.SingleTrial;
         var notified = 0;
         DetectTrialResult lastResult = null;
         var lastStart = _lastJumpEnd;
         var nextEnd = _lastJumpEnd;
         // Each call looks for a single trial from nextEnd onward; the loop ends when the detector
         // returns null, and nextEnd moves to the index of that trial's end.
         for (;;) {
            var result = detector.DetectTrials( _analysePointBuffer, nextEnd, options );
            if (result == null)
               break;

            var trial = result.Jump.Trials[ 0 ];
            lastStart = nextEnd;
            nextEnd = _analysePointBuffer.IndexByTime( trial.EndTime );
            lastResult = result;
            // A trial whose end was already announced in an earlier pass is found again but not
            // re-notified.
            if (nextEnd != _lastNotifiedJumpEnd) {
               OnJumpEnd( result.Jump, trial, result.IsComplete );
               if (DebugLogEnabled)
                  Trace.TraceInformation( $"Notified Trial from: {trial.StartTime} to {trial.EndTime}" );
            }

            _SetJumpState( JumpState.Complete );

            notified++;
         }

         // After a complete trial the next pass starts at its end; after an incomplete one it
         // restarts at that trial's start so it is detected again with more data.
         if (notified != 0) {
            // nextEnd is the anchor of remaining threshold data.
            _lastJumpEnd = lastResult.IsComplete
               ? nextEnd
               : lastStart;
            _lastNotifiedJumpEnd = nextEnd;

            // Never removes past the last jump end or into the last _keepAnalyseBuffer points
            // before the setup position; for example _lastJumpEnd 5000, _nextPointToSetup 5200 and
            // keep 1000 remove 4200 points.
            var removePointsMax = Math.Min( _lastJumpEnd, _nextPointToSetup - _keepAnalyseBuffer );
            if (removePointsMax > 0)
               _RemoveAnalyseBufferRange( 0, removePointsMax );
            if (DebugLogEnabled)
               Trace.TraceInformation( $"{notified} TRIALS DETECTED {removePointsMax} points deleted, {_analysePointBuffer.Count} points remaining, Last trial {(lastResult.IsComplete ? "Complete" : "Incomplete")}" );
         }
         return notified;
      }


      void _DetectWeight() {
         // The initial flag is consumed on the first call even when weighing is inactive.
         var isFirstWeight = _IsWeightActiveInitial;
         if (isFirstWeight)
            _IsWeightActiveInitial = false;
         if (!IsWeightActive || WeightDetector == null)
            return;

         try {
            if (_IsWeightActiveChanged) {
               // When weighing has just activated, both indexes move to the buffer end, so only
               // points arriving afterwards are weighed; the very first weighing starts at 0.
               var points = isFirstWeight ? 0 : _analysePointBuffer.Count;
               _lastPointWeighed = points;
               _activePointWeighed = points;
               _IsWeightActiveChanged = false;
            }

            var weightResult = WeightDetector.CalculateWeight( _analysePointBuffer, _lastPointWeighed, _activePointWeighed );
            // The next call starts after the points already handed to the detector.
            _lastPointWeighed = _analysePointBuffer.Count;
            if (weightResult == null) // if we leave trial window, we still must send the NULL!
               weightResult = new WeightResult( WeightResultTypeEnum.Active, null, null, 0, 0, 0, 0 );

            // An accepted result ends weighing, and the setter notifies listeners; other results
            // are only forwarded during live runs.
            if (weightResult.IsAccepted) {
               AcceptedWeightResult = weightResult;

               IsWeightActive = false;
            } else if (_isRunning) {
               OnWeightUpdate( weightResult );
            }
         } catch (Exception ex) {
            Trace.TraceError( $"Exception during weight detection - {ex.Message}" );
         }
      }

      void _RemoveAnalyseBufferRange( int index, int count ) {
         _analysePointBuffer.RemoveRange( index, count );
         // Each index is shifted down by the removed count and clamped at 0; for example removing
         // 4200 points moves a _lastJumpEnd of 5000 to 800.
         _nextPointToSetup = Math.Max( 0, _nextPointToSetup - count );
         _lastJumpEnd = Math.Max( 0, _lastJumpEnd - count );
         _lastNotifiedJumpEnd = Math.Max( 0, _lastNotifiedJumpEnd - count );
         _lastPointWeighed = Math.Max( 0, _lastPointWeighed - count );
         _activePointWeighed = Math.Max( 0, _activePointWeighed - count );
      }
   }
}
