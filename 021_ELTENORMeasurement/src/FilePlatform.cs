/*
 * Reads force-platform recordings from a file and replays them through the platform base class as
 * though a device were streaming. Header detection tries CSV, then BioWare, Accusway and ASC, then
 * an import reader, resetting the reader before each attempt. The first match sets _type, the
 * column map, the sampling frequency and the platform list, which the replay code then relies on.
 * Load replays on the calling thread, while LoadRealtime checks the header first and then re-opens
 * the file on a worker task that paces output and polls IsRecording and IsPaused. Rows become
 * DataPoint batches sent through OnPointsReceived between sampling-action started and stopped
 * events, and they are kept in _points only when keepPoints was set.
 */
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Platform;
using ELTENOR.Sample;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Measurement
{
    /// <summary>
    /// The state from the last header read (_type, _columnMap, SamplingFrequency, body mass, date)
    /// must stay unchanged while a replay runs, which is why Check and the Load methods refuse to
    /// start while IsRecording is set.
    /// </summary>
    public class FilePlatform : PlatformBase
    {
        private const string COMMENT_LEADER = ";";
        /// <summary>
        /// These are indexes into BIOWARE_HEADER_FIELDS that _MatchBiowareHeaderField can return;
        /// they must stay in step with the order of that array.
        /// </summary>
        private const int BIOWARE_HDR_SIG = 0;
        private const int BIOWARE_HDR_RATE = 1;
        private const int BIOWARE_HDR_NORMFORCE = 2;
        private const int BIOWARE_COLHDR_ABSTIME = 3;
        private const int BIOWARE_COLHDR_FZ = 4;

        /// <summary>
        /// Each BioWare header line is matched by prefix against this list, in array order. The
        /// first five entries must keep their positions because of the index constants above, and
        /// any line whose first field matches none of them rejects the file as BioWare.
        /// </summary>
        private static readonly string[] BIOWARE_HEADER_FIELDS =
        {
            "BioWare ", "Rate (Hz):", "Normalized force (N):", "abs time (s)", "Fz", "Device:", "Samples (#):",
            "Contact period start (sample #):", "Contact period end (sample #):", "Contact period start time (s):",
            "Contact period end time (s):", "First sample time (s):", "Normalized length (m):", "File Information",
            "Date", "Name", "ID", "Classification", "Description"
        };
        /// <summary>
        /// Non-CSV data rows are split on either tab or comma, so both separators appear as field
        /// boundaries in the same row.
        /// </summary>
        private static readonly char[] SEPARATOR_CHARS = { '\t', ',' };
        /// <summary>
        /// Accusway column names are compared with exact, case-sensitive Equals against the
        /// tab-separated column header line.
        /// </summary>
        private static readonly string ACCUSWAYFILE_COLUMN_TIME = "Time";
        private static readonly string ACCUSWAYFILE_COLUMN_FX = "Fx";
        private static readonly string ACCUSWAYFILE_COLUMN_FY = "Fy";
        private static readonly string ACCUSWAYFILE_COLUMN_FZ = "Fz";

        /// <summary>
        /// Set by Load and LoadRealtime. When false, EnsurePoints drops _points, so rows reach
        /// callers only through the points-received events.
        /// </summary>
        private bool _keepPoints;
        /// <summary>
        /// Column indexes for the current file, where -1 means the column is absent. Some header
        /// readers replace it with a fresh map, and the replay loop reads it for every row.
        /// </summary>
        private _FileColumns _columnMap = new _FileColumns();



        /// <summary>
        /// Starts as the current time. _DecodeFilename replaces it with the file's write time or
        /// the date in its name, and a CSV or import header can replace it again.
        /// </summary>
        private DateTime _recordingDate = DateTime.Now;
        /// <summary>
        /// -1 means the mass is unknown. Metadata leaves BodyMass unset below zero, and FileInfo
        /// shows it only above zero.
        /// </summary>
        private double _bodyMass = -1;
        private string _fileName;
        /// <summary>
        /// Holds one sample list per platform, indexed by platform number. It is null when points
        /// are not kept, and it is dropped whenever the platform count changes.
        /// </summary>
        private List<ISampleList<DataPoint>> _points;
        /// <summary>
        /// Uses "." as the decimal separator so that BioWare, Accusway and ASC numbers parse the
        /// same whatever the machine's culture is.
        /// </summary>
        private NumberFormatInfo _nfi;
        /// <summary>
        /// Set by LoadRealtime, and cleared by the worker itself once it finishes.
        /// </summary>
        private Task _asyncReadTask;
        private FileTypeEnum _type;
        public DataImportOptions Options { get; }
        /// <summary>
        /// For import files the title uses the upper-cased extension without its dot (for example
        /// "x.abc" gives "ABC"); for other files it uses the enum name of the detected type.
        /// </summary>
        public override string PlatformTitle => string.Format(Properties.Resources.DATA_SOURCE_DESCRIPTION_FILE,
            _type == FileTypeEnum.Import ? Path.GetExtension(_fileName).TrimStart('.').ToUpperInvariant() : EnumUtils.ToEnumName(_type),
                Path.GetFileName(_fileName));
        public DateTime RecordingDate => _recordingDate;
        public string FileDataSource { get; private set; }
        public string FileRecordingInfo { get; private set; }
        public string FileAthleteName { get; private set; }
        public Guid FileAthleteId { get; private set; }
        public string FileJumpTypeId { get; private set; }
        public double BodyMass => _bodyMass;


        /// <summary>
        /// Builds a new object on each read. The data source and the zero come from the first
        /// platform, and the zero is taken through DeepCopy.
        /// </summary>
        public RecordingMetadata Metadata
        {
            get
            {
                var meta = new RecordingMetadata();
                if (BodyMass >= 0)
                    meta.BodyMass = BodyMass;

                meta.SamplingFrequency = SamplingFrequency;
                meta.DateOfRecording = RecordingDate;
                meta.DataSource = Platforms?.FirstOrDefault()?.DataSource;
                meta.RecordingInfo = FileRecordingInfo;
                meta.CurrentZero = Platforms?.FirstOrDefault()?.CurrentZero?.DeepCopy();

                return meta;
            }
        }
        /// <summary>
        /// Gives a one-line summary for trace messages, such as "Type=CSV, Freq=1000, Count=…".
        /// Each part is added only when it is known: a positive frequency, kept points, a recent
        /// date, a positive mass, or a non-blank jump type or source.
        /// </summary>
        public string FileInfo
        {
            get
            {
                List<string> info = new List<string>();
                info.Add($"Type={_type}");
                if (SamplingFrequency > 0)
                    info.Add($"Freq={SamplingFrequency}");
                var pts = Points;
                if (pts != null)
                {
                    info.Add($"Count={pts.Count}");
                    info.Add($"Duration={MathHelper.RoundTo(pts.Duration(), 3)}");
                }
                if (RecordingDate.IsRecent())
                    info.Add($"Date={RecordingDate.ToCompactString()}");
                if (BodyMass > 0)
                    info.Add($"BodyMass={MathHelper.RoundTo(BodyMass, 1)}");
                if (!string.IsNullOrWhiteSpace(FileJumpTypeId))
                    info.Add($"Jump={FileJumpTypeId}");
                if (!string.IsNullOrWhiteSpace(FileDataSource))
                    info.Add($"Source={FileDataSource}");

                return string.Join(", ", info);
            }
        }
        /// <summary>
        /// GetPoints returns null when _points is null, because the lifted comparison `null &gt;
        /// index` is false, and also when the index is past the last platform.
        /// </summary>
        public ISampleList<DataPoint> Points => GetPoints(0);
        public ISampleList<DataPoint> GetPoints(int platformIndex) => (_points?.Count > platformIndex ? _points[platformIndex] : null);

        /// <summary>
        /// Runs at the start of each replay and gives every platform a fresh empty list, so the
        /// data from any earlier load is discarded. With no platforms defined, _points is left as
        /// it was.
        /// </summary>
        private void EnsurePoints()
        {
            if (!_keepPoints)
            {
                _points = null;
                return;
            }
            if (PlatformCount == 0)
                return;
            _points = new List<ISampleList<DataPoint>>();
            for (int i = 0; i < PlatformCount; ++i)
                _points.Add(new DataPointBlockList());
        }

        /// <summary>
        /// An empty file name is allowed. Initialize then reports success without reading anything,
        /// and a file can be supplied later through Check or one of the Load methods.
        /// </summary>
        public FilePlatform(string fileName="")
        {
            _fileName = fileName;
            _type = FileTypeEnum.Unknown;
            _nfi = new NumberFormatInfo();
            _nfi.NumberDecimalSeparator = ".";
            Options = new DataImportOptions();
        }
        private void ResetFileColumns()
        {
            _columnMap = new _FileColumns();
        }
        private static void _swap(ref int left, ref int right) { var tmp = left; left = right; right = tmp; }
        /// <summary>
        /// Consumes lines until it finds the column header line ("abs time (s)"). A Rate line such
        /// as "Rate (Hz):\t1000.0" is parsed as a double and truncated, giving 1000. After the
        /// column header has been decoded, the following line is also skipped so that the reader is
        /// left at the data.
        /// </summary>
        private bool ReadBiowareHeader(TextReader reader, DataImportOptions options)
        {
            if (reader == null)
                return false;
            var headerField = -1;
            while (reader.Peek() >= 0 && headerField != BIOWARE_COLHDR_ABSTIME)
            {
                var line = reader.ReadContentLine();
                if (line == null)
                    return false;
                var fields = line.SplitClean("\t");
                headerField = _MatchBiowareHeaderField(fields[0]);
                if (headerField < 0)
                    return false;
                switch (headerField)
                {
                    case BIOWARE_HDR_RATE:
                        SamplingFrequency = (int)double.Parse(fields[1], _nfi);
                        break;
                    case BIOWARE_COLHDR_ABSTIME:
                        if (!_DecodeBiowareColumnHeaders(fields))
                            return false;
                        reader.ReadContentLine();
                        break;
                }
            }
            _type = FileTypeEnum.BioWare;
            _SetPlatformCount(1, _columnMap.RecordingType, _columnMap.RecordingOutput);
            return true;
        }
        private int _MatchBiowareHeaderField(string field)
        {
            for (int i = 0; i < BIOWARE_HEADER_FIELDS.Length; ++i)
            {
                if (field.StartsWith(BIOWARE_HEADER_FIELDS[i]))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Both matches are exact. One "Fz" column is taken as the total force. A second "Fz" turns
        /// the first into the left force and the second into the right, clears the total and stops
        /// the scan; for example "abs time (s)\tFz\tFz" gives time 0, left 1 and right 2. The
        /// header is valid with a time column and either a total or both sides.
        /// </summary>
        private bool _DecodeBiowareColumnHeaders(string[] fields)
        {
            ResetFileColumns();
            for (int i = 0; i < fields.Length; ++i)
            {
                var tag = fields[i];
                if (tag == BIOWARE_HEADER_FIELDS[BIOWARE_COLHDR_ABSTIME])
                    _columnMap.TimeColumn = i;
                else if (tag == BIOWARE_HEADER_FIELDS[BIOWARE_COLHDR_FZ])
                {
                    if (_columnMap.FzColumn < 0)
                        _columnMap.FzColumn = i;
                    else
                    {
                        _columnMap.FzLeftColumn = _columnMap.FzColumn;
                        _columnMap.FzRightColumn = i;
                        _columnMap.FzColumn = -1;
                        break;
                    }
                }
            }
            return _columnMap.TimeColumn >= 0 && (_columnMap.FzColumn >= 0 || (_columnMap.FzLeftColumn >= 0 && _columnMap.FzRightColumn >=0));
        }
        /// <summary>
        /// Reads the single tab-separated column header line that ReadAccuswayHeader leaves next in
        /// the stream. Fx and Fy are stored in the left-side X and Y slots, and both Time and Fz
        /// are required.
        /// </summary>
        private bool ReadAccuswayColumnHeaders(StreamReader reader, DataImportOptions options)
        {
            ResetFileColumns();
            string line = reader.ReadContentLine();
            var fields = line.Split('\t');
            if (fields.Length > 0)
            {
                int i = 0;
                foreach (var field in fields)
                {
                    if (field.Equals(ACCUSWAYFILE_COLUMN_TIME))
                        _columnMap.TimeColumn = i;
                    else if (field.Equals(ACCUSWAYFILE_COLUMN_FZ))
                        _columnMap.FzColumn = i;
                    else if (field.Equals(ACCUSWAYFILE_COLUMN_FX))
                        _columnMap.XLeftColumn = i;
                    else if (field.Equals(ACCUSWAYFILE_COLUMN_FY))
                        _columnMap.YLeftColumn = i;
                    ++i;
                }
                if (_columnMap.TimeColumn < 0 || _columnMap.FzColumn < 0)
                    return false;
            }
            else
                return false;
            return true;
        }
        /// <summary>
        /// The first line must be an export header that CsvDataWriter recognises, and only versions
        /// 1 and 2 are accepted. The key/value rows that follow set the metadata until a row
        /// starting with "Time" (any case) gives the column names. The break at that row leaves the
        /// reader at the first data row.
        /// </summary>
        private bool ReadCsvHeader(TextReader reader, DataImportOptions options)
        {
            if (reader == null)
                return false;
            var version = CsvDataWriter.CheckExportFileHeader(reader.ReadContentLine());
            if (version < 0)
                return false;

            else if (version < 1 || version > 2)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_CSV_VERSION_NOT_SUPPORTED, version));
                return false;
            }

            var sf = options.ScaleFactor;

            while (reader.Peek() >= 0)
            {
                CsvRow fields = new CsvRow(reader.ReadContentLine());
                if (fields.Count >= 2)
                {
                    if (fields[0] == "Recording Date")
                    {
                        DateTime d;
                        // The date is parsed with the current culture, and a date at or below
                        // DateTimeExtensions.MinValue is ignored, so the date from the file name
                        // is kept.
                        if (DateTime.TryParse(fields[1], out d) && d > DateTimeExtensions.MinValue)
                            _recordingDate = d;
                    }
                    else if (fields[0] == "Weight")
                        _bodyMass = sf * fields[1].ToDoubleAgnostic();
                    else if (fields[0] == "Frequency")
                        SamplingFrequency = (int)fields[1].ToDoubleAgnostic();
                    else if (fields[0] == "AthleteId")
                        FileAthleteId = new Guid(fields[1]);
                    else if (fields[0] == "Data Source")
                        FileDataSource = fields[1].Trim();
                    else if (fields[0] == "Recording Info")
                        FileRecordingInfo = fields[1].Trim();
                    else if (fields[0].EQNoCase("Time"))
                    {
                        // CSV files always carry separate left and right forces with time in the
                        // first column. The total is cleared so that replay computes it as left
                        // plus right.
                        _columnMap.FzColumn = -1;

                        _columnMap.TimeColumn = 0;
                        // Each side accepts either the plain name or the "Z" name; for example
                        // "Time,Left,Right" gives left 1 and right 2.
                        _columnMap.FzLeftColumn = fields.FindIndex(e => e.EQNoCase("Left"));
                        if (_columnMap.FzLeftColumn < 0)
                            _columnMap.FzLeftColumn = fields.FindIndex(e => e.EQNoCase("Z Left"));
                        _columnMap.FzRightColumn = fields.FindIndex(e => e.EQNoCase("Right"));
                        if (_columnMap.FzRightColumn < 0)
                            _columnMap.FzRightColumn = fields.FindIndex(e => e.EQNoCase("Z Right"));

                        _columnMap.XLeftColumn = fields.FindIndex(e => e.EQNoCase("X Left"));
                        _columnMap.YLeftColumn = fields.FindIndex(e => e.EQNoCase("Y Left"));
                        _columnMap.COPXLeftColumn = fields.FindIndex(e => e.EQNoCase("COPX Left"));
                        _columnMap.COPYLeftColumn = fields.FindIndex(e => e.EQNoCase("COPY Left"));

                        _columnMap.XRightColumn = fields.FindIndex(e => e.EQNoCase("X Right"));
                        _columnMap.YRightColumn = fields.FindIndex(e => e.EQNoCase("Y Right"));
                        _columnMap.COPXRightColumn = fields.FindIndex(e => e.EQNoCase("COPX Right"));
                        _columnMap.COPYRightColumn = fields.FindIndex(e => e.EQNoCase("COPY Right"));

                        _columnMap.FzAuxA = fields.FindIndex(e => e.EQNoCase("Z AuxA"));
                        _columnMap.FxAuxA = fields.FindIndex(e => e.EQNoCase("X AuxA"));
                        _columnMap.FyAuxA = fields.FindIndex(e => e.EQNoCase("Y AuxA"));
                        _columnMap.COPxAuxA = fields.FindIndex(e => e.EQNoCase("COPX AuxA"));
                        _columnMap.COPyAuxA = fields.FindIndex(e => e.EQNoCase("COPY AuxA"));

                        _columnMap.FzAuxB = fields.FindIndex(e => e.EQNoCase("Z AuxB"));
                        _columnMap.FxAuxB = fields.FindIndex(e => e.EQNoCase("X AuxB"));
                        _columnMap.FyAuxB = fields.FindIndex(e => e.EQNoCase("Y AuxB"));
                        _columnMap.COPxAuxB = fields.FindIndex(e => e.EQNoCase("COPX AuxB"));
                        _columnMap.COPyAuxB = fields.FindIndex(e => e.EQNoCase("COPY AuxB"));
                        break;
                    }
                }
            }

            if (_columnMap.TimeColumn < 0)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_CSV_TIME_NOT_FOUND, version));
                return false;
            }
            if (_columnMap.FzLeftColumn < 0 || _columnMap.FzRightColumn < 0)
            {
                Trace.TraceError(string.Format(Properties.Resources.ERROR_CSV_FORCE_NOT_FOUND, version));
                return false;
            }
            _type = FileTypeEnum.CSV;
            // The Time row always clears FzColumn, so a file that gets this far sets two channels.
            options.ChannelCount = (_columnMap.FzColumn == -1 ? 2 : 0);
            _SetPlatformCount(1, _columnMap.RecordingType, _columnMap.RecordingOutput);
            return true;
        }
        /// <summary>
        /// The header has a fixed layout. The third line must be an integer, the fifth is split on
        /// '@' and tab with the rate in its second part, and the sixth begins with the body mass.
        /// Skipping two more lines leaves the column header line next, which is what
        /// _ReadHeaderInternal reads immediately afterwards.
        /// </summary>
        private bool ReadAccuswayHeader(TextReader reader)
        {
            if (reader == null)
                return false;
            reader.ReadLine(); reader.ReadLine();
            var line = reader.ReadLine();
            if (!int.TryParse(line, NumberStyles.Any, CultureInfo.InvariantCulture, out _))
                return false;
            reader.ReadLine();
            line = reader.ReadLine();
            var fields = line.Split('@', '\t');
            if (fields.Length < 2)
                return false;
            if (!int.TryParse(fields[1], NumberStyles.Any, _nfi, out int rate))
                return false;
            SamplingFrequency = rate;
            line = reader.ReadLine();
            fields = line.Split('\t');
            _bodyMass = double.Parse(fields[0], _nfi);
            reader.ReadLine();
            reader.ReadLine();
            _type = FileTypeEnum.Accusway;
            _SetPlatformCount(1, _columnMap.RecordingType, _columnMap.RecordingOutput);
            return true;
        }
        /// <summary>
        /// Every line must have exactly seven comma-separated fields, and the first four must be
        /// numeric; any other line rejects the file. The whole stream is consumed, which is why the
        /// caller resets the reader afterwards.
        /// </summary>
        private bool CheckAscFile(StreamReader reader, DataImportOptions options)
        {
            if (reader == null)
                return false;
            while (reader.Peek() >= 0)
            {
                string line = reader.ReadContentLine();
                if (line == null)
                    return false;

                var fields = line.Split(',');
                if (fields.Length == 7)
                {
                    double x;
                    double y;
                    double l;
                    double r;

                    if (!double.TryParse(fields[0], NumberStyles.Any, _nfi, out x))
                        return false;
                    if (!double.TryParse(fields[1], NumberStyles.Any, _nfi, out y))
                        return false;
                    if (!double.TryParse(fields[2], NumberStyles.Any, _nfi, out l))
                        return false;
                    if (!double.TryParse(fields[3], NumberStyles.Any, _nfi, out r))
                        return false;
                }
                else
                    return false;
            }
            // ASC files carry no rate, so a fixed 200 Hz is assumed and times follow from it.
            SamplingFrequency = 200;
            ResetFileColumns();
            // With a fixed 200 Hz rate, row 3 gets time 3 / 200 = 0.015 s. Fields 2 and 3 are
            // taken as the left and right vertical forces.
            _columnMap.TimeFromRate = true;
            _columnMap.FzLeftColumn = 2;
            _columnMap.FzRightColumn = 3;
            _type = FileTypeEnum.ASC;
            _SetPlatformCount(1, _columnMap.RecordingType, _columnMap.RecordingOutput);
            return true;
        }
        /// <summary>
        /// Depends entirely on ImportReader for validation. The platform count comes from the
        /// reader's options, and the frequency may be 0, which _ReadHeader accepts for import
        /// files.
        /// </summary>
        private bool ReadImportHeader(ImportReader reader)
        {
            if (reader == null)
                return false;
            if (!reader.ReadHeader())
                return false;
            if (!reader.IsValid)
                return false;
            _type = FileTypeEnum.Import;
            _SetPlatformCount(reader.Options.PlatformCount, RecordingType.Dual, RecordingOutput.ForceZ);
            _recordingDate = reader.RecordingDate;
            _bodyMass = reader.BodyMass;
            SamplingFrequency = reader.SamplingFrequency;
            return true;
        }
        /// <summary>
        /// Clamps the count to at least one and always rebuilds the platform list. Each platform is
        /// named after the file without its extension, or "FileDataSource" when there is no name.
        /// Kept points are dropped only when the count changes, because the per-platform lists
        /// would otherwise no longer line up with the platforms.
        /// </summary>
        private void _SetPlatformCount(int count, RecordingType platType = RecordingType.Dual, RecordingOutput platOutput = RecordingOutput.ForceZ)
        {
            if (count < 1)
                count = 1;
            var removePoints = PlatformCount != count;
            ClearPlatforms();
            var fileName = !string.IsNullOrWhiteSpace(_fileName) ? Path.GetFileNameWithoutExtension(_fileName) : "FileDataSource";
            // The data source is built from the type name (or the extension for import files)
            // together with FileDataSource. A CSV "Data Source" row is read before this runs, so
            // it is included.
            var dataSource = DataImportUtils.GenerateFileDataSource(_type == FileTypeEnum.Import ? Path.GetExtension(_fileName).TrimStart('.').ToUpperInvariant() : EnumUtils.ToEnumName(_type), FileDataSource);
            for (int i = 0; i < count; ++i)
            {
                AddPlatform(new PlatformInfo(fileName, "0", dataSource, platType, platOutput, null));
            }
            if (!removePoints)
                return;
            _points = null;
        }

        /// <summary>
        /// Checks that the file exists in a recognised format
        /// </summary>
        public override bool Initialize()
        {
            if (!String.IsNullOrEmpty(_fileName))
            {
                // Unlike Check, this throws when a named file is not recognised instead of
                // returning false.
                IsInitialized = Check(_fileName);
                if (!IsInitialized)
                    throw new InvalidOperationException("File " + _fileName + " is not in a recognised format");
                _DecodeFilename();
            }
            else
                IsInitialized = true;
            return IsInitialized;
        }

        /// <summary>
        ///  Pretend to zero the scale
        /// </summary>
        public override void ZeroPlatform()
        {
            // There is no hardware to zero, so only the flag is set.
            IsZeroed = true;
        }

        /// <summary>
        /// Start loading a file in real-time. 
        /// </summary>
        public override void StartRecording()
        {
            // Replays on a worker task with keepPoints false, so the data is available only
            // through the events.
            LoadRealtime(_fileName, false);
        }

        /// <summary>
        /// Stop recording from the platform
        /// </summary>
       
        public override void StopRecording()
        {
            // Clearing IsRecording is what ends a worker replay: the loop checks it before each
            // batch and then raises its own stopped event and log entry.
            if (IsRecording == false)
                return;

            IsRecording = false;
            IsPaused = false;

            OnStoppedRecording();           
        }

        /// <summary>
        /// Pause or resume reading from the file, when real-time is enabled for the current task
        /// </summary>
        public override void PauseRecording(bool pause)
        {
            // Only the worker loop reads IsPaused, so pausing has no effect on a synchronous Load.
            // A request that does not change the state raises no event.
            if (IsRecording == false)
                return;
            if (IsPaused == pause)
                return;
            IsPaused = pause;
            OnPausedRecording(pause);
        }

        /// <summary>
        ///  Load a file but don't set recording mode  - just scan for the headers
        /// </summary>
        public bool Check(string filename)
        {
            // Refused while recording, because checking overwrites _fileName and the header state
            // that the running replay reads.
            if (IsRecording)
                return false;
            Trace.TraceVerbose("Checking file '" + filename + "'");
            try
            {
                _fileName = filename;
                _DecodeFilename();
                using (var reader = new FileDataSourceReader(filename, Options))
                {
                    // Any exception from opening or parsing is logged with its stack trace and
                    // reported as false, and the using block closes the reader in both cases.
                    if (!_ReadHeader(reader))
                        return false;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceExceptionStack(ex);
                return false;
            }
            Trace.TraceVerbose("Checked file '" + filename + "', " + FileInfo);
            return true;
        }

        /// <summary>
        /// Update layout parameters when options are changed
        /// </summary>
        public void UpdateOptions()
        {
            if (_type == FileTypeEnum.Unknown)
                return;
            // Always applies Dual and ForceZ with the options' platform count, whatever the
            // columns found in the file.
            _SetPlatformCount(Options.PlatformCount, RecordingType.Dual, RecordingOutput.ForceZ);
        }

        /// <summary>
        /// Load a file and set recording mode 
        /// </summary>
        public bool Load(string filename, bool keepPoints)
        {
            if (IsRecording)
                return false;
            Trace.TraceVerbose("Load file '" + filename + "'");
            _keepPoints = keepPoints;
            Options.CanRealTime = false;
            _fileName = filename;
            _DecodeFilename();

            // The same reader is used for the header and the data, so the data starts exactly
            // where header detection left the stream.
            using (var reader = new FileDataSourceReader(filename, Options))
            {
                if (!_ReadHeader(reader))
                    return false;
                Trace.TraceVerbose("Loading file '" + filename + "', " + FileInfo);
                IsRecording = true;
                OnStartedRecording();
                try
                {
                    _RunRecording(reader, false);
                }
                finally
                {
                    // The finally block restores the recording state and raises the stopped event
                    // even when a malformed row throws, and the exception still reaches the
                    // caller.
                    IsRecording = false;
                    OnStoppedRecording();
                }
            }

            Trace.TraceInformation("Loaded file '" + filename + "', " + FileInfo);
            return true;
        }

        /// <summary>
        /// Load a file and set recording mode. Task will complete asynchronously, data being delivered via the points received events
        /// </summary>
        public bool LoadRealtime(string filename, bool keepPoints)
        {
            if (IsRecording)
                return false;
            Trace.TraceVerbose("Load file '" + filename + "' (async)");
            _keepPoints = keepPoints;
            _fileName = filename;
            _DecodeFilename();

            // The header is read once here on the calling thread so that failure is reported at
            // once and FileInfo can be logged; this reader is disposed before the worker opens its
            // own.
            using (var reader = new FileDataSourceReader(filename, Options))
            {
                if (!_ReadHeader(reader))
                    return false;
            }
            Trace.TraceVerbose("Loading file '" + filename + "', " + FileInfo);
            IsRecording = true;
            IsPaused = false;
            OnStartedRecording();

            var options = Options;
            _asyncReadTask = Task.Run(() =>
            {
                try
                {
                    // The worker opens a second reader and reads the header again so that its
                    // stream is at the start of the data. Options were captured above so the
                    // worker uses the same instance.
                    using (var reader = new FileDataSourceReader(filename, options))
                    {
                        if (_ReadHeader(reader))
                            _RunRecording(reader, true);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions inside the worker are only logged, because the caller has already
                    // received true.
                    Trace.TraceError("Exception during asynchronous file read - " + ex.Message);
                }
                _asyncReadTask = null;
                IsRecording = false;
                OnStoppedRecording();
                Trace.TraceInformation("Loaded file '" + filename + "', " + FileInfo);
            });
            return true;
        }

        /// <summary>
        /// Return a jump object created from the platform data
        /// </summary>
        public Jump GetJump()
        {
            // Builds a recording from the points kept for platform 0. File is null when points
            // were not kept, and Weight is -1 when the mass is unknown.
            Recording rec = new Recording(Guid.NewGuid())
            {
                RecordingType = _columnMap.RecordingType,
                RecordingOutput = _columnMap.RecordingOutput,
                SamplingFrequency = SamplingFrequency,
                DataSource = Platforms?.FirstOrDefault()?.DataSource,
                RecordingInfo = FileRecordingInfo,
                File = this.GetPoints(0)?.ToSamplePoints().CreateTempRecordingFile()
            };

            return new Jump(Guid.NewGuid())
            {
                Recording = rec.GetEntityLink(),
                Weight = _bodyMass,
                Metadata =
                {
                    SamplingFrequency = SamplingFrequency,
                    DataSourceDescription = rec.DataSource
                }
            };
        }

        #region private methods

        /// <summary>
        /// Unknown until header detection succeeds; UpdateOptions does nothing while the type is
        /// Unknown.
        /// </summary>
        public enum FileTypeEnum
        {
            Unknown,
            BioWare,
            Accusway,
            ASC,
            CSV,
            Import
        }


        // Class attempts to match up fields of any type 
        private class _FileColumns
        {
            /// <summary>
            /// Flags are added on top of the base type. For example, left and right columns with "Z
            /// AuxA" at index 5 and no AuxB give Dual together with AuxSingle.
            /// </summary>
            public RecordingType RecordingType
            {
                get
                {
                    // The type is empty when rows have no time; left and right forces give a
                    // vertical GRF recording and a single total column gives a vertical recording.
                    RecordingType type = 0;
                    if (TimeColumn < 0 && !TimeFromRate)
                        return type;
                    if (FzLeftColumn >= 0 && FzRightColumn >= 0)
                        type = RecordingType.Dual;
                    else if (FzColumn >= 0)
                        type |= RecordingType.Single;
                    if (FzAuxA > 0)
                        type |= FzAuxB > 0 ? RecordingType.AuxDual : RecordingType.AuxSingle;
                    return type;
                }
            }
            /// <summary>
            /// Returns 0 when rows have no time. Otherwise an axis is flagged if either side has a
            /// column for it, and auxiliary columns add nothing. For example, left, right and "X
            /// Left" give ForceZ together with ForceX.
            /// </summary>
            public RecordingOutput RecordingOutput
            {
                get
                {
                    if (TimeColumn < 0 && !TimeFromRate)
                        return 0;
                    RecordingOutput output = 0;
                    if (FzLeftColumn >= 0 || FzRightColumn >= 0 || FzColumn >= 0)
                        output |= RecordingOutput.ForceZ;
                    if (XLeftColumn >=0 || XRightColumn >= 0)
                        output |= RecordingOutput.ForceX;
                    if (YLeftColumn >= 0 || YRightColumn >= 0)
                        output |= RecordingOutput.ForceY;
                    if (COPXLeftColumn >= 0 || COPXRightColumn >= 0)
                        output |= RecordingOutput.CentreOfPressureX;
                    if (COPYLeftColumn >= 0 || COPYRightColumn >= 0)
                        output |= RecordingOutput.CentreOfPressureY;
                    return output;
                }
            }
            /// <summary>
            /// -1 means the file has no time column; replay then uses TimeFromRate if that is set.
            /// </summary>
            public int TimeColumn = -1;
            // Without a time column, the time of each row is its index over the sampling frequency.
            public bool TimeFromRate;
            /// <summary>
            /// When both sides are present and FzColumn is negative, replay takes the total as
            /// their sum. When only FzColumn is present, replay splits it evenly between the two
            /// sides.
            /// </summary>
            public int FzLeftColumn = -1;
            public int FzRightColumn = -1;
            public int FzColumn = -1;
            public int XLeftColumn = -1;
            public int YLeftColumn = -1;
            public int COPXLeftColumn = -1;
            public int COPYLeftColumn = -1;
            public int XRightColumn = -1;
            public int YRightColumn = -1;
            public int COPXRightColumn = -1;
            public int COPYRightColumn = -1;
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
        }

        /// <summary>
        /// If the header gives no frequency, it is estimated from the time column of up to 1000
        /// rows. Header detection is then run again because the estimate consumed those rows, and
        /// the second run rewinds the stream to the start of the data.
        /// </summary>
        private bool _ReadHeader(FileDataSourceReader reader)
        {
            if (!_ReadHeaderInternal(reader))
            {
                Trace.TraceError($"Failed to detect file type for '{_fileName}'");
                return false;
            }
            Trace.TraceVerbose($"Detected file header for '{_fileName}', {FileInfo}");
            if (SamplingFrequency > 0)
                return true;
            if (_type == FileTypeEnum.Import)
                return true; // Import lib should determine sampling frequency from timebase
            int sf = _CalculateSamplingFrequency(reader);
            // Reset file
            _ReadHeaderInternal(reader);
            if (sf > 0)
            {
                Trace.TraceInformation($"Sampling frequency {sf}Hz determined from timebase");
                SamplingFrequency = sf;
                return true;
            }
            Trace.TraceError("File contains no sampling frequency and unable to determine from timebase");
            return false;
        }

        // Optimised for CSV file which is likely to be in common use
        private bool _ReadHeaderInternal(FileDataSourceReader reader)
        {
            _type = FileTypeEnum.Unknown;
            reader.Reset("CSV", true, false, true);
            if (ReadCsvHeader(reader.StreamReader, reader.Options))
                return true;
            reader.Reset("Bioware", true, false, true);
            if (ReadBiowareHeader(reader.StreamReader, reader.Options))
                return true;
            reader.Reset("Accusway", true, false, true);
            if (ReadAccuswayHeader(reader.StreamReader))
                return ReadAccuswayColumnHeaders(reader.StreamReader, reader.Options);
            reader.Reset("Asc", true, false, true);
            if (CheckAscFile(reader.StreamReader, reader.Options))
            {
                // The check reads every line; the data starts at the first.
                reader.Reset("Asc", true, false, true);
                return true;
            }
            reader.Reset("", false, false, true);
            if (ReadImportHeader(reader.ImportReader))
                return true;
            reader.Reset("", false, false, true);
            return false;
        }

        /// <summary>
        /// Applies only to stream files that have a time column, which excludes ASC files whose
        /// time comes from the rate. Short rows and comment rows are skipped, times are rounded to
        /// six decimals, and the estimate comes from CalculateSamplingFrequency.
        /// </summary>
        private int _CalculateSamplingFrequency(FileDataSourceReader dataSourceReader)
        {
            if (!dataSourceReader.IsStream)
                return 0;
            if (_columnMap.TimeColumn < 0)
                return 0;
            var platformData = new List<DataPoint>();
            var reader = dataSourceReader.StreamReader;
            for (var i=0; i<1000; ++i)
            {
                string line = reader.ReadContentLine();
                if (line == null)
                    break;
                string[] fields = (_type == FileTypeEnum.CSV) ? new CsvRow(line).ToArray() : line.Split(SEPARATOR_CHARS);
                if (fields.Length <= _columnMap.TimeColumn || fields[0].StartsWith(";"))
                    continue;
                double time = fields[_columnMap.TimeColumn].ToDoubleAgnostic();
                platformData.Add(new DataPoint(time.RoundTo(6), 0));
            }
            if (platformData.Count <= -100)
                return 0;
            return platformData.CalculateSamplingFrequency();
        }

        /// <summary>
        /// A format is replayed only when the reader is in the matching mode. If the mode does not
        /// match, nothing is delivered, but the callers still raise their stopped events.
        /// </summary>
        private void _RunRecording(FileDataSourceReader reader, bool isWorkerTask)
        {
            switch (_type)
            {
                case FileTypeEnum.BioWare:
                case FileTypeEnum.Accusway:
                case FileTypeEnum.ASC:
                case FileTypeEnum.CSV:
                    if (reader.IsStream)
                        _RunRecordingStream(reader.StreamReader, reader.Options, isWorkerTask);
                    break;
                case FileTypeEnum.Import:
                    if (reader.IsImport)
                        _RunRecordingImport(reader.ImportReader, reader.Options, isWorkerTask);
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Sends rows in batches of SamplingFrequency / 50, with at least one row per batch: 1000
        /// Hz gives 20 rows, which is about 20 ms of data, and 30 Hz gives 1. Real-time pacing
        /// applies only when IsRealTime is set and the multiplier is positive.
        /// </summary>
        private void _RunRecordingStream(StreamReader reader, DataImportOptions options, bool isWorkerTask)
        {
            if (reader == null)
                return;
            var sf = options.ScaleFactor;

            int linesPerCallback = Math.Max(SamplingFrequency / 50, 1);
            bool doRealTime = options.IsRealTime && options.SpeedMultiplier > 0;

            // These values carry over between rows, so a force column the file lacks keeps the
            // value from an earlier row, starting at 0.
            double time=0, zLeft=0, zRight=0, z=0;
            // Counts only the data rows that reach the time step, so comment and blank rows do not
            // advance the time derived from the rate.
            int row = 0;

			bool actionStarted = false;

            // Accumulated lag of the reader behind the file's timebase
            double delayPerCallbackError = 0;

            EnsurePoints();
            var points = GetPoints(0);

            var stopwatch = Stopwatch.StartNew();
            while (reader.Peek() >= 0)
            {
                if (isWorkerTask)
                {
                    // Polls every 100 ms while paused. Stopping during a pause ends the loop
                    // before the next batch.
                    while (IsPaused && IsRecording)
                        Thread.Sleep(100);
                    if (!IsRecording)
                        break;
                }

                var newPoints = new List<DataPoint>();
                for (int i = 0; i < linesPerCallback; ++i)
                {
                    var line = reader.ReadContentLine();
                    if (line == null)
                        break;

                    IList<string> fields;
                    if (_type == FileTypeEnum.CSV)
                        fields = new CsvRow(line);
                    else
                        fields = line.Split(SEPARATOR_CHARS);

                    if (fields.Count == 0) continue; // blank or comment-only line
                    if (fields[0].StartsWith(";")) continue; // line that starts with comment

                    // Handle empty lines which may be found at the end of some CSV files
                    if (fields.All(f => string.IsNullOrEmpty(f)))
                        continue;

					// Parsed lines now feed into DataPoints
					if (_columnMap.TimeColumn >= 0)
					{
						// A row shorter than a required column throws. In LoadRealtime this is
						// logged by the worker, and in Load it reaches the caller.
						if (fields.Count <= _columnMap.TimeColumn)
							throw new InvalidDataException("Missing time column on a data row");
						time = fields[_columnMap.TimeColumn].ToDoubleAgnostic();
					}
					else if (_columnMap.TimeFromRate)
						time = (double)row++ / SamplingFrequency;
					if (_columnMap.FzColumn >= 0)
					{
						if (fields.Count <= _columnMap.FzColumn)
							throw new InvalidDataException("Missing Fz column on a data row");
						z = sf * fields[_columnMap.FzColumn].ToDoubleAgnostic();
					}
					if (_columnMap.FzLeftColumn >= 0)
					{
						if (fields.Count <= _columnMap.FzLeftColumn)
							throw new InvalidDataException("Missing FzLeft column on a data row");
						zLeft = sf * fields[_columnMap.FzLeftColumn].ToDoubleAgnostic();
					}
					if (_columnMap.FzRightColumn >= 0)
					{
						if (fields.Count <= _columnMap.FzRightColumn)
							throw new InvalidDataException("Missing FzRight column on a data row");
						zRight = sf * fields[_columnMap.FzRightColumn].ToDoubleAgnostic();
					}

					// These fields can be calculated, but we want to pass the original data to any handlers or files
					time = time.RoundTo(6);
					zLeft = zLeft.RoundTo(6);
					zRight = zRight.RoundTo(6);
					// The started event uses the first data row's time. A file with no data rows
					// therefore raises neither the started nor the stopped event.
					if (!actionStarted)
					{
						base.OnSamplingAction(0, new SampleActionStarted(time));
						actionStarted = true;
					}
                    // Two side columns give their sum as the total, for example 400 + 350 = 750. A
                    // single total column is split evenly, so 800 gives 400 on each side.
                    if (_columnMap.FzColumn < 0)
                        z = zLeft + zRight;
					else if (_columnMap.FzLeftColumn < 0 && _columnMap.FzRightColumn < 0)
						zLeft = zRight = z / 2;
					DataPoint dataPoint = new DataPoint(time, zLeft, zRight, z);

					// Unlike the vertical forces, the X, Y and centre-of-pressure values and the
					// auxiliary forces are taken as they are, without multiplying by ScaleFactor.
					if (_columnMap.XLeftColumn >= 0)
						dataPoint.XLeft = fields[_columnMap.XLeftColumn].ToDoubleAgnostic();
					if (_columnMap.YLeftColumn >= 0)
						dataPoint.YLeft = fields[_columnMap.YLeftColumn].ToDoubleAgnostic();
					if (_columnMap.COPXLeftColumn >= 0)
						dataPoint.COPXLeft = fields[_columnMap.COPXLeftColumn].ToDoubleAgnostic();
					if (_columnMap.COPYLeftColumn >= 0)
						dataPoint.COPYLeft = fields[_columnMap.COPYLeftColumn].ToDoubleAgnostic();

					if (_columnMap.XRightColumn >= 0)
						dataPoint.XRight = fields[_columnMap.XRightColumn].ToDoubleAgnostic();
					if (_columnMap.YRightColumn >= 0)
						dataPoint.YRight = fields[_columnMap.YRightColumn].ToDoubleAgnostic();
					if (_columnMap.COPXRightColumn >= 0)
						dataPoint.COPXRight = fields[_columnMap.COPXRightColumn].ToDoubleAgnostic();
					if (_columnMap.COPYRightColumn >= 0)
						dataPoint.COPYRight = fields[_columnMap.COPYRightColumn].ToDoubleAgnostic();

					if (_columnMap.FzAuxA >= 0)
					{
						dataPoint.ForceAuxA = new Force(0, double.NaN,double.NaN,double.NaN,double.NaN);
						dataPoint.ForceAuxA.Fz = fields[_columnMap.FzAuxA].ToDoubleAgnostic();
						if (_columnMap.FxAuxA >= 0)
							dataPoint.ForceAuxA.Fx = fields[_columnMap.FxAuxA].ToDoubleAgnostic();
						if (_columnMap.FyAuxA >= 0)
							dataPoint.ForceAuxA.Fy = fields[_columnMap.FyAuxA].ToDoubleAgnostic();
						if (_columnMap.COPxAuxA >= 0)
							dataPoint.ForceAuxA.COPx = fields[_columnMap.COPxAuxA].ToDoubleAgnostic();
						if (_columnMap.COPyAuxA >= 0)
							dataPoint.ForceAuxA.COPy = fields[_columnMap.COPyAuxA].ToDoubleAgnostic();
					}
					if (_columnMap.FzAuxB >= 0)
					{
						dataPoint.ForceAuxB = new Force(0, double.NaN,double.NaN,double.NaN,double.NaN);
						dataPoint.ForceAuxB.Fz = fields[_columnMap.FzAuxB].ToDoubleAgnostic();
						if (_columnMap.FxAuxB >= 0)
							dataPoint.ForceAuxB.Fx = fields[_columnMap.FxAuxB].ToDoubleAgnostic();
						if (_columnMap.FyAuxB >= 0)
							dataPoint.ForceAuxB.Fy = fields[_columnMap.FyAuxB].ToDoubleAgnostic();
						if (_columnMap.COPxAuxB >= 0)
							dataPoint.ForceAuxB.COPx = fields[_columnMap.COPxAuxB].ToDoubleAgnostic();
						if (_columnMap.COPyAuxB >= 0)
							dataPoint.ForceAuxB.COPy = fields[_columnMap.COPyAuxB].ToDoubleAgnostic();
					}

                    // This is set after every field has been filled, so the source sample reflects
                    // the final values of the point.
                    dataPoint.SourceSamplePoint = dataPoint.ToSamplePoint();

					points?.Add(dataPoint);
                    newPoints.Add(dataPoint);
                }
                // A batch made only of comment or blank lines raises no event.
                if (newPoints.Count > 0)
                    base.OnPointsReceived(0, newPoints);

                // Simulate sleeping until the data should have been recorded, using elapsed time since reader started 
                if (doRealTime && newPoints.Count > 0)
                {
                    // The target time is the batch's last sample time divided by the multiplier.
                    // For example, 2.0 s at ×2 gives 1000 ms; at 950 ms elapsed it sleeps 50 ms
                    // plus the stored error. A target of 2 ms or less does not sleep and stores
                    // the gap as elapsed minus target, for example 30 ms when 30 ms behind.
                    var elapsedFile = (newPoints[newPoints.Count - 1].Time * 1000) / options.SpeedMultiplier;
                    var elapsedTask = stopwatch.ElapsedMilliseconds;
                    var desiredSleepMs = elapsedFile - elapsedTask + delayPerCallbackError;
                    if (desiredSleepMs > 2)
                        Thread.Sleep((int)desiredSleepMs);
                    else
                        delayPerCallbackError = elapsedTask - elapsedFile;
                }
                else if (isWorkerTask)
                    Thread.Sleep(1); // Give an opportunity for the task to be cancelled
            }
			// Stop Action
			if (actionStarted)
			{
				// The stopped event uses the time of the last row parsed.
				OnSamplingAction(0, new SampleActionStopped(time));
			}

        }

        /// <summary>
        /// Reads blocks of 50 points per platform. The delay is 1000 × 50 / (multiplier × reader
        /// frequency), so 1000 Hz at ×1 gives 50 ms and ×2 gives 25 ms. At ×100 the delay truncates
        /// to 0, and the worker then uses 1 ms so that stop requests are still noticed.
        /// </summary>
        private void _RunRecordingImport(ImportReader reader, DataImportOptions options, bool isWorkerTask)
        {
            if (reader==null || !reader.IsValid)
                return;

            var nPointsPerBlock = 50U;  // Larger means more efficient inverse filtering, but load vs speed effect
            var delay = (options.IsRealTime && options.SpeedMultiplier > 0 && SamplingFrequency>0) ? (int)(1000.0 * nPointsPerBlock / (options.SpeedMultiplier * reader.SamplingFrequency)) : 0;
            if (delay==0)
            {
                // Might be zero at high speed multipliers
                // We need at least one sleep in between each update, as delay mechanism is not currently calculated based on elapsed time, to allow
                // immediate end of playback when playback is stopped
                if (isWorkerTask)
                    delay = 1;
            }
            EnsurePoints();
            // Uses the kept lists when they exist, otherwise the platform count. A block with more
            // platforms than this is cut down to it, so the _points indexes stay in range.
            var platformCount = _points?.Count ?? PlatformCount;
			List<double> platOffsetTimes = null;
            while (reader.IsOpen)
            {
                if (isWorkerTask)
                {
                    while (IsPaused && IsRecording)
                        Thread.Sleep(100);
                    if (!IsRecording)
                        break;
                }

                var pointsBlock = reader.GetPoints(nPointsPerBlock);
                if (pointsBlock == null)
                    break;
                var platformsPerBlock = pointsBlock.Count;
                if (platformsPerBlock < 1)
                    break;
                if (platformsPerBlock > platformCount)
                    platformsPerBlock = platformCount;

				// Record first time for each platform, to allow it to be referred to in the sample action event
				if (platOffsetTimes == null)
				{
					platOffsetTimes = new List<double>();
					for (int pf = 0; pf < platformsPerBlock; ++pf)
					{
						var time = pointsBlock[pf].FirstItem()?.Time ?? 0;
						platOffsetTimes.Add(time);
						OnSamplingAction(pf, new SampleActionStarted(time));
					}
				}


                // Add data
                if (_points != null)
                {
                    // Kept points are stored before the delay and the notifications, so a listener
                    // that reads Points during an event already sees the block it was sent.
                    for (int pf = 0; pf < platformsPerBlock; ++pf)
                    {
                        var points = pointsBlock[pf];
                        if (points != null && points.Count > 0)
                        {
                            _points[pf].AddRange(points);
							platOffsetTimes[pf] = points.LastItem()?.Time ?? 0;
                        }
                    }
                }


                // Add some delay while we 'simulate playback in real-time' - Note that realtime playback is being sped up/scaled by the value of options.speedmultiplier.
                if (delay > 0)
                    Thread.Sleep(delay);

                // Notify of new datapoints
                for (int pf = 0; pf < platformsPerBlock; ++pf)
                {
                    // Records each platform's last time so that the stopped events carry the end
                    // of the data that was actually delivered.
                    var lastTime = pointsBlock[pf]?.LastItem()?.Time;
                    if (lastTime.HasValue && pf < platOffsetTimes.Count)
                        platOffsetTimes[pf] = lastTime.Value;
                    base.OnPointsReceived(pf, pointsBlock[pf]);
                }

            }
			if (platOffsetTimes != null)
            {
				// One stopped event is raised per platform that had a started event, even when the
				// loop was ended by a stop request.
				for (int pf = 0; pf < platOffsetTimes.Count; ++pf)
				{
					OnSamplingAction(pf, new SampleActionStopped(platOffsetTimes[pf]));
                }
            }
            // Closes the import reader when the replay ends normally or is stopped.
            reader.Close();
        }

        /// <summary>
        /// Expects a name of the form name-type-Y.M.D-h.m.s. The athlete name joins every part
        /// before the last three, so with five parts the first two are rejoined with "-". The jump
        /// type is looked up from the third part from the end.
        /// </summary>
        private bool _DecodeFilename()
        {
            var name = Path.GetFileNameWithoutExtension(_fileName);
            var fields = name.Split("-");
            string athleteName = "";
            string jumpTypeId = "";
            if (fields.Length > 3)
                athleteName = string.Join("-", fields, 0, fields.Length - 3);
            if (fields.Length > 2)
                jumpTypeId = JumpTypeFactory.LookupJumpTypeNameId(fields[fields.Length - 3]);
            // Starts from the file's last write time and replaces it only when the last two parts
            // parse as a valid date and time.
            _recordingDate = File.GetLastWriteTime(_fileName);
            if (fields.Length > 1)
            {
                var timeFields = fields[fields.Length - 1].SplitClean(".");
                // These early returns skip the assignments at the end, so FileAthleteName and
                // FileJumpTypeId keep their values from the previous decode.
                if (timeFields.Length != 3)
                    return false;
                var dateFields = fields[fields.Length - 2].SplitClean(".");
                if (dateFields.Length != 3)
                    return false;
                try
                {
                    var date = new DateTime(int.Parse(dateFields[0]), int.Parse(dateFields[1]), int.Parse(dateFields[2]),
                                            int.Parse(timeFields[0]), int.Parse(timeFields[1]), int.Parse(timeFields[2]));
                    if (date > DateTimeExtensions.MinValue)
                        _recordingDate = date;
                }
                catch (Exception)
                {
                    // A part that is not a number, or an out-of-range value such as month 13,
                    // throws here and leaves the write time as the recording date.
                    return false;
                }
            }
            FileAthleteName = athleteName;
            FileJumpTypeId = jumpTypeId;
            return true;
        }

        #endregion
    }
}
