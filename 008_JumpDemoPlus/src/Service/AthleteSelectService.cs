/*
 * Keeps the state of an athlete picker: a list of athletes mirrored from the client service, a
 * two-level filter made of a search type and a search value, a free-text search, the selected
 * athlete and a scroll position. Search types are four fixed entries plus one per athlete
 * attribute type, and the search values are rebuilt from whichever type is chosen. Changes in the
 * client's athlete, attribute type and attribute value collections reach the CollectionChanged
 * handlers, which call the Update methods, and those keep the previous choice when it still
 * exists. Changing any filter resets ScrolledAthleteIndex to 0.
 */
using JumpDemoPlus.Model;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace JumpDemoPlus.Service
{
    public class AthleteSelectService : ELTENOR.Library.BaseService, IAthleteSelectService
    {
        private ELTENOR.Client.IClientService _ClientService;
        private bool _AthleteSelectTrial;
        private List<AthleteSearchType> _SearchTypes;
        private AthleteSearchType _SearchType;
        private List<AthleteSearchValue> _SearchValues;
        private AthleteSearchValue _SearchValue;
        private string _Search;
        private Athlete _SelectedAthlete;
        private int _ScrolledAthleteIndex;
        /// <summary>
        /// Live collections from the client service; the constructor subscribes to their
        /// CollectionChanged events and Unlink removes those handlers.
        /// </summary>
        private ObservableCollectionEx<Athlete> _Athletes;
        private ObservableCollectionEx<AttributeTypeExtra> _AttributeTypes;
        /// <summary>
        /// Values of the attribute type currently chosen as SearchType; UpdateSearchValues replaces
        /// this collection and moves its handler each time it runs.
        /// </summary>
        private ObservableCollectionEx<AttributeValueExtra> _AttributeValues;

        /// <summary>
        /// A plain list copy of _Athletes that is rebuilt in place; List raises no change events,
        /// so UpdateAthletes raises PropertyChanged for it by name.
        /// </summary>
        public List<Athlete> Athletes { get; } = new List<Athlete>();

        public AthleteSelectService(ELTENOR.Client.IClientService clientService)
        {
            _ClientService = clientService;
            // Both collections are fetched before the Update calls because UpdateSearchTypes reads
            // _AttributeTypes and UpdateAthletes reads _Athletes.
            _Athletes = _ClientService.Athletes.GetObservableCollection();
            _AttributeTypes = _ClientService.AttributeTypes.GetObservableCollection(AttributeScope.Athlete, true);
            UpdateSearchTypes();
            UpdateSearchValues();
            UpdateAthletes();
            // Handlers are attached only after the first build, so the initial state comes from
            // the explicit Update calls above.
            _Athletes.CollectionChanged += Athletes_CollectionChanged;
            _AttributeTypes.CollectionChanged += AttributeTypes_CollectionChanged;
        }

        protected override void Unlink()
        {
            _AttributeTypes.CollectionChanged -= AttributeTypes_CollectionChanged;
            _Athletes.CollectionChanged -= Athletes_CollectionChanged;
            // Clearing the selection also detaches the Removed handler from the selected athlete.
            ClearSelection();
            UpdateSearchTypes();
        }

        void Athletes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateAthletes();
        }

        void AttributeTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Types are rebuilt first because UpdateSearchValues works from the SearchType they
            // leave selected.
            UpdateSearchTypes();
            UpdateSearchValues();
        }

        void AttributeValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSearchValues();
        }

        private void UpdateSearchTypes()
        {
            if (IsUnlinked)
            {
                SearchType = null;
                SearchTypes = null;
                return;
            }
            var searchTypes = new List<AthleteSearchType>();
            // Every list starts with None, Gender, BirthYear and BirthMonth; attribute types
            // follow in name order.
            searchTypes.Add(AthleteSearchType.None);
            searchTypes.Add(new AthleteSearchType(AthleteSearchTypeEnum.Gender));
            searchTypes.Add(new AthleteSearchType(AthleteSearchTypeEnum.BirthYear));
            searchTypes.Add(new AthleteSearchType(AthleteSearchTypeEnum.BirthMonth));
            var attributeTypes = _AttributeTypes;
            if (attributeTypes != null)
            {
                foreach (var attributeType in attributeTypes.OrderBy(r => r.Name))
                {
                    searchTypes.Add(new AthleteSearchType(AthleteSearchTypeEnum.Attribute, attributeType));
                }
            }
            var previous = SearchType;
            SearchTypes = searchTypes.Count == 0 ? null : searchTypes;
            if (SearchTypes != null)
            {
                // The previous choice is kept if the rebuilt list still holds an equal entry;
                // otherwise index 0, the None entry, is chosen. Example: if the chosen attribute
                // type is deleted, IndexOf returns -1 and SearchType falls back to None. Assigning
                // through the property rebuilds the search values when the choice changes.
                int index = previous == null ? -1 : SearchTypes.IndexOf(previous);
                SearchType = SearchTypes[index < 0 ? 0 : index];
                return;
            }
            SearchType = null;
        }

        private void UpdateSearchValues()
        {
            // The old attribute value collection is detached first, so only the values of the
            // current attribute type trigger rebuilds.
            if (_AttributeValues != null)
            {
                _AttributeValues.CollectionChanged -= AttributeValues_CollectionChanged;
                _AttributeValues = null;
            }
            if (SearchType == null || IsUnlinked)
            {
                SearchValue = null;
                SearchValues = null;
                return;
            }
            var searchValues = new List<AthleteSearchValue>();
            // Each case starts its list with the None entry; a type that matches no case leaves
            // the list empty, which makes both SearchValues and SearchValue null below.
            switch (SearchType.Type)
            {
                case AthleteSearchTypeEnum.Attribute:
                    searchValues.Add(AthleteSearchValue.None);
                    if (SearchType.AttributeType != null)
                    {
                        _AttributeValues = _ClientService.AttributeValues.GetObservableCollection(SearchType.AttributeType.Id, true);
                        if (_AttributeValues != null)
                        {
                            foreach (var attributeValue in _AttributeValues.OrderBy(r => r.Name))
                            {
                                searchValues.Add(new AthleteSearchValue(SearchType, attributeValue));
                            }
                            _AttributeValues.CollectionChanged += AttributeValues_CollectionChanged;
                        }
                        // A final entry with a null attribute value is added after the named
                        // values, even when the value collection is null.
                        searchValues.Add(new AthleteSearchValue(SearchType, null));
                    }
                    break;
                case AthleteSearchTypeEnum.Gender:
                    searchValues.Add(AthleteSearchValue.None);
                    searchValues.Add(new AthleteSearchValue(SearchType, Gender.NotKnown));
                    searchValues.Add(new AthleteSearchValue(SearchType, Gender.Male));
                    searchValues.Add(new AthleteSearchValue(SearchType, Gender.Female));
                    searchValues.Add(new AthleteSearchValue(SearchType, Gender.NotApplicable));
                    break;
                case AthleteSearchTypeEnum.BirthYear:
                    {
                        searchValues.Add(AthleteSearchValue.None);
                        // For current year Y the list holds None followed by Y-100 through Y, so
                        // 102 entries in all.
                        int thisYear = DateTime.Now.Year;
                        for (int year = thisYear - 100; year <= thisYear; year++)
                        {
                            searchValues.Add(new AthleteSearchValue(SearchType, year));
                        }
                        break;
                    }
                case AthleteSearchTypeEnum.BirthMonth:
                    searchValues.Add(AthleteSearchValue.None);
                    for (int month = 1; month <= 12; month++)
                    {
                        searchValues.Add(new AthleteSearchValue(SearchType, month));
                    }
                    break;
            }
            // As with search types, the previous value is kept if an equal entry still exists,
            // else index 0 (None) is taken; switching from BirthYear to BirthMonth with a year
            // chosen finds no match, so the value becomes None.
            var previous = SearchValue;
            SearchValues = searchValues.Count == 0 ? null : searchValues;
            if (SearchValues != null)
            {
                int index = previous == null ? -1 : SearchValues.IndexOf(previous);
                SearchValue = SearchValues[index < 0 ? 0 : index];
                return;
            }
            SearchValue = null;
        }

        private void UpdateAthletes()
        {
            // Athletes is cleared and refilled rather than replaced, so any holder of the list
            // sees the new contents.
            var athletes = _Athletes;
            Athletes.Clear();
            if (athletes != null) Athletes.AddRange(athletes);
            OnPropertyChanged("Athletes");
        }

        public bool AthleteSelectTrial
        {
            get { return _AthleteSelectTrial; }
            set { SetProperty(ref _AthleteSelectTrial, value, "AthleteSelectTrial"); }
        }

        public List<AthleteSearchType> SearchTypes
        {
            get { return _SearchTypes; }
            private set { SetProperty(ref _SearchTypes, value, "SearchTypes"); }
        }

        public AthleteSearchType SearchType
        {
            get { return _SearchType; }
            set
            {
                // Only a real change rebuilds the value list and resets scrolling, so reassigning
                // the same type keeps the current value.
                if (!SetProperty(ref _SearchType, value, "SearchType")) return;
                UpdateSearchValues();
                ScrolledAthleteIndex = 0;
            }
        }

        public List<AthleteSearchValue> SearchValues
        {
            get { return _SearchValues; }
            private set { SetProperty(ref _SearchValues, value, "SearchValues"); }
        }

        public AthleteSearchValue SearchValue
        {
            get { return _SearchValue; }
            set
            {
                if (!SetProperty(ref _SearchValue, value, "SearchValue")) return;
                ScrolledAthleteIndex = 0;
            }
        }

        public string Search
        {
            get { return _Search; }
            set
            {
                if (!SetProperty(ref _Search, value, "Search")) return;
                ScrolledAthleteIndex = 0;
            }
        }

        public Athlete SelectedAthlete
        {
            get { return _SelectedAthlete; }
            set
            {
                // The Removed handler moves from the old athlete to the new one, so only the
                // current selection is watched; when that athlete raises Removed, the selection
                // becomes null.
                if (SelectedAthlete != null) SelectedAthlete.Removed -= SelectedAthlete_Removed;
                SetProperty(ref _SelectedAthlete, value, "SelectedAthlete");
                if (SelectedAthlete != null) SelectedAthlete.Removed += SelectedAthlete_Removed;
            }
        }

        void SelectedAthlete_Removed(object sender, EventArgs e)
        {
            SelectedAthlete = null;
        }

        public int ScrolledAthleteIndex
        {
            get { return _ScrolledAthleteIndex; }
            set { SetProperty(ref _ScrolledAthleteIndex, value, "ScrolledAthleteIndex"); }
        }

        public bool IsClearable
        {
            get
            {
                // Returns false only when the filter type is null or None, no value is chosen, the
                // text search is null or empty, and no athlete is selected; for example, type None
                // with search text "a" gives true.
                if (SearchType == null || SearchType.IsNone)
                {
                    if (SearchValue == null && string.IsNullOrEmpty(Search)) return SelectedAthlete != null;
                }
                return true;
            }
        }

        public void ClearSelection()
        {
            // SearchValue is cleared before SearchType, so the type change rebuilds the values
            // from a null previous choice; when SearchTypes is null, the type becomes null instead
            // of None.
            SearchValue = null;
            SearchType = SearchTypes == null ? null : AthleteSearchType.None;
            SelectedAthlete = null;
            Search = null;
        }
    }
}
