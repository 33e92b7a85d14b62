/*
 * Runs one import at a time and exposes its progress, prompts and results as bindable properties.
 * PerformUpload snapshots Location, marks the run active and passes itself twice, along with
 * Options, to the client service. The service then calls back through SetDirectState,
 * SetDirectInfo, GetTeamSelectionAsync and the manual-filter and result delegates in Options, each
 * of which queues its work onto the Dispatcher captured at construction. The user answers pending
 * prompts through PerformSelectTeam and PerformSelect, which complete the tasks the import is
 * waiting on. Ending the run, cancelling or unlinking rejects open prompts and resets context and
 * source state.
 */
using LorreTra.ClientModel;
using ELTENOR.Core;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ELTENOR.Client
{
  public class ClientImportService : BaseService, IClientImportService, IClientDirectState, IClientSelectTeam
  {
    /// <summary>
    /// Taken from the constructing thread, so the object must be built on the thread that owns the
    /// bound UI; every callback from the import is queued here before it touches a property.
    /// </summary>
    private Dispatcher Dispatcher;

    private bool _IsSelectChildren = true;

    public ClientImportService(IClientService clientService, ICsvRecordingService csvService)
    {
      // Any later call that queues work onto this Dispatcher depends on this capture.
      Dispatcher = Dispatcher.CurrentDispatcher;

      ClientService = clientService ?? throw new ArgumentNullException(nameof(clientService));
      CsvService = csvService ?? throw new ArgumentNullException(nameof(csvService));

      // Default source; each upload works from a DeepCopy of it rather than from this instance.
      Location = new ClientLocation()
      {
        Type = ClientLocationType.MelvoZoDatabase,
        IsCsvRecordings = true,
        IsGeneratedRecordings = false
      };
      Options = new ClientImportOptions();
      // These delegates are how the running import asks for a manual selection and hands back its
      // results.
      Options.ManualFilterTaskDelegate = _ManualFilterTaskDelegate;
      Options.ResultDelegate = _ResultDelegate;

      // Separate bars for the main import sequence and the CSV sequence created in PerformUpload.
      _Progress = new ClientProgressBar(ClientProgressType.User);
      _CsvProgress = new ClientProgressBar(ClientProgressType.User);
    }

    protected void DispatcherBeginInvoke(Action action)
    {
      Dispatcher.BeginInvoke(action);
    }

    private static TraceSource Trace => ClientTrace.Source;

    #region IClientImportService

    public async Task<ClientResult> PerformUpload()
    {
      try
      {
        // A second call during a run returns an error result instead of throwing or starting
        // another import.
        if (IsRunning)
        {
          return new ClientResult(new ClientException("Previous import is active"));
        }

        var clientService = ClientService as ClientService;
        using (var context = new ClientContext(clientService, "Import"))
        {
          using (var sequence = new ClientSequence(clientService, _Progress, ClientProgressType.User, "Import"))
          {
            using (var csvSequence = new ClientSequence(clientService, _CsvProgress, ClientProgressType.User, "CSV"))
            {
              // SourceLocation is set before IsRunning turns true; GetTeamSelectionAsync and
              // PerformSelectTeam later read teams from it.
              SourceLocation = Location.DeepCopy();
              SourceState = ClientStateEnum.Initial;
              IsRunning = true;
              // Assigning Context subscribes to its Cancelled event, so a cancel raised from any
              // source rejects pending prompts.
              Context = context;
              Sequence = sequence;

              // The service gets its own copy, so team data copied into SourceLocation during the
              // run does not reach the location being imported.
              var importTask = clientService.ImportFromLocation(SourceLocation.DeepCopy(), this, context, sequence, Options, this, CsvService, csvSequence);

              (await importTask).ThrowIfError();

              // The false transition in the setter does the cleanup: it rejects selections, drops
              // Context and Sequence and clears the source.
              IsRunning = false;

              return ClientResult.Ok;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Reached on any failure, including an error result rethrown by ThrowIfError; by then the
        // using blocks have already disposed context and sequences.
        IsRunning = false;
        return new ClientResult(ex);
      }
    }

    public async Task<ClientResult> CancelUpload()
    {
      try
      {
        // Cancelling when nothing runs counts as success, not as an error.
        if (!IsRunning || Context == null)
        {
          return new ClientResult(ClientResultType.Ok, "Already complete");
        }
        if (IsCancelling)
        {
          return new ClientResult(new ClientException("Previous cancel is active"));
        }
        IsCancelling = true;

        // Rejecting the selection right after the cancel starts any waiting selection task, so the
        // import awaiting it can resume and see the cancel.
        Context.Cancel("Import cancelled");
        PerformSelect(false);

        await Task.Delay(200); // Give a chance to get to selection before closing tx's

        return ClientResult.Ok;
      }
      catch (Exception ex)
      {
        IsCancelling = false;
        return new ClientResult(ex);
      }
    }


    /// <summary>
    /// Raised by the context itself; the rejection is queued onto the Dispatcher because the event
    /// may fire on another thread.
    /// </summary>
    private void Context_Cancelled(object sender, EventArgs e)
    {
      Dispatcher.BeginInvoke(new Action(() => { PerformSelect(false); }));
    }

    #endregion

    #region IClientState (Additional)

    public bool IsAdvancedMode
    {
      // Engineer mode implies advanced mode whatever the stored flag holds.
      get => _IsAdvancedMode || IsEngineerMode;
      set => SetProperty(ref _IsAdvancedMode, value);
    }
    private bool _IsAdvancedMode;

    public bool IsEngineerMode
    {
      get => _IsEngineerMode;
      set
      {
        // Returns early when the helper returns false, so the advanced flag is touched only on a
        // real change.
        if (!SetPropertyWithTestedDependants(ref _IsEngineerMode, value, nameof(IsAdvancedMode), nameof(IsEngineerMode)))
        {
          return;
        }
        // Leaving engineer mode also clears the stored advanced flag, so advanced mode does not
        // stay on by itself.
        if (!IsEngineerMode)
        {
          IsAdvancedMode = false;
        }
      }
    }
    private bool _IsEngineerMode;

    public bool IsRunning
    {
      get => _IsRunning;
      private set
      {
        // Only the change from true to false runs the cleanup below.
        if (!SetProperty(ref _IsRunning, value)) { return; }
        if (IsRunning) { return; }

        IsCancelling = false;
        // Runs before Context is cleared so the waiting selection task is started while the run's
        // context still exists.
        PerformSelect(false);
        Context = null;
        Sequence = null;

        SourceLocation = null;
        SourceState = ClientStateEnum.None;
      }
    }
    private bool _IsRunning;

    public bool IsCancelling
    {
      get => _IsCancelling;
      private set => SetProperty(ref _IsCancelling, value);
    }
    private bool _IsCancelling;

    public bool IsSelectingTeam => SelectTeamTask != null;

    public bool IsSelecting => SelectTask != null;

    public bool IsResult => Result != null;

    #endregion

    #region IClientImport

    public IClientService ClientService { get; }

    public ELTENOR.Core.ICsvRecordingService CsvService { get; }

    public ClientLocation Location { get; }

    public ClientImportOptions Options { get; }

    #endregion

    #region Source

    public ClientLocation SourceLocation
    {
      get => _SourceLocation;
      private set => SetPropertyOnReferenceChange(ref _SourceLocation, value);
    }
    private ClientLocation _SourceLocation;

    public ClientStateEnum SourceState
    {
      get => _SourceState;
      // Once unlinked, any state written here is stored as Disposed.
      private set => SetProperty(ref _SourceState, IsUnlinked ? ClientStateEnum.Disposed : value);
    }
    private ClientStateEnum _SourceState;

    /// <summary>
    /// Called by the import, possibly off the UI thread; the value is applied later on the
    /// Dispatcher.
    /// </summary>
    public void SetDirectState(ClientStateEnum clientState)
    {
      if (ClientTrace.IsTraceState)
      {
        Trace.TraceVerbose("ClientImportService: SetDirectState (" + clientState.ToValueString() + ")");
      }
      DispatcherBeginInvoke(() => SourceState = clientState);
    }

    public string SourceInfo
    {
      get => _SourceInfo;
      private set => SetProperty(ref _SourceInfo, IsUnlinked ? "" : value);
    }
    private string _SourceInfo;

    public void SetDirectInfo(string directInfo)
    {

      if (ClientTrace.IsTraceState)
      {
        Trace.TraceVerbose("ClientImportService: SetDirectInfo (" + directInfo + ")");
      }
      // Blank or whitespace info is shown as "No Cache".
      if (directInfo.IsEmptyOrWhiteSpace())
      {
        directInfo = "No Cache";
      }
      DispatcherBeginInvoke(() => SourceInfo = directInfo);
    }

    public IProgressBarState Progress => _Progress;

    public IProgressBarState CsvProgress => _CsvProgress;

    #endregion

    #region Select

    public SelectableItemCollection<ClientImportSelect> SelectItems
    {
      get => _SelectItems;
      private set
      {
        var prev = _SelectItems;
        // The subscription below moves from the old collection to the new one, so only the current
        // list forwards item changes.
        if (!SetPropertyWithDependants(ref _SelectItems, value, nameof(SelectInfo), nameof(SelectItems)))
        {
          return;
        }
        if (prev != null)
        {
          prev.ItemPropertyChanged -= SelectItems_ItemPropertyChanged;
        }
        if (SelectItems != null)
        {
          SelectItems.ItemPropertyChanged += SelectItems_ItemPropertyChanged;
        }
      }
    }
    private SelectableItemCollection<ClientImportSelect> _SelectItems;

    public event System.ComponentModel.PropertyChangedEventHandler SelectItemPropertyChanged;

    /// <summary>
    /// An item change can alter the selected count, so SelectInfo is refreshed along with the
    /// forwarded event.
    /// </summary>
    private void SelectItems_ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      SelectItemPropertyChanged?.Invoke(sender, e);
      OnPropertyChanged(nameof(SelectInfo));
    }

    public string SelectInfo
    {
      get
      {
        if (SelectItems == null)
        {
          return "";
        }
        // Counts selected items by entity type, using the plural label when a type's count is not
        // 1.
        var typeCountString = SelectItems.Where(item => item.IsSelected).Select(item => item.ItemData.Entity).TypeCountString(null, (t, c) => t.ToValueString(c == 1 ? "" : "Plural"), ", ", "No selection", true);

        // With nothing selected the type text is returned without a count prefix.
        if (SelectItems.SelectedCount < 1)
        {
          return typeCountString;
        }
        return SelectItems.SelectedCount + " selected, " + typeCountString;
      }
    }

    public bool IsSelectChildren
    {
      get => _IsSelectChildren;
      set => SetProperty(ref _IsSelectChildren, value);
    }

    public bool IsSelection
    {
      get => _IsSelection;
      set => SetProperty(ref _IsSelection, value);
    }
    private bool _IsSelection;

    public bool IsSelected
    {
      get => _IsSelected;
      set => SetProperty(ref _IsSelected, value);
    }
    private bool _IsSelected;

    public ClientImportFilterEntity FilterEntity
    {
      get => _FilterEntity;
      set => SetProperty(ref _FilterEntity, value);
    }
    private ClientImportFilterEntity _FilterEntity;

    public ClientImportFilterSelected FilterSelected
    {
      get => _FilterSelected;
      set => SetProperty(ref _FilterSelected, value);
    }
    private ClientImportFilterSelected _FilterSelected;

    #endregion

    #region Result

    public ClientTransferResult Result 
    {
      get => _Result; 
      private set => SetPropertyWithDependants(ref _Result, value, nameof(IsResult) + "," + nameof(ResultInfo));
    }
    private ClientTransferResult _Result;

    public string ResultInfo
    {
      // Shows "No Results" until a result is set or after ClearResult.
      get => Result?.FullResultInfo ?? "No Results";
    }

    public ClientImportFilterResultType FilterResultType
    {
      get => _FilterResultType;
      set => SetProperty(ref _FilterResultType, value);
    }
    private ClientImportFilterResultType _FilterResultType;

    #endregion

    #region Internal and properties

    private ClientContext Context
    {
      get => _Context;
      // Moves the Cancelled subscription to the new context; assigning null only unsubscribes.
      set
      {
        if (Context != null)
        {
          Context.Cancelled -= Context_Cancelled;
        }
        _Context = value;
        if (Context != null)
        {
          Context.Cancelled += Context_Cancelled;
        }
      }
    }
    private ClientContext _Context;

    private ClientSequence Sequence { get; set; }

    private System.Threading.Tasks.TaskCompletionSource<ClientTeam> SelectTeamTask
    {
      get => _SelectTeamTask;
      set => SetPropertyWithDependants(ref _SelectTeamTask, value, nameof(IsSelectingTeam));
    }
    private System.Threading.Tasks.TaskCompletionSource<ClientTeam> _SelectTeamTask;

    private System.Threading.Tasks.Task<ClientTransferInput> SelectTask
    {
      get => _SelectTask;
      set
      {
        // The previous task was created unstarted by _ManualFilterTaskDelegate, so replacing it
        // starts it and lets the awaiting import receive _ManualFilterResult.
        if (SelectTask != null)
        {
          SelectTask.Start();
        }
        SetPropertyWithDependants(ref _SelectTask, value, nameof(IsSelecting));
      }
    }
    private System.Threading.Tasks.Task<ClientTransferInput> _SelectTask;

    private ClientProgressBar _Progress;
    private ClientProgressBar _CsvProgress;

    #endregion

    /// <summary>
    /// Completes the pending team request: with SourceLocation.Team when accepted and the team has
    /// a non-empty Id, otherwise cancelled. Returns false when nothing is pending.
    /// </summary>
    public bool PerformSelectTeam(bool accept)
    {
      var selectTeamTask = SelectTeamTask;

      if (selectTeamTask == null)
      {
        return false;
      }

      // Cleared before completing the task, so a nested call finds nothing pending and returns
      // false.
      SelectTeamTask = null;

      var team = SourceLocation?.Team;
      if (accept && team != null && team.Id != Guid.Empty)
      {
        selectTeamTask.SetResult(team);
      }
      else
      {
        selectTeamTask.SetCanceled();
      }
      return true;
    }

    /// <summary>
    /// Ends any pending selection and returns whether one was pending. Example: accept true with 3
    /// items, 2 selected, sets IsSelection and IsSelected, keeps the collection, and the started
    /// task returns those 2 actions; with accept false the task returns an empty input.
    /// </summary>
    public bool PerformSelect(bool accept)
    {
      // An open team prompt is always rejected first.
      PerformSelectTeam(false);

      var isSelecting = IsSelecting;
      var selectItems = SelectItems;

      SelectItems = null;

      var isSelect = accept && isSelecting && selectItems != null;
      IsSelection = isSelect && selectItems.Count > 0;
      IsSelected = isSelect && selectItems.SelectedCount > 0;
      // Must be stored before SelectTask is cleared, because clearing starts the task that reads
      // this field.
      _SelectItemsResult = isSelect ? selectItems : null;
      SelectTask = null;

      return isSelecting;
    }

    public void ClearResult()
    {
      Result = null;
    }

    private SelectableItemCollection<ClientImportSelect> _SelectItemsResult;

    /// <summary>
    /// Cancels the run, rejects open prompts, resets run state and marks the source as disposed.
    /// </summary>
    protected override void Unlink()
    {
      Context?.Cancel("Deleted importer");
      PerformSelect(false);
      IsRunning = false;
      SourceState = ClientStateEnum.Disposed;
    }

    /// <summary>
    /// Builds one selectable item per action, preselected when IsSelectAll is set, and returns an
    /// unstarted task; the import stays blocked on it until PerformSelect starts it.
    /// </summary>
    private Task<ClientTransferInput> _ManualFilterTaskDelegate(ClientTransferInput tx, ClientImportOptions options)
    {
      var sourceType = tx.SourceType;
      var isSelected = options.IsSelectAll;

      var items = new SelectableItemCollection<ClientImportSelect>();

      foreach (var action in tx.Actions)
      {
        items.Add(new ClientImportSelect(action, isSelected));
      }

      var selectTask = new Task<ClientTransferInput>(() => _ManualFilterResult(sourceType));

      Dispatcher.BeginInvoke(new Action(() =>
      {
        // Any earlier selection is rejected first so its task completes before this one is
        // installed.
        PerformSelect(false);

        SelectItems = items;
        SelectTask = selectTask;

        if (SelectItems.Count < 1)
        {
          PerformSelect(false); // Automatically move on when no items
        }
        
      }));

      return selectTask;
    }

    /// <summary>
    /// Runs once the task starts and consumes the stored collection once, returning only the
    /// selected actions with errors included and retry enabled.
    /// </summary>
    private ClientTransferInput _ManualFilterResult(EntitySourceType sourceType)
    {
      var result = new ClientTransferInput(sourceType)
      {
        IsIncludeErrors = true,
        IsRetryEnabled = true,
      };

      var selectItems = _SelectItemsResult;
      _SelectItemsResult = null;

      if (selectItems != null)
      {
        foreach (var item in selectItems)
        {
          if (item.IsSelected)
          {
            result.Add(item.ItemData);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Returns a task that stays pending until PerformSelectTeam completes it; on the Dispatcher
    /// any earlier team request is rejected and the offered teams are copied into SourceLocation.
    /// </summary>
    public Task<ClientTeam> GetTeamSelectionAsync(ClientLocation location, ClientTeamSelect teamSelect, ICancel cancel)
    {
      var selectTeamTask = new System.Threading.Tasks.TaskCompletionSource<ClientTeam>();

      location = location.DeepCopy();
      Dispatcher.BeginInvoke(new Action(() =>
      {
        PerformSelectTeam(false);

        location.DeepCopyTeamsTo(SourceLocation);
        SelectTeamTask = selectTeamTask;
      }));

      return selectTeamTask.Task;
    }

    private void _ResultDelegate(ClientTransferResult result)
    {
      // Null or empty results are ignored, so the previous Result stays visible.
      if (result == null || result.Count == 0)
      {
        return;
      }

      Dispatcher.BeginInvoke(new Action(() =>
      {
        Result = result;
      }));
    }
  }
}
