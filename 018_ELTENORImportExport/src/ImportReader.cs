/*
 * Wraps one IDataImport reader for a single file together with a shared DataImportOptions.
 * ReadHeader must run first. It disposes any previous reader, resets the option abilities, then
 * tries a Bsf reader. If that fails, it resets the abilities again and drops the reader. Until a
 * header read succeeds, the pass-through properties return fallbacks and GetPoints returns null.
 */
using ELTENOR.Library;
using ELTENOR.Sample;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static System.Diagnostics.Debug;

using Newtonsoft.Json;

namespace ELTENOR.ImportExport
{
    public class ImportReader : IDisposable
    {
        public string Filename { get; }
        #region DataImport

        private IDataImport _DataImport;

        #endregion DataImport
        #region Properties

        public string Type
        {
            get
            {
                if (_DataImport == null) return "";
                return _DataImport.Type;
            }
        }

        public uint Version
        {
            get
            {
                if (_DataImport == null) return 0;
                return _DataImport.Version;
            }
        }
        public int SamplingFrequency
        {
            get
            {
                if (_DataImport == null) return 0;
                return _DataImport.SamplingFrequency;
            }
        }
        public DateTime RecordingDate
        {
            get
            {
                // Falls back to the current time, so two reads without a reader can differ.
                if (_DataImport == null) return DateTime.Now;
                return _DataImport.RecordingDate;
            }
        }
        public double BodyMass
        {
            get
            {
                if (_DataImport == null) return -1;
                return _DataImport.BodyMass;
            }
        }

        public bool IsValid { get { return _DataImport != null && _DataImport.IsValid; } }

        public bool IsOpen { get { return _DataImport != null && _DataImport.IsOpen; } }

        public DataImportOptions Options { get; }

        #endregion Properties

        #region Constructor

        public ImportReader(string filename, DataImportOptions options)
        {
            Filename = filename;
            Options = options;
        }

        #endregion Constructor
        #region Process

        public bool ReadHeader()
        {
            Clear();

            Options.ResetAbilities();

            // Only the Bsf format is attempted, and it receives the shared options instance.
            _DataImport = new BsfDataImport();

            if (_DataImport.ReadHeader(Filename, Options)) return true;

            // Undoes any abilities the failed read may have set, then disposes the reader so
            // IsValid and IsOpen read false.
            Options.ResetAbilities();

            Clear();

            return false;
        }

        public List<ISampleList<DataPoint>> GetPoints(uint count)
        {
            // Returns null when no header read has succeeded.
            return _DataImport?.GetPoints(count);
        }

        public void Close()
        {
            // Close keeps the reader instance, unlike Clear, which disposes it and sets it to
            // null.
            _DataImport?.Close();
        }
        public void Clear()
        {
            if (_DataImport == null) return;
            _DataImport.Dispose();
            _DataImport = null;
        }

        #endregion Process
        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Only managed cleanup runs, through Clear. Later calls do nothing once disposedValue is
        /// set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Clear();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion IDisposable Support
    }
}
