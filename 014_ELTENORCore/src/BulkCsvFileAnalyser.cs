using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Evaluation;
using ELTENOR.Model;

namespace ELTENOR.Core
{
    /// <summary>
    /// Analyse a whole folder of csv files for new jump records in bulk
    /// </summary>
    public class BulkCsvFileAnalyser
    {
        /// <summary>
        /// The database context is handed to each CsvFileAnalyser created per bulk run, not owned
        /// or disposed here.
        /// </summary>
        private IDataShim _db;
        private JumpAnalyserAction _onErrors;
        private JumpAnalyserAction _onWarnings;

        /// <summary>
        /// An event raised when a csv file has been successfully analysed and saved
        /// </summary>
        public event EventHandler<CsvFileAnalysedEventArgs> AnalyseJumpSuccess;
        /// <summary>
        /// An event raised when a csv file has been analysed but the analysis contains warnings and cannot be saved
        /// </summary>
        public event EventHandler<CsvFileAnalysedEventArgs> AnalyseJumpWarnings;
        /// <summary>
        /// An event raised when a csv file has failed analysis due to one or more errors
        /// </summary>
        public event EventHandler<CsvFileAnalysedEventArgs> AnalyseJumpErrors;
        /// <summary>
        /// An event raised when a csv file is ignored because analysis shows that the recording already exists in the database
        /// </summary>
        public event EventHandler<CsvFileAnalysedEventArgs> AnalyseJumpDuplicate;

