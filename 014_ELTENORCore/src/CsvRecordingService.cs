/*
 * Matches recordings to CSV files through a CsvRecordingFinder that this service creates and owns.
 * SetPaths passes the search paths to the finder and copies the finder's resolved base paths back
 * into BasePaths. MatchRecordings loads each requested recording through a caller-supplied
 * delegate and asks the finder for its file. It keeps one result per id, either the match or the
 * exception, so one failed recording does not stop the rest.
 */
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ELTENOR.Core
{
    public class CsvRecordingService : BaseService, ICsvRecordingService
    {
        /// <summary>
        /// Starts as an empty list and is reset to one by Unlink, so IsBasePaths can read Count
        /// without a null check on those paths.
        /// </summary>
        private List<string> _BasePaths = null;
        private CsvRecordingFinder _Finder;

        #region Properties

        public IRecordingFinder Finder { get => _Finder; }

        public List<string> BasePaths
        {
            get => _BasePaths;
            // The setter is handed the name of IsBasePaths as well, because that value is derived
            // from this list.
            private set => SetPropertyWithDependants(ref _BasePaths, value, nameof(IsBasePaths), nameof(BasePaths));
        }

        public bool IsBasePaths { get => BasePaths.Count > 0; }

        #endregion
        #region Constructors

        public CsvRecordingService()
        {
            _Finder = new CsvRecordingFinder();
            _BasePaths = new List<string>();
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Both SetPaths and MatchRecordings use _Finder, so neither may be called after this has
        /// run.
        /// </summary>
        protected override void Unlink()
        {
            _Finder.SetPaths(null);
            _Finder = null;
            BasePaths = new List<string>();
        }

        #endregion

        public void SetPaths(IEnumerable<string> paths)
        {
            _Finder.SetPaths(paths);
            BasePaths = _Finder.BasePaths;
        }

        public async Task<Dictionary<Guid, object>> MatchRecordings(IEnumerable<Guid> recordingIds, Func<Guid, IProgressUpdater, Task<Recording>> getRecording, ICancel cancel, IProgressUpdater csvUpdater, IProgressUpdater getRecordingUpdater)
        {
            var _recordings = new Dictionary<Guid, object>();
            // Empty ids are dropped before counting, so they get no entry in the result and no
            // progress step. Duplicates stay in the list and are processed again, with the later
            // result overwriting the earlier one under the same key: {A, Empty, A} gives a total
            // of 2 and one dictionary entry.
            List<Guid> _recIds = recordingIds.Where(id => id != Guid.Empty).ToList();
            var _recordingTotal = _recIds.Count;
            var _csvService = this;

            using (var _csvUpdater = csvUpdater?.Snapshot(0))
            using (var _recUpdater = getRecordingUpdater?.Snapshot(0) ?? csvUpdater?.Snapshot(0))
            {
                var _csvCancel = cancel != null ? new CancelChecker(cancel, 1) : null;

                _csvUpdater?.Count("Matching recordings", _recordingTotal);
                _recUpdater?.Count(null, _recordingTotal);
                for (var i = 0; i < _recordingTotal; ++i)
                {
                    // This check sits outside the try, so anything it throws leaves the method
                    // instead of being stored as a per-id failure.
                    _csvCancel?.Check("MatchRecordings");
                    var _id = _recIds[i];
                    var _prefix = $"recording {i + 1} of {_recordingTotal}";
                    try
                    {
                        var _recording = await getRecording(_id, _recUpdater) // Retrieve quietly
                            .ConfigureAwait(false);
                        // A null recording becomes an exception so it is recorded and reported
                        // like any other failure.
                        if (_recording == null) throw new RecordingFinderException($"Failed to find source recording {_id}");
                        _prefix += $" - {_recording.InfoName}";
                        _csvUpdater?.Update($"Matching {_prefix}");
                        _csvService._Finder.FindRecordingFile(_recording.Id, _recording.RecordedLocal, _recording.AthleteId, _recording.Athlete?.Name, null, null, _recording.File,
                            out var _csvMatch, cancel, _csvUpdater);
                        // Values in the result are either the matched file or an Exception, so
                        // callers must test the type of each entry.
                        _recordings[_id] = _csvMatch;
                        _csvUpdater?.Success($"Matched {_prefix} - {_csvMatch}", 1);
                    }
                    catch (Exception e)
                    {
                        _recordings[_id] = e;
                        _csvUpdater?.Warning($"Unmatched {_prefix} - {e.Message}");
                    }
                }
            }
            return _recordings;
        }
    }
}
