/*
 * Turns one recording csv file into a saved jump. It reads an athlete name and recording date from
 * the filename, reads the csv header and samples, and finds or creates the athlete. It then runs
 * jump detection and evaluation on a worker thread. The result goes out through AnalyseSuccess or
 * AnalyseFailure, and a success handler can set Cancel to stop the save. Otherwise the recording
 * is stored first, so the jump can link to it. Bad arguments, an unreadable header, no athlete
 * identity, no trials or an existing matching test are thrown as exceptions, not raised as events.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Model;
using ELTENOR.ImportExport;
using ELTENOR.Evaluation;
using ELTENOR.Library;
using ELTENOR.Library.Utils;
using ELTENOR.Core.Properties;
using ELTENOR.Sample;

namespace ELTENOR.Core
{
    public class CsvFileAnalyser
    {
        public CsvFileAnalyser(IDataShim db)
        {
            _db = db;
        }
        public async Task<CsvFileAnalysisReport> AnalyseAsync(string csvFile, CsvFileAnalyserOptions options, IProgress progress)
        {
            if (string.IsNullOrWhiteSpace(csvFile))
                throw new ArgumentNullException(nameof(csvFile));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            if (!File.Exists(csvFile))
                throw new FileNotFoundException("Csv file " + csvFile + " does not exist or inaccessible");

            DateTime rec_date;
            // The bool returned here is ignored, so a filename whose date cannot be parsed still
            // leaves rec_date at the file's last write time.
            _DecodeFilename(csvFile, out string filename_athlete_name, out string filename_jumptype_name, out rec_date);

            using (FileStream stream = new FileStream(csvFile, FileMode.Open, FileAccess.Read))
            {
                using (CsvDataReader reader = new CsvDataReader()) // dispose not really needed but nice to do...
                {
                    if (!reader.ReadHeader(stream))
                        throw new ArgumentException("Invalid csv file " + csvFile);

                    // Try to get the athlete name and id from the filename if not in the header
                    if (string.IsNullOrEmpty(filename_athlete_name) && (!reader.Metadata.AthleteId.HasValue || reader.Metadata.AthleteId == Guid.Empty))
                        throw new ArgumentException("Unable to read " + ModelResources.EntityType.Athlete.Lower + " name or " + ModelResources.EntityType.Athlete.Lower + " record id from the csv file");

                    // A missing body mass becomes -1.0. Values are rounded to one decimal place,
                    // so 72.46 becomes 72.5.
                    double body_mass = Math.Round((double)(reader.Metadata.BodyMass ?? -1.0), 1);

                    RecordingData rec_data = reader.ReadData();
                    ISampleList<DataPoint> data_points = rec_data.Points.ToDataPoints(false);

                    // The header's athlete id is tried before the name taken from the filename,
                    // depending on options.AthleteMatch.
                    Athlete athlete = await _GetOrCreateAthleteAsync(reader.Metadata.AthleteId, filename_athlete_name, options.AthleteMatch, options.AutoCreateAthlete);

                    Recording recording = new Recording(Guid.NewGuid())
                    {
                        Athlete = athlete.GetEntityLink(),
                        File = rec_data.CreateTempRecordingFile(reader.Metadata, true),
                        SamplingFrequency = rec_data.SamplingFrequency,
                        DataSource = DataImportUtils.GenerateFileDataSource("CSV", reader.Metadata.DataSource),
                        RecordingInfo = AppInfo.Info.ClientInfo
                    };
                    // A date of recording in the header wins over the date taken from the
                    // filename. Either one is converted to UTC before it is stored.
                    recording.SetRecordedUtc((reader.Metadata.DateOfRecording ?? rec_date).ToUniversalTime());

                    // Detection and evaluation run through Task.Run. Any exception thrown inside,
                    // such as no trials or an existing test, comes out at this await and passes to
                    // the caller.
                    CsvFileAnalysisReport analysis = await Task.Run(async () =>
                    {
                        JumpDetector jump_detector = new JumpDetector(rec_data.SamplingFrequency, body_mass);
                        jump_detector.SetupPointTypes(data_points, 0);
                        Jump task_jump = jump_detector.DetectTrials(data_points)?.Jump;
                        // A null detection result and a jump with zero trials are both treated as
                        // a file with no usable jump.
                        if (task_jump == null || task_jump.Trials.Count == 0)
                            throw new NoTrialsFoundException("Unable to detect any " + ModelResources.PluralEntityType.Trial.Lower + " within the csv file");

                        task_jump.Metadata.JumpAthlete = athlete.GetEntityLink();
                        task_jump.Metadata.Weight = body_mass;
                        task_jump.Metadata.SetRecordedFromRecording(recording);
                        task_jump.Metadata.DataSourceDescription = recording.DataSource;
                        task_jump.Metadata.Notes = string.Format(Resources.IMPORT_RECORDING_NOTES, Path.GetFileName(csvFile));
                        task_jump.Metadata.SamplingFrequency = rec_data.SamplingFrequency;
                        if (!string.IsNullOrWhiteSpace(reader.Metadata.RecordingInfo))
                            task_jump.AppendNote(reader.Metadata.RecordingInfo, true);

                        if (options.FailIfAlreadyExists)
                        {
                            // This check uses the athlete id, the recorded date set from the
                            // recording just above, and the jump type. Any count above zero
                            // rejects the file.
                            if (await _db.CountMatchingJumpsAsync(athlete.Id, task_jump.Metadata.DateOfRecording, task_jump.JumpTypeId) > 0)
                                throw new RecordingExistsException("A " + ModelResources.EntityType.Test.Lower + " of the same type and recorded date/time is already present for this " + ModelResources.EntityType.Athlete.Lower);
                        }

                        return new CsvFileAnalysisReport(AnalysisReport.GenerateReport(EvaluatorFactory.Evaluate(data_points, recording, task_jump)), task_jump);
                    });

                    AnalysisReport report = analysis.Report;
                    Jump jump = analysis.Jump;
                    // Errors fire the failure event and nothing is saved, so analysis.Saved stays
                    // false.
                    if (report.HasErrors)
                        OnAnalyseFailure(csvFile, report, jump);
                    else
                    {
                        // This returns false when a handler set Cancel, and then neither the
                        // recording nor the jump is written.
                        if (OnAnalyseSuccess(csvFile, report, jump))
                        {
                            // Warning messages are kept with the saved jump by appending them, one
                            // per line, to its notes.
                            if (report.HasMessages)
                                jump.Metadata.AppendNote(string.Join(Environment.NewLine, report.Messages), true);
                            // The recording must be added before the jump, because the jump's
                            // Recording link needs the id returned here.
                            recording.Id = await _db.AddRecordingAsync(recording, EntityParts.Core | EntityPart.Data);
                            jump.Recording = recording.GetEntityLink();
                            jump.Id = await _db.AddJumpAsync(jump);
                            analysis.Saved = true;
                        }
                    }
                    return analysis;
                }
            }
        }

        #region Events

        /// <summary>
        /// The event args start with Cancel false. After all handlers have run, the method returns
        /// the inverse of Cancel, so any handler can veto the save.
        /// </summary>
        protected virtual bool OnAnalyseSuccess(string csvFile, AnalysisReport report, Jump jump)
        {
            CsvFileAnalysedEventArgs e = new CsvFileAnalysedEventArgs(csvFile, report, jump);
            AnalyseSuccess?.Invoke(this, e);
            return !e.Cancel;
        }

        protected virtual void OnAnalyseFailure(string csvFile, AnalysisReport report, Jump jump)
        {
            AnalyseFailure?.Invoke(this, new CsvFileAnalysedEventArgs(csvFile, report, jump));
        }

        public event EventHandler<CsvFileAnalysedEventArgs> AnalyseSuccess;
        public event EventHandler<CsvFileAnalysedEventArgs> AnalyseFailure;

        #endregion

        #region Private methods

        /// <summary>
        /// Lookups run in this order: by id, then by source id, then by name, each only if the
        /// earlier lookups found nothing. AthleteIdThenName allows all three, AthleteId only the
        /// first two, and AthleteName only the last.
        /// </summary>
        private async Task<Athlete> _GetOrCreateAthleteAsync(Guid? id, string name, CsvFileAthleteMatch match, bool autoCreate)
        {
            bool id_valid = id != null && id != Guid.Empty;
            bool name_valid = !string.IsNullOrWhiteSpace(name);
            if (!id_valid && !name_valid)
                throw new ArgumentException("At least one of id and name arguments must be set");

            bool match_id = (match == CsvFileAthleteMatch.AthleteId || match == CsvFileAthleteMatch.AthleteIdThenName);
            bool match_name = (match == CsvFileAthleteMatch.AthleteName || match == CsvFileAthleteMatch.AthleteIdThenName);

            Athlete athlete = null;
            if (match_id && id_valid)
                athlete = await _db.GetAthleteByIdAsync((Guid)id);
            if (athlete == null && match_id && id_valid)
                athlete = await _db.GetAthleteBySourceIdAsync((Guid)id);
            if(athlete == null && match_name && name_valid)
                athlete = await _db.GetAthleteByNameAsync(name);

            if (athlete != null)
                return athlete;

            // A new athlete can only be created when autoCreate is set and a name is present, so
            // an unmatched id on its own always throws.
            if (!autoCreate || !name_valid)
                throw new AnalysisException(ModelResources.EntityType.Athlete.Capital + " with matching id or name does not exist");
            
            // The new athlete keeps the csv id only when id matching was requested and the id is
            // valid. Otherwise it gets a fresh Guid.
            athlete = new Athlete(match_id && id_valid ? (Guid)id : Guid.NewGuid());
            athlete.SetCombinedName(name, false);
            athlete.Id = await _db.AddAthleteAsync(athlete);
            return athlete;
        }
        
        /// <summary>
        /// The filename is split on "-", with the last three items read as jump type, date and
        /// time. For "A-B-T-Y.M.D-h.m.s" the five items give athlete "A-B", a jump type looked up
        /// from "T", and the date and time from the last two items.
        /// </summary>
        private static bool _DecodeFilename(string fileName, out string athleteName, out string jumpTypeId, out DateTime recordingDate)
        {
            string[] items = Path.GetFileNameWithoutExtension(fileName).Split("-");
            athleteName = "";
            jumpTypeId = "";
            recordingDate = DateTime.Now;
            if (items.Length > 3)
                athleteName = string.Join("-", items, 0, items.Length - 3);
            if (items.Length > 2)
                jumpTypeId = JumpTypeFactory.LookupJumpTypeNameId(items[items.Length - 3]);
            // The fallback date is the file's last write time. It is replaced only by a parsed
            // date later than the library's MinValue.
            recordingDate = File.GetLastWriteTime(fileName);
            if (items.Length > 1)
            {
                string[] time = items[items.Length - 1].SplitClean(".");
                // The time must have exactly three dot-separated parts, hours, minutes and
                // seconds. Otherwise false is returned and the outputs set so far are kept.
                if (time.Length != 3)
                    return false;
                string[] date = items[items.Length - 2].SplitClean(".");
                if (date.Length != 3)
                    return false;
                try
                {
                    // The date parts are read as year, month and day. A part that is not a number,
                    // or a value out of range, throws and is caught below as false.
                    DateTime dt = new DateTime(int.Parse(date[0]), int.Parse(date[1]), int.Parse(date[2]), int.Parse(time[0]), int.Parse(time[1]), int.Parse(time[2]));
                    if (dt > ELTENOR.Library.DateTimeExtensions.MinValue)
                        recordingDate = dt;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// This is set once in the constructor. It is used for the athlete lookups, the duplicate
        /// count and the saves.
        /// </summary>
        private IDataShim _db = null;
    }
}
