using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;
using LorreTra.ClientModel;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.WPFLibrary;
using ELTENOR.Evaluation;
using ELTENOR.Model;
using System.Windows;
using System.Windows.Controls;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// Represents the results content in the client migration data wizard. The main content 
    /// will be a grid displaying the results of the wizard transfer to the application database
    /// process.
    /// </summary>
    public class ClientDataMigratorResultsContentViewModel : ClientDataMigratorContentViewModel
    {
        #region Grouper

        /// <summary>
        /// Handles the filtering and sorting of results. The client model only gives us the basic
        /// tools to do a custom sorting. This handles the filtering and additional sorting to ensure
        /// a nice ordering.
        /// </summary>
        private class ResultGrouper : System.Collections.IComparer
        {
            /// <summary>
            /// Read live on every call, so filtering always uses the service's current filter
            /// settings.
            /// </summary>
            private ClientDataMigratorResultsContentViewModel ViewModel { get; }

            public ResultGrouper(ClientDataMigratorResultsContentViewModel vm)
            {
                ViewModel = vm;
            }

            public bool Filter(object item)
            {
                // Items that are not ClientActionResult are hidden rather than throwing.
                var result = item as ClientActionResult;
                if (result == null)
                    return false;

                // Both filters must pass; a result is hidden if either its type or its entity is
                // filtered out.
                if (!ViewModel.Wizard.MigratorService.FilterResultType.IsShown(result))
                    return false;

                if (!ViewModel.Wizard.MigratorService.FilterEntity.IsShown(result.Entity))
                    return false;

                return true;
            }

            public int Compare(object x, object y)
            {
                // Non-result items are passed as null; ordering of such values is left to
                // CompareUI.
                return ClientActionHelper.CompareUI(x as ClientActionResult, y as ClientActionResult);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the grouper for this grid
        /// </summary>
        private ResultGrouper _ResultGrouper;

        /// <summary>
        /// Gets the filtered and sorted results view.
        /// </summary>
        public System.Windows.Data.ListCollectionView ResultView { get; private set; }

        /// <summary>
        /// Gets the available filter items for each entity.
        /// </summary>
        public List<ClientImportFilterEntity> FilterEntityItems
        {
            // A new list is built on every get, so callers may change it without affecting the
            // view model.
            get 
            {
                // to avoid order defined in enum
                var a = new List<ClientImportFilterEntity>()
                {
                    ClientImportFilterEntity.All,
                    ClientImportFilterEntity.Media,
                    ClientImportFilterEntity.Athletes,
                    ClientImportFilterEntity.Attributes,
                    ClientImportFilterEntity.Recordings,
                    ClientImportFilterEntity.Tests,
                };

                return a;
            }
        }

        /// <summary>
        /// Gets the available filter items for each type of result.
        /// </summary>
        public List<ClientImportFilterResultType> FilterResultTypeItems
        {
            // Lists Error first so the most serious result types head the filter choices.
            get
            {
                // to avoid order defined in enum
                var a = new List<ClientImportFilterResultType>()
                {
                    ClientImportFilterResultType.Error,
                    ClientImportFilterResultType.Warning,
                    ClientImportFilterResultType.Success,
                    ClientImportFilterResultType.All,
                };

                return a;
            }
        }

        #endregion Properties

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientDataMigratorResultsContentViewModel"/> class.
        /// </summary>
        public ClientDataMigratorResultsContentViewModel(ClientDataMigratorViewModel wizard) : base(wizard)
        {
            // Custom grouping implementation.
            _ResultGrouper = new ResultGrouper(this);
            // Built immediately so a result already present on the service is shown; if there is
            // none, ResultView stays null.
            UpdateResultView(create: true);

            // watch service changes
            Wizard.MigratorService.PropertyChanged += MigratorService_PropertyChanged;
        }

        /// <summary>
        /// unlink this content model.
        /// </summary>
        protected override void Unlink()
        {
            // Unsubscribe first so a late "Result" change cannot rebuild a view after teardown.
            Wizard.MigratorService.PropertyChanged -= MigratorService_PropertyChanged;
            // Passing false only tears the view down and clears the grid binding.
            UpdateResultView(create: false);
            // Cleared after the view is gone, as the view held references to its Filter and
            // Compare.
            _ResultGrouper = null;
            base.Unlink();
        }

        #endregion Initialization

        #region Events

        /// <summary>
        /// Handle the service changes.
        /// </summary>
        /// <param name="sender"> the object that is sending the event. </param>
        /// <param name="e"> event arguments that provide context. </param>
        private void MigratorService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new result needs a new view over the new actions; filter changes only need the
            // existing view re-filtered.
            if (e.PropertyName == "Result")
                UpdateResultView(create: true);
            else if (e.PropertyName == "FilterEntity")
                ResultView?.Refresh();
            else if (e.PropertyName == "FilterResultType")
                ResultView?.Refresh();
        }

        /// <summary>
        /// Updates the results view, add arranging and sorting parts.
        /// </summary>
        /// <param name="create"> true if we should create, false to destroy and cleanup. </param>
        private void UpdateResultView(bool create)
        {
            // clean any existing view componnets.
            bool notify = false;
            // The old view's filter and sort are detached so it stops calling back into the
            // grouper.
            if (ResultView != null)
            {
                ResultView.GroupDescriptions.Clear();
                ResultView.CustomSort = null;
                ResultView.Filter = null;
                ResultView = null;
                notify = true;
            }

            // extact the current results that will be shown in the grid.
            var results = Wizard.MigratorService.Result?.Actions?.ToList();
            // With no result or no actions, the view stays null and the grid shows nothing.
            if (create && results != null)
            {
                // rebuild
                ResultView = new ListCollectionView(results);
                // Filter is set before CustomSort; both must reference the same grouper so sorting
                // and filtering share the service state.
                ResultView.Filter = _ResultGrouper.Filter;
                ResultView.CustomSort = _ResultGrouper;
                // Raised once for both removal and rebuild, so the UI rebinds a single time.
                notify = true;
            }

            // let UI know of changes
            if (notify)
                OnPropertyChanged("ResultView");
        }

        #endregion Events
    }
}
