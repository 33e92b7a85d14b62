using System;
using System.IO;
using ELTENOR.Model;
using ELTENOR.Sample;
using CsvFileWriter = ELTENOR.Library.CsvFileWriter;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Interface for recording file readers
    /// </summary>
    public interface IRecordingDataReader : IDisposable
    {
        #region Properties

        /// <summary>
        /// Get the data header's file type string
        /// </summary>
        string Type { get; }

        /// <summary>
        /// Get the data header's file version string
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Recording type
        /// </summary>
        RecordingType RecordingType { get; }

        /// <summary>
        /// Recording output type
        /// </summary>
        RecordingOutput RecordingOutput { get; }

        /// <summary>
        /// Recording meta data
        /// </summary>
        RecordingMetadata Metadata { get; }

        /// <summary>
        /// Is this a valid, existing, opened, file?
        /// </summary>
        bool IsValid { get; }

        #endregion

        #region File header

        /// <summary>
        /// 'File opener' implementation
        /// Reads version control info from the RecordingData file
        /// Test to confirm that the data file is of the required type + version for this reader
        /// </summary>
        /// <param name="stream">Input stream</param>
        /// <returns>True if successful and this reader can be subsequently used to read the file data</returns>
        bool ReadHeader(Stream stream);

        #endregion

        #region File data

        /// <summary>
        /// Read data from a recording file into a RecordingData object
        /// </summary>
        /// <returns>Recording data - no exceptions</returns>
        RecordingData ReadData();

        /// <summary>
        /// Read data from a recording file into a RecordingStats object
        /// </summary>
        /// <returns>Recording stats - no exceptions</returns>
        RecordingStats ReadStats();

        /// <summary>
        /// Copy body content from a permanent RecordingFile into a temporary one
        /// </summary>
        /// <param name="writer">Output CsvFileWriter to write to</param>
        void CopyBody(CsvFileWriter writer);

        #endregion
    }
}
