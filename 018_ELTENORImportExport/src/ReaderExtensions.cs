using ELTENOR.Library;
using System;
using System.IO;

namespace ELTENOR.ImportExport
{
  /// <summary>
  /// Extensions for reading numeric fields out of a parsed CSV row.
  /// </summary>
  static class ReaderExtensions
  {
    /// <summary>
    /// Tranlates the entry in the field list to a double
    /// </summary>
    /// <param name="fields">The field list</param>
    /// <param name="colIdx">The index of the field</param>
    /// <param name="colName">The field that is being read (for errors only)</param>
    /// <param name="ndp">Decimal places to round to (or -1 to preserve)</param>
    public static double Value(
      this CsvRow fields, int colIdx, string colName, int ndp = -1)
    {
      // A short row raises an error naming the column rather than an index error.
      if (fields.Count <= colIdx)
        throw new InvalidDataException("Missing " + colName + " column on a data row");

      double val = fields[colIdx].ToDoubleAgnostic();
      // Any negative ndp keeps the parsed value unrounded, not just -1.
      return ndp < 0 ? val : val.RoundTo(ndp);
    }
  }
}
