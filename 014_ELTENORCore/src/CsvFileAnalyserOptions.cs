using ELTENOR.Model;
using ELTENOR.Library;
using ELTENOR.Evaluation;

namespace ELTENOR.Core
{
    /// <summary>
    /// Some options to configure the behaviour of CsvFileAnalyser
    /// </summary>
    public class CsvFileAnalyserOptions
    {
        /// <summary>
        /// If no athlete is specified, automatically assign an athlete to the jump on the
        /// basis of the name in the csv file header and then create the athlete automatically
        /// if they do not exist.
        /// </summary>
        public bool AutoCreateAthlete { get; set; } = true;
        /// <summary>
        /// A requested 'fuzzy' athlete match/locate/create method that is to be tried before
        /// the AutoCreateAthlete method above.
        /// </summary>
        public CsvFileAthleteMatch AthleteMatch { get; set; }
        /// <summary>
        /// Fail the analysis with an exception if a test with the same
        /// athlete name, type and timestamp already exists
        /// </summary>
        public bool FailIfAlreadyExists { get; set; } = true;
    }
    /// <summary>
    /// The result of analysing a single csv file, a combination
    /// of the analysis report plus the jump analysed (but won't be saved if the analysis was faulty)
    /// and a flag to say whether it has been saved.
    /// </summary>
    public class CsvFileAnalysisReport
    {
        /// <summary>
        /// The analysis report
        /// </summary>
        public AnalysisReport Report { get; set; }
        /// <summary>
        /// The analysed jump
        /// </summary>
        public Jump Jump { get; set; }
        /// <summary>
        /// Flag to say that the analysed jump has been saved
        /// </summary>
        public bool Saved { get; set; }
        /// <summary>
        /// Class constructor
        /// </summary>
        public CsvFileAnalysisReport(AnalysisReport report, Jump jump, bool saved = false)
        {
            // Saved defaults to false, so a report must be marked saved on purpose.
            Report = report;
            Jump = jump;
            Saved = saved;
        }
    }
    /// <summary>
    /// Extends the Jump analysed event arguments to include a reference to
    /// the csv file being analysed.
    /// </summary>
    public class CsvFileAnalysedEventArgs : JumpAnalysedEventArgs
    {
        /// <summary>
        /// The csv file being analysed or that caused the analysis warning/error.
        /// This is generally the filename only but in bulk import might be the full path name.
        /// </summary>
        public string CsvFile { get; set; }
        /// <summary>
        /// Class constructor
        /// </summary>
        public CsvFileAnalysedEventArgs(string csvFile, AnalysisReport report, Jump jump)
            : base(report, jump, false)
        {
            // The base is always made with cancel false; handlers must set Cancel to stop a save.
            CsvFile = csvFile;
        }
    }
}
