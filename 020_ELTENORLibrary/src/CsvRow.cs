namespace ELTENOR.Library
{
  using System.Collections.Generic;
  using System.Text;

  /// <summary>
  /// One 'csv' formatted line held as a list of "," separated elements.
  /// Elements containing quotes or commas are written quoted, with embedded quotes doubled.
  /// </summary>
  public class CsvRow : List<string>
  {
    /// <summary>
    /// Setting the text discards the current elements and parses the new line.
    /// </summary>
    public string LineText { get { return GetLineText(); } set { ReadLineText(value); } }

    public int LineNumber { get; set; }

    public bool IsEmpty { get { return Count == 0; } }

    /// <summary>
    /// An empty row is also blank.
    /// </summary>
    public bool IsBlank
    {
      get
      {
        foreach (string cell in this)
        {
          if (!string.IsNullOrWhiteSpace(cell)) return false;
        }
        return true;
      }
    }

    /// <summary>True if the first element starts with ";" or "#".</summary>
    public bool IsComment { get { return Count > 0 && this[0].TrimStart().StartsWith(new string[] { ";", "#" }); } }

    public CsvRow() { }

    public CsvRow(params string[] args)
    {
      foreach (string cell in args) Add(cell);
    }

    public CsvRow(string line)
    {
      ReadLineText(line);
    }

    public void AddBlanks(int count = 1)
    {
      for (int i = 0; i < count; i++) Add("");
    }

    public string GetLineText()
    {
      var builder = new StringBuilder();
      bool first = true;
      foreach (string cell in this)
      {
        if (!first) builder.Append(',');
        if (cell != null)
        {
          // Only quotes and commas trigger quoting: `a"b` is written as `"a""b"`. A null element
          // is written as nothing, the same as an empty one. Leading spaces and line breaks are
          // written as they are.
          if (cell.IndexOfAny(new[] { '"', ',' }) >= 0) builder.Append('"').Append(cell.Replace("\"", "\"\"")).Append('"');
          else builder.Append(cell);
        }
        first = false;
      }
      return builder.ToString();
    }

    /// <summary>
    /// Replaces the contents with the elements parsed from the line.
    /// </summary>
    /// <returns>True if any element was read</returns>
    public bool ReadLineText(string line)
    {
      // The row is cleared before parsing, so a null or whitespace line leaves an empty row and
      // returns false.
      Clear();
      if (string.IsNullOrWhiteSpace(line)) return false;

      int pos = 0;
      while (pos < line.Length)
      {
        string cell;
        if (line[pos] == '"')
        {
          int start = ++pos;
          while (pos < line.Length)
          {
            if (line[pos] == '"')
            {
              // A lone quote ends the element; a doubled quote is kept and shrunk to one quote
              // below. An unclosed quote takes the rest of the line.
              if (pos + 1 >= line.Length || line[pos + 1] != '"') break;
              pos++;    // Doubled quote within a quoted element
            }
            pos++;
          }
          cell = line.Substring(start, pos - start).Replace("\"\"", "\"");
        }
        else
        {
          int start = pos;
          while (pos < line.Length && line[pos] != ',') pos++;
          cell = line.Substring(start, pos - start);
        }
        Add(cell);

        // Skip anything up to the next separator
        while (pos < line.Length && line[pos] != ',') pos++;

        // A trailing separator ends with an empty element
        if (pos < line.Length && ++pos == line.Length) Add("");
      }
      return Count > 0;
    }

    public override string ToString()
    {
      return LineText;
    }
  }
}
