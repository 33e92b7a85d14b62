/*
 * Declares a single lookup that resolves a recording file from match, date, athlete and jump-type
 * keys.
 */
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using System;

namespace ELTENOR.ImportExport
{
    public interface IRecordingFinder
    {
        /// <summary>
        /// Cancellation and the progress updater are optional and default to null.
        /// </summary>
        RecordingFile FindRecordingFile(Guid matchId, DateTime recordingDate, Guid athleteId, string athleteName, string jumpTypeId, RecordingData extractedTrialData, RecordingFile extractedRecordingFile, out string foundFilePath, ICancel cancel = null, Library.IProgressUpdater updater = null);
    }
}
