using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Core
{
    /// <summary>
    /// Imports athletes from a .csvx athletes file
    /// </summary>
    public class CsvAthletesImport
    {
        /// <summary>
        /// Mapping database for the app used by the importer to
        /// determine matched and new athletes and groups
        /// </summary>
        private ArchiveMappingDatabase _mappingDB;
        /// <summary>
        /// The athletes file being/to be imported
        /// </summary>
        public CsvAthletesFile ImportFile { get; private set; }
        /// <summary>
        /// The final athlete/group matches and new names
        /// </summary>
        public MappingTable ImportMapping => _csvImport.ImportMapping;
        /// <summary>
        /// Flag indicating whether the file has been loaded and is ready for import,
        /// used to control UI enabled state
        /// </summary>
        public bool IsInitialised => ImportFile != null;
        /// <summary>
        /// Count of imported names
        /// </summary>
        public uint ImportCount => _csvImport.ImportCount;
        /// <summary>
        /// Count of existing names
        /// </summary>
        public uint ExistingCount => _csvImport.ExistingCount;
        /// <summary>
        /// Comma separated list of imported names
        /// </summary>
        public string ImportNames => _csvImport.ImportNames;
        /// <summary>
        /// Comma separated list of existing names
        /// </summary>
        public string ExistingNames => _csvImport.ExistingNames;
        /// <summary>
        /// The actual file importer
        /// </summary>
        private CsvAthletesFileImport _csvImport = new CsvAthletesFileImport();
        /// <summary>
        /// Class constructor
        /// </summary>
        public CsvAthletesImport(IDataShim db)
        {
            _mappingDB = new ArchiveMappingDatabase(db);
        }
        /// <summary>
        /// Initialises the importer with an already loaded athletes file
        /// and builds the import mapping against the database.
        /// </summary>
        public async Task InitialiseAsync(CsvAthletesFile importFile, string filePath)
        {
            // Set before the mapping is built, so IsInitialised turns true even if the mapping
            // step then throws.
            ImportFile = importFile ?? throw new ArgumentNullException("importFile");
            // ConfigureAwait(false) means code after this await may run off the UI thread.
            await _csvImport.InitialiseAsync(importFile, (IMappingTableDatabase)_mappingDB, filePath)
                .ConfigureAwait(false);
        }
        /// <summary>
        /// Reads the athletes file from disk and initialises the importer with it.
        /// </summary>
        public Task InitialiseAsync(string filePath)
        {
            // The file is read synchronously on the calling thread before the asynchronous mapping
            // starts; read errors are thrown straight away, not through the task.
            return InitialiseAsync(CsvAthletesFile.ReadFile(filePath), filePath);
        }

        /// <summary>
        /// Imports the athletes in the file and returns the count of imported athletes.
        /// </summary>
        public Task<uint> ImportAthletesAsync(IProgress progress)
        {
            // Read before InitialiseAsync and the importer has no file or mapping to work from.
            return _csvImport.ImportAthletesAsync(progress);
        }
    }
}