        /// <summary>
        /// The number of csv files imported and analysed successfully
        /// </summary>
        public int SuccessCount { get; private set; }
        /// <summary>
        /// The number of csv files rejected because they contain too many warnings or errors
        /// </summary>
        public int FailureCount { get; private set; }
        /// <summary>
        /// The number of csv files ignored because the database already contains a Jump with the
        /// same athlete, jump date/time and recording timestamp
        /// </summary>
        public int IgnoreCount { get; private set; }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="db">The current database context</param>
        /// <param name="onErrors">Action to apply when errors are found when analysing each new recording</param>
        /// <param name="onWarnings">Action to apply when warnings are found when analysing each new recording</param>
        public BulkCsvFileAnalyser(IDataShim db, JumpAnalyserAction onErrors, JumpAnalyserAction onWarnings)
        {
            _db = db;
            _onErrors = onErrors;
            _onWarnings = onWarnings;
        }
        /// <summary>
        /// Creates new tests in the database by analysing .csv files in bulk
        /// </summary>
        /// <param name="csvFolder">The folder containing the csv files to be imported</param>
        /// <param name="progress">An optional progress reporter shown to the user while the analysis is ongoing</param>
        public async Task AnalyseAsync(string csvFolder, string archiveFolder, IProgress progress, CancellationToken cancelToken)
        {
            // Runs with default options, so athletes are auto-created and duplicates throw
            // RecordingExistsException.
            await AnalyseAsync(csvFolder, archiveFolder, new CsvFileAnalyserOptions(), progress, cancelToken);
        }
        /// <summary>
        /// Creates new tests in the database by analysing .csv files in bulk
        /// </summary>
        /// <param name="csvFolder">The folder containing the csv files to be imported</param>
        /// <param name="options">Analysis options dictionating the behaviour of the analysis process</param>
        /// <param name="progress">An optional progress reporter shown to the user while the analysis is ongoing</param>
        public async Task AnalyseAsync(string csvFolder, string archiveFolder, CsvFileAnalyserOptions options, IProgress progress, CancellationToken cancelToken)
        {
            // Check folders exist
            if (!Directory.Exists(csvFolder))
            {
                // Both folders are checked before the log file is created, because the log is
                // written inside the archive folder.
                throw new ArgumentException($"Source folder {csvFolder} is inaccessible or does not exist");
            }
            if (!Directory.Exists(archiveFolder))
            {
                throw new ArgumentException($"Archive folder {archiveFolder} is inaccessible or does not exist");
            }
            // Validate
            if (options == null)
            {
                // Checked after the folders, so a missing folder is reported before null options.
                throw new ArgumentNullException("options");
            }
            // Resets stats
            SuccessCount = 0;
            // Counts are reset per run, so one analyser instance can be reused; they are updated
            // from the event handlers as well as the loop.
            FailureCount = 0;
            IgnoreCount = 0;
            // The log name is timestamped so repeated runs into the same archive folder keep
            // separate logs.
            using (var logger = new FileLogger(Path.Combine(archiveFolder, FileUtils.TimestampFile("CsvAnalysis.log"))))
            {
                // Start
                logger.WriteLine($"Csv file import & analyse started at {DateTime.Now.ToString("g")} from folder {csvFolder}");
                // Get a list of all the files with a *.csv extension in the source folder
                var analyser = new CsvFileAnalyser(_db);
                // The handlers update the counts and raise the public events, so success, failure
                // and ignore totals depend on these subscriptions.
                analyser.AnalyseSuccess += _OnCsvFileAnalyseSuccess;
                analyser.AnalyseFailure += _OnCsvFileAnalyseFailure;
                // Sub-folders are searched too; the relative path is kept when archiving so files
                // of the same name in different folders don't overwrite each other.
                string[] csvFiles = Directory.GetFiles(csvFolder, "*.csv", SearchOption.AllDirectories);
                // One progress stage per file; with no files the loop is skipped and only the
                // final message is reported.
                var subProgress = new MultiStageProgress(csvFiles.Length, progress);
                subProgress.Stage = 0;
                for (int i = 0; i < csvFiles.Length; i++)
                {
                    string csvFile = csvFiles[i];
                    subProgress.UpdateProgress(0.0, $"Analysing file {Path.GetFileName(csvFile)}");
                    CsvFileAnalysisReport analysis = null;
                    try
                    {
                        // Analyse the file
                        analysis = await analyser.AnalyseAsync(csvFile, options, subProgress);
                        // Saved files are counted here; failures are counted in the failure and
                        // warning handlers, so no file is counted twice.
                        if (analysis.Saved)
                        {
                            SuccessCount++;
                            OnAnalyseJumpSuccess(new CsvFileAnalysedEventArgs(csvFile, analysis.Report, analysis.Jump));
                        }
                        // Runs for saved and unsaved results alike; a clean save is only logged,
                        // anything with messages is also archived.
                        _LogAndArchive(analysis, csvFile, csvFolder, archiveFolder, logger);
                    }
                    catch(Exception ex)
                    {
                        // An error has occurred in parsing the file (this shouldn't happen because all file errors should now have been
                        // pre-checked before calling analyse)
                        _OnCsvFileAnalyseException(csvFile, ex);
                        // Duplicates raise RecordingExistsException, which goes to the Existing
                        // archive and counts as ignored rather than failed.
                        _LogAndArchive(ex, csvFile, csvFolder, archiveFolder, logger);
                    }
                    // Cancellation is checked only between files, so the file in progress is
                    // always finished, logged and archived first.
                    if (cancelToken.IsCancellationRequested)
                    {
                        // The user has cancelled the bulk import
                        break;
                    }
                    // Increment the stage progress count
                    subProgress.Stage++;
                }
                // The placeholders are doubled braces so they survive interpolation and are filled
                // by string.Format; the noun pluralises on SuccessCount only.
                var finalMessage = string.Format($"Import & analysis complete - {{0}} {ModelResources.CheckPluralEntityType(SuccessCount).Test.Lower} saved, {{1}} failed, {{2}} ignored because {ModelResources.EntityType.Test.Lower} is already present",
                    SuccessCount, FailureCount, IgnoreCount);
                // Progress is optional, so a null reporter is allowed.
                progress?.UpdateProgress(1, finalMessage);
                logger.WriteLine($"{finalMessage} at {DateTime.Now.ToString("g")}");
            }
        }
        /// <summary>
        /// Logs the results of the analysis to the log file and archives the csv file
        /// depending on whether the analysis succeeded with warnings or failed
        /// </summary>
        /// <param name="analysis">the csv file analysis report</param>
        /// <param name="file">the csv file (full pathname)</param>
        /// <param name="csvFolder">the csv source folder</param>
        /// <param name="archiveFolder">the analysis archive folder</param>
        /// <param name="logger">the current analysis log file logger</param>
        private void _LogAndArchive(CsvFileAnalysisReport analysis, string file, string csvFolder, string archiveFolder, FileLogger logger)
        {
            if (analysis == null)
            {
                throw new ArgumentNullException("analysis");
            }
            if (analysis.Saved)
            {
                // A clean save returns here and is not archived; only files with messages or
                // failures are copied to the archive.
                if (!analysis.Report.HasMessages)
                {
                    // Analyse success and no messages
                    logger.WriteLine($"Successfully analysed and saved file {file} as {analysis.Jump.JumpTypeName} for {((EntityLink)analysis.Jump.Metadata.JumpAthlete).Name}");
                    return;
                }
                else
                {
                    // Analyse success but warnings
                    logger.WriteLine($"Successfully analysed and saved file {file}  as {analysis.Jump.JumpTypeName} for {((EntityLink)analysis.Jump.Metadata.JumpAthlete).Name} with the following analysis warnings:");
                }
            }
            else
            {
                // Analyse failed due to warnings/errors
                logger.WriteLine($"Analysis failed for file {file} due to warnings/errors:");
            }
            // Add analysis messages
            logger.WriteLines(analysis.Report.Messages, "   ");
            // A null report or one with errors goes to Failed; a report with only warnings, saved
            // or rejected, goes to Warnings.
            string subFolder = analysis.Report?.HasErrors ?? true ? "Failed" : "Warnings";
            // Archive the file to a sub-folder of the archive folder of the same name as the log sub-folder
            _ArchiveCsvFile(file, csvFolder, archiveFolder, subFolder);
        }

