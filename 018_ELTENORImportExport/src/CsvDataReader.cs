/*
 * Reads a force-plate recording from a CSV stream in two phases: ReadHeader parses the version
 * line, the key/value metadata rows and the 'Time' column-header row, then leaves the reader open
 * on the first data row. One of ReadData, ReadStats or CopyBody must follow, and each consumes the
 * rest of the stream and then disposes the reader, so a new ReadHeader call is needed before
 * reading again. The header row is turned into a ColumnMapping of column indexes, which sets
 * RecordingType and RecordingOutput and drives how each data row becomes a SamplePoint. ReadStats
 * keeps only the first two points and the latest one in memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Open a CsvRecording and read data from it.
    /// </summary>
    public class CsvDataReader : IRecordingDataReader
    {
        #region Types

        /// <summary>
        /// Column index for each known header name, -1 when that column was not found in the header
        /// row.
        /// </summary>
        private class ColumnMapping
        {
            /// <summary>
            /// Highest index among the force, component and aux columns (Time and custom columns
            /// are not included); the custom column pairs are searched for after this position.
            /// </summary>
            public int MaxIndex => MathUtils.Max(Fz, FzLeft, FxLeft, FyLeft, COPxLeft, COPyLeft, FzRight, FxRight,
                FyRight, COPxRight, COPyRight, CmptsFz1Left, CmptsFz2Left, CmptsFz3Left, CmptsFz4Left, CmptsFx12Left,
                CmptsFx34Left, CmptsFy14Left, CmptsFy23Left, CmptsFz1Right, CmptsFz2Right, CmptsFz3Right,
                CmptsFz4Right, CmptsFx12Right, CmptsFx34Right, CmptsFy14Right, CmptsFy23Right, FzAuxA, FxAuxA, FyAuxA,
                COPxAuxA, COPyAuxA, FzAuxB, FxAuxB, FyAuxB, COPxAuxB, COPyAuxB);
            public int Time = -1;
            public int Fz = -1;
            public int FzLeft = -1;
            public int FxLeft = -1;
            public int FyLeft = -1;
            public int COPxLeft = -1;
            public int COPyLeft = -1;
            public int FzRight = -1;
            public int FxRight = -1;
            public int FyRight = -1;
            public int COPxRight = -1;
            public int COPyRight = -1;

            public int CmptsFz1Left = -1;
            public int CmptsFz2Left = -1;
            public int CmptsFz3Left = -1;
            public int CmptsFz4Left = -1;
            public int CmptsFx12Left = -1;
            public int CmptsFx34Left = -1;
            public int CmptsFy14Left = -1;
            public int CmptsFy23Left = -1;
            public int CmptsFz1Right = -1;
            public int CmptsFz2Right = -1;
            public int CmptsFz3Right = -1;
            public int CmptsFz4Right = -1;
            public int CmptsFx12Right = -1;
            public int CmptsFx34Right = -1;
            public int CmptsFy14Right = -1;
            public int CmptsFy23Right = -1;

            public int FzAuxA = -1;
            public int FxAuxA = -1;
            public int FyAuxA = -1;
            public int COPxAuxA = -1;
            public int COPyAuxA = -1;
            public int FzAuxB = -1;
            public int FxAuxB = -1;
            public int FyAuxB = -1;
            public int COPxAuxB = -1;
            public int COPyAuxB = -1;

            /// <summary>
            /// Parallel lists: entry i holds a custom base name and the indexes of its left and
            /// right columns.
            /// </summary>
            public readonly List<string> CustomNames = new List<string>();
            public readonly List<int> CustomLeft = new List<int>();
            public readonly List<int> CustomRight = new List<int>();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Upper bound on reader.LineNumber while searching for the 'Time' row, so a file without
        /// one is rejected rather than scanned to its end.
        /// </summary>
        private const int MAX_SKIP_LINES = 100;

        /// <summary>
        /// Open reader between a successful ReadHeader and the next ReadData, ReadStats, CopyBody
        /// or Dispose; IsValid reports whether it is set.
        /// </summary>
        private CsvFileReader _reader;

        private ColumnMapping _columnMap;
        private CsvRow _headerRow; // Need to keep for CopyBody

        #endregion

        #region Properties

        /// <see cref="IRecordingReader.Type"/>
        public virtual string Type => "CSV";

        /// <see cref="IRecordingDataReader.Version"/>
        public string Version { get; private set; }

        /// <see cref="IRecordingDataReader.RecordingType"/>
        public RecordingType RecordingType { get; private set; }

        /// <see cref="IRecordingDataReader.RecordingOutput"/>
        public RecordingOutput RecordingOutput { get; private set; }

        /// <see cref="IRecordingDataReader.Metadata"/>
        public RecordingMetadata Metadata { get; private set; }

        /// <see cref="IRecordingDataReader.IsValid"/>
        public bool IsValid => _reader != null;

        #endregion

        #region Methods

        /// <summary>
        /// Clear the current reader for this object
        /// </summary>
        protected void ClearReader()
        {
            // Safe to call repeatedly: a second call finds no reader and does nothing.
            if (_reader == null)
                return;     // There is no packaged reader currently attached

            _reader.Dispose();
            _reader = null;
        }

        /// <summary>
        /// Start the reader on the given source stream and read the csv head section to yield the metadata 
        /// and determine the column mapping.  It leaves the reader positioned on the first data row but
        /// changes no data in this instance.
        /// </summary>
        /// <param name="stream">The input stream to read data from</param>
        /// <returns>True if ok, false on any error</returns>
        public bool ReadHeader(System.IO.Stream stream)
        {
            // Only one open stream per instance; ReadData, ReadStats, CopyBody or Dispose must
            // release the previous one first.
            if (_reader != null)
                throw new InvalidOperationException("Csv recording stream is already open");

            CsvFileReader reader = null;

            // The cleanup lambda disposes the local reader whenever this block is left early,
            // including by an exception from _ReadCsvHeader. Setting reader to null after handing
            // it to _reader is what keeps the successful reader open.
            using (new DisposeAction(()
                                     =>
                {
                    reader?.Dispose();
                }))
            {
                reader = CreateFileReader(stream);

                if (reader == null)
                    return false;

                // A false result means the first line was not recognised as an export header.
                // Unsupported versions or a missing Time or force column throw
                // InvalidDataException instead, and that exception propagates to the caller.
                if (!_ReadCsvHeader(reader))
                    return false;

                _reader = reader;
                reader = null;
                return true;
            }
        }

        /// <summary>
        /// Continue to read all the data from the current reader.  
        /// </summary>
        /// <returns>All the data... or null if anything goes wrong</returns>
        public RecordingData ReadData()
        {
            if (_reader == null)
                throw new InvalidOperationException("Csv recording stream is not open");

            int dummy;
            // isStats is false, so every data row becomes a point in the result; the count output
            // is not needed here.
            RecordingData result = _ReadCsvData(_reader, false, out dummy);

            // The reader is released whether or not reading succeeded, so a second ReadData call
            // throws until ReadHeader runs again.
            ClearReader();
            return result;
        }

        /// <summary>
        /// Continue to read all the data but with care not to read it a bunch of times, then compute the
        /// summary statistics on it.
        /// </summary>
        /// <returns>The statistics, or null if anything goes wrong</returns>
        public RecordingStats ReadStats()
        {
            if (_reader == null)
                throw new InvalidOperationException("Csv recording stream is not open");

            // We want the data, but try to avoid keeping much in memory...
            int count;
            // In stats mode the points list holds at most three entries: the first, the second and
            // the last row read, while count still covers every row.
            var result = _ReadCsvData(_reader, true, out count);

            ClearReader();

            // _ReadCsvData, as shown, always returns a RecordingData, so this check guards against
            // a null from a derived or future change.
            if (result == null)
                return null;

            // We just need the summary data...
            return new RecordingStats(
                result.RecordingType,
                result.RecordingOutput,
                count,
                result.Points?.FirstItem(),
                result.Points?.IndexedItem(1),
                result.Points.LastItem());
        }

        /// <summary>
        /// Re-emits the saved column-header row and then each remaining data row unchanged, so
        /// ReadHeader must have run first. Metadata lines above the header row are not written by
        /// this method.
        /// </summary>
        public void CopyBody(CsvFileWriter writer)
        {
            if (_headerRow == null)
                throw new InvalidOperationException("Csv recording header row unavailable");
            if (_reader == null)
                throw new InvalidOperationException("Csv recording stream is not open");

            writer.WriteRow(_headerRow);

            var source = _reader;
            // ReadNextRowSkip returning null also ends the copy before EndOfStream is reached.
            while (!source.EndOfStream)
            {
                var nextRow = source.ReadNextRowSkip();
                if (nextRow == null)
                    break;

                writer.WriteRow(nextRow);
            }

            // The stream is consumed, so the reader is released just as in ReadData and ReadStats.
            ClearReader();
        }

        /// <summary>
        /// Allow a csv variant to override with a derived type, if they wish...
        /// </summary>
        protected virtual CsvFileReader CreateFileReader(System.IO.Stream stream)
        {
            // Returning null from an override makes ReadHeader return false.
            return new CsvFileReader(stream);
        }

        /// <summary>
        /// Read the header data from the input stream.
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <returns>True if ok, false otherwise</returns>
        private bool _ReadCsvHeader(CsvFileReader reader)
        {
            // Initialize them to nulls or zero or unknown...
            Version = null;
            // Properties and mapping are reset up front, so a failed or throwing header read
            // leaves no values from an earlier stream.
            RecordingType = default(RecordingType);
            RecordingOutput = default(RecordingOutput);
            Metadata = null;

            _columnMap = null;
            _headerRow = null;

            // First read the version data...
            var version = CsvDataWriter.CheckExportFileHeader(reader.ReadLine());
            // A negative value means the header line is not recognised, which is a soft failure; a
            // recognised but unsupported version throws.
            if (version < 0)
                return false;
            if (version < 1 || version > 2)
            {
                throw new System.IO.InvalidDataException(
                    $@"LorreTra recording csv file version {version} is not supported");
            }

            var metadata = new RecordingMetadata();

            // Rows are matched by their first cell. Unknown keys are ignored, and the loop ends at
            // the 'Time' row or at the line limit.
            while (!reader.EndOfStream && reader.LineNumber < MAX_SKIP_LINES)
            {
                // What kind of line is it, comment or data (with one or more items)
                var row = reader.ReadNextRow(99);   // Allow up to 99 items on the head rows
                // Blank lines and single-cell lines carry no key/value pair and are skipped.
                if (row.Count < 2)
                    continue;

                // Column headers are 'Time', then 'Left' and 'Right' and maybe 'Z Left'...
                if (row[0].EQNoCase("Weight"))
                {
                    var mass = row[1].ToDoubleAgnostic();
                    // Negative weights are ignored, leaving the metadata default.
                    if (mass >= 0)
                        metadata.BodyMass = mass;
                }
                else if (row[0].EQNoCase("Frequency"))
                {
                    // The value is truncated to an int, so "1000.7" gives 1000; zero or negative
                    // results are ignored.
                    var freq = (int) row[1].ToDoubleAgnostic();
                    if (freq > 0)
                        metadata.SamplingFrequency = freq;
                }
                else if (row[0].EQNoCase("Recording Date"))
                {
                    // Dates that fail to parse or are not after DateTimeExtensions.MinValue are
                    // ignored; the analysis date below has no such lower bound.
                    if (DateTime.TryParse(row[1], out var dateTime) && dateTime > DateTimeExtensions.MinValue)
                        metadata.DateOfRecording = dateTime;    
                }
                else if (row[0].EQNoCase("Data Source"))
                {
                    metadata.DataSource = row[1].Trim();
                }
                else if (row[0].EQNoCase("Recording Info"))
                {
                    metadata.RecordingInfo = row[1].Trim();
                }
                else if (row[0].EQNoCase("Analysis Date"))
                {
                    if (DateTime.TryParse(row[1], out var dateTime))
                        metadata.DateOfAnalysis = dateTime;
                }
                else if (row[0].EQNoCase("AthleteId"))
                {
                    if (Guid.TryParse(row[1], out var guid))
                        metadata.AthleteId = guid;
                }
                else if (row[0] == "Tare" || row[0] == "Z Tare")
                {
                    // Needs both a left and a right value, that is three cells in the row.
                    if (row.Count > 2)
                    {
                        metadata.CurrentZero = new SamplePoint(0,
                            row[1].ToDoubleAgnostic(),
                            row[2].ToDoubleAgnostic());
                    }
                }
                // This is the time to break out of the loop...
                else if (row[0].EQNoCase("Time"))
                {
                    // Builds _columnMap and saves the header row; the next row read will be the
                    // first data row.
                    _ReadColumnHeaders(row);
                    break;
                }
            }

            // Reached when the loop ran out of lines or hit the line limit without seeing a 'Time'
            // row.
            if (_columnMap == null)
                throw new System.IO.InvalidDataException("Time column missing from csv");

            // Every file is treated as dual with vertical force. Each extra output flag is added
            // only when both the left and the right column index are greater than zero.
            RecordingType = RecordingType.Dual;
            RecordingOutput = RecordingOutput.ForceZ;
            if (_columnMap.FxLeft > 0 && _columnMap.FxRight > 0)
                RecordingOutput |= RecordingOutput.ForceX;
            if (_columnMap.FyLeft > 0 && _columnMap.FyRight > 0)
                RecordingOutput |= RecordingOutput.ForceY;
            if (_columnMap.COPxLeft > 0 && _columnMap.COPxRight > 0)
                RecordingOutput |= RecordingOutput.CentreOfPressureX;
            if (_columnMap.COPyLeft > 0 && _columnMap.COPyRight > 0)
                RecordingOutput |= RecordingOutput.CentreOfPressureY;
            // Force components are flagged from the Fz1 pair alone; the other component columns
            // are optional per row.
            if (_columnMap.CmptsFz1Left > 0 && _columnMap.CmptsFz1Right > 0)
                RecordingOutput |= RecordingOutput.ForceComponents;
            if (_columnMap.CustomNames.Count > 0)
                RecordingOutput |= RecordingOutput.CustomComponents;

            // An AuxA vertical column makes the recording AuxSingle, or AuxDual when AuxB vertical
            // is also present; AuxB alone adds nothing.
            if (_columnMap.FzAuxA > 0)
                RecordingType |= _columnMap.FzAuxB > 0 ? RecordingType.AuxDual : RecordingType.AuxSingle;

            // "N1" with invariant culture gives e.g. "2.0" for version 2.
            Version = version.ToString("N1", CultureInfo.InvariantCulture);
            Metadata = metadata;
            return true;
        }

        #region Columns

        /// <summary>
        /// All name matches are case-insensitive and use the first matching cell. Time and both
        /// vertical forces are required, accepting either "Left"/"Right" or "Z Left"/"Z Right";
        /// every other column is optional and stays -1 when absent.
        /// </summary>
        private void _ReadColumnHeaders(CsvRow row)
        {
            _headerRow = row;
            var columns = new ColumnMapping();

            columns.Time = row.FindIndex(e => e.EQNoCase("Time"));
            if (columns.Time < 0)
                throw new System.IO.InvalidDataException("Time column missing from csv");

            columns.FzLeft = row.FindIndex(e => e.EQNoCase("Left"));
            if (columns.FzLeft < 0)
                columns.FzLeft = row.FindIndex(e => e.EQNoCase("Z Left"));
            if (columns.FzLeft < 0)
                throw new System.IO.InvalidDataException("Left vertical force column missing from csv");

            columns.FxLeft = row.FindIndex(e => e.EQNoCase("X Left"));
            columns.FyLeft = row.FindIndex(e => e.EQNoCase("Y Left"));
            columns.COPxLeft = row.FindIndex(e => e.EQNoCase("COPX Left"));
            columns.COPyLeft = row.FindIndex(e => e.EQNoCase("COPY Left"));

            columns.FzRight = row.FindIndex(e => e.EQNoCase("Right"));
            if (columns.FzRight < 0)
                columns.FzRight = row.FindIndex(e => e.EQNoCase("Z Right"));
            if (columns.FzRight < 0)
                throw new System.IO.InvalidDataException("Right vertical force column missing from csv");

            columns.FxRight = row.FindIndex(e => e.EQNoCase("X Right"));
            columns.FyRight = row.FindIndex(e => e.EQNoCase("Y Right"));
            columns.COPxRight = row.FindIndex(e => e.EQNoCase("COPX Right"));
            columns.COPyRight = row.FindIndex(e => e.EQNoCase("COPY Right"));

            columns.CmptsFz1Left = row.FindIndex(e => e.EQNoCase("Fz1 Left"));
            columns.CmptsFz2Left = row.FindIndex(e => e.EQNoCase("Fz2 Left"));
            columns.CmptsFz3Left = row.FindIndex(e => e.EQNoCase("Fz3 Left"));
            columns.CmptsFz4Left = row.FindIndex(e => e.EQNoCase("Fz4 Left"));
            columns.CmptsFx12Left = row.FindIndex(e => e.EQNoCase("Fx12 Left"));
            columns.CmptsFx34Left = row.FindIndex(e => e.EQNoCase("Fx34 Left"));
            columns.CmptsFy14Left = row.FindIndex(e => e.EQNoCase("Fy14 Left"));
            columns.CmptsFy23Left = row.FindIndex(e => e.EQNoCase("Fy23 Left"));

            columns.CmptsFz1Right = row.FindIndex(e => e.EQNoCase("Fz1 Right"));
            columns.CmptsFz2Right = row.FindIndex(e => e.EQNoCase("Fz2 Right"));
            columns.CmptsFz3Right = row.FindIndex(e => e.EQNoCase("Fz3 Right"));
            columns.CmptsFz4Right = row.FindIndex(e => e.EQNoCase("Fz4 Right"));
            columns.CmptsFx12Right = row.FindIndex(e => e.EQNoCase("Fx12 Right"));
            columns.CmptsFx34Right = row.FindIndex(e => e.EQNoCase("Fx34 Right"));
            columns.CmptsFy14Right = row.FindIndex(e => e.EQNoCase("Fy14 Right"));
            columns.CmptsFy23Right = row.FindIndex(e => e.EQNoCase("Fy23 Right"));

            columns.FzAuxA = row.FindIndex(e => e.EQNoCase("Z AuxA"));
            columns.FxAuxA = row.FindIndex(e => e.EQNoCase("X AuxA"));
            columns.FyAuxA = row.FindIndex(e => e.EQNoCase("Y AuxA"));
            columns.COPxAuxA = row.FindIndex(e => e.EQNoCase("COPX AuxA"));
            columns.COPyAuxA = row.FindIndex(e => e.EQNoCase("COPY AuxA"));

            columns.FzAuxB = row.FindIndex(e => e.EQNoCase("Z AuxB"));
            columns.FxAuxB = row.FindIndex(e => e.EQNoCase("X AuxB"));
            columns.FyAuxB = row.FindIndex(e => e.EQNoCase("Y AuxB"));
            columns.COPxAuxB = row.FindIndex(e => e.EQNoCase("COPX AuxB"));
            columns.COPyAuxB = row.FindIndex(e => e.EQNoCase("COPY AuxB"));

            // Any extra columns are the custom items from here
            var nextPos = columns.MaxIndex + 1;
            // Custom columns sit after the last known column: skip any blank cells, then take the
            // next unbroken run of non-blank cells, with all left columns first and then the same
            // number of right columns.
            if (nextPos > 0 && nextPos < row.Count)
            {
                // Skip over any blanks...
                while (nextPos < row.Count && string.IsNullOrWhiteSpace(row[nextPos]))
                    nextPos ++;

                var start = nextPos;

                while (nextPos < row.Count && !string.IsNullOrWhiteSpace(row[nextPos]))
                    nextPos ++;

                // Example: "Time,Left,Right,Foo Left,Bar Left,Foo Right,Bar Right" gives MaxIndex
                // 2, a run from 3 to 6, count 2, and the pairs (3,5) and (4,6). An odd run length
                // drops its last cell through integer division.
                var count = (nextPos - start) / 2; // There are two columns for each name
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        var left = row[start + i];
                        var right = row[start + count + i];

                        // Rejects a pair in which the right-hand cell also ends in " Left".
                        if (left.EndsWith(" Left") && right.EndsWith(" Left"))
                            throw new System.IO.InvalidDataException($"Unable to distinguish left and right custom columns {left} and {right}");

                        // The base name is the left header with its last five characters removed
                        // and the right header with its last six removed; "Foo Left" and "Foo
                        // Right" both give "Foo", and the two must match ignoring case.
                        var baseName = left.Left(left.Length - " Left".Length);
                        var end = right.Left(right.Length - " Right".Length);
                        if (baseName.NENoCase(end))
                            throw new System.IO.InvalidDataException($"Name mismatch in left and right custom columns {left} and {right}");

                        columns.CustomNames.Add(baseName);
                        columns.CustomLeft.Add(start + i);
                        columns.CustomRight.Add(start + count + i);
                    }
                }
            }

            // Assigned only after every check passes, so a throw leaves _columnMap null.
            _columnMap = columns;
        }

        #endregion // Columns

        /// <summary>
        /// Read all the data from this reader (assumes the header has already be read in).
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="isStats">
        /// Only need summary data, so no need to keep all data in memory (I.e f all we want is stats)
        /// </param>
        /// <param name="count">The count of sample points found</param>
        /// <returns>The data, or null on error</returns>
        private RecordingData _ReadCsvData(CsvFileReader reader, bool isStats, out int count)
        {
            // Uses the type and output computed by _ReadCsvHeader; _columnMap must already be set
            // or the row mapping below fails.
            var result = new RecordingData(RecordingType, RecordingOutput, null);
            var points = result.Points;
            count = 0;

            while (!reader.EndOfStream)
            {
                var row = reader.ReadNextRowSkip();
                if (row == null)
                    break;

                // The required columns are always read. Each optional value is read only when its
                // column was mapped, so fields without a column keep their SamplePoint defaults.
                var point = new SamplePoint();
                point.Time = row.Value(_columnMap.Time, "Time");
                point.ForceLeft.Fz = row.Value(_columnMap.FzLeft, "Z Left");
                point.ForceRight.Fz = row.Value(_columnMap.FzRight, "Z Right");
                if (_columnMap.FxLeft >= 0)
                    point.ForceLeft.Fx = row.Value(_columnMap.FxLeft, "X Left");
                if (_columnMap.FyLeft >= 0)
                    point.ForceLeft.Fy = row.Value(_columnMap.FyLeft, "Y Left");
                if (_columnMap.COPxLeft >= 0)
                    point.ForceLeft.COPx = row.Value(_columnMap.COPxLeft, "COPX Left");
                if (_columnMap.COPyLeft >= 0)
                    point.ForceLeft.COPy = row.Value(_columnMap.COPyLeft, "COPY Left");
                if (_columnMap.FxRight >= 0)
                    point.ForceRight.Fx = row.Value(_columnMap.FxRight, "X Right");
                if (_columnMap.FyRight >= 0)
                    point.ForceRight.Fy = row.Value(_columnMap.FyRight, "Y Right");
                if (_columnMap.COPxRight >= 0)
                    point.ForceRight.COPx = row.Value(_columnMap.COPxRight, "COPX Right");
                if (_columnMap.COPyRight >= 0)
                    point.ForceRight.COPy = row.Value(_columnMap.COPyRight, "COPY Right");
                
                // A ForceComponents object is created only when the Fz1 column exists; the
                // remaining component columns are filled individually when present.
                if (_columnMap.CmptsFz1Left >= 0)
                {
                    point.ComponentsLeft = new ForceComponents();
                    point.ComponentsLeft.Fz1 = row.Value(_columnMap.CmptsFz1Left, "Fz1 Left");
                    if (_columnMap.CmptsFz2Left >= 0)
                        point.ComponentsLeft.Fz2 = row.Value(_columnMap.CmptsFz2Left, "Fz2 Left");
                    if (_columnMap.CmptsFz3Left >= 0)
                        point.ComponentsLeft.Fz3 = row.Value(_columnMap.CmptsFz3Left, "Fz3 Left");
                    if (_columnMap.CmptsFz4Left >= 0)
                        point.ComponentsLeft.Fz4 = row.Value(_columnMap.CmptsFz4Left, "Fz4 Left");
                    if (_columnMap.CmptsFx12Left >= 0)
                        point.ComponentsLeft.Fx12 = row.Value(_columnMap.CmptsFx12Left, "Fx12 Left");
                    if (_columnMap.CmptsFx34Left >= 0)
                        point.ComponentsLeft.Fx34 = row.Value(_columnMap.CmptsFx34Left, "Fx34 Left");
                    if (_columnMap.CmptsFy14Left >= 0)
                        point.ComponentsLeft.Fy14 = row.Value(_columnMap.CmptsFy14Left, "Fy14 Left");
                    if (_columnMap.CmptsFy23Left >= 0)
                        point.ComponentsLeft.Fy23 = row.Value(_columnMap.CmptsFy23Left, "Fy23 Left");
                }

                if (_columnMap.CmptsFz1Right >= 0)
                {
                    point.ComponentsRight = new ForceComponents();
                    point.ComponentsRight.Fz1 = row.Value(_columnMap.CmptsFz1Right, "Fz1 Right", -1);
                    if (_columnMap.CmptsFz2Right >= 0)
                        point.ComponentsRight.Fz2 = row.Value(_columnMap.CmptsFz2Right, "Fz2 Right");
                    if (_columnMap.CmptsFz3Right >= 0)
                        point.ComponentsRight.Fz3 = row.Value(_columnMap.CmptsFz3Right, "Fz3 Right");
                    if (_columnMap.CmptsFz4Right >= 0)
                        point.ComponentsRight.Fz4 = row.Value(_columnMap.CmptsFz4Right, "Fz4 Right");
                    if (_columnMap.CmptsFx12Right >= 0)
                        point.ComponentsRight.Fx12 = row.Value(_columnMap.CmptsFx12Right, "Fx12 Right");
                    if (_columnMap.CmptsFx34Right >= 0)
                        point.ComponentsRight.Fx34 = row.Value(_columnMap.CmptsFx34Right, "Fx34 Right");
                    if (_columnMap.CmptsFy14Right >= 0)
                        point.ComponentsRight.Fy14 = row.Value(_columnMap.CmptsFy14Right, "Fy14 Right");
                    if (_columnMap.CmptsFy23Right >= 0)
                        point.ComponentsRight.Fy23 = row.Value(_columnMap.CmptsFy23Right, "Fy23 Right");
                }

                // Aux force objects stay unset on the point unless that aux plate's vertical
                // column exists.
                if (_columnMap.FzAuxA >= 0)
                {
                    point.ForceAuxA = new Force();
                    point.ForceAuxA.Fz = row.Value(_columnMap.FzAuxA, "Z AuxA");
                    if (_columnMap.FxAuxA >= 0)
                        point.ForceAuxA.Fx = row.Value(_columnMap.FxAuxA, "X AuxA");
                    if (_columnMap.FyAuxA >= 0)
                        point.ForceAuxA.Fy = row.Value(_columnMap.FyAuxA, "Y AuxA");
                    if (_columnMap.COPxAuxA >= 0)
                        point.ForceAuxA.COPx = row.Value(_columnMap.COPxAuxA, "COPX AuxA");
                    if (_columnMap.COPyAuxA >= 0)
                        point.ForceAuxA.COPy = row.Value(_columnMap.COPyAuxA, "COPY AuxA");
                }

                if (_columnMap.FzAuxB >= 0)
                {
                    point.ForceAuxB = new Force();
                    point.ForceAuxB.Fz = row.Value(_columnMap.FzAuxB, "Z AuxB");
                    if (_columnMap.FxAuxB >= 0)
                        point.ForceAuxB.Fx = row.Value(_columnMap.FxAuxB, "X AuxB");
                    if (_columnMap.FyAuxB >= 0)
                        point.ForceAuxB.Fy = row.Value(_columnMap.FyAuxB, "Y AuxB");
                    if (_columnMap.COPxAuxB >= 0)
                        point.ForceAuxB.COPx = row.Value(_columnMap.COPxAuxB, "COPX AuxB");
                    if (_columnMap.COPyAuxB >= 0)
                        point.ForceAuxB.COPy = row.Value(_columnMap.COPyAuxB, "COPY AuxB");
                }

                // Stats mode: the first three points are appended, then slot 2 is overwritten by
                // each later point, so the list stays at three entries ending with the latest row.
                if (!isStats || count < 3)
                    points.Add(point);
                else
                    points[2] = point;

                count ++;
            }

            return result;
        }

        #endregion // Methods

        #region IDisposable Members

        /// <summary>
        /// Makes Dispose(bool) run its cleanup only once, whether it is reached from Dispose or
        /// from the finalizer.
        /// </summary>
        private bool disposedValue = false;        // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The reader is released for both explicit disposal and finalization.
                ClearReader();

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Fallback that releases an undisposed reader when the object is collected.
        /// </summary>
        ~CsvDataReader()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        #endregion
    }
}
