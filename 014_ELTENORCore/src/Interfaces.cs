/*
 * Declares the core contracts shared across the app: a selector for how CSV files are matched to
 * athletes, an app-state flag that raises change notifications, the actions a jump analyser can
 * take, and a disposable CSV recording service.
 */
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ELTENOR.Core
{
    public enum CsvFileAthleteMatch
    {
        AthleteName,
        AthleteId,
        AthleteIdThenName
    }

    public interface IAppStateService: INotifyPropertyChanged
    {
        bool IsExtendedMode { get; set; }
    }

    public enum JumpAnalyserAction
    {
        Notify,
        Skip,
        Save,
        Abort
    }

    public interface ICsvRecordingService : INotifyPropertyChanged, IDisposable
    {
        void SetPaths(IEnumerable<string> paths);
        List<string> BasePaths { get; }
        bool IsBasePaths { get; }
        IRecordingFinder Finder { get; }

        /// <summary>
        /// Recordings are fetched through the supplied getRecording callback, which takes its own
        /// progress updater, separate from the one for CSV work; results are keyed by recording id.
        /// </summary>
        Task<Dictionary<Guid, object>> MatchRecordings(IEnumerable<Guid> recordingIds,
                                                       Func<Guid, IProgressUpdater, Task<Recording>> getRecording,
                                                       ICancel cancel,
                                                       IProgressUpdater csvUpdater, IProgressUpdater getRecordingUpdater);
    }
}