        /// <summary>
        /// An exception thrown whilst creating a new test that requires the file to be archived and logged
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <param name="file">the csv file (full pathname)</param>
        /// <param name="csvFolder">the csv source folder</param>
        /// <param name="archiveFolder">the analysis archive folder</param>
        /// <param name="logger">the current analysis log file logger</param>
        private void _LogAndArchive(Exception ex, string file, string csvFolder, string archiveFolder, FileLogger logger)
        {
            if (ex == null)
            {
                // A null exception logs and archives nothing.
                return;
            }
            bool alreadyExists = ex is RecordingExistsException;
            // Failed to analyse due to an exception
            if (alreadyExists)
            {
                // Duplicates are logged as ignored with no error text, matching IgnoreCount rather
                // than FailureCount.
                logger.WriteLine($"Ignored file {file} - a {ModelResources.EntityType.Test.Lower} with the same type, date and {ModelResources.EntityType.Athlete.Lower} already exists in the database");
            }
            else
            {
                logger.WriteLine($"Failed to analyse file {file} due to error:");
                logger.WriteLine(ex.Message, "   ");
            }
            string subFolder = alreadyExists ? "Existing" : "Failed";
            // Archive the file to a sub-folder of the archive folder
            _ArchiveCsvFile(file, csvFolder, archiveFolder, subFolder);
        }

