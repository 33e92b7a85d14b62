/*
 * Drives the multi-context main view, where each Context in the app state gets a ContextViewModel
 * and athletes are put into contexts by selection or by drag and drop. It mirrors
 * AppState.Contexts into Contexts by position, mirrors the service's visible contexts into
 * VisibleContexts, and keeps the selection as an index stored in AppStateService. The commands are
 * thin wrappers that send CanExecute and Execute back to CanExecuteCommand and ExecuteCommand by
 * enum value. Events from the app state, services and config feed into UpdateCommand and
 * property-change notifications, and Unlink removes every handler the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFLibrary;

namespace JumpDemoPlus.ViewModel
{

/// <summary>
/// Carries only a command kind and hands everything to the owning view model, so every rule lives
/// in the two switches there.
/// </summary>
class MultiContextViewModelCommand : BaseCommand
{
  private MultiContextViewModel _vm;
  private MultiContextCommandEnum _type;

  public MultiContextViewModelCommand(MultiContextViewModel vm, MultiContextCommandEnum type)
  {
    _vm = vm;
    _type = type;
  }

  /// <summary>
  /// CanExecuteChanged is forwarded to the view model's UpdateCommandSuggested event, so one
  /// UpdateCommand call requeries every command of this view.
  /// </summary>
  public override event EventHandler CanExecuteChanged { add { _vm.UpdateCommandSuggested += value; } remove { _vm.UpdateCommandSuggested -= value; } }


  public override bool CanExecute(object parameter)
  {
    // The base check runs first; the view model is asked only if that passes.
    if (!base.CanExecute(parameter))
      return false;
    return _vm.CanExecuteCommand(_type, parameter);
  }

  public override void Execute(object parameter)
  {
    _vm.ExecuteCommand(_type, parameter);
  }

  public override string ToString()
  {
    return _type.ToString();
  }
}

/// <summary>
/// Selects between the single-panel and the multi-panel layout; it holds only the flag and the
/// parent, so Unlink has nothing to release.
/// </summary>
public class MultiContextPanelViewModel : BaseViewModel
{
  public bool IsSinglePanel { get; }
  public MultiContextViewModel MultiContextViewModel { get; }

  public MultiContextPanelViewModel(bool isSinglePanel, MultiContextViewModel parentViewModel)
  {
    IsSinglePanel = isSinglePanel;
    MultiContextViewModel = parentViewModel;
  }

  protected override void Unlink()
  {
  }
}

public class MultiContextSinglePanelViewModel : MultiContextPanelViewModel
{
  public MultiContextSinglePanelViewModel(MultiContextViewModel parentViewModel)
    : base(true, parentViewModel)
  {
  }
}

public class MultiContextMultiPanelViewModel : MultiContextPanelViewModel
{
  public MultiContextMultiPanelViewModel(MultiContextViewModel parentViewModel)
    : base(false, parentViewModel)
  {
  }
}

public class MultiContextViewModel : MainViewModel
{
  #region Properties

  public override MainViewTypeEnum ViewType { get { return MainViewTypeEnum.MultiContext; } }

  /// <summary>
  /// Holds one view model per AppState context in the same order, so a context's Index is also its
  /// position here; GetContextViewModel and the selection index rely on this.
  /// </summary>
  public ObservableCollection<ContextViewModel> Contexts { get; } = new ObservableCollection<ContextViewModel>();
  /// <summary>
  /// Subset of Contexts in the order given by AppStateService.VisibleContexts; its items are the
  /// same instances as in Contexts and are disposed only through Contexts.
  /// </summary>
  public ObservableCollection<ContextViewModel> VisibleContexts { get; } = new ObservableCollection<ContextViewModel>();

  public ICommand AthleteSelectedCommand { get; }
  public ICommand DeselectAthleteCommand { get; }
  public ICommand RemoveContextCommand { get; }
  public ICommand ViewLiveCommand { get; }
  public ICommand ViewSaveCommand { get; }
  public ICommand ViewToggleCommand { get; }
  public ICommand ContextExportCommand { get; }
  public ICommand ShowAthleteSelectCommand { get; }
  public ICommand HideAthleteSelectCommand { get; }
  public ICommand ContextDropCommand { get; }
  public ICommand ContextDropAddCommand { get; }
  public ICommand ContextDropDelCommand { get; }

  public SelectAthleteControlViewModel AthleteSelection { get; }

  public event EventHandler UpdateCommandSuggested;
  /// <summary>
  /// Guards against re-entry: CommandService.UpdateCommandSuggested is routed back into
  /// UpdateCommand, so a suggestion raised during an update would otherwise recurse.
  /// </summary>
  private bool _UpdateCommandActive;

  private void UpdateCommand()
  {
    if (_UpdateCommandActive)
      return;
    _UpdateCommandActive = true;
    // The action given to DisposeAction resets the flag, and the using block ties that to leaving
    // the block.
    using (new ELTENOR.Library.DisposeAction(() => { _UpdateCommandActive = false; }))
    {
      CommandService?.UpdateCommand();
      UpdateCommandSuggested?.Invoke(this, EventArgs.Empty);
    }
  }

  public bool IsAddPanel
  {
    get
    {
      // A new panel is possible only in Shared mode, with a selected athlete who has no context
      // yet, and while GetAthleteContext returns no context for a null athlete either.
      return AppState.Mode == ModeTypeEnum.Shared
        && AthleteSelectService.SelectedAthlete != null
        && AppState.GetAthleteContext(AthleteSelectService.SelectedAthlete) == null
        && AppState.GetAthleteContext(null) == null;
    }
  }

  public bool IsPanelSelectShown { get { return AppState.Mode.IsDynamicContext() && AppState.ContextCount > 0; } }

  public string Title
  {
    get
    {
      if (AppState.Mode != ModeTypeEnum.Joined)
      {
        var athlete = SelectedContext?.Context.Athlete;
        // No selected athlete gives an empty suffix, a blank name gives " - <NO NAME>", and any
        // other name gives " - " plus the name. With 3 contexts and an athlete named X, the title
        // is "3 ", the plural athlete label and " - X".
        var name = athlete == null ? "" : athlete.Name.IsEmptyOrWhiteSpace() ? " - <NO NAME>" : " - " + athlete.Name;
        if (Contexts.Count > 1)
          return string.Format("{0} {1}{2}", Contexts.Count, ModelResources.PluralEntityType.Athlete.Capital, name);
        if (!name.IsEmptyOrWhiteSpace())
          return ModelResources.EntityType.Athlete.Capital + name;
        return "Shared Platform";
      }
      else
      {
        // Joined mode ignores athletes: 1 context gives "1 Platform", 2 give "2 Platforms".
        return string.Format("{0} Platform{1}", Contexts.Count, Contexts.Count == 1 ? "" : "s");
      }
    }
  }

  public bool IsViewSave { get { return NavigateService.MultiContextView == ContextViewTypeEnum.Save; } }

  public ContextViewModel SelectedContext
  {
    get
    {
      // The selection is stored as an index, not a reference. Any index outside Contexts reads as
      // no selection, including -1 and an index left stale by a removal.
      int index = AppStateService.SelectedContextIndex;
      if (index < 0 || index >= Contexts.Count)
        return null;
      else
        return Contexts[index];
    }
    set
    {
      if (IsUnlinked)
        return;
      // Null stores -1; any other value stores the context's own Index, which matches its position
      // in Contexts.
      AppStateService.SelectedContextIndex = value == null ? -1 : value.Context.Index;
    }
  }

  public ContextViewModel SelectedVisibleContext
  {
    get
    {
      var vm = SelectedContext;
      if (vm == null)
        return null;
      // A selected context that is hidden reads as null, so a list bound to visible contexts shows
      // no selection while the real selection stays.
      if (!VisibleContexts.Contains(vm))
        return null;
      return vm;
    }
    set
    {
      // Null is ignored, so when a visible list loses its selection, for example because the item
      // was hidden, the selection kept in AppStateService is not cleared.
      if (value == null)
        return;
      else
        SelectedContext = value;
    }
  }

  private MultiContextPanelViewModel _PanelViewModel;
  public MultiContextPanelViewModel PanelViewModel
  {
    get { return _PanelViewModel; }
    private set
    {
      SetProperty(ref _PanelViewModel, value);
    }
  }

  #endregion
  //============================================================================
  #region Construction

  public MultiContextViewModel()
  {
    AthleteSelectedCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.AthleteSelected);
    DeselectAthleteCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.DeselectAthlete);
    RemoveContextCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.RemoveContext);
    ViewLiveCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.ViewLive);
    ViewSaveCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.ViewSave);
    ViewToggleCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.ViewToggle);
    ContextDropCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.ContextDrop);
    ContextDropAddCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.ContextDropAdd);
    ContextDropDelCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.ContextDropDel);
    ContextExportCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.Export);
    ShowAthleteSelectCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.ShowAthleteSelect);
    HideAthleteSelectCommand = new MultiContextViewModelCommand(this, MultiContextCommandEnum.HideAthleteSelect);

    // The selection control shares AthleteSelectedCommand, so picking an athlete there runs the
    // AthleteSelected branch of ExecuteCommand.
    AthleteSelection = new SelectAthleteControlViewModel(AthleteSelectService, ClientService, AppStateService, AthleteSelectedCommand, CommandService.ActionClientLoginCommand, CommandService.ActionClientLogCommand);

    // Each subscription here has a matching removal in Unlink; keep both lists in step.
    AppState.PropertyChanged += AppState_PropertyChanged;
    AppState.Contexts.CollectionChanged += Contexts_CollectionChanged;
    AppState.Contexts.ItemPropertyChanged += Contexts_ItemPropertyChanged;
    AppStateService.PropertyChanged += AppStateService_PropertyChanged;
    AthleteSelectService.PropertyChanged += AthleteSelectService_PropertyChanged;
    CommandService.UpdateCommandSuggested += CommandService_UpdateCommandSuggested;

    NavigateService.MultiContextViewChanged += NavigateService_MultiContextViewChanged;
    Config.PropertyChanged += Config_PropertyChanged;

    // Contexts is filled first because visible contexts and the selection are both resolved by
    // index into it.
    UpdateContexts();
    UpdateVisibleContexts();
    UpdatePanelViewModel();
  }

  #endregion
  //============================================================================
  #region Unlink

  protected override void Unlink()
  {
    // The panel is cleared before the context view models are disposed. VisibleContexts is cleared
    // without disposing because its items belong to Contexts.
    ClearPanelViewModel();
    VisibleContexts.Clear();
    foreach (var context in Contexts)
      context.Dispose();
    Contexts.Clear();

    Config.PropertyChanged -= Config_PropertyChanged;
    NavigateService.MultiContextViewChanged -= NavigateService_MultiContextViewChanged;

    CommandService.UpdateCommandSuggested -= CommandService_UpdateCommandSuggested;
    AthleteSelectService.PropertyChanged -= AthleteSelectService_PropertyChanged;
    AppStateService.PropertyChanged -= AppStateService_PropertyChanged;
    AppState.Contexts.ItemPropertyChanged -= Contexts_ItemPropertyChanged;
    AppState.Contexts.CollectionChanged -= Contexts_CollectionChanged;
    AppState.PropertyChanged -= AppState_PropertyChanged;

    AthleteSelection.Dispose();
  }

  private void UpdateContexts()
  {
    // Trims from the end and appends at the end, so view models are matched to contexts only by
    // position, and existing ones are kept. For example, going from 4 to 2 contexts disposes the
    // view models at 3 and then 2.
    int count = AppState.ContextCount;
    while (Contexts.Count > count)
    {
      var index = Contexts.Count - 1;
      var removedVM = Contexts[index];
      Contexts.RemoveAt(index);
      removedVM?.Dispose();
    }
    var view = NavigateService.MultiContextView;
    // New view models start with the current view kind, which
    // NavigateService_MultiContextViewChanged keeps in step later.
    for (int i = Contexts.Count; i < count; ++i)
      Contexts.Add(new ContextViewModel(AppState.Contexts[i], view, "Multi", true));

    // An empty or out-of-range selection falls back to the first context. Otherwise this only
    // notifies, since the view model at the stored index may have changed.
    if (SelectedContext == null)
      SelectedContext = GetContextViewModel(AppState.FirstContext);
    else
      OnPropertiesChanged("SelectedContext,SelectedVisibleContext");
    UpdateCommand();
  }

  /// <summary>
  /// Mirrors the removal of count items starting at index, working back from the last removed
  /// position so the lower indexes stay valid. For example, index 1 and count 2 remove Contexts[2]
  /// and then Contexts[1]. If the selected item is among them, its index is kept, and the selection
  /// moves to the context now at that index, else the one before it, else the first.
  /// </summary>
  private void RemoveContext(int index, int count)
  {
    var selectedIndex = -1;
    index = index + count - 1;
    for (; count > 0; --count)
    {
      if (index == AppStateService.SelectedContextIndex)
      {
        selectedIndex = index;
        SelectedContext = null;
      }
      var removedVM = Contexts[index];
      Contexts.RemoveAt(index);
      removedVM?.Dispose();
      --index;
    }

    if (SelectedContext == null)
      SelectedContext = GetContextViewModel(AppState.GetContext(selectedIndex) ?? AppState.GetContext(selectedIndex - 1) ?? AppState.FirstContext);
    UpdateCommand();
  }

  private void UpdateVisibleContexts()
  {
    // Nothing is done when the same contexts are already listed in the same order, so the bound
    // list is not rebuilt for nothing.
    if (AppStateService.VisibleContexts.SequenceEqual(VisibleContexts.Select(vm => vm.Context)))
      return;
    if (VisibleContexts.Count != 0)
    {
      VisibleContexts.Clear();
    }
    foreach (var context in AppStateService.VisibleContexts)
    {
      var vm = GetContextViewModel(context);
      // A context with no view model at its index is left out.
      if (vm != null)
        VisibleContexts.Add(vm);
    }
    OnPropertyChanged("SelectedVisibleContext");
  }

  private ContextViewModel GetContextViewModel(Context context)
  {
    // Looks up by Context.Index, so it depends on Contexts matching AppState.Contexts position for
    // position. A null context or an out-of-range index gives null.
    if (context == null)
      return null;
    int index = context.Index;
    if (index >= 0 && index < Contexts.Count)
      return Contexts[index];
    return null;
  }

  private void UpdateAddPanel()
  {
    OnPropertyChanged("IsAddPanel");
  }

  private void UpdateIsPanelSelectShown()
  {
    OnPropertyChanged("IsPanelSelectShown");
  }

  private void UpdateTitle()
  {
    OnPropertyChanged("Title");
  }

  private void UpdatePanelViewModel()
  {
    // A panel is rebuilt only when the single or multi choice changes, and the old one is disposed
    // first.
    bool isSingle = AppStateService.IsSinglePanelShown;
    if (PanelViewModel != null && PanelViewModel.IsSinglePanel == isSingle)
      return;
    ClearPanelViewModel();
    if (isSingle)
      PanelViewModel = new MultiContextSinglePanelViewModel(this);
    else
      PanelViewModel = new MultiContextMultiPanelViewModel(this);
  }

  private void ClearPanelViewModel()
  {
    var vm = PanelViewModel;
    if (vm == null)
      return;
    PanelViewModel = null; // Unbind first
    vm.Dispose();
  }

  #endregion
  //============================================================================
  #region Event Handlers

  private void AppState_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    // Mode, State and ContextCount feed IsAddPanel, IsPanelSelectShown, Title and whether commands
    // are enabled.
    if (e.PropertyName == nameof(AppState.Mode) || e.PropertyName == nameof(AppState.State) || e.PropertyName == nameof(AppState.ContextCount))
    {
      UpdateAddPanel();
      UpdateIsPanelSelectShown();
      UpdateTitle();
      UpdateCommand();
    }
  }

  private void Contexts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
  {
    // Removals are mapped exactly so the remaining view models keep their state. Every other
    // action falls back to the position-based resync in UpdateContexts. A removal without OldItems
    // counts as zero and removes nothing.
    if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
      RemoveContext(e.OldStartingIndex, e.OldItems?.Count ?? 0);
    else
      UpdateContexts();
    // This runs after Contexts is updated, because visible contexts are resolved through it.
    UpdateVisibleContexts();
    UpdateAddPanel();
    UpdateIsPanelSelectShown();
    UpdateTitle();
  }

  private void Contexts_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    // Only a change of athlete affects the add-panel rule, the title and the commands.
    if (e.PropertyName == nameof(Model.Context.Athlete))
    {
      UpdateAddPanel();
      UpdateTitle();
      UpdateCommand();
    }
  }

  private void AppStateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == nameof(IAppStateService.SelectedContextIndex))
    {
      // Both selection properties come from the stored index, so both are raised.
      OnPropertiesChanged("SelectedContext,SelectedVisibleContext");
      UpdateTitle();
      UpdateCommand();
    }
    else if (e.PropertyName == nameof(IAppStateService.IsAthleteSelectShowOverride) ||
             e.PropertyName == nameof(IAppStateService.IsAthleteSelectShown))
    {
      UpdateCommand();
    }
    else if (e.PropertyName == nameof(IAppStateService.IsSinglePanelShown))
    {
      UpdatePanelViewModel();
      UpdateCommand();
    }
    else if (e.PropertyName == nameof(IAppStateService.VisibleContexts))
    {
      UpdateVisibleContexts();
    }
  }

  private void NavigateService_MultiContextViewChanged(object sender, ContextViewChangedEventArgs e)
  {
    // The view kind lives in NavigateService and is copied to every context view model; ViewLive
    // and ViewSave test Contexts[0].View, so the copies must stay in step.
    var view = NavigateService.MultiContextView;
    foreach (var context in Contexts)
      context.View = view;
    UpdateCommand();
    OnPropertyChanged("IsViewSave");
  }

  private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == nameof(Config.AthleteSelectShow))
    {
      UpdateCommand();
    }
  }

  private void AthleteSelectService_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == nameof(IAthleteSelectService.SelectedAthlete))
    {
      UpdateAddPanel();
      UpdateCommand();
    }
  }

  private void CommandService_UpdateCommandSuggested(object sender, EventArgs e)
  {
    UpdateCommand();
  }

  #endregion
  //============================================================================
  #region Commands

  public bool CanExecuteCommand(MultiContextCommandEnum type, object parameter)
  {
    // Every command is off while another main view is active; ExecuteCommand has the same guard.
    if (NavigateService.MainView != MainViewTypeEnum.MultiContext)
      return false;
    switch (type)
    {
      case MultiContextCommandEnum.AthleteSelected:
        {
          var athlete = AthleteSelectService.SelectedAthlete;
          if (athlete == null)
            return false;
          // In Joined mode the athlete goes into the selected context, so there must be one,
          // holding a different athlete.
          if (AppState.Mode == ModeTypeEnum.Joined)
            return SelectedContext != null && SelectedContext.Context.Athlete != athlete;
          if (AppState.Mode != ModeTypeEnum.Shared)
            return false;
          // In Shared mode, choosing the athlete already in the selected context is refused, and
          // when a new panel would be needed the context count must stay below 16.
          return (SelectedContext == null || SelectedContext.Context.Athlete != athlete) && (!IsAddPanel || AppState.ContextCount < 16);
        }
      case MultiContextCommandEnum.DeselectAthlete:
        {
          if (!(parameter is ContextViewModel context))
            return false;
          if (AppState.Mode == ModeTypeEnum.Joined)
            return context.Context.Athlete != null;
          if (AppState.Mode != ModeTypeEnum.Shared)
            return false;
          // In Shared mode, deselecting is offered only when exactly one context exists.
          return AppState.ContextCount == 1 && context.Context.Athlete != null;
        }
      case MultiContextCommandEnum.RemoveContext:
        if (!(parameter is ContextViewModel))
          return false;
        if (AppState.Mode != ModeTypeEnum.Shared)
          return false;
        // Removal needs at least two contexts.
        return AppState.ContextCount > 1;
      case MultiContextCommandEnum.ViewLive:
        return Contexts.Count > 0 && Contexts[0].View != ContextViewTypeEnum.Live;
      case MultiContextCommandEnum.ViewSave:
        return Contexts.Count > 0 && Contexts[0].View != ContextViewTypeEnum.Save && AppState.IsSaveable;
      case MultiContextCommandEnum.ViewToggle:
        return Contexts.Count > 0;
      case MultiContextCommandEnum.ContextDrop:
        {
          var dropArgs = parameter as DropCommandParameter;
          if (dropArgs == null)
            return false;
          var context = dropArgs.Context as ContextViewModel;
          var athlete = dropArgs.Args.Data.GetDataObject<Athlete>();
          // A drop of the athlete the context already holds is refused. On success the check also
          // sets Effects on the drop parameter to Copy.
          if (context == null || athlete == null || Object.Equals(context.Context.Athlete, athlete))
            return false;
          dropArgs.Effects = DragDropEffects.Copy;
          return true;
        }
      case MultiContextCommandEnum.ContextDropAdd:
        {
          // A drop that adds needs a context with no athlete, or room for one more in Shared mode,
          // that is fewer than 16.
          if (AppState.FirstUnassignedContext == null && (AppState.Mode != ModeTypeEnum.Shared || AppState.ContextCount >= 16))
            return false;
          var dropArgs = parameter as DropCommandParameter;
          if (dropArgs == null)
            return false;
          var athlete = dropArgs.Args.Data.GetDataObject<Athlete>();
          if (athlete == null)
            return false;
          dropArgs.Effects = DragDropEffects.Copy;
          return true;
        }
      case MultiContextCommandEnum.ContextDropDel:
        // Drop-delete is never enabled, and its Execute branch does nothing.
        return false;
      case MultiContextCommandEnum.Export:
        return SelectedContext != null && SelectedContext.Context.IsExportable && AppState.IsReady;
      case MultiContextCommandEnum.ShowAthleteSelect:
        // Show is offered while no override is set or the override is false, and the selector is
        // hidden. Hide is the mirror case and is also blocked when the config setting is Always.
        return (!AppStateService.IsAthleteSelectShowOverridden || AppStateService.IsAthleteSelectShowOverride == false) && !AppStateService.IsAthleteSelectShown;
      case MultiContextCommandEnum.HideAthleteSelect:
        return (!AppStateService.IsAthleteSelectShowOverridden || AppStateService.IsAthleteSelectShowOverride == true) && AppStateService.IsAthleteSelectShown && Config.AthleteSelectShow != WhenConfigEnum.Always;
      default:
        return false;
    }
  }

  public void ExecuteCommand(MultiContextCommandEnum type, object parameter)
  {
    // This repeats the CanExecute guard for callers that skip CanExecute.
    if (NavigateService.MainView != MainViewTypeEnum.MultiContext)
      return;
    switch (type)
    {
      case MultiContextCommandEnum.AthleteSelected:
        {
          var athlete = AthleteSelectService.SelectedAthlete;
          if (athlete == null)
            return;
          if (AppState.Mode == ModeTypeEnum.Joined)
          {
            if (SelectedContext == null)
              return;
            SelectedContext.Context.Athlete = athlete;
            return;
          }
          if (AppState.Mode != ModeTypeEnum.Shared)
            return;
          // An athlete who already has a context is only selected there, not placed twice.
          // Otherwise the first context without an athlete is reused, and only if none exists is a
          // context added.
          var contextVM = GetContextViewModel(AppState.GetAthleteContext(athlete));
          if (contextVM != null)
          {
            SelectedContext = contextVM;
            return;
          }

          // A newly added context has a view model only once the collection-changed handler has
          // run; a null lookup ends the command.
          contextVM = GetContextViewModel(AppState.FirstUnassignedContext ?? AppState.AddContext());
          if (contextVM == null)
            return;
          contextVM.Context.Athlete = athlete;
          SelectedContext = contextVM;
          return;
        }
      case MultiContextCommandEnum.DeselectAthlete:
        {
          var contextVM = parameter as ContextViewModel;
          if (contextVM == null || contextVM.Context.Athlete == null)
            return;
          // The athlete is cleared but the context stays, and it is then selected.
          contextVM.Context.Athlete = null;
          SelectedContext = contextVM;
          return;
        }
      case MultiContextCommandEnum.RemoveContext:
        {
          var contextVM = parameter as ContextViewModel;
          if (contextVM == null)
            return;
          // With one context left it is emptied instead of removed. Otherwise removal goes through
          // AppState, and the collection-changed handler drops the view model.
          if (AppState.ContextCount == 1)
          {
            contextVM.Context.Athlete = null;
            SelectedContext = contextVM;
          }
          else
          {
            AppState.RemoveContext(contextVM.Context.Index);
          }
          return;
        }
      case MultiContextCommandEnum.ViewLive:
        NavigateService.MultiContextView = ContextViewTypeEnum.Live;
        return;
      case MultiContextCommandEnum.ViewSave:
        NavigateService.MultiContextView = ContextViewTypeEnum.Save;
        return;
      case MultiContextCommandEnum.ViewToggle:
        NavigateService.MultiContextView = NavigateService.MultiContextView == ContextViewTypeEnum.Live ? ContextViewTypeEnum.Save : ContextViewTypeEnum.Live;
        return;
      case MultiContextCommandEnum.ContextDrop:
        {
          var dropArgs = parameter as DropCommandParameter;
          if (dropArgs == null)
            return;
          var context = dropArgs.Context as ContextViewModel;
          // The drop target's context gets the dragged athlete and then becomes selected.
          context.Context.Athlete = dropArgs.Args.Data.GetDataObject<Athlete>();
          SelectedContext = context;
          return;
        }
      case MultiContextCommandEnum.ContextDropAdd:
        {
          var dropArgs = parameter as DropCommandParameter;
          if (dropArgs == null)
            return;
          // Same reuse-or-add order as AthleteSelected, so a drop fills an empty context before
          // adding one.
          var context = GetContextViewModel(AppState.FirstUnassignedContext ?? AppState.AddContext());
          if (context == null)
            return;
          context.Context.Athlete = dropArgs.Args.Data.GetDataObject<Athlete>();
          SelectedContext = context;
          return;
        }
      case MultiContextCommandEnum.Export:
        // SelectedContext may be null here, and the action then gets a null context.
        ActionService.DoAction(ActionTypeEnum.ExportContext, SelectedContext?.Context);
        return;
      case MultiContextCommandEnum.ShowAthleteSelect:
        // Show and Hide only set the override. The change comes back as an AppStateService
        // property change, which refreshes the commands.
        AppStateService.IsAthleteSelectShowOverride = true;
        return;
      case MultiContextCommandEnum.HideAthleteSelect:
        AppStateService.IsAthleteSelectShowOverride = false;
        return;
      case MultiContextCommandEnum.ContextDropDel:
        return;
    }
  }

  #endregion
  //============================================================================
}
}
