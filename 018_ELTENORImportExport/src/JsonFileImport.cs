using System;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.ImportExport
{
    public class JsonFileImport
    {
        public JsonFile  ImportFile  { get; private set; }
        public MappingTable ImportMapping { get; private set; }
        
        /// <summary>
        /// Initialise the class for file import, exception if there is a problem.
        /// </summary>
        public async Task InitialiseAsync(JsonFile importFile, IMappingTableDatabase database, string filePath)
        {
            ImportFile  = importFile;
            ImportMapping = new MappingTable(database, filePath);

            // Only version 2+ files include recording data, initially we add the recording definitions but not jump or athlete records.
            if (ImportFile.Recordings != null)
            {
                foreach (var recording in ImportFile.Recordings)
                    await ImportMapping.AddRecordingMappingAsync(recording).ConfigureAwait(false);
            }

            // Now add map objects for unique jumps, recordings and athletes from the jump list which contain links to those objects.
            foreach (var jump in ImportFile.Jumps)
            {
                // Version 1 of Imported files don't add identifiers to the athlete or jump, so generate a new one if there isn't one on the object
                if (jump.Id == Guid.Empty)
                    jump.Id = Guid.NewGuid();
                
                // A jump with no athlete link gets a new empty athlete, so every jump ends up
                // linked to some athlete.
                var athlete = jump.Athlete?.GetRecord(EntityPart.Embedded, RegisterType.No) ?? new Athlete(Guid.NewGuid());
                
                if (athlete.Id == Guid.Empty)
                    athlete.Id = Guid.NewGuid();

                jump.Athlete = athlete.GetEntityLink<Athlete>();

                var jumpRecordingMapping = ImportMapping.FindRecordingMapping(jump.RecordingId, false);
                // An already mapped recording is reused as is; otherwise the jump's own recording,
                // or a new one, is used and may be given a fresh id.
                var jumpRecording = (jumpRecordingMapping?.IsMapped == true ? jumpRecordingMapping.SourceObject : jump.Recording?.GetRecord(EntityPart.Data, RegisterType.No) ?? new Recording(Guid.NewGuid()));
                
                if (jumpRecordingMapping?.IsMapped != true && jumpRecording.Id == Guid.Empty)
                    jumpRecording.Id = Guid.NewGuid();
                
                // Every recording is relinked to this jump's athlete, overriding any athlete it
                // carried.
                jumpRecording.Athlete = athlete.GetEntityLink<Athlete>();
     
                jump.Recording = jumpRecording.GetEntityLink<Recording>();

                // Map the athlete, recording and attributes of this jump.
                await ImportMapping.AddAthleteMappingAsync(athlete).ConfigureAwait(false);
                // Mapping the same recording a second time here is expected, as recordings from
                // the file were already added above.
                await ImportMapping.AddRecordingMappingAsync(jumpRecording).ConfigureAwait(false);
                await ImportMapping.AddAttributeMappingsAsync(athlete.Attributes).ConfigureAwait(false);
                await ImportMapping.AddAttributeMappingsAsync(jump.Attributes).ConfigureAwait(false);
                
                // Finally associate the item to be imported to allow processing in import check later.
                ImportMapping.AddJumpImport(jump);
            }
        }

        /// <summary>
        /// Import the jumps of the file using the given options, reporting progress.
        /// </summary>
        public async Task ImportJumpsAsync(IProgress progress = null, ArchiveImportOptions options = null)
        {
            ImportMapping.ArchiveDateTime = DateTime.Now;

            await ImportMapping.ImportOptionsAsync(options);

            // With no enabled jumps this is zero and delta_prog becomes infinity; only the final
            // report of 1.0 is then meaningful.
            var n_jumps = ImportMapping.JumpOptions.Values.Where(o => o.EnableImport).Count();
            var prog = 0.0;
            // For example 4 enabled jumps give steps of 0.25.
            var delta_prog = 1.0 / n_jumps;

            foreach (var jump in ImportFile.Jumps)
            {
                progress?.UpdateProgress(prog, String.Format(Properties.Resources.MSG_IMPORT_JUMPS_PROGRESS, jump.JumpType.TypeName, jump.Metadata.DateOfRecording.ToString()));

                // Progress only advances for jumps that were imported; skipped jumps leave it
                // unchanged.
                if (await ImportMapping.ImportJumpAsync(jump, true) != null)
                    prog += delta_prog;
            }

            progress?.UpdateProgress(1.0, Properties.Resources.MSG_IMPORT_JUMPS_COMPLETE);
        }
    }
}
