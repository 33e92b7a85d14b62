using System;
using System.Collections.Generic;
using System.IO;

using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Readers are expected to be used in order: ReadHeader first, then GetPoints in batches, then
    /// Close or Dispose. The header-derived properties (Type, Version, SamplingFrequency,
    /// RecordingDate, BodyMass) hold data only after ReadHeader returns true. GetPoints returns a
    /// list of sample lists rather than a single one, so one call can yield several channels or
    /// series at once.
    /// </summary>
    internal interface IDataImport : IDisposable
    {
        /// <summary>
        /// Text defining the file type
        /// </summary>
        string Type { get; }
        /// <summary>
        /// File version
        /// </summary>
        uint Version { get; }
        /// <summary>
        /// Sampling frequency in Hz
        /// </summary>
        int SamplingFrequency { get; }
        /// <summary>
        /// Recording date
        /// </summary>
        DateTime RecordingDate { get; }
        /// <summary>
        /// Body mass in Kg
        /// </summary>
        double BodyMass { get; }

        /// <summary>
        /// File opener - return true if file type identified and can be opened or false if not
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        bool ReadHeader(string filename, DataImportOptions options);
        /// <summary>
        /// Is the file open and valid?
        /// </summary>
        bool IsValid { get; }
        /// <summary>
        /// Is the file open?
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Get the next (n) points from the file
        /// </summary>
        /// <param name="count">Number of points to retreive</param>
        /// <returns></returns>
        List<ISampleList<DataPoint>> GetPoints(uint count);
        /// <summary>
        /// Close the file
        /// </summary>
        void Close();
    }
}