        /// <summary>
        /// Archives the csv file
        /// </summary>
        /// <param name="file">the csv file (full pathname)</param>
        /// <param name="csvFolder">the csv source folder</param>
        /// <param name="archiveFolder">the analysis archive folder</param>
        /// <param name="subFolder">The subFolder to archive to under archiveFolder</param>
        private void _ArchiveCsvFile(string file, string csvFolder, string archiveFolder, string subFolder)
        {
            // Archive the file to a sub-folder of the archive folder
            var fileName = Path.GetFileName(file);
            // The trailing separator lets the relative path be built from the folder; for a file
            // at the top of csvFolder it is expected to be empty, placing the copy straight under
            // the sub-folder.
            var relativeFolder = FileUtils.GetRelativePath(Path.GetDirectoryName(file).EnsureEndsWith("\\"), csvFolder);
            // Add the extra folder to cope with nested sub-folders and files with the same name
            var folder = Path.Combine(archiveFolder, subFolder, relativeFolder);
            var filePath = Path.Combine(folder, fileName);
            if (!Directory.Exists(folder))
            {
                // Created on demand because nested relative folders differ for each file.
                Directory.CreateDirectory(folder);
            }
            // Copied, not moved, so the source file stays in place; overwrite is on, so a re-run
            // replaces earlier archive copies.
            File.Copy(file, filePath, true);
        }
        /// <summary>
        /// An event handler for when an analysis from a single csv file succeeds.
        /// Checks for warnings and requests an override for analysis that has warnings.
        /// </summary>
        /// <param name="sender">the import object</param>
        /// <param name="e">the analysis arguments</param>
        private void _OnCsvFileAnalyseSuccess(object sender, CsvFileAnalysedEventArgs e)
        {
            bool success = true;
            // Only reports with messages ask clients; a clean analysis is always kept.
            if (e.Report.HasMessages)
            {
                // Let clients decide whether analysis with warnings is kept
                success = OnAnalyseJumpWarning(e);
            }
            // Cancel stops the analyser saving, and this file counts as a failure here, not a
            // success in the loop.
            if (!success)
            {
                // Add error message indicating why this file failed even though it analysed successfully
                e.Report.AddErrorMessage("Skipped file with analysis warnings");
                OnAnalyseJumpErrors(e);
                FailureCount++;
                // Don't save / add parameters to the test in the database
                e.Cancel = true;
            }
        }
        /// <summary>
        /// An event handler for when an exception is raised in the processing of a 
        /// single csv file.
        /// </summary>
        /// <param name="csvFile">The file that caused the exception</param>
        /// <param name="ex">The exception that has occurred</param>
        private void _OnCsvFileAnalyseException(string csvFile, Exception ex)
        {
            // An exception thrown while parsing the file indicates an incompatible file format
            if (ex is RecordingExistsException)
            {
                // An already existing test
                OnAnalyseJumpDuplicate(new CsvFileAnalysedEventArgs(csvFile, null, null));
                // Duplicates raise events with no report or jump, so handlers of
                // AnalyseJumpDuplicate must allow nulls.
                IgnoreCount++;
                return;
            }
            // Generic analysis exceptions
            var report = new AnalysisReport();
            // Other exceptions are wrapped in a fresh report so error handlers always get a report
            // holding the message.
            report.AddErrorMessage(ex.Message);
            OnAnalyseJumpErrors(new CsvFileAnalysedEventArgs(csvFile, report, null));
            FailureCount++;
        }
        /// <summary>
        /// An event handler for when an analysis from a single csv file fails
        /// because of warnings or errors (including exceptions encountered)
        /// </summary>
        /// <param name="sender">the import object</param>
        /// <param name="e">the analysis arguments</param>
        private void _OnCsvFileAnalyseFailure(object sender, CsvFileAnalysedEventArgs e)
        {
            OnAnalyseJumpErrors(e);
            FailureCount++;
        }
        protected virtual void OnAnalyseJumpSuccess(CsvFileAnalysedEventArgs args)
        {
            AnalyseJumpSuccess?.Invoke(this, args);
        }
        /// <summary>
        /// Short circuit event raising through interface
        /// </summary>
        protected virtual bool OnAnalyseJumpWarning(CsvFileAnalysedEventArgs args)
        {
            AnalyseJumpWarnings?.Invoke(this, args);
            // With no subscribers Cancel stays false and files with warnings are saved.
            return !args.Cancel; // Cancel = true means clients should stop these analysis results being saved
        }
        protected virtual void OnAnalyseJumpErrors(CsvFileAnalysedEventArgs args)
        {
            AnalyseJumpErrors?.Invoke(this, args);
        }
        protected virtual void OnAnalyseJumpDuplicate(CsvFileAnalysedEventArgs args)
        {
            AnalyseJumpDuplicate?.Invoke(this, args);
        }
    }
}
