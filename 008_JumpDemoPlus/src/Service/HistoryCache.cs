using JumpDemoPlus.Model;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace JumpDemoPlus.Service
{
  /// <summary>
  /// Caches history statistics per CacheKey. Each key has one CacheContext; callers hold integer
  /// handles that map to a context. All maps and queue state are guarded by Locker, and Updated is
  /// raised on the dispatcher of the thread that built the cache.
  /// </summary>
  public class HistoryCache : IHistoryCache, IDisposable
  {
    // Key used to find history data

    internal struct CacheKey
    {
      public Guid AthleteId { get; }
      public String JumpTypeId { get; }
      public Result Result { get; }
      public ResultLimb ResultLimb { get; }
      public ResultLimb TrialLimb { get; }
      public IEnumerable<Guid> TestAttributes { get; }
      public Double? JumpParam { get; }

      String _KeyStr { get; }

      // Create new
      public CacheKey(Guid athlete, String jumpTypeId, Result result, ResultLimb resultLimb, ResultLimb trialLimb, IEnumerable<EntityId> testAttributes, Double? jumpParam)
      {
        AthleteId = athlete;
        JumpTypeId = jumpTypeId;
        Result = result;
        ResultLimb = resultLimb;
        TrialLimb = trialLimb;
        // Only Test entity ids are kept, and an empty list becomes null so that "no tags" and
        // "empty tags" give the same key string.
        TestAttributes = testAttributes?.Where(id => id != null && id.Entity == EntityType.Test).Select(id => id.Id).ToList().NullIfEmpty();
        JumpParam = jumpParam;

        // Equality and hashing rest on this string, so every field that should split two keys must
        // appear here. Tag ids are joined in order with no separator, so the same tags in a
        // different order make a different key.
        _KeyStr = String.Format("{0},{1},{2},{3},{4},{5},{6}", 
          AthleteId, JumpTypeId, Result, ResultLimb, TrialLimb,
          TestAttributes == null ? "-" : String.Join("", TestAttributes),
          JumpParam.HasValue ? String.Format("{0}", JumpParam.Value) : "-"
        );
      }

      public String Info 
      { 
        get { 
          return String.Format("Profile={0},Test={1},Result={2},ResultLimb={3},TrialLimb={4}{5}{6}",
            AthleteId, JumpTypeId, Result, ResultLimb, TrialLimb,
            TestAttributes == null ? "" : String.Format(",Tags={0}", TestAttributes.Count()),
            JumpParam.HasValue ? String.Format(",Param={0}", JumpParam.Value) : ""
          );
        }
      }

      // implement ToString()

      public override string ToString()
      {
        return "CacheKey=<" + Info + ">";
      }

      // implement Equals()

      public override bool Equals(Object obj)
      {
        // A boxed CacheKey of another type, or null, never equals this key.
        if (!(obj is CacheKey))
          return false;
        CacheKey key = (CacheKey)obj;
        return _KeyStr == key._KeyStr;
      }

      // implement GetHashCode() - required to use CacheKey as an index

      public override int GetHashCode()
      {
        // A default CacheKey has a null _KeyStr, so hashing one would throw; keys must be built
        // through the constructor.
        return _KeyStr.GetHashCode();
      }

    }
  
    internal class HistoryResult : IHistoryResult
    {
      // IHistoryResult

      public Guid AthleteId { get { return Key.AthleteId; } }
      public String JumpTypeId { get { return Key.JumpTypeId; } }
      public Result Result { get { return Key.Result; } }
      public ResultLimb ResultLimb { get { return Key.ResultLimb; } }
      public ResultLimb TrialLimb { get { return Key.TrialLimb; } }
      public List<Double> HistoryResults { get; set; }
      public List<ChartDataHistoryItem> HistoryItems { get; set; }
      public int HistoryResultCount { get; set; }
      public int HistoryTrialCount { get; set; }
      public EvaluationResult Worst { get; set; }
      public EvaluationResult Best { get; set; }
      public EvaluationResult Lower { get; set; }
      public EvaluationResult Upper { get; set; }
      public EvaluationResult Middle { get; set; }
      public EvaluationResult Average { get; set; }
      public EvaluationResult StdDev { get; set; }
      public EvaluationResult LowerStdDev { get; set; }
      public EvaluationResult UpperStdDev { get; set; }
      public Double? LowerStdDevQuality { get; set; }
      public Double? UpperStdDevQuality { get; set; }
      /// <summary>
      /// Needs at least three results as well as all three spread values before the spread bands
      /// are treated as usable.
      /// </summary>
      public bool IsStdDev => HistoryResultCount > 2 && StdDev != null && LowerStdDev != null && UpperStdDev != null;
      public bool IsComplete { get; set; } = false;

      // Key Used to lookup history
      internal CacheKey Key { get; }

      // Constructor

      internal HistoryResult(CacheKey key)
      {
        Key = key;
      }

      // Info() - generate identify for status bar

      public String Info 
      { 
        get
        {
          return String.Format("Results={0},Trials={1},{2}",
            HistoryResultCount, HistoryTrialCount,
            IsComplete ? "Complete" : "Loading"
          );
        }
      }

      // ToString

      public override string ToString()
      {
        return "HistoryResult=<" + Key.Info + "," + Info + ">";
      }

      // DeepCopy() - copies an HistoryResult

      internal HistoryResult DeepCopy()
      {
        HistoryResult result = new HistoryResult(Key);
        result.HistoryResults = HistoryResults?.ToList();
        result.HistoryItems = HistoryItems?.Select(item => item?.Copy(true)).ToList();
        result.HistoryResultCount = HistoryResultCount;
        result.HistoryTrialCount = HistoryTrialCount;
        result.Worst = Worst?.DeepCopy();
        result.Best = Best?.DeepCopy();
        result.Lower = Lower?.DeepCopy();
        result.Upper = Upper?.DeepCopy();
        result.Middle = Middle?.DeepCopy();
        result.Average = Average?.DeepCopy();
        result.StdDev = StdDev?.DeepCopy();
        result.LowerStdDev = LowerStdDev?.DeepCopy();
        result.UpperStdDev = UpperStdDev?.DeepCopy();
        result.LowerStdDevQuality = LowerStdDevQuality;
        result.UpperStdDevQuality = UpperStdDevQuality;
        result.IsComplete = IsComplete;
        return result;
      }

    }

    // Context that created by Register(). For each key, there must be
    // one unique context.

    internal class CacheContext
    {
      internal int ContextHandle { get; }
      internal CacheKey Key { get; }
      internal JumpType JumpType { get; }
      internal ResultTerm ResultTerm { get; }
      internal HashSet<int> Handles { get; } = new HashSet<int>();
      internal HistoryResult Result { get; set; }
      internal bool IsMonitored => Handles.Count > 0;
      internal Guid AthleteId { get { return Key.AthleteId; } }

      internal CacheContext(int contextHandle, CacheKey key, JumpType jumpType, ResultTerm resultTerm)
      {
        ContextHandle = contextHandle;
        Key = key;
        JumpType = jumpType;
        ResultTerm = resultTerm;
        Result = new HistoryResult(key);
      }

      public String Info
      {
        get
        {
          return String.Format("Handle={0},{1}", 
            ContextHandle,
            IsCleared ? "Cleared" : IsMonitored == false ? "Inactive" : "Monitored(" + String.Join(",", Handles) + ")"
          );
        }
      }

      public override string ToString()
      {
        return "CacheContext=<" + Info + "," + Key.Info + "," + (Result?.Info ?? "NORESULT") + ">";
      }

      // Clear() - reset context

      internal void Clear()
      {
        Handles.Clear();
        Result = null;
      }

      /// <summary>
      /// A null Result marks a context dropped by Flush; background work checks this to discard
      /// stale loads.
      /// </summary>
      internal bool IsCleared => Result == null;

    }

    /// <summary>
    /// Threading
    /// </summary>

    Locker Locker = new Locker("HistoryCache");
    Dispatcher Dispatcher { get; }

    /// <summary>
    /// Constructor
    /// </summary>

    public HistoryCache(IClientService clientService)
    {
      // Captures the creating thread's dispatcher, so the cache should be constructed on the UI
      // thread for Updated to arrive there.
      Dispatcher = Dispatcher.CurrentDispatcher;

      ClientService = clientService;
      ClientService.Flush += ClientService_Flush;
      ClientService.AthleteTestsLoaded += ClientService_AthleteTestsLoaded;
    }

    public IClientService ClientService { get; }

    /// <summary>
    /// Limit - the number of history points to return
    /// Be careful setting this value, it triggers Flush()
    /// </summary>

    int _Limit;
    public int Limit
    {
      get
      {
        return _Limit;
      }
      set
      {
        if (value == _Limit)
          return;
        _Limit = value;
        Flush();
      }
    }

    /// <summary>
    /// TimeFilter - the range of history results that
    /// is used, such as last 30 days or last 12 months.
    /// Be careful setting this value, it triggers Flush().
    /// </summary>

    TimeFilterModel _TimeFilter;
    public TimeFilterModel TimeFilter
    {
      get
      {
        return _TimeFilter;
      }
      set
      {
        if (value == _TimeFilter)
          return;
        // Reference-equal or IsSame filters do not flush, which avoids dropping every cache when
        // an equal filter is set again.
        if (value != null && _TimeFilter != null && value.IsSame(_TimeFilter))
          return;
        _TimeFilter = value;
        Flush();
      }
    }

    /// <summary>
    /// Limit and TimeFilter are the criteria used to select History results.
    /// Since they can impact all contexts, we need to flush the caches
    /// when either of these properties is changed
    /// </summary>

    public void Flush()
    {
      // flush cache

      using (Locker.Lock())
      {
        // Contexts are cleared as well as removed because loads already running still hold
        // references and check IsCleared before storing.
        foreach (CacheContext context in _KeyMap.Values)
          context.Clear();
        _KeyMap.Clear();
        _HandleMap.Clear();
        _AthleteSet.Clear();
        // Setting _IsActive to false lets the next Register start a new queue run even while an
        // old run is still finishing; that old run ends in _AfterQueue.
        _ContextQueue = null;
        _QueuedContextHandles.Clear();
        _IsActive = false;
      }

      // tell Dashboard to re-register

      FlushEvent?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler FlushEvent;

    /// <summary>
    /// ClientService_Flush() - client flush occurs when the client is in an indeterminate state. In that
    /// situation simply clear any cached values.
    /// </summary>

    void ClientService_Flush(object sender, EventArgs e)
    {
      Flush();
    }

    /// <summary>
    /// ClientServce_AthleteTestsLoaded() - when athlete tests are refreshed, any affected contexts
    /// will need to be re-queued, regardless of whether or not they are complete.
    /// </summary>

    void ClientService_AthleteTestsLoaded(object sender, EntityIdHashSetEventArgs e)
    {
      using (Locker.Lock())
      {
        // Returns early when no registered athlete is in the loaded set. Matching contexts are
        // queued as background requests, so they wait about ten seconds.
        if (_AthleteSet.Any(id => e.EntityIds.Contains(id)) == false)
          return;
        var athleteIds = e.EntityIds.Select(id => id.Id).ToHash();
        // ToList takes a snapshot, because _QueueContext runs against the same collections.
        foreach (CacheContext context in _KeyMap.Values.Where(context => context.IsMonitored && athleteIds.Contains(context.AthleteId)).ToList())
          _QueueContext(context, false);
      }
    }

    public event EventHandler<HistoryUpdatedEventArgs> Updated;

    // Key registery

    Dictionary<CacheKey, CacheContext> _KeyMap = new Dictionary<CacheKey, CacheContext>();
    Dictionary<int, CacheContext> _HandleMap = new Dictionary<int, CacheContext>();
    HashSet<EntityId> _AthleteSet = new HashSet<EntityId>();
    int _CurrentHandle;

    int _GetNewHandle()
    {
      using (Locker.Lock())
      {
        // After int overflow the counter wraps around; 0 is skipped because Register and the
        // lookups treat 0 as "no handle".
        if (++_CurrentHandle == 0) // skip 0 which is used to mean "invalid handle"
          _CurrentHandle++;
        while (_HandleMap.ContainsKey(_CurrentHandle)) // in case this handle value is already in use
          _CurrentHandle++;
        return _CurrentHandle;
      }
    }

    /// <summary>
    /// Register() - associates a handle with a key. The key represents the
    /// result that we are trying to retrieve history values for profile,
    /// such as Athlete (Profile), JumpType, Result, ResultLimb.
    /// </summary>

    public int Register(Guid athleteId, ELTENOR.Model.JumpType jumpType, DashboardSource src, ResultLimb trialLimb, IEnumerable<EntityId> testAttributes, Double? jumpParamValue)
    {
      // Returns 0, the invalid handle, when any required input is missing.
      if (athleteId == Guid.Empty || jumpType == null || src == null || ClientService == null)
        return 0;

      CacheKey key = new CacheKey(athleteId, jumpType.TypeId, src.Result, src.ResultLimb, trialLimb, testAttributes, jumpParamValue);

      using (Locker.Lock())
      {
        CacheContext context = _KeyMap.FindValue(key);
        if (context == null)
        {
          int contextHandle = _GetNewHandle();
          context = new CacheContext(contextHandle, key, jumpType, src.ResultTerm);
          _KeyMap[key] = context;
          _HandleMap[contextHandle] = context;
        }

        // Every caller gets its own handle even for a shared key, so one caller's Unregister
        // leaves the others monitored.
        int handle = _GetNewHandle();
        context.Handles.Add(handle);
        _HandleMap[handle] = context;

        _AthleteSet.Add(EntityId.FromValue(EntityType.Athlete, athleteId));

        // Asked for every registration, but a context already queued is not added twice.
        _QueueContext(context, true);

        return handle;
      }
    }

    /// <summary>
    /// GetResult() - returns a copy of the HistoryResult for the handle.
    /// </summary>

    public IHistoryResult GetResult(int handle)
    {
      if (handle == 0)
        return null;
      using (Locker.Lock())
      {
        CacheContext context = _HandleMap.FindValue(handle);
        // Null for unknown handles and for contexts whose result was dropped.
        return context?.Result?.DeepCopy();
      }
    }

    /// <summary>
    /// Unregister() - unlink the forward reference from
    /// a handle to a context. Note: avoid deleting
    /// history cache contexts (no risk if we don't delete any)
    /// </summary>

    public bool Unregister(int handle)
    {
      if (handle == 0)
        return false;
      using (Locker.Lock())
      {
        CacheContext context = _HandleMap.FindValue(handle);
        if (context == null)
          return false;
        context.Handles.Remove(handle);
        _HandleMap.Remove(handle);
        Guid athleteId = context.AthleteId;
        // The athlete stays in _AthleteSet while any other monitored context still uses that
        // athlete.
        if (_KeyMap.Values.Any(c => c.IsMonitored && c.AthleteId == athleteId) == false)
          _AthleteSet.Remove(EntityId.FromValue(EntityType.Athlete, athleteId));
        return true;
      }
    }

    // Queue

    List<CacheContext> _ContextQueue;
    HashSet<int> _QueuedContextHandles = new HashSet<int>();
    bool _IsActive = false;

    /// <summary>
    /// Called when a context is Register()'ed, or
    /// when tests are added to a context
    /// </summary>

    async void _QueueContext(CacheContext context, bool isUserRequest)
    {
      if (context == null)
        return;
      using (Locker.Lock())
      {
        // Dedups by context handle. _UpdateContext removes the handle just before loading, so a
        // request that arrives during the load queues the context again.
        if (_QueuedContextHandles.Contains(context.ContextHandle))
          return;

        bool wasEmpty = _ContextQueue == null;

        if (wasEmpty)
          _ContextQueue = new List<CacheContext>();
        _ContextQueue.Add(context);
        _QueuedContextHandles.Add(context.ContextHandle);

        // Only the call that creates the queue while no run is active starts processing; other
        // calls just append.
        if (wasEmpty == false || _IsActive)
          return;
      }

      // If this is not a direct user request, make it a low
      // priority by waiting for 10 seconds

      await Task.Delay(isUserRequest ? 50 : 10000).ConfigureAwait(false);
      _ProcessQueue();
    }

    /// <summary>
    /// _ProcessQueue() - 
    /// </summary>

    async void _ProcessQueue()
    {
      // get contexts that need updating

      List<CacheContext> contexts;
      // The whole pending list is taken at once and _IsActive blocks a second concurrent run.
      using (Locker.Lock())
      {
        if (_IsActive)
          return;
        contexts = _ContextQueue;
        _ContextQueue = null;
        _IsActive = true;
      }

      // finish queue processing

      using (new DisposeAction(() => _AfterQueue()))
      {
        // loop over all the contexts that need updating

        if (contexts == null)
          return;
          
        foreach (CacheContext context in contexts)
        {
          try
          {
            // Errors in one context are swallowed so the remaining contexts still update.
            await _UpdateContext(context).ConfigureAwait(false);
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// _AfterQueue - restart queue
    /// </summary>

    void _AfterQueue()
    {
      bool needsUpdate = false;
      using (Locker.Lock())
      {
        _IsActive = false;
        needsUpdate = _ContextQueue != null;
      }
      if (needsUpdate)
        _ProcessQueue();
    }

    /// <summary>
    /// _UpdateContext() - updates a context with history results from the server
    /// </summary>

    async Task _UpdateContext(CacheContext context)
    {
      if (context == null)
        return;

      // get context key

      CacheKey key;
      JumpType jumpType;
      ResultTerm resultTerm;
      int limit;
      using (Locker.Lock())
      {
        // Skips contexts dropped by Flush while they waited in the queue.
        if (context.IsCleared)
          return;
        _QueuedContextHandles.Remove(context.ContextHandle);
        key = context.Key;
        jumpType = context.JumpType;
        resultTerm = context.ResultTerm;
        // Limit is read under the lock; TimeFilter below is read without it.
        limit = Limit;
      }

      // get history results that pass the criteria
      // loop over status results, map into ELTENOR.Model.HistoryResult

      List<ChartDataHistoryItem> items = new List<ChartDataHistoryItem>();
      try
      {
        var range = TimeFilter?.Value ?? TimeFilterValue.None;

        // A failed load leaves the cached result as it was; the context loads again when it is
        // next queued.
        foreach (ELTENOR.Model.HistoryResult hitem in await (ClientService.Tests.GetAthleteHistoryResultsAsync(key.AthleteId, jumpType, resultTerm, limit, range.Start ?? DateTimeExtensions.RecentValue, range.End, key.TrialLimb, key.JumpParam, key.TestAttributes?.ToList()).ConfigureAwait(false)))
        {
          items.Add(new ChartDataHistoryItem(hitem));
        }
      }
      catch (Exception)
      {
        return;
      }

      // check if context is still valid, it might have changed

      using (Locker.Lock())
      {
        if (context.IsCleared)
          return;
      }

      // compute statistics. note that items can be zero,
      // in that case we've loaded the history and there are no results

      if (items.Count > 0)
      {
        // iterate of Histories, calc(measures, worst, best, avg, count)

        Double avgValue = 0;
        int avgCount = 0;
        int trialCount = 0;
        ChartDataHistoryItem worst = null;
        ChartDataHistoryItem best = null;
        ChartDataHistoryItem lower = null;
        ChartDataHistoryItem upper = null;
        foreach (ChartDataHistoryItem item in items)
        {
          var count = item.HistoryResult.TrialCount;
          if (count > 0)
            trialCount += count;

          var resultCount = item.HistoryResult.ResultCount;
          // Negative counts count as zero, so they neither weight the average nor reduce avgCount.
          if (resultCount < 1)
            resultCount = 0;
          avgCount += resultCount;
          // Average is weighted by result count. Example: values 10 (2 results) and 20 (1 result)
          // give (20+20)/3 = 13.33.
          avgValue += (item.Result.ResultValue * resultCount);

          if (lower == null || item.Lower.ResultValue < lower.Lower.ResultValue)
            lower = item;
          if (upper == null || item.Upper.ResultValue > upper.Upper.ResultValue)
            upper = item;

          if (worst == null || item.Worst.BetterThan(worst.Worst) < 0)
            worst = item;

          if (best == null || item.Best.BetterThan(best.Best) > 0)
            best = item;
        }
        
        // Midpoint of the overall extremes. Example: lowest 8 and highest 24 give 16. It is used
        // as the Middle value and as the average when no item reports results.
        Double range = (upper.Upper.ResultValue + lower.Lower.ResultValue) / 2.0;

        if (avgCount > 0)
          avgValue /= avgCount;
        else
          avgValue = range;

        // middle & average

        EvaluationResult worstResult = new EvaluationResult(resultTerm.Result, resultTerm.ResultLimb, range, 0, null);
        EvaluationResult averageResult = new EvaluationResult(resultTerm.Result, resultTerm.ResultLimb, avgValue, 0, null);

        List<double> histVals = new List<double>();
        foreach (ChartDataHistoryItem item in items)
          histVals.AddRange(item.HistoryResult.Results);
        // The spread uses the weighted average as its mean, taken over every single result value
        // of every item.
        Double stdDevValue = MathHelper.StandardDeviation(avgValue, histVals);

        EvaluationResult stdDevResult = new EvaluationResult(resultTerm.Result, resultTerm.ResultLimb, stdDevValue, 0, null);

        // mark the top and the bottom

        upper.IsGreatest = true;
        lower.IsLeast = true;

        // Quality for each item is scored against the weighted average within the overall low and
        // high bounds.
        Double upperValue = upper.Upper?.ResultValue ?? 0;
        Double lowerValue = lower.Lower?.ResultValue ?? 0;
        bool isPercent = resultTerm.ResultUnit == UnitType.Percent;
        foreach (ChartDataHistoryItem item in items)
        {
          item.ResultQuality = ChartData.Quality(item.Result?.ResultValue, avgValue, lowerValue, upperValue, isPercent) ?? 0;
          item.LowerQuality = ChartData.Quality(item.Lower?.ResultValue, avgValue, lowerValue, upperValue, isPercent);
          item.UpperQuality = ChartData.Quality(item.Upper?.ResultValue, avgValue, lowerValue, upperValue, isPercent);
        }

        // store results

        _UpdateComplete(key, context, jumpType, resultTerm, items, worst.Worst, best.Best, lower.Lower, upper.Upper, worstResult, averageResult, stdDevResult, avgCount, trialCount, histVals);
      }
      else
      {
        // no results, still complete

        _UpdateComplete(key, context, jumpType, resultTerm, null, null, null, null, null, null, null, null, 0, 0, null);
      }
    }

    void _UpdateComplete(CacheKey key, CacheContext context, JumpType jumpType, ResultTerm resultTerm, List<ChartDataHistoryItem> items, EvaluationResult worst, EvaluationResult best, EvaluationResult lower, EvaluationResult upper, EvaluationResult middle, EvaluationResult average, EvaluationResult stddev, int resultCount, int trialCount, List<double> results)
    {
      // update result, gets set to null if context is cleared

      HistoryResult result = new HistoryResult(key);
      // Drops results whose jump type or result no longer match the key.
      if (jumpType == null || jumpType.TypeId != result.Key.JumpTypeId || resultTerm == null || resultTerm.Result != result.Key.Result)
        return;
      result.HistoryResults = results;
      result.HistoryItems = items;
      result.HistoryResultCount = resultCount;
      result.HistoryTrialCount = trialCount;
      result.Worst = worst;
      result.Best = best;
      result.Lower = lower;
      result.Upper = upper;
      result.Middle = middle;
      result.Average = average;
      result.StdDev = stddev;

      if (average != null && stddev != null)
      {
        result.LowerStdDev = new EvaluationResult(average.Result, average.ResultLimb, average.ResultValue - stddev.ResultValue, 0, null);
        result.UpperStdDev = new EvaluationResult(average.Result, average.ResultLimb, average.ResultValue + stddev.ResultValue, 0, null);

        if (result.IsStdDev)
        {
          result.LowerStdDevQuality = ChartData.Quality(result.LowerStdDev, average, lower, upper);
          result.UpperStdDevQuality = ChartData.Quality(result.UpperStdDev, average, lower, upper);
        }
      }

      result.IsComplete = true;

      // request may be stale, return if context changed

      HistoryResult copyResult = result.DeepCopy();
      HistoryUpdatedEventArgs args = null;
      using (Locker.Lock())
      {
        if (context.IsCleared)
          return;

        context.Result = result;

        // The result is still cached for reuse even when no handle is left to notify.
        if (context.IsMonitored == false) // may have become unused after request
          return;

        // Handles is passed while still under the lock; handlers run later on the dispatcher.
        args = new HistoryUpdatedEventArgs(context.Handles, copyResult);
      }

      Dispatcher.BeginInvoke(new Action(() =>
      {
        Updated?.Invoke(this, args);
      }));

    }

    #region IDisposable Support

    bool disposedValue = false;

    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          ClientService.AthleteTestsLoaded -= ClientService_AthleteTestsLoaded;
          ClientService.Flush -= ClientService_Flush;
          // Flush also raises FlushEvent to subscribers while disposing.
          Flush();
        }
        disposedValue = true;
      }
    }

    public void Dispose()
    {
      Dispose(true);
    }

    #endregion

  }
}
