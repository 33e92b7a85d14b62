namespace ELTENOR.Library
{
  using System.IO;
  using System.IO.Compression;
  using System.Text;

  /// <summary>
  /// A StreamWriter that provides methods to write one 'csv' formatted line.
  /// The line is terminated by a line break (during WriteLine) and holds an (unlimited) set of "," separated elements.
  /// </summary>
  public class CsvFileWriter : StreamWriter
  {
    public const int DefaultBufferSize = 1024;
    private int _lineNumber;

    /// <summary>
    /// Number of lines written to the file.
    /// </summary>
    public int LineNumber { get { return (_lineNumber); } }

    /// <summary>
    /// Open a CSV StreamWriter using the provided file (already open) stream
    /// </summary>
    /// <param name="stream"></param>
    public CsvFileWriter (Stream stream) : base (stream, Encoding.UTF8, DefaultBufferSize, leaveOpen : true)
    {
      _lineNumber = 0;
    }

    /// <summary>
    /// The GZip stream is owned and closed with this writer; the base stream stays open. Disposing
    /// the writer is what writes the GZip trailer.
    /// </summary>
    public CsvFileWriter(Stream stream, bool compressed) : base(compressed ? _CompressedStream(stream) : stream, Encoding.UTF8, DefaultBufferSize, leaveOpen : !compressed)
    {
      _lineNumber = 0;
    }

    private static Stream _CompressedStream(Stream stream)
    {
      return new GZipStream(stream, CompressionLevel.Optimal, leaveOpen : true);
    }

    public void WriteRow (CsvRow row)
    {
      WriteLine(row.LineText);
      // The row receives its one-based line number after the write.
      row.LineNumber = ++_lineNumber;
    }

    public void WriteRow(string csvRow)
    {
      // The line number is counted before the write, which is the reverse order of
      // WriteRow(CsvRow). The text is written as given, with no quoting.
      _lineNumber++;
      WriteLine(csvRow);
    }

  }
}
