/*
 * Lists hidden entities from the client service and offers commands to unhide the selected one or
 * all of them. Without a service, Items is an empty collection and both commands stay null.
 * IsActive is a shared busy flag: it is set before the awaited UnhideRecords call and cleared by a
 * DisposeAction when the call ends or throws. Any change to IsActive, SelectedItem or Items
 * re-raises CanExecuteChanged on both commands.
 */
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Linq;
using System.Windows.Input;

namespace ELTENOR.WPFClientLibrary
{
    public class ClientHiddenViewModel : ClientBaseViewModel
  {
    public ObservableCollectionEx<IEntity> Items { get; }

    private IEntity _SelectedItem;
    public IEntity SelectedItem
    {
      get => _SelectedItem;
      set
      {
        if (!SetProperty(ref _SelectedItem, value, nameof(SelectedItem))) return;

        _updateCommands();
      }
    }

    private bool _IsActive;
    public bool IsActive
    {
      get => _IsActive;
      set
      {
        if (!SetProperty(ref _IsActive, value, nameof(IsActive))) return;

        _updateCommands();
      }
    }

    public ICommand UnhideSelectedCommand { get; }
    public ICommand UnhideAllCommand { get; }

    public ClientHiddenViewModel(IClientService clientService, IClientDebugService debugService) : base(clientService, debugService)
    {
      Items = ClientService?.Hidden.GetObservableCollection() ?? new ObservableCollectionEx<IEntity>();

      if (ClientService == null) return;

      Items.CollectionChanged += Items_CollectionChanged;

      UnhideSelectedCommand = new RelayCommand
        (
          async () =>
          {
            // Re-checks the busy flag inside the handler so that an execution while busy returns
            // at once.
            if (IsActive) return;

            // The selection is copied before being cleared, because the item must still be passed
            // to UnhideRecords.
            var item = SelectedItem;
            if (item == null) return;

            SelectedItem = null;
            IsActive = true;

            using (new DisposeAction(() => { IsActive = false; }))
            {
              await ClientService.UnhideRecords(new EntityId[] { item.EntityId });
            }
          },
          () => ((!IsActive) && (SelectedItem != null))
        );

      UnhideAllCommand = new RelayCommand
        (
          async () =>
          {
            if (IsActive) return;

            SelectedItem = null;
            IsActive = true;

            using (new DisposeAction(() => { IsActive = false; }))
            {
              // ToList builds the id list before the await, taking the ids from Items as it stands
              // at that moment.
              await ClientService.UnhideRecords(Items.Select(item => item.EntityId).ToList());
            }
          },
          () => ((!IsActive) && (Items.Count > 0))
        );
    }

    protected override void Unlink()
    {
      // Removes the handler added in the constructor; when no service was given, nothing was added
      // and the removal has no effect.
      Items.CollectionChanged -= Items_CollectionChanged;
    }

    private void _updateCommands()
    {
      (UnhideSelectedCommand as RelayCommand)?.InvokeCanExecuteChanged();
      (UnhideAllCommand as RelayCommand)?.InvokeCanExecuteChanged();
    }

    private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      _updateCommands();
    }
  }
}
