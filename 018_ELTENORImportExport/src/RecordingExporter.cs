using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using ELTENOR.Sample;
using Path = System.IO.Path;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Implementation of IRecordingExporter to export data to CSV file
    /// </summary>
    public class RecordingExporter : IRecordingExporter
    {
        #region Properties

        /// <summary>
        /// Folder to save recordings exports to
        /// </summary>
        public string ExportFolder { get; set; }

        #endregion

        #region Auto Export File Name

        /// <summary>
        /// Generate an export file name
        /// </summary>
        /// <param name="athleteName">Athlete name</param>
        /// <param name="jumps">Jumps to include (optional)</param>
        /// <param name="dateTime">Date stamp to use (optional)</param>
        /// <returns></returns>
        public string ExportFileName(string athleteName, List<Jump> jumps, DateTime? dateTime)
        {
            // A null name, or one that AsValidFileName reduces to blank, falls back to the
            // "NoAthlete-" prefix; a non-blank result gets a trailing dash.
            var athletePart = athleteName?.AsValidFileName();
            athletePart = string.IsNullOrWhiteSpace(athletePart) ? "NoAthlete-" : athletePart + "-";
            // Jump types are de-duplicated by TypeId, so several jumps of one type count as a
            // single type for naming.
            var types = jumps
                ?.Select(j => j?.JumpType)
                .Where(jt => jt != null)
                .DistinctBy(jt => jt.TypeId)
                .ToList();
            // No types gives no part, one type gives its name, and two or more give "MultiTest-".
            // For example, "Ann-" plus one type plus the stamp gives
            // "Ann-<type>-2024.01.31-14.05.09.csv".
            var typesPart = types == null || types.Count == 0 ? "" : types.Count == 1 ? types[0] + "-" : "MultiTest-";
            var firstJump = jumps?.FirstOrDefault();
            // The stamp source is, in order: the explicit date, the first jump's recording date,
            // then the current time. The dotted format keeps the name free of path-invalid
            // characters such as ':'.
            var timeStamp = (dateTime ?? firstJump?.Metadata.DateOfRecording ?? DateTime.Now).ToString("yyyy.MM.dd-HH.mm.ss");
            var nameString = athletePart + typesPart + timeStamp + ".csv";
            return nameString;
        }

        #endregion

        #region Implementation - Export recordings

        /// <summary>
        /// Implementation to export recording
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="points"></param>
        /// <param name="recording"></param>
        /// <param name="jumps"></param>
        /// <param name="athleteId"></param>
        /// <param name="samplingFrequency"></param>
        /// <param name="dataSource"></param>
        /// <param name="recordingInfo"></param>
        /// <param name="currentZero"></param>
        /// <param name="weight"></param>
        /// <returns></returns>
        private RecordingFile _ExportRecording(
            string filePath, IEnumerable<SamplePoint> points,
            Recording recording, List<Jump> jumps, Guid athleteId, int samplingFrequency,
            string dataSource, string recordingInfo,
            SamplePoint currentZero, double weight)
        {
            // When points are null, the recording's own file is exported instead, so at least one
            // of the two must be present.
            var recordingFile = recording?.File;

            if (points == null && recordingFile == null)
                throw new Exception("Invalid points");

            var firstJump = jumps?.FirstOrDefault();

            // The timestamp falls back from the recording's local time to the first jump's date,
            // then to now. Any value that fails IsRecent is skipped at each step.
            var timeStamp = recording?.RecordedLocal;
            if (timeStamp == null || !timeStamp.Value.IsRecent())
                timeStamp = firstJump?.Metadata.DateOfRecording;
            if (timeStamp == null || !timeStamp.Value.IsRecent())
                timeStamp = DateTime.Now;

            // A blank recordingInfo argument takes the recording's info, or the client info when
            // no recording is given.
            if (recordingInfo.IsEmptyOrWhiteSpace())
                recordingInfo = recording?.RecordingInfo ?? AppInfo.Info.ClientInfo;

            if (filePath.IsEmptyOrWhiteSpace())
                throw new Exception("Invalid export path");

            // A weight of zero or less defers to the first jump's weight, and that too is used
            // only when positive; otherwise BodyMass stays null. A non-positive sampling frequency
            // is stored as null rather than as 0.
            var metaData = new RecordingMetadata
            {
                BodyMass = weight > 0
                    ? weight
                    : (firstJump?.Metadata.Weight ?? -1) > 0
                        ? firstJump?.Metadata.Weight
                        : null,
                SamplingFrequency = samplingFrequency <= 0 ? (int?)null : samplingFrequency,
                DateOfRecording = timeStamp,
                DataSource = dataSource,
                RecordingInfo = recordingInfo,
                CurrentZero = currentZero,
                DateOfAnalysis = firstJump?.Metadata.DateOfAnalysis,
                AthleteId = athleteId != Guid.Empty ? athleteId : (recording?.Athlete ?? firstJump?.Metadata.JumpAthlete)?.LockedFunction(a => a.SourceId)
            };
            // Explicit points take priority over the recording file. Exports are always written
            // uncompressed (false), as plain CSV.
            var exportBytes =
                points != null
                    ? CsvDataWriter.Export(filePath, points, metaData, false)
                    : CsvDataWriter.Export(filePath, recordingFile, metaData, false);
            // The file is marked non-temp and uncompressed, and its length is the byte count
            // returned by the writer.
            return new RecordingFile(filePath, exportBytes, false, false);
        }

        #endregion

        #region IRecordingExporter Interface

        #region IRecordingExporter Implementation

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
        public RecordingFile ExportRecording(
            string filePath,
            IEnumerable<SamplePoint> points,
            Recording recording,
            List<Jump> jumps,
            Guid athleteId,
            int samplingFrequency,
            string dataSource,
            string recordingInfo,
            SamplePoint currentZero = null,
            double weight = 0)
        {
            try
            {
                return _ExportRecording(
                    filePath, points,
                    recording, jumps, athleteId, samplingFrequency,
                    dataSource, recordingInfo,
                    currentZero, weight);
            }
            catch (Exception x)
            {
                // Every failure, including the argument checks, is rewrapped as an ExportException
                // with the original kept as the inner exception.
                throw new ExportException("Export error - " + x.Message, x);
            }
        }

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
        public RecordingFile AutoExportRecording(
            Recording recording, List<Jump> jumps, Guid athleteId, string athleteName,
            SamplePoint currentZero = null, double weight = 0)
        {
            try
            {
                // The auto export always reads from recording.File, so a missing recording or file
                // is rejected before any folder is touched.
                if (recording == null)
                    throw new Exception("Invalid " + ModelResources.EntityType.Recording.Lower);
                if (recording.File == null)
                    throw new Exception("Invalid " + ModelResources.EntityType.Recording.Lower + " file");
                if (ExportFolder.IsEmptyOrWhiteSpace())
                    throw new Exception("Invalid export directory");
                if (!Directory.Exists(ExportFolder))
                    throw new Exception("Export directory does not exist");

                // The athlete name comes from the argument, then the recording's athlete, then the
                // first jump's athlete. A name is required because it becomes the per-athlete
                // subfolder.
                if (athleteName.IsEmptyOrWhiteSpace())
                    athleteName = recording.Athlete?.Name;
                if (athleteName.IsEmptyOrWhiteSpace())
                    athleteName = jumps?.FirstOrDefault()?.Metadata.JumpAthlete?.Name;
                if (athleteName.IsEmptyOrWhiteSpace())
                    throw new Exception("Invalid " + ModelResources.EntityType.Athlete.Lower + " name");
                var athleteFolderName = athleteName.AsValidFileName();
                if (athleteFolderName.IsEmptyOrWhiteSpace())
                    throw new Exception("Invalid " + ModelResources.EntityType.Athlete.Lower + " folder name");

                var folderPath = Path.Combine(ExportFolder, athleteFolderName);
                // CreateDirectory does nothing when the folder already exists, so repeated exports
                // share one athlete folder.
                Directory.CreateDirectory(folderPath);

                // The date is passed as null, so the file name takes its stamp from the first jump
                // or the current time. It can therefore differ from the DateOfRecording written
                // into the file.
                var fileName = ExportFileName(athleteName, jumps, null);
                var filePath = Path.Combine(folderPath, fileName);

                return _ExportRecording(
                    filePath, null, recording, jumps, athleteId, recording.SamplingFrequency,
                    recording.DataSource, recording.RecordingInfo,
                    currentZero, weight);
            }
            catch (Exception x)
            {
                throw new ExportException("Export error - " + x.Message, x);
            }
        }

        /// <summary>
        /// Create a new RecordingLiveExporter class which can be used to export a live-generated, performance Recording
        /// </summary>
        /// <returns></returns>
        public IRecordingLiveExporter CreateLiveExporter()
        {
            // Live exports always go to a compressed temp file with no metadata.
            return new RecordingLiveExporter(null, true);
        }

        #endregion

        #endregion
    }
}
