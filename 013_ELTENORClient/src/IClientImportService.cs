/*
 * Import upload workflow state for binding. It covers running, cancelling, team and item
 * selection, and results, each exposed through flags, progress, filters and info text, with
 * property change notification and disposal.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientImportService : INotifyPropertyChanged, IDisposable
    {
        bool IsAdvancedMode { get; set; }

        bool IsEngineerMode { get; set; }

        bool IsRunning { get; }

        bool IsCancelling { get; }

        bool IsSelectingTeam { get; }

        bool IsSelecting { get; }

        bool IsResult { get; }

        IClientService ClientService { get; }

        ClientLocation Location { get; }

        ClientImportOptions Options { get; }

        ClientLocation SourceLocation { get; }

        ClientStateEnum SourceState { get; }

        string SourceInfo { get; }

        IProgressBarState Progress { get; }

        IProgressBarState CsvProgress { get; }

        /// <summary>
        /// Selectable import items; FilterEntity and FilterSelected use the filter enums, whose All
        /// value is zero.
        /// </summary>
        SelectableItemCollection<ClientImportSelect> SelectItems { get; }

        string SelectInfo { get; }

        bool IsSelectChildren { get; set; }

        bool IsSelection { get; }

        bool IsSelected { get; }

        ClientImportFilterEntity FilterEntity { get; set; }

        ClientImportFilterSelected FilterSelected { get; set; }

        /// <summary>
        /// Separate event for changes on selection items, apart from the service's own
        /// PropertyChanged.
        /// </summary>
        event PropertyChangedEventHandler SelectItemPropertyChanged;

        ClientTransferResult Result { get; }

        string ResultInfo { get; }

        ClientImportFilterResultType FilterResultType { get; set; }

        /// <summary>
        /// Upload and cancel are asynchronous and return ClientResult, while the two selection
        /// steps take an accept flag and return bool synchronously.
        /// </summary>
        Task<ClientResult> PerformUpload();

        Task<ClientResult> CancelUpload();

        bool PerformSelectTeam(bool accept);

        bool PerformSelect(bool accept);

        /// <summary>
        /// Result is read-only here, so ClearResult is the interface's only member for resetting
        /// it.
        /// </summary>
        void ClearResult();
    }
}
