using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.ViewModel
{
    /// <summary>
    /// Edits a list of attributes (for example a jump's): the attribute types of the scope are
    /// offered, then the values of the chosen type; a value is added at most once (matched by the
    /// value id that getValueId reads) and build makes the new attribute from type and value.
    /// Items mirrors the edited list for the view.
    /// </summary>
    public class AttributeListViewModel<T> : ELTENOR.WPFLibrary.BaseViewModel where T : class
    {
        private readonly IClientService _ClientService;
        private readonly IList<T> _List;
        private readonly Func<T, EntityId> _GetValueId;
        private readonly Func<AttributeType, AttributeValue, T> _Build;
        private AttributeTypeExtra _SelectedType;
        private AttributeValueExtra _SelectedValue;
        private ObservableCollectionEx<AttributeValueExtra> _AttributeValues;

        public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

        public ObservableCollectionEx<AttributeTypeExtra> AttributeTypes { get; }

        /// <summary>
        /// The values of the selected type; null with no type selected.
        /// </summary>
        public ObservableCollectionEx<AttributeValueExtra> AttributeValues
        {
            get => _AttributeValues;
            private set => SetProperty(ref _AttributeValues, value);
        }

        public AttributeTypeExtra SelectedType
        {
            get => _SelectedType;
            set
            {
                if (!SetProperty(ref _SelectedType, value)) return;
                SelectedValue = null;
                AttributeValues = value == null ? null : _ClientService?.AttributeValues.GetObservableCollection(value.Id);
            }
        }

        public AttributeValueExtra SelectedValue
        {
            get => _SelectedValue;
            set
            {
                if (!SetProperty(ref _SelectedValue, value)) return;
                (AddCommand as RelayCommand)?.InvokeCanExecuteChanged();
            }
        }

        public ICommand AddCommand { get; }
        public ICommand DelCommand { get; }

        public AttributeListViewModel(IClientService clientService, AttributeScope scope, IList<T> list, Func<T, EntityId> getValueId, Func<AttributeType, AttributeValue, T> build)
        {
            _ClientService = clientService;
            _List = list ?? new List<T>();
            _GetValueId = getValueId;
            _Build = build;

            AttributeTypes = clientService?.AttributeTypes.GetObservableCollection(scope);
            AddCommand = new RelayCommand(_Add, _CanAdd);
            DelCommand = new RelayCommand<T>(_Del, item => item != null);

            _UpdateItems();
        }

        protected override void Unlink()
        {
            Items.Clear();
        }

        private bool _Contains(EntityId valueId) => valueId != null && _List.Any(item => Equals(_GetValueId(item), valueId));

        private bool _CanAdd() => SelectedType != null && SelectedValue != null && !_Contains(SelectedValue.EntityId);

        private void _Add()
        {
            if (!_CanAdd()) return;
            var item = _Build(SelectedType, SelectedValue);
            if (item == null) return;
            _List.Add(item);
            _UpdateItems();
        }

        private void _Del(T item)
        {
            if (item == null || !_List.Remove(item)) return;
            _UpdateItems();
        }

        private void _UpdateItems()
        {
            Items.Clear();
            foreach (var item in _List)
                Items.Add(item);
            (AddCommand as RelayCommand)?.InvokeCanExecuteChanged();
        }
    }
}
