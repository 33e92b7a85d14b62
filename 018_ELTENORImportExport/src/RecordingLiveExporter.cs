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
    /// Implementation of IRecordingLiveExporter
    /// </summary>
    public class RecordingLiveExporter : IRecordingLiveExporter
    {
        #region Properties

        private string FilePath { get; }
        private RecordingMetadata MetaData { get; }
        private bool IsCompressed { get; }

        /// <summary>
        /// Stream and Writer are set to null on Close; a null Writer marks an exporter that is
        /// already closed.
        /// </summary>
        private Stream Stream { get; set; }
        private CsvFileWriter Writer { get; set; }
        /// <summary>
        /// Config stays null until the first non-empty batch arrives, and a null Config is what
        /// marks "nothing written".
        /// </summary>
        private CsvDataWriterConfig Config { get; set; }

        private bool IsClosed { get; set; }

        #endregion

        #region Constructor,Destructor

        /// <summary>
        /// Implementation of IRecordingLiveExporter to export live data to CSV file
        /// </summary>
        /// <param name="metaData">RecordingMetadata to write to file</param>
        /// <param name="isCompressed"></param>
        public RecordingLiveExporter(RecordingMetadata metaData = null, bool isCompressed = true)
        {
            MetaData = metaData;
            IsCompressed = isCompressed;

            string filePath;
            // The temp file exists from construction onward, so a discarded exporter must delete
            // it through Clear or the finaliser.
            Stream = RecordingFile.CreateTempFileStream(out filePath, isCompressed);
            FilePath = filePath;

            Writer = new CsvFileWriter(Stream, IsCompressed);
        }

        /// <summary>
        /// Finaliser
        /// </summary>
        ~RecordingLiveExporter()
        {
            // The finaliser removes the temp file of an exporter that was never closed or cleared.
            Clear();
        }

        #endregion

        #region Implementation

        private void _WriteInitialDataRows(IEnumerable<SamplePoint> points)
        {
            if (IsClosed)
                return;

            // An empty batch writes nothing, including the header, so the column layout always
            // comes from a real point.
            if (!points.Any()) return;

            if (Config == null)
            {
                // The first point fixes the column layout for the whole file. Later points are
                // written with this same Config.
                Config = new CsvDataWriterConfig(points.First());
                CsvDataWriter.WriteStart(Writer, MetaData, Config.IsOnlyZ);
                CsvDataWriter.WriteHeaderRow(Writer, Config);
            }

            CsvDataWriter.WriteData(Writer, Config, points);
        }

        #endregion

        #region IRecordingLiveExporter interface

        /// <summary>
        /// Implementation of IRecordingLiveExporter to export live data to CSV file
        /// </summary>
        /// <param name="points">Points to add</param>
        public void AddPoints(IEnumerable<SamplePoint> points)
        {
            _WriteInitialDataRows(points);
        }

        /// <summary>
        /// Close off the output and deliver the finished RecordingFile
        /// </summary>
        /// <returns></returns>
        public RecordingFile Close()
        {
            // A second Close throws here, because Writer was set to null by the first.
            if (Writer == null)
                throw new ExportException("No CSV writer");
            if (Stream == null)
                throw new ExportException("No output stream");

            // Close stream writer
            Writer.Dispose();
            Writer = null;

            // Close off the stream
            Stream.Flush();
            // The length is read before the stream is closed, since it cannot be read afterwards.
            var length = Stream.Length;
            Stream.Close();
            Stream.Dispose();
            Stream = null;

            IsClosed = true;
            // The finaliser is suppressed once closed, so it cannot delete the file now owned by
            // the returned RecordingFile.
            GC.SuppressFinalize(this);

            // Delete the file if nothing written
            if (length < 1 || Config == null)
            {
                File.Delete(FilePath);
                return null;
            }

            // Return a new RecordingFile object
            return new RecordingFile(FilePath, length, true, IsCompressed);
        }

        /// <summary>
        /// Clear data and delete the file
        /// </summary>
        public void Clear()
        {
            // The file is deleted only if the exporter was never closed. After Close, the file
            // belongs to the returned RecordingFile.
            var doDeleteFile = !IsClosed && Stream != null;

            Writer?.Dispose();
            Stream?.Dispose();

            if (doDeleteFile)
                System.IO.File.Delete(FilePath);

            IsClosed = true;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
