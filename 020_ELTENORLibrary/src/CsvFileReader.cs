namespace ELTENOR.Library
{
  using System.IO;
  using System.IO.Compression;
  using System.Text;

  /// <summary>
  /// A StreamReader that provides methods to read and parse one 'csv' formatted line.
  /// The line is determined by a CrLf (during ReadLine) and an (unlimited) set of "," separated elements.
  /// This does not do much more than string tokenizer can do (...which can't be extended to support reading of fancier escaped character sequences).
  /// You can pass in your own reference and it will be cleared before being reused.
  /// </summary>
  public class CsvFileReader : StreamReader
  {
    /// <summary>
    /// The encoding is UTF-8, with byte-order-mark detection on.
    /// </summary>
    public const int DefaultBufferSize = 1024;
    private int _lineNumber;

    /// <summary>
    /// Number of lines read from the file.
    /// </summary>
    public int LineNumber { get { return (_lineNumber); } }

    /// <summary>
    /// Instance field rather than a constant: the default number of blank or comment lines skipped
    /// before giving up.
    /// </summary>
    private int DEF_SKIP_LINES = 100;

    /// <summary>
    /// Open a CSV StreamReader using the provided file (already open) stream
    /// </summary>
    /// <param name="stream"></param>
    public CsvFileReader (Stream stream) : base (stream, Encoding.UTF8, true, DefaultBufferSize, leaveOpen : true)
    {
      _lineNumber = 0;
    }

    /// <summary>
    /// With compression the reader owns only the GZipStream it wraps around the stream; the
    /// GZipStream leaves the caller's stream open.
    /// </summary>
    public CsvFileReader (Stream stream, bool compressed) : base (compressed ? _CompressedStream (stream) : stream, Encoding.UTF8, true, DefaultBufferSize, leaveOpen : !compressed)
    {
      _lineNumber = 0;
    }

    private static Stream _CompressedStream(Stream stream)
    {
      return new GZipStream (stream, CompressionMode.Decompress, leaveOpen : true);
    }

    /// <summary>
    /// Reads a CSV formatted line as a string.
    /// </summary>
    /// <returns>The line if successful, otherwise null</returns>
    public override string ReadLine()
    {
      string line= base.ReadLine ();
      // Counts physical lines read, including blank and skipped ones.
      if (line != null) _lineNumber++;
      return (line);
    }

    public string ReadContentLine(int maxSkipLines)
    {
      do
      {
        string line = ReadLine();
        // After maxSkipLines blank lines, the next line is returned even when blank. At end of
        // stream this returns null. With 0, the first line is returned as it is.
        if (--maxSkipLines < 0 || !string.IsNullOrWhiteSpace(line)) return line;
      } while (!EndOfStream);
      return null;
    }

    public string ReadContentLine()
    {
      return ReadContentLine(DEF_SKIP_LINES);
    }

    /// <summary>
    /// Returns false for a blank line and at end of stream. The row's line number is still set.
    /// </summary>
    public bool ReadRow (CsvRow row)
    {
      row.LineText = ReadLine();
      row.LineNumber = _lineNumber;

      return row.Count > 0;
    }

    public CsvRow ReadNextRowSkip(bool skipEmpty = true, bool skipBlank = true, bool skipComment = true)
    {
      while (!EndOfStream)
      {
        // EndOfStream is checked before each read, so a null line is never parsed as a row here.
        CsvRow row = new CsvRow();
        ReadRow(row);

        if (skipEmpty && row.IsEmpty) continue;
        if (skipComment && row.IsComment) continue;
        if (skipBlank && row.IsBlank) continue;

        return row;
      }
      return null;
    }

    public CsvRow ReadNextRowNoSkip()
    {
      if (EndOfStream) return null;
      CsvRow row = new CsvRow();
      ReadRow(row);
      return row;
    }

    public CsvRow ReadNextRow(int maxSkipLines)
    {
      while (!EndOfStream)
      {
        CsvRow row = new CsvRow();
        ReadRow(row);

        // After maxSkipLines rows are skipped, the next row is returned even if it is blank or a
        // comment.
        if ((!row.IsBlank && !row.IsComment) || --maxSkipLines < 0) return row;
      }
      return null;
    }

    public CsvRow ReadNextRow(bool skipBlankOrCommentRow = false)
    {
      if(!skipBlankOrCommentRow) return ReadNextRowNoSkip();
      return ReadNextRow(DEF_SKIP_LINES);
    }
  }
}
