using ELTENOR.Library;
using System;
using System.IO;
using System.Linq;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// A class that reads data from a ZIP-compressed CSV file.
    /// </summary>
    public class CsvzDataReader : CsvDataReader
    {
        public override string Type
        {
            get { return "CSVZ"; }
        }

        protected override CsvFileReader CreateFileReader(Stream stream)
        {
            // create the reader and see if it likes the stream we gave it
            CsvFileReader reader = new CsvFileReader(stream, true);
            try
            {
                // Surfaces bad data now, before the reader is handed to the caller.
                reader.Peek();
            }
            catch (InvalidDataException) // bad data presented, abandon
            {
                // The caller never receives this reader, so it is disposed here; null tells the
                // caller the stream was rejected.
                reader.Dispose();
                return null;
            }

            return reader;
        }
    }
}
