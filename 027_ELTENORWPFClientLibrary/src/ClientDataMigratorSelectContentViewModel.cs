/*
 * Keeps a filtered ListCollectionView over the migrator service's select items current. The
 * constructor builds the view from the items the service already holds and then subscribes to two
 * service events. A property change that replaces SelectItems rebuilds the view, and a change to
 * either filter re-runs the existing view's filter. A change to an item's IsSelected flag also
 * re-runs the filter, but only while the selection filter is narrowed. Unlink detaches both
 * handlers and clears the view's filter, so nothing calls back into this page afterwards.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using ELTENOR.Client;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Record selection page: the migrator's select items, filtered by entity and by selection.
    /// The wizard's "next" confirms the selection.
    /// </summary>
    public class ClientDataMigratorSelectContentViewModel
        : ClientDataMigratorContentViewModel
    {
        public IClientImportService MigratorService => Wizard.MigratorService;

        /// <summary>
        /// The select items as the filters show them; null while the migrator offers none.
        /// </summary>
        public ListCollectionView SelectView { get; private set; }

        /// <summary>
        /// Entity choices offered to the view, in this order; they are values for the service's
        /// FilterEntity.
        /// </summary>
        public List<ClientImportFilterEntity> FilterEntityItems { get; } = new List<ClientImportFilterEntity>()
        {
            ClientImportFilterEntity.All,
            ClientImportFilterEntity.Athletes,
            ClientImportFilterEntity.Attributes,
            ClientImportFilterEntity.Tests,
            ClientImportFilterEntity.Recordings,
            ClientImportFilterEntity.Media,
        };

        /// <summary>
        /// Selection choices offered to the view; they are values for the service's FilterSelected.
        /// </summary>
        public List<ClientImportFilterSelected> FilterSelectedItems { get; } = new List<ClientImportFilterSelected>()
        {
            ClientImportFilterSelected.All,
            ClientImportFilterSelected.Selected,
            ClientImportFilterSelected.Unselected,
        };
        //------------------------------------------------------------
        public ClientDataMigratorSelectContentViewModel(ClientDataMigratorViewModel wizard)
            : base(wizard)
        {
            // The view is built before subscribing because the service already holds its current
            // items, and the events only report later changes.
            _UpdateSelectView();
            MigratorService.PropertyChanged += MigratorService_PropertyChanged;
            MigratorService.SelectItemPropertyChanged += MigratorService_SelectItemPropertyChanged;
        }
        //------------------------------------------------------------
        override protected void Unlink()
        {
            MigratorService.SelectItemPropertyChanged -= MigratorService_SelectItemPropertyChanged;
            MigratorService.PropertyChanged -= MigratorService_PropertyChanged;
            // Clearing the filter drops the view's delegate to _Filter, so the view cannot call
            // into this page after it is unlinked.
            if (SelectView != null)
                SelectView.Filter = null;
            base.Unlink();
        }
        //------------------------------------------------------------
        private void MigratorService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A replaced item list needs a new view, while a filter change only needs the
                // existing view's items tested again.
                case nameof(IClientImportService.SelectItems):
                    _UpdateSelectView();
                    break;
                case nameof(IClientImportService.FilterEntity):
                case nameof(IClientImportService.FilterSelected):
                    SelectView?.Refresh();
                    break;
            }
        }
        //------------------------------------------------------------
        private void MigratorService_SelectItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A (de)selected item may leave or join the view when it is filtered by selection.
            if (e.PropertyName == "IsSelected" && MigratorService.FilterSelected != ClientImportFilterSelected.All)
                SelectView?.Refresh();
        }
        //------------------------------------------------------------
        private void _UpdateSelectView()
        {
            // The old view's filter is cleared before the view is replaced, so the discarded view
            // no longer holds _Filter.
            if (SelectView != null)
                SelectView.Filter = null;

            var items = MigratorService.SelectItems;
            // A null item list leaves SelectView null; the handlers use ?. so they do nothing
            // until a list arrives.
            SelectView = items == null ? null : new ListCollectionView(items) { Filter = _Filter };
            // Raised by hand because SelectView is an auto-property whose private setter raises no
            // change event.
            OnPropertyChanged(nameof(SelectView));
        }
        //------------------------------------------------------------
        private bool _Filter(object item)
        {
            // Any item that is not a ClientImportSelect, null included, is hidden.
            var select = item as ClientImportSelect;
            if (select == null)
                return false;

            // Both tests must pass. For example, an item shows only when FilterEntity.IsShown
            // accepts its ItemData.Entity and FilterSelected.IsShown accepts its IsSelected flag;
            // if either returns false, the item is left out.
            return MigratorService.FilterEntity.IsShown(select.ItemData.Entity) &&
                MigratorService.FilterSelected.IsShown(select.IsSelected);
        }
        //------------------------------------------------------------
    }
}
