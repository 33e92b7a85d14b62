/*
 * Observable problem list with a selection, counts and flags for binding; Dismiss takes an
 * IClientProblem, not the ClientProblemViewModel items listed.
 */
using ELTENOR.Library;
using System;
using System.ComponentModel;

namespace ELTENOR.Client
{
    public interface IClientProblemService : INotifyPropertyChanged, IDisposable
    {
        ObservableCollectionEx<ClientProblemViewModel> Problems { get; }

        ClientProblemViewModel SelectedProblem { get; set; }

        Boolean IsSelectedProblemLatest { get; }

        Boolean IsProblem { get; }

        int ProblemCount { get; }

        Boolean IsCount { get; }

        int Count { get; }

        void Dismiss(IClientProblem problem);
    }
}
