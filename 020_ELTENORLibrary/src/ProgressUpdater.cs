namespace ELTENOR.Library
{
  using Serilog;
  using System;
  using System.Linq;
  using System.Resources;

  /// <summary>
  /// Base progress updater, provides tracking for messaging and logging of events.
  /// </summary>
  public abstract class ProgressUpdater : IProgressUpdater, IDisposable
  {
    #region Private Variables

    /// <summary>
    /// Parallel progress stack that tracks the logic progress of the same process as the progress sequence.
    /// Use WriteLine to emit a message within the current progress.
    /// </summary>
    protected IProgressSequence Sequence { get; }

    protected ILogger Logger { get; }

    protected Action<ProgressState, string> Run { get; set; }

    /// <summary>
    /// Target progress value, which when reached, means the process/progress has finished.
    /// </summary>
    public int ProgressCount { get; private set; }

    /// <summary>
    /// Current progress value.
    /// </summary>
    public int ProgressValue { get; private set; }

    public string ProgressInfo { get { return Sequence.GetLiveInfo(); } }

    public bool IsEmpty { get { return ProgressCount <= 0 ;  } }
    public bool IsAlive { get { return (ProgressValue < ProgressCount); } }
    public bool IsFinished { get { return (ProgressCount <= ProgressValue); } }

    /// <summary>The last progress state, accessible by derived classes</summary>
    public ProgressState State { get; private set; }

    /// <summary>True if the last progress state was a "message" state.</summary>
    public bool IsMessage { get { return State == ProgressState.Error || State == ProgressState.Warning || State == ProgressState.Success || State == ProgressState.Cancel; } }

    #endregion

    #region Construction

    /// <summary>
    /// Registers a reference on the sequence; each updater must be disposed to release it. With an
    /// initial count the first Count runs before any Run handler exists, so that handler never sees
    /// it.
    /// </summary>
    protected ProgressUpdater(IProgressSequence sequence, ILogger logger = null, int initialCount = 0)
    {
      Sequence = sequence ?? throw new ArgumentNullException(nameof(sequence));
      Logger = logger;

      State = ProgressState.Reset;

      Sequence.IncRefs();

      if (initialCount > 0) Count(null, initialCount);
    }

    /// <summary>
    /// Used for branching progress paths with root=[Sequence, target progress count, parentProgressUpdater].
    /// Counted progress is pruned from the parent for proper propagation to the root.
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="take"></param>
    protected ProgressUpdater(ProgressUpdater parent, int take)
    {
      if (parent == null) throw new ArgumentNullException(nameof(parent));

      this.Sequence = parent.Sequence;
      this.Logger = parent.Logger;
      this.State = (ProgressState)(take > 0 ? ProgressState.Count : ProgressState.Reset);

      // The parent total can go negative when take exceeds it; no check is made here.
      parent.ProgressCount -= take;
      this.ProgressCount = take;

      Sequence.IncRefs();
    }

    /// <summary>
    /// Return value to accumulate and parent to propogate.
    /// </summary>
    /// <param name="take"></param>
    /// <returns></returns>
    public abstract IProgressUpdater Snapshot(int take = 0);

    /// <summary>
    /// Unravel this node from the parallel progress stack.
    /// At this point, a copy of our progress stack would represent a completed step.
    /// </summary>
    public void Dispose()
    {
      // A second Dispose is a no-op, so DecRefs runs only once per updater.
      if (this.IsDisposed) return;
      this.IsDisposed = true;

      Unlink();
    }

    /// <summary>
    /// Closes the loop so the sequence totals balance. A shortfall is filled in as a warning; an
    /// overrun is matched by an error count. Example: count 5 and value 3 sends 2 more values with
    /// a warning.
    /// </summary>
    protected virtual void Unlink()
    {
      int target = this.ProgressCount;
      int actual = this.ProgressValue;

      // If aborted, adjust progress to complete the progress loop and ensure messages are logged and complete
      if (target != actual)
      {
        if (target > actual)
        {
          Sequence.Value($"Progress mismatch with only {actual} of {target} updates", target - actual, ProgressState.Warning);
          ProgressValue = target;
        }
        else
        {
          Sequence.Count($"Progress mismatch with {actual - target} too many updates", actual - target, ProgressState.Error);
          ProgressCount = actual;
        }
      }

      Sequence.DecRefs();
    }

    public bool IsDisposed { get; private set; }

    #endregion

    #region Private Methods

    private bool _Check()
    {
      // Any use after Dispose throws, so _Check never returns false.
      if (IsDisposed) throw new Exception("Progress updater is being used after disposal");
      return true;
    }

    #endregion

    #region Methods

    public void Reset(string info = null)
    {
      if (!_Check()) return;
      Sequence.Reset(info);
      State = ProgressState.Reset;
    }
    public void Count(string info, int count = 1, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default)
    {
      if (!_Check()) return;
      Sequence.Count(info, count, progressState, logged);
      ProgressCount += count;
      // Without an explicit state, a positive count gives Count; zero or a negative count gives
      // Pending.
      State = progressState ?? ((count > 0) ? ProgressState.Count : ProgressState.Pending);

      Run?.Invoke(State, info);
    }
    public void Value(string info, int value = 1, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default)
    {
      if (!_Check()) return;
      Sequence.Value(info, value, progressState, logged);
      ProgressValue += value;
      // Done is set when the value reaches or passes the count.
      State = progressState ?? ((IsFinished) ? ProgressState.Done : ProgressState.Value);

      Run?.Invoke(State, info);
    }
    /// <summary>
    /// Advances the value silently: it is not logged, does not change State and does not call Run.
    /// </summary>
    public void Skip(int value = 1)
    {
      if (!_Check()) return;
      Sequence.Value(null, value, null, ProgressLogged.No);
      ProgressValue += value;
    }
    /// <summary>
    /// Does not change State, although Run gets Info.
    /// </summary>
    public void Information(string info, int value = 1, ProgressLogged logged = ProgressLogged.Yes)
    {
      if (!_Check()) return;
      Sequence.Value(info, value, null, logged);
      ProgressValue += value;

      Run?.Invoke(ProgressState.Info, info);
    }
    public void Success(string info, int value = 1)
    {
      if (!_Check()) return;
      Sequence.Value(info, value, ProgressState.Success, ProgressLogged.Yes);
      ProgressValue += value;
      State = ProgressState.Success;

      Run?.Invoke(State, info);
    }
    public void Warning(string info, int value = 1)
    {
      if (!_Check()) return;
      Sequence.Value(info, value, ProgressState.Warning, ProgressLogged.Yes);
      ProgressValue += value;
      State = ProgressState.Warning;

      Run?.Invoke(State, info);
      Logger?.Warning(info);
    }
    public void Error(string info, int value = 1)
    {
      if (!_Check()) return;
      Sequence.Value(info, value, ProgressState.Error, ProgressLogged.Yes);
      ProgressValue += value;
      State = ProgressState.Error;

      Run?.Invoke(State, info);
      Logger?.Error(info);
    }
    public void Cancel(string info, int value = 1)
    {
      if (!_Check()) return;
      Sequence.Value(info, value, ProgressState.Cancel, ProgressLogged.Yes);
      ProgressValue += value;
      State = ProgressState.Cancel;

      Run?.Invoke(State, info);
    }

    /// <summary>Emits 'message' on the active progress item (so messaging will work), appends exception and logs</summary>
    public void ExceptionValue(string info, Exception ex, int value = 1)
    {
      if (!_Check()) return;

      // The sequence builds the message text, and that text goes to Run; the logger gets the
      // original info together with the exception.
      string message = Sequence.Exception(info, ex, value);
      ProgressValue += value;
      // A null exception is reported as an error.
      State = (((ex != null && IsExceptionCancel(ex)) ? ProgressState.Cancel : ProgressState.Error));

      Run?.Invoke(State, message);
      Logger?.Error(ex, info);
    }

    /// <summary>Emits 'message' without progress and logs</summary>
    public void Exception(string info, Exception ex)
    {
      if (!_Check()) return;

      string message = Sequence.Exception(info, ex, 0);
      State = (((ex != null && IsExceptionCancel(ex)) ? ProgressState.Cancel : ProgressState.Error));

      Run?.Invoke(State, message);
      // Sync runs after Run, so handlers still see the unbalanced counts; after that the value
      // equals the count.
      Sync(null, null);
      Logger?.Error(ex, info);
    }

    /// <summary>Emits 'message' without progress, updates progress info and logs</summary>
    public void Update(string info, ProgressState? progressState = null, ProgressLogged logged = ProgressLogged.Default)
    {
      if (!_Check()) return;
      Sequence.Update(info, progressState, logged);
      State = progressState ?? ProgressState.Update;

      Run?.Invoke(State, info);
    }

    public void UpdateInfo(string info)
    {
      if (!_Check()) return;
      Sequence.UpdateInfo(info);
    }

    /// <summary>
    /// Forces value and count to match without logging, using whichever side is lower.
    /// </summary>
    public void Sync(string info = null, ProgressState? progressState = null)
    {
      if (!_Check()) return;
      int target = this.ProgressCount;
      int actual = this.ProgressValue;

      if (target == actual) return;
      else if (target > actual)
      {
        Sequence.Value(info, target - actual, progressState, ProgressLogged.No);
        ProgressValue = target;
      }
      else
      {
        Sequence.Count(info, actual - target, progressState, ProgressLogged.No);
        ProgressCount = actual;
      }
    }

    #endregion

    #region Overrides

    public override string ToString()
    {
      return $"{EnumUtils.ToValueString(State, "")} ({ProgressValue} of {ProgressCount}) in {Sequence}";
    }

    protected abstract bool IsExceptionCancel(Exception ex);

    #endregion
  }

  public static class ProgressUpdaterExtensions
  {
    #region Extension Methods

    /// <summary>
    /// Negative when more values than counts were reported.
    /// </summary>
    public static int ProgressRemainder(this IProgressUpdater updater) { return updater.ProgressCount - updater.ProgressValue; }

    public static IProgressUpdater SnapshotCount(this IProgressUpdater sourceProgressUpdater, string info = null, int count = 1, ProgressState? progressState=null, ProgressLogged logged = ProgressLogged.Default)
    {
      if (sourceProgressUpdater == null) throw new ArgumentNullException(nameof(sourceProgressUpdater));
      // When the remainder cannot cover the count, the child takes nothing from the parent and
      // counts on its own, so the sequence total grows.
      if (sourceProgressUpdater.ProgressRemainder() < count)
      {
        IProgressUpdater updater = sourceProgressUpdater.Snapshot(0);

        updater.Count(info, count, progressState, logged);
        return updater;
      }

      IProgressUpdater p = sourceProgressUpdater.Snapshot(count);

      // When info is null, no update is emitted and the child keeps the Count state set by its
      // constructor.
      if (info != null) p.Update(info, progressState, logged);

      return p;
    }

    #endregion
  }

}
