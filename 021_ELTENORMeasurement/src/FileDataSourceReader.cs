/*
 * Offers two mutually exclusive ways to read a measurement file: as a plain text stream, or
 * through an ImportReader built with the import options. Each reader is created lazily on first
 * access of its property. Getting one reader disposes and drops the other, so at most one is open
 * at a time. Reset rewinds an open stream to the start and discards any import reader, while Clear
 * and Dispose release both.
 */
using System;
using System.IO;
using ELTENOR.ImportExport;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;

namespace ELTENOR.Measurement
{
    public class FileDataSourceReader : IDisposable
    {
        #region [ Properties ]

        public string Filename { get; }

        public DataImportOptions Options { get; }

        #endregion

        #region [ _IveBeens ]

        private StreamReader _StreamReader;

        private ImportReader _ImportReader;

        #endregion

        #region [ Constructor ]

        public FileDataSourceReader(string filename, DataImportOptions options)
        {
            Filename = filename;
            Options = options;
        }

        #endregion

        #region [ Properties ]

        /// <summary>
        /// Getting this closes any open import reader first, then opens the file once and reuses it
        /// after that; if opening throws, the error is dropped and null is returned.
        /// </summary>
        public StreamReader StreamReader
        {
            get
            {
                ClearImport();
                try
                {
                    if (_StreamReader == null)
                    {
                        _StreamReader = new StreamReader(Filename);
                    }
                }
                catch (Exception e)
                {
                    //do nothing
                }

                return _StreamReader;
            }
        }

        /// <summary>
        /// Works like StreamReader in reverse: it disposes the open stream, then builds the import
        /// reader once; if building fails, the result is null.
        /// </summary>
        public ImportReader ImportReader
        {
            get
            {
                ClearStream();
                try
                {
                    if (_ImportReader == null)
                    {
                        _ImportReader = new ImportReader(Filename, Options);
                    }
                }
                catch (Exception e)
                {
                    //do nothing
                }

                return _ImportReader;
            }
        }

        /// <summary>
        /// True only while a stream reader is held; reading the ImportReader property turns this
        /// false.
        /// </summary>
        public bool IsStream => _StreamReader != null;

        public bool IsImport => _ImportReader != null;

        #endregion

        #region [ Methods ]

        public void Reset(string filetype = "", bool canScale = false, bool canAssignChannels = false, bool? canRealTime = true)
        {
            Options.ResetAbilities(filetype, canScale, canAssignChannels, canRealTime);

            if (_StreamReader != null)
            {
                // The reader has already buffered characters read ahead of the current position;
                // without discarding them, reads after the seek would return that old text.
                _StreamReader.DiscardBufferedData();
                //reset stream to satrt
                _StreamReader.BaseStream.Seek(0, SeekOrigin.Begin);
                _StreamReader.BaseStream.Position = 0;
            }

            if (_ImportReader != null)
            {
                // The import reader is not rewound but disposed, so the next ImportReader access
                // builds a fresh one from the file.
                ClearImport();
            }
        }
        
        private void ClearStream()
        {
            if (_StreamReader == null)
            {
                return;
            }
            _StreamReader.Dispose();
            _StreamReader = null;
        }
        
        private void ClearImport()
        {
            if (_ImportReader == null)
            {
                return;
            }
            _ImportReader.Dispose();
            _ImportReader = null;
        }
        
        public void Clear()
        {
            ClearStream();
            ClearImport();
        }
        
        #endregion
                
        #region IDisposable Support

        // To detect redundant calls
        private bool disposedValue;

        /// <summary>
        /// Only the first call does anything; later calls return at once, and readers are released
        /// only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposedValue)
            {
                return;
            }
            if (disposing)
            {
                Clear();
            }
            disposedValue = true;
        }

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

        #endregion
    }
}
