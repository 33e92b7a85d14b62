using System;
using System.Collections.Generic;
using ELTENOR.Sample;
using ELTENOR.Model;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Interface to export recording data to CSV file
    /// </summary>
    public interface IRecordingExporter
    {
        #region Properties

        /// <summary>
        /// Folder to save recordings exports to
        /// </summary>
        string ExportFolder { get; set; }

        #endregion

        #region Export file name

        /// <summary>
        /// Generate an export file name
        /// </summary>
        /// <param name="athleteName">Athlete name</param>
        /// <param name="jumps">Jumps to include (optional)</param>
        /// <param name="dateTime">Date stamp to use (optional)</param>
        /// <returns></returns>
        string ExportFileName(string athleteName, List<Jump> jumps, DateTime? dateTime);

        #endregion

        #region Export recording

        /// <summary>
        /// Write a recording out to the defined file
        /// </summary>
        /// <param name="filePath">File path to export</param>
        /// <param name="points">Points to export</param>
        /// <param name="recording">Exported recording helper class</param>
        /// <param name="jumps">Exported jumps helper class (or null for recording only)</param>
        /// <param name="athleteId">Athlete Id</param>
        /// <param name="samplingFrequency">Sampling frequency in Hz</param>
        /// <param name="dataSource">Data source string</param>
        /// <param name="recordingInfo">Recording info string (or another string with info for this recording)</param>
        /// <param name="currentZero">Device zero for the recording</param>
        /// <param name="weight">Athlete weight</param>
        /// <returns>Export file</returns>
        RecordingFile ExportRecording(
            string filePath,
            IEnumerable<SamplePoint> points,
            Recording recording,
            List<Jump> jumps,
            Guid athleteId,
            int samplingFrequency,
            string dataSource, 
            string recordingInfo,
            SamplePoint currentZero = null, 
            double weight = 0);

        /// <summary>
        /// Auto export recording
        /// - Automatically choose a suitable file path
        /// </summary>
        /// <param name="recording">Exported recording helper class</param>
        /// <param name="jumps">Exported jumps helper class (or null for recording only)</param>
        /// <param name="athleteId">Athlete Id</param>
        /// <param name="athleteName">Athlete name</param>
        /// <param name="currentZero">Device zero for the recording</param>
        /// <param name="weight">Athlete weight</param>
        /// <returns>Export file</returns>
        RecordingFile AutoExportRecording(
            Recording recording, List<Jump> jumps, Guid athleteId, string athleteName,
            SamplePoint currentZero = null, 
            double weight = 0);

        #endregion

        #region Live recording

        /// <summary>
        /// Create a new RecordingLiveExporter class which can be used to export a live-generated, performance Recording
        /// </summary>
        /// <returns></returns>
        IRecordingLiveExporter CreateLiveExporter();

        #endregion
    }
}
