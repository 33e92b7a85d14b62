/*
 * Backs the editor for a sequence definition: a list of step view models, each wrapping one
 * SequenceDefnItem with its detect jump type and limb, plus test attributes and commands to edit
 * both. SequenceDefnViewModel listens for SequenceDefn.Items changes and rebuilds the whole step
 * list, disposing the old view models and reselecting the previously selected item. Each step view
 * model keeps a JumpTypeSelectViewModel in sync with the item's DetectJumpTypeId, where "AUTO" in
 * the selector stands for an empty id, and corrects the limb when the jump type changes. Command
 * availability is refreshed by raising CanExecuteChanged after property changes, and Done and
 * Cancel both navigate to a SequenceManageViewModel.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFClientLibrary;

using JumpDemoPlus.Model;
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel
{
  /// <summary>
  /// Wraps one sequence step, exposing its jump parameter, its limb choice as three commands, and a
  /// jump type selector tied to the item.
  /// </summary>
  public class SequenceDefnItemViewModel : BaseViewModel
  {
    /// <summary>
    /// Static, so every step shares the last left or right limb picked for a jump type that has a
    /// limb (Left until one is picked). A later step can restore it when Both is not allowed.
    /// </summary>
    private static ResultLimb _LeftRightLimb = ResultLimb.Left;

    public JumpTypeSelectViewModel JumpTypeSelectViewModel { get; }
    public SequenceDefnItem        Item                    { get; }

    // Jump Param
    public bool              IsJumpParamShown { get { return Item.DetectJumpType?.HasJumpParam ?? false; } }
    /// <summary>
    /// These jump parameter properties are null when the step has no detect jump type.
    /// </summary>
    public ResultDefinition  JumpParamDefn    { get { return Item.DetectJumpType?.JumpType.JumpParamDefn; } }
    public string            JumpParamName    { get { return JumpParamDefn?.ResultNameWithUnit(); } }
    public string            JumpParamInfo    { get { return JumpParamDefn?.ResultDescription(); } }

    // Limb
    public ICommand AutoLimbCommand  { get; }
    public ICommand LeftLimbCommand  { get; }
    public ICommand RightLimbCommand { get; }
    public bool IsLimbAuto  { get { return Item.DetectLimb == ResultLimb.Both; } }
    public bool IsLimbLeft  { get { return Item.DetectLimb == ResultLimb.Left; } }
    public bool IsLimbRight { get { return Item.DetectLimb == ResultLimb.Right; } }
    /// <summary>
    /// The limb buttons show only for a known jump type whose PossibleLimb is not Both; the same
    /// test decides below whether a pick is remembered in _LeftRightLimb.
    /// </summary>
    public bool              IsDetectLimbShown { get { return (Item.DetectJumpType != null) && !Item.DetectJumpType.JumpType.IsUnknown && (Item.DetectJumpType.JumpType.PossibleLimb != PossibleLimbs.Both); } }

    public SequenceDefnItemViewModel(SequenceDefnItem item)
    {
      Item = item;

      // Each limb command only sets Item.DetectLimb; Item_PropertyChanged then raises the IsLimb
      // notifications and refreshes all three commands' can-execute state.
      AutoLimbCommand = new RelayCommand(() =>
        {
          Item.DetectLimb = ResultLimb.Both;
        },
        () =>
        {
          // Auto is offered only for a jump type that supports Both.
          return (Item.DetectLimb != ResultLimb.Both) && 
                 (Item.DetectJumpType != null) && 
                 Item.DetectJumpType.JumpType.IsLimbSupported(ResultLimb.Both);
        });

      LeftLimbCommand = new RelayCommand(() =>
        {
          Item.DetectLimb = ResultLimb.Left;
        },
        () =>
        {
          // Left and Right are offered only when not already chosen and the jump type supports
          // them; a step with no jump type disables both.
          return (Item.DetectLimb != ResultLimb.Left) && 
                 (Item.DetectJumpType?.JumpType.IsLimbSupported(ResultLimb.Left) ?? false);
        });

      RightLimbCommand = new RelayCommand(() =>
        {
          Item.DetectLimb = ResultLimb.Right;
        },
        () =>
        {
          return (Item.DetectLimb != ResultLimb.Right) && 
                 (Item.DetectJumpType?.JumpType.IsLimbSupported(ResultLimb.Right) ?? false);
        });

      // The selector is created and given its first SelectedId before any handler is attached, so
      // the initial sync does not write back into the item.
      JumpTypeSelectViewModel = new JumpTypeSelectViewModel(Config.Dashboard.JumpTypes.Select(jt => jt.JumpType), null, true, JumpType.AutoDetect, false);
      _UpdateJumpTypeChoice();
      Item.PropertyChanged                                     += new PropertyChangedEventHandler(Item_PropertyChanged);
      JumpTypeSelectViewModel.PropertyChanged += new PropertyChangedEventHandler(JumpTypeSelectViewModel_PropertyChanged);
    }

    protected override void Unlink()
    {
      // Both handlers are detached before the selector is disposed, so no late selector change
      // reaches the item.
      JumpTypeSelectViewModel.PropertyChanged -= new PropertyChangedEventHandler(JumpTypeSelectViewModel_PropertyChanged);
      Item.PropertyChanged -= new PropertyChangedEventHandler(Item_PropertyChanged);
      JumpTypeSelectViewModel.Dispose();
    }

    /// <summary>
    /// Any change to this view model's own properties also refreshes the three limb commands.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);

      _Update();
    }

    private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(SequenceDefnItem.DetectJumpTypeId))
      {
        _UpdateJumpTypeChoice();
        OnPropertiesChanged($"{nameof(IsJumpParamShown)},{nameof(IsDetectLimbShown)},{nameof(JumpParamDefn)},{nameof(JumpParamName)},{nameof(JumpParamInfo)}");

        JumpType jumpType = Item.DetectJumpType?.JumpType ?? JumpType.Unknown;
        // When the new jump type rejects the current limb, a left or right pick becomes Both, and
        // Both becomes the remembered _LeftRightLimb. For example, Left on a type that does not
        // support Left turns into Both. Setting DetectLimb comes back into this handler through
        // the DetectLimb branch.
        if (!jumpType.IsUnknown && !jumpType.IsLimbSupported(Item.DetectLimb)) { Item.DetectLimb = (Item.DetectLimb != ResultLimb.Both) ? ResultLimb.Both : _LeftRightLimb; }
      }
      else if (e.PropertyName == nameof(SequenceDefnItem.DetectLimb))
      {
        OnPropertiesChanged(nameof(IsLimbAuto) + "," + nameof(IsLimbLeft) + "," + nameof(IsLimbRight));

        JumpType jumpType = Item.DetectJumpType?.JumpType ?? JumpType.Unknown;
        // Remembered only for a left or right pick on jump types with a limb, so Auto, Unknown or
        // limbless types never overwrite the shared choice.
        if (!jumpType.IsUnknown && (jumpType.PossibleLimb != PossibleLimbs.Both) && (Item.DetectLimb != ResultLimb.Both)) { _LeftRightLimb = Item.DetectLimb; }
      }

      _Update();
    }

    private void JumpTypeSelectViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(JumpTypeSelectViewModel.SelectedId))
      {
        string jumpTypeId = JumpTypeSelectViewModel.SelectedId;
        // Choosing "AUTO" stores a null id on the item, which _UpdateJumpTypeChoice maps back to
        // "AUTO".
        Item.DetectJumpTypeId = (jumpTypeId == "AUTO") ? null : jumpTypeId;
      }
    }

    private void _UpdateJumpTypeChoice()
    {
      string jumpTypeId = Item.DetectJumpTypeId;
      // An empty or whitespace id is shown as the "AUTO" entry.
      JumpTypeSelectViewModel.SelectedId = (jumpTypeId.IsEmptyOrWhiteSpace()) ? "AUTO" : jumpTypeId;
    }

    private void _Update()
    {
      (AutoLimbCommand  as RelayCommand)?.InvokeCanExecuteChanged();
      (LeftLimbCommand  as RelayCommand)?.InvokeCanExecuteChanged();
      (RightLimbCommand as RelayCommand)?.InvokeCanExecuteChanged();
    }
  }

  /// <summary>
  /// The overlay for creating or modifying one sequence definition: its test attributes and its
  /// list of steps.
  /// </summary>
  public class SequenceDefnViewModel : OverlayViewModel
  {
    private SequenceDefnItemViewModel _SelectedItemViewModel;
    private AttributeType             _AddAttributeType;
    private AttributeValue            _AddAttributeValue;
    private ObservableCollectionEx<ELTENOR.Client.AttributeValueExtra> _AttributeValues;

    public override OverlayViewTypeEnum ViewType { get { return OverlayViewTypeEnum.SequenceDefn; } }

    public int            ContextIndex { get; }
    public SequenceDefn   SequenceDefn { get; }
    public Attributes     TestAttributes { get { return SequenceDefn.TestAttributes; } }
    public bool           IsNew { get; }
    public string         Title { get { return (!IsNew) ? "Modify Sequence" : "Create Sequence"; } }

    // test
    public ICommand AddAttributeCommand { get; }
    public ICommand DelAttributeCommand { get; }
    /// <summary>
    /// The test attribute types to choose from, and the values of the chosen type, taken as
    /// AttributeListViewModel takes them.
    /// </summary>
    public ObservableCollectionEx<ELTENOR.Client.AttributeTypeExtra> AttributeTypes { get; }
    public ObservableCollectionEx<ELTENOR.Client.AttributeValueExtra> AttributeValues
    {
      get { return _AttributeValues; }
      private set { SetProperty(ref _AttributeValues, value); }
    }
    public AttributeType AddAttributeType
    {
      get { return _AddAttributeType; }
      // Picking a type reloads the value list for that type's id, or clears it when the type is
      // null; AddAttributeValue itself is left unchanged.
      set { if (SetProperty(ref _AddAttributeType, value)) AttributeValues = (value == null) ? null : ClientService?.AttributeValues.GetObservableCollection(value.Id); }
    }
    public AttributeValue AddAttributeValue
    {
      get { return _AddAttributeValue; }
      set { SetProperty(ref _AddAttributeValue, value); }
    }

    // sequence
    public ICommand AddItemCommand { get; }
    public ICommand DelItemCommand { get; }
    public ICommand ClearCommand   { get; }
    public ICommand DoneCommand    { get; }
    public ICommand CancelCommand  { get; }
    public SequenceDefnItemViewModel SelectedItemViewModel
    {
      get { return _SelectedItemViewModel; }
      set { SetPropertyOnReferenceChange(ref _SelectedItemViewModel, value); }
    }
    /// <summary>
    /// The selection is cleared before disposing, so it does not keep pointing at a disposed view
    /// model.
    /// </summary>
    private void _ClearItemViewModels()
    {
      SelectedItemViewModel = null;
      foreach (var itemViewModel in ItemViewModels) { itemViewModel.Dispose(); }
      ItemViewModels.Clear();
    }
    private void _UpdateItemViewModels(bool select)
    {
      // The selected model item is kept because the rebuilt view models are new instances;
      // _SelectItem matches by Item reference, so a removed item leaves nothing selected.
      SequenceDefnItem selectItem = SelectedItemViewModel?.Item;
      _ClearItemViewModels();

      ItemViewModels.AddRange(SequenceDefn.Items.Select(item => new SequenceDefnItemViewModel(item)));

      if (select && (selectItem != null)) { _SelectItem(selectItem); }
    }
    private void _SelectItem(SequenceDefnItem item)
    {
      SelectedItemViewModel = ItemViewModels.Where(vm => vm.Item == item).FirstOrDefault();
     }
    public ObservableCollection<SequenceDefnItemViewModel> ItemViewModels { get; } = new ObservableCollection<SequenceDefnItemViewModel>();

    public SequenceDefnViewModel(int contextIndex, SequenceDefn sequenceDefn, bool isNew)
    {
      ContextIndex    = contextIndex;
      SequenceDefn    = sequenceDefn;
      IsNew           = isNew;
      // Only test-scoped attribute types are offered; the collection is null when there is no
      // ClientService.
      AttributeTypes  = ClientService?.AttributeTypes.GetObservableCollection(AttributeScope.Test);

      AddAttributeCommand = new RelayCommand(_AddAttribute, _CanAddAttribute);
      DelAttributeCommand = new RelayCommand<Attributes.Item>(_DelAttribute,    _CanDelAttribute);
      AddItemCommand      = new RelayCommand(_AddItem, _CanAddItem);
      DelItemCommand      = new RelayCommand(_DelItem, _CanDelItem);
      ClearCommand        = new RelayCommand(_Clear,   _CanClear);
      DoneCommand         = new RelayCommand(_Done);
      CancelCommand       = new RelayCommand(_Cancel);

      // The first build restores no selection, so the first step is selected instead.
      _UpdateItemViewModels(false);
      SelectedItemViewModel = ItemViewModels.FirstItem();

      // Handlers are attached only after the initial build, so that build raises no rebuild of its
      // own.
      SequenceDefn.PropertyChanged  += new PropertyChangedEventHandler(SequenceDefn_PropertyChanged);
      TestAttributes.PropertyChanged += new PropertyChangedEventHandler(TestAttributes_PropertyChanged);
    }

    protected override void Unlink()
    {
      TestAttributes.PropertyChanged -= new PropertyChangedEventHandler(TestAttributes_PropertyChanged);
      SequenceDefn.PropertyChanged   -= new PropertyChangedEventHandler(SequenceDefn_PropertyChanged);
      _ClearItemViewModels();
    }

    /// <summary>
    /// Refreshing commands here lets, e.g., a new SelectedItemViewModel update whether DelItem can
    /// run.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);

      _UpdateCommands();
    }

    private void SequenceDefn_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(SequenceDefn.Items))
      {
        // Every change to Items rebuilds all step view models and tries to reselect the previous
        // item.
        _UpdateItemViewModels(true);
      }
    }

    private void TestAttributes_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(Attributes.Items))
      {
        _UpdateCommands();
      }
    }

    private void _UpdateCommands()
    {
      (AddAttributeCommand as RelayCommand)?.InvokeCanExecuteChanged();
      (DelAttributeCommand as RelayCommand<JumpDemoPlus.Model.Attributes.Item>)?.InvokeCanExecuteChanged();
      (AddItemCommand as RelayCommand)?.InvokeCanExecuteChanged();
      (DelItemCommand as RelayCommand)?.InvokeCanExecuteChanged();
      (ClearCommand as RelayCommand)?.InvokeCanExecuteChanged();
    }

    private bool _CanAddAttribute()
    {
      // Adding needs both a type and a value picked, and the value's entity must not already be
      // among the test attributes.
      return (AddAttributeType != null) && (AddAttributeValue != null) && !TestAttributes.Contains(AddAttributeValue.EntityId);
    }
    private void _AddAttribute()
    {
      TestAttributes.Add(AddAttributeType, AddAttributeValue);
    }
    private bool _CanDelAttribute(Attributes.Item item)
    {
      // Delete is allowed only for an item whose entity is still present.
      return (item != null) && TestAttributes.Contains(item.EntityId);
    }
    private void _DelAttribute(Attributes.Item item)
    {
      TestAttributes.Remove(item?.EntityId);
    }

    public bool _CanAddItem()
    {
      // At most 16 steps; Add is disabled once the count reaches 16.
      return SequenceDefn.Items.Count < 16;
    }

    public void _AddItem()
    {
      // _SelectItem can find the new step only once the view models have been rebuilt from
      // SequenceDefn.Items, which SequenceDefn_PropertyChanged does when Items is reported
      // changed.
      SequenceDefnItem sequenceItem = new SequenceDefnItem(Config.Dashboard);
      SequenceDefn.AddItem(sequenceItem);
      _SelectItem(sequenceItem);
    }

    public bool _CanDelItem()
    {
      // At least one step is kept, and a step must be selected.
      return (SequenceDefn.Items.Count > 1) && (SelectedItemViewModel?.Item != null);
    }

    public void _DelItem()
    {
      // The index is taken before removal because the rebuild replaces every view model. The step
      // now at that index is then selected; when none remains there, e.g. after deleting the third
      // of three steps, the new last step is selected.
      int index = ItemViewModels.IndexOf(SelectedItemViewModel);
      SequenceDefn.RemoveItem(SelectedItemViewModel?.Item);
      if (index >= 0 && ItemViewModels.Count > 0)
      {
        SelectedItemViewModel = ItemViewModels.IndexedItem(index) ?? ItemViewModels.LastItem();
      }
    }

    public bool _CanClear()
    {
      // Clear is enabled unless the definition already reports itself clear.
      return !SequenceDefn.IsClear;
    }

    public void _Clear()
    {
      SequenceDefn.Clear();
    }

    public void _Done()
    {
      // Done hands the edited definition to SequenceManageViewModel, while Cancel passes null
      // instead.
      NavigateService.OverlayViewModel = new SequenceManageViewModel(ContextIndex, SequenceDefn, false);
    }

    public void _Cancel()
    {
      NavigateService.OverlayViewModel = new SequenceManageViewModel(ContextIndex, null, false);
    }
  }
}
