using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.IO;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Provides methods for reading data recordings in .csv and .csvz files
    /// </summary>
    /// <remarks>Recording data is not loaded from file until ReadData is called.<br/>
    /// After ReadData or ReadStats the reader is closed and ReadHeader must be called again.<br/>
    /// Before reading data, call ReadHeader once to populate RecordingType, RecordingOutput, and Version</remarks>
    public class RecordingDataReader: IRecordingDataReader
    {
        /// <summary>
        /// ReadHeader tries the readers in this order, and the first whose header read succeeds
        /// wins.
        /// </summary>
        private static readonly List<Type> _readers;

        static RecordingDataReader()
        {
            _readers = new List<Type>();
            // CSV is registered, and therefore tried, before CSVZ.
            RegisterDataReader<CsvDataReader>();
            RegisterDataReader<CsvzDataReader>();
        }
        /// <summary>
        /// Registered types also need a public parameterless constructor, because ReadHeader
        /// creates them with Activator.CreateInstance.
        /// </summary>
        public static void RegisterDataReader<T>() 
            where T:IRecordingDataReader
        {
            //assign the type of the T
            Type type = typeof(T);

            _readers.Add(type);
        }

        public string Type { get { return _dataReader?.Type; } }
        public string Version { get { return _dataReader?.Version; } }
        /// <summary>
        /// Without a successful ReadHeader these fall back to None, the strings to
        /// null, and IsValid to false.
        /// </summary>
        public RecordingType RecordingType { get { return _dataReader?.RecordingType ?? RecordingType.None; } }
        public RecordingOutput RecordingOutput { get { return _dataReader?.RecordingOutput ?? RecordingOutput.None; } }
        public RecordingMetadata Metadata { get { return _dataReader?.Metadata; } }

        public bool IsValid { get { return _dataReader?.IsValid ?? false; } }


        private IRecordingDataReader _dataReader;
        private bool disposedValue;

        private void ClearReader()
        {
            if(_dataReader == null)
            {
                return;
            }
            _dataReader.Dispose();
            _dataReader = null;
        }

        public bool ReadHeader(Stream stream)
        {
            // Any previously opened reader is disposed first, so a failed call leaves no reader
            // open.
            ClearReader();

            // The stream must be seekable. Each format attempt rewinds here because a failed
            // attempt may have consumed bytes.
            long startPosition = stream.Position;


            //start a new reader for each type
            //try to read the header, if its successful then break
            foreach(var readerType in _readers)
            {
                IRecordingDataReader dataReader = null;
                using (new DisposeAction(() => { dataReader?.Dispose(); } ))
                {
                    dataReader = Activator.CreateInstance(readerType) as IRecordingDataReader;
                    if(dataReader == null)
                    {
                        //this shouldn't happen because we check the type when adding
                        continue;
                    }

                    stream.Seek(startPosition, SeekOrigin.Begin);

                    if (!dataReader.ReadHeader(stream))
                    {
                        continue;
                    }

                    _dataReader = dataReader;
                    // Clearing the local hands ownership to _dataReader, so the DisposeAction does
                    // not dispose the reader being kept.
                    dataReader = null;

                    return true;
                }
            }

            // This is also reached when no reader is registered. The stream is then left wherever
            // the last attempt stopped.
            return false;
        }

        /// <summary>
        /// Read recording data from the file
        /// </summary>
        /// <returns>The data in the file</returns>
        /// <exception cref="InvalidOperationException">Thrown if the file is not open or the header is invalid</exception>
        public RecordingData ReadData()
        {
            if (_dataReader == null)
            {
                throw new InvalidOperationException("Recording reader is not open");
            }

            var recordingData = _dataReader.ReadData();


            //clear the reader, we can no longer read data because the stream has been consumed
            ClearReader();

            return recordingData;
        }


        public RecordingStats ReadStats()
        {
            if (_dataReader == null)
            {
                throw new InvalidOperationException("Recording reader is not open");
            }

            var recordingData = _dataReader.ReadStats();

            //clear the reader, we can no longer read data because the stream has been consumed
            ClearReader();

            return recordingData;
        }

        /// <summary>
        /// Unlike ReadData and ReadStats, this leaves the reader open.
        /// </summary>
        public void CopyBody(CsvFileWriter writer)
        {
            if (_dataReader == null)
            {
                throw new InvalidOperationException("Recording reader is not open");
            }

            _dataReader.CopyBody(writer);
        }

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing.
            if (!disposedValue)
            {
                ClearReader();

                disposedValue = true;
            }
        }

        ~RecordingDataReader()
        {
            Dispose(false);
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
