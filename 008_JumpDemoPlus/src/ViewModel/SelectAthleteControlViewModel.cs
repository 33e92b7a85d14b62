/*
 * Shows the athlete selection service's athletes through a ListCollectionView that is filtered,
 * sorted and, when needed, grouped. A single grouper object acts as the filter, the sort comparer
 * and the group description. When the service changes, the handler refreshes the view, turns
 * grouping on or off and clears a selection the new filter hides. The commands come in from the
 * owner, and Unlink detaches the handler and strips every use of the grouper from the view.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFLibrary;
using System.ComponentModel;
using System.Windows.Data;

using System.Windows.Input;
using ELTENOR.Client;

namespace JumpDemoPlus.ViewModel
{
	public class SelectAthleteControlViewModel : BaseViewModel
	{
        public IAthleteSelectService AthleteSelectService { get; }
        public IClientService ClientService { get; }
        public IAppStateService AppStateService { get; }

        public ICommand AthleteDoubleClickCommand { get; }

        public ICommand ActionClientLoginCommand { get; }
        public ICommand ActionClientLogCommand { get; }

        public ListCollectionView AthleteSelectView { get; }

        /// <summary>
        /// True exactly when the grouper is installed as the view's group description.
        /// </summary>
        private bool _IsGrouped; public bool IsGrouped { get { return _IsGrouped; } private set { SetProperty(ref _IsGrouped, value); } }

        private SelectAthleteGrouper _Grouper;

        public SelectAthleteControlViewModel(IAthleteSelectService athleteSelectService, IClientService clientService, IAppStateService appStateService, ICommand athleteDoubleClickCommand, ICommand actionClientLoginCommand, ICommand actionClientLogCommand)
        {
            AthleteSelectService = athleteSelectService;
            ClientService = clientService;
            AppStateService = appStateService;
            AthleteDoubleClickCommand = athleteDoubleClickCommand;
            ActionClientLoginCommand = actionClientLoginCommand;
            ActionClientLogCommand = actionClientLogCommand;

            _Grouper = new SelectAthleteGrouper(AthleteSelectService);

            // The same grouper is the filter and the CustomSort, so it serves as an IComparer
            // here. Grouping is set up right away from the current search state.
            AthleteSelectView = new ListCollectionView(AthleteSelectService.Athletes) { Filter = _Grouper.Filter, CustomSort = _Grouper };
            _UpdateGroups();

            AthleteSelectService.PropertyChanged += AthleteSelectService_PropertyChanged;
        }

		protected override void Unlink()
		{
            AthleteSelectService.PropertyChanged -= AthleteSelectService_PropertyChanged;

            // Every reference the view holds to the grouper is removed before the field is
            // dropped.
            AthleteSelectView.GroupDescriptions.Clear();
            AthleteSelectView.CustomSort = null;
            AthleteSelectView.Filter = null;
            _Grouper = null;
		}

        private void AthleteSelectService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The selection is read before the refresh so it can be checked against the new filter
            // afterwards.
            var oldSelectedAthlete = AthleteSelectService.SelectedAthlete;

            if (e.PropertyName == nameof(AthleteSelectService.SearchType) || e.PropertyName == nameof(AthleteSelectService.SearchValue))
            {
                // Grouping depends only on the search type and the search value.
                _UpdateGroups();
            }

            if (e.PropertyName == nameof(AthleteSelectService.Search) || e.PropertyName == nameof(AthleteSelectService.SearchType) || e.PropertyName == nameof(AthleteSelectService.SearchTypes) || e.PropertyName == nameof(AthleteSelectService.SearchValue) || e.PropertyName == nameof(AthleteSelectService.SearchValues) || e.PropertyName == nameof(AthleteSelectService.Athletes))
            {
                // Refresh re-applies the filter and the sort after any change to the search inputs
                // or to the athlete list.
                AthleteSelectView.Refresh();
            }

            // This runs after every property change. For example, if the search is narrowed and
            // the selected athlete no longer passes the filter, the selection is cleared.
            if (oldSelectedAthlete != null && !AthleteSelectView.PassesFilter(oldSelectedAthlete))
            {
                AthleteSelectService.SelectedAthlete = null;
            }
        }

        private void _UpdateGroups()
        {
            // Groups are shown when a search type is chosen but no value is. Type set with value
            // null gives grouped; type and value both set give a flat, filtered list.
            bool showSearchGroups = AthleteSelectService.SearchType != null && !AthleteSelectService.SearchType.IsNone && (AthleteSelectService.SearchValue == null || AthleteSelectService.SearchValue.IsNone);

            // The Count checks keep the grouper from being added more than once.
            if (showSearchGroups && AthleteSelectView.GroupDescriptions.Count == 0)
            {
                AthleteSelectView.GroupDescriptions.Add(_Grouper);
            }
            else if (!showSearchGroups && AthleteSelectView.GroupDescriptions.Count != 0)
            {
                AthleteSelectView.GroupDescriptions.Clear();
            }

            IsGrouped = showSearchGroups;
        }
	}
}
