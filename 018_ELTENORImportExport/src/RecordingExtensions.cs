using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Static class for recording extension methods
    /// </summary>
    public static class RecordingExtensions
    {
        #region Recording helpers

        /// <summary>
        /// Can be used in a Recording class to ensure data is always available
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static RecordingFile GetFile(this Recording self)
        {
            // The file must already be loaded; this method never reads or creates one.
            if (self.File == null)
                throw new ArgumentException("Data not loaded");

            return self.File;
        }

        #endregion

        #region Create temp/permanent RecordingFile from points
        
        /// <summary>
        /// Create from a list of points
        /// </summary>
        /// <param name="points">Points to store</param>
        /// <param name="metaData">RecordingMetadata to write to file</param>
        /// <param name="isCompressed"></param>
        /// <returns>RecordingFile</returns>
        public static RecordingFile CreateTempRecordingFile(this IEnumerable<SamplePoint> points, RecordingMetadata metaData = null, bool isCompressed = true)
        {
            // The stream is disposed when the method returns, but the temp file stays on disk and
            // is owned by the returned RecordingFile.
            using (var fileStream = RecordingFile.CreateTempFileStream(out var filePath, isCompressed))
            {
                var exportBytes = CsvDataWriter.Export(fileStream, points, metaData, isCompressed);
                return new RecordingFile(filePath, exportBytes, true, isCompressed);
            }
        }

        /// <summary>
        /// Create a temporary file for a RecordingData object
        /// </summary>
        /// <param name="data">Data object to store</param>
        /// <param name="metaData">RecordingMetadata to write to file</param>
        /// <param name="isCompressed"></param>
        /// <returns>RecordingFile</returns>
        public static RecordingFile CreateTempRecordingFile(this RecordingData data, RecordingMetadata metaData = null, bool isCompressed = true)
        {
            return data.Points.CreateTempRecordingFile(metaData, isCompressed);
        }

        /// <summary>
        /// Create a temporary RecordingFile
        /// </summary>
        /// <param name="source">Source recording file</param>
        /// <param name="isCompressed"></param>
        /// <returns>RecordingFile</returns>
        public static RecordingFile CreateTempRecordingFile(this RecordingFile source, bool isCompressed = true)
        {
            // A null source passes through as null instead of throwing.
            if (source == null)
                return null;

            // A temp file that is already in the requested compression is returned as the same
            // instance, with no copy made.
            if (source.IsTemp && source.IsCompressed == isCompressed)
                return source;

            using (var fileStream = RecordingFile.CreateTempFileStream(out var filePath, isCompressed))
            {
                var exportBytes = CsvDataWriter.Export(fileStream, source, null, isCompressed);
                return new RecordingFile(filePath, exportBytes, true, isCompressed);
            }
        }

        /// <summary>
        /// Create a permanent RecordingFile
        /// </summary>
        /// <param name="source">Source recording file</param>
        /// <param name="filePath">File path to write to</param>
        /// <param name="appendExtension"></param>
        /// <param name="metaData">RecordingMetadata to write to file (optional)</param>
        /// <param name="isCompressed"></param>
        /// <returns>RecordingFile</returns>
        public static RecordingFile CreatePermanentRecordingFile(this RecordingFile source, string filePath, bool appendExtension, RecordingMetadata metaData = null, bool isCompressed = true)
        {
            // A null source or a blank path returns null instead of throwing.
            if (source == null || filePath.IsEmptyOrWhiteSpace())
                return null;

            // With no new metadata and unchanged compression, a plain file copy is enough. The
            // CopyAsPermanent call handles appendExtension itself.
            if (metaData == null && isCompressed == source.IsCompressed)
                return source.CopyAsPermanent(filePath, appendExtension);

            // The extension matches the output format: ".zip" when compressed, ".csv" otherwise.
            if (appendExtension)
                filePath += isCompressed ? ".zip" : ".csv";

            // FileMode.Create overwrites any existing file at the path.
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                var exportBytes = CsvDataWriter.Export(fileStream, source, metaData, isCompressed);
                return new RecordingFile(filePath, exportBytes, false, isCompressed);
            }
        }

        #endregion

        #region Read recording data from RecordingFile

        /// <summary>
        /// Read the recording data from a RecordingFile
        /// </summary>
        /// <param name="recordingFile">Input recording file</param>
        /// <returns>Recording data</returns>
        public static RecordingData ReadData(this RecordingFile recordingFile)
        {
            if (recordingFile == null)
                throw new ArgumentNullException(nameof(recordingFile));

            using (var readStream = recordingFile.OpenRead())
            {
                using (var csvReader = new RecordingDataReader())
                {
                    // Empty or unreadable streams are rejected before any header parsing.
                    if (readStream.Length <= 0 || !readStream.CanRead) throw new ArgumentException("Invalid read stream");
                    // Recordings larger than 100,000,000 bytes (about 100 MB) are refused for full
                    // reads. Metadata and stats reads have no such cap.
                    if (readStream.Length > 100000000L) throw new ArgumentException("Exceeded maximum recording size");
                    // ReadHeader must succeed before ReadData or Metadata can be used on the
                    // reader.
                    if (!csvReader.ReadHeader(readStream)) throw new ArgumentException("Unrecognised/invalid recording data");
                    return csvReader.ReadData();
                }
            }
        }

        /// <summary>
        /// Read the data points from a RecordingFile
        /// </summary>
        /// <param name="recordingFile">Input recording file</param>
        /// <param name="required"></param>
        /// <returns>Recording data points</returns>
        public static ISampleList<DataPoint> ReadDataPoints(this RecordingFile recordingFile, bool required = true)
        {
            try
            {
                // A null result at any step, or an empty list, is turned into an exception so that
                // both cases share the "required" handling below.
                var points = recordingFile.ReadData()?.Points?.ToDataPoints() ?? throw new Exception("Invalid point list");
                if (points.Count() < 1)
                    throw new Exception("Empty point list");

                return points;
            }
            catch (Exception)
            {
                // When required is false, any failure, including an I/O or header error, yields
                // null rather than an exception.
                if (!required)
                    return null;

                throw;
            }
        }

        /// <summary>
        /// Read the meta data from a RecordingFile
        /// </summary>
        /// <param name="recordingFile">Input recording file</param>
        /// <returns>Recording data</returns>
        public static RecordingMetadata ReadMetaData(this RecordingFile recordingFile)
        {
            if (recordingFile == null)
                throw new ArgumentNullException(nameof(recordingFile));

            using (var readStream = recordingFile.OpenRead())
            {
                using (var csvReader = new RecordingDataReader())
                {
                    if (readStream.Length <= 0 || !readStream.CanRead) throw new ArgumentException("Invalid read stream");
                    if (!csvReader.ReadHeader(readStream)) throw new ArgumentException("Unrecognised/invalid recording data");
                    return csvReader.Metadata;
                }
            }
        }

        /// <summary>
        /// Read partial recording data (packed stats) from a RecordingFile
        /// </summary>
        /// <param name="recordingFile">Input recording file</param>
        /// <returns>Recording data</returns>
        public static RecordingStats ReadStats(this RecordingFile recordingFile)
        {
            if (recordingFile == null)
                throw new ArgumentNullException(nameof(recordingFile));

            using (var readStream = recordingFile.OpenRead())
            {
                using (var csvReader = new RecordingDataReader())
                {
                    if (readStream.Length <= 0 || !readStream.CanRead) throw new ArgumentException("Invalid read stream");
                    if (!csvReader.ReadHeader(readStream)) throw new ArgumentException("Unrecognised/invalid recording data");
                    return csvReader.ReadStats();
                }
            }
        }

        #endregion

        #region Read recording data from associated RecordingFile

        /// <summary>
        /// Read data from recording
        /// </summary>
        /// <param name="self">Recording</param>
        /// <returns>Recording data</returns>
        public static RecordingData GetData(this Recording self)
        {
            // This throws instead of returning null when the file is not loaded. The GetDataPoints
            // overloads catch that throw and return null when required is false.
            if (self.File == null)
                throw new ArgumentException("Data not loaded");

            return self.File.ReadData();
        }

        /// <summary>
        /// Read points data from recording
        /// </summary>
        /// <param name="self">Recording</param>
        /// <param name="required"></param>
        /// <returns>Recording data points</returns>
        public static ISampleList<DataPoint> GetDataPoints(this Recording self, bool required = true)
        {
            try
            {
                var points = self.GetData()?.Points?.ToDataPoints() ?? throw new Exception("Invalid point list");
                if (points.Count() < 1)
                    throw new Exception("Empty point list");

                return points;
            }
            catch (Exception)
            {
                if (!required)
                    return null;

                throw;
            }
        }

        /// <summary>
        /// Read points data from recording, within a given time range
        /// </summary>
        /// <param name="self">Recording</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="required"></param>
        /// <returns>Recording data points</returns>
        public static ISampleList<DataPoint> GetDataPoints(this Recording self, double startTime, double endTime, bool required = true)
        {
            try
            {
                // Only points between startTime and endTime are kept, and an empty range counts as
                // a failure.
                var points = self.GetData()?.Points?.ToDataPoints(startTime, endTime) ?? throw new Exception("Invalid point list");
                if (points.Count() < 1)
                    throw new Exception("Empty point list");

                return points;
            }
            catch (Exception)
            {
                if (!required)
                    return null;

                throw;
            }
        }

        #endregion
    }
}
