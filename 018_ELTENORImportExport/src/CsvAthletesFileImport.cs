using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.ImportExport.Properties;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// A class that imports athlete details to an <see cref="IMappingTableDatabase"/> from a <see cref="CsvAthletesFile"/>.
    /// </summary>
    public class CsvAthletesFileImport
    {
        /// <summary>
        /// The <see cref="CsvAthletesFile"/> being imported from.
        /// </summary>
        public CsvAthletesFile ImportFile { get; private set; }

        /// <summary>
        /// The <see cref="MappingTable"/> in use for the import.
        /// </summary>
        public MappingTable ImportMapping { get; private set; }

        /// <summary>
        /// The number of athletes actually imported.
        /// </summary>
        public uint ImportCount
        {
            get
            {
                // Zero before any import has run, when the list is still null.
                if (ImportList != null) return (uint)ImportList.Count;
                return 0;
            }
        }

        /// <summary>
        /// The number of athletes not needing importing, because they already exist in the database.
        /// </summary>
        public uint ExistingCount
        {
            get
            {
                if (ExistingList != null) return (uint)ExistingList.Count;
                return 0;
            }
        }

        /// <summary>
        /// The <see cref="List{T}"/> of <see cref="Athlete"/>s actually imported or <b>null</b> if the import has not run.
        /// </summary>
        public List<Athlete> ImportList { get; private set; }

        /// <summary>
        /// The <see cref="List{T}"/> of <see cref="Athlete"/>s that existed by mapping and were not imported, or <b>null</b> if the import has not run.
        /// </summary>
        public List<Athlete> ExistingList { get; private set; }

        /// <summary>
        /// A list of the names of successfully imported athletes, joined with <see cref="Properties.Resources.JOINER_MIDDLE"/> and <see cref="Properties.Resources.JOINER_LAST"/>.
        /// </summary>
        public string ImportNames { get { return _AthleteNames(ImportList); } }

        /// <summary>
        /// A list of the names of athletes that already existed on the database, joined with <see cref="Properties.Resources.JOINER_MIDDLE"/> and <see cref="Properties.Resources.JOINER_LAST"/>.
        /// </summary>
        public string ExistingNames { get { return _AthleteNames(ExistingList); } }

        /// <summary>
        /// Initialise the import, including intitialising the <see cref="MappingTable"/> and registering the mappings of all athletes in the file and their attributes.
        /// </summary>
        /// <param name="importFile">The <see cref="CsvAthletesFile"/> to import from.</param>
        /// <param name="database">The <see cref="IMappingTableDatabase"/> to import to.</param>
        /// <param name="filePath">The file path to use for naming this mapping source (file format and name).</param>
        /// <returns>Awaitable task.</returns>
        public async Task InitialiseAsync(CsvAthletesFile importFile, IMappingTableDatabase database, string filePath)
        {
            ImportFile = importFile;

            // A new mapping table per call, named from the file path, replaces any earlier one.
            ImportMapping = new MappingTable(database, filePath);
            foreach (Athlete athlete in ImportFile.Athletes)
            {
                // load the athletes and register their file mappings
                await ImportMapping.AddAthleteMappingAsync(athlete).ConfigureAwait(false);
                await ImportMapping.AddAttributeMappingsAsync(athlete.Attributes).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Import all athletes from the file to the database.
        /// </summary>
        /// <param name="progress"> Details of where to post progress updates (pass <b>null</b> if none required).</param>
        /// <returns>The number of athletes successfully imported (see <see cref="ImportList"/>).</returns>
        public async Task<uint> ImportAthletesAsync(IProgress progress = null)
        {
            // Fresh lists on every run, so counts and names describe only the latest import; set
            // before the empty check so an empty file gives empty lists, not null.
            ImportList = new List<Athlete>();
            ExistingList = new List<Athlete>();
            int count = ImportFile.Athletes.Count;

            // Guards the division below against a zero count.
            if (count < 1) return 0;

            double prog = 0;
            // Each athlete adds an equal share. For 4 athletes it is 0.25, so updates show 0,
            // 0.25, 0.5 and 0.75 before each import, then 1.0 on completion.
            double delta_prog = 1.0 / count;

            foreach (Athlete athlete in ImportFile.Athletes)
            {
                if (progress != null) progress.UpdateProgress(prog, string.Format(Resources.MSG_IMPORT_ATHLETE_PROGRESS, athlete.Name));

                // Relies on ImportMapping from InitialiseAsync, so that must run first.
                Athlete import_athlete = await ImportMapping.ImportAthleteAsync(athlete);
                // A null result counts as already existing; the file's athlete is kept there,
                // whereas the imported list holds the returned athlete.
                if (import_athlete != null) ImportList.Add(import_athlete); else ExistingList.Add(athlete);

                prog += delta_prog;
            }

            if (progress != null) progress.UpdateProgress(1.0, Resources.MSG_IMPORT_ATHLETE_COMPLETE);

            return ImportCount;
        }

        /// <summary>
        /// Returns a list of the specified athlete names in readable format.
        /// </summary>
        /// <param name="athletes">The list of athletes to read out.</param>
        /// <returns>The readable list.</returns>
        private static string _AthleteNames(List<Athlete> athletes)
        {
            string name = "";

            // Import not run yet, so there are no names.
            if (athletes == null) return name;

            string joiner = Resources.JOINER_MIDDLE;
            string last_joiner = Resources.JOINER_LAST;

            for (int i = 0, n = athletes.Count; i < n; i++)
            {
                if (i != 0)
                {
                    // The last joiner goes only before the final name. "A", "B", "C" gives A,
                    // middle joiner, B, last joiner, C. Two names use only the last joiner, and
                    // one name has no joiner.
                    if (i == n - 1) name += last_joiner; else name += joiner;
                }

                name += athletes[i].Name;
            }

            return name;
        }
    }
}
