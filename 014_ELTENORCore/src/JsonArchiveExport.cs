/*
 * Exports chosen jumps and their recordings into one JSON archive file. ExportJumpsAsync loads
 * jump-recording pairs for the given ids from the stored data source. It splits them into jumps
 * and distinct recordings, then hands both lists to JsonFile.WriteJsonFile, reporting progress
 * before and after the write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ELTENOR.ImportExport;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Core
{
    public class JsonArchiveExport
    {
        private IFullDataShim _db;

        public JsonArchiveExport(IFullDataShim db)
        {
            _db = db;
        }

        public async Task ExportJumpsAsync(int version, IEnumerable<Guid> jumpIds, string filePath, IProgress progress = null, CancellationToken cancelToken = default)
        {
            if (jumpIds == null) throw new ArgumentNullException(nameof(jumpIds));
            // An empty id list is rejected before any database call is made.
            if (!jumpIds.Any()) throw new ArgumentOutOfRangeException(nameof(jumpIds));

            var jrs = await _db.GetJumpRecordingsByIdAsync(jumpIds.ToList(), false, RegisterType.No);
            var jumps = jrs.Select(jr => jr.Item).ToList();
            // Distinct drops repeats, so a recording shared by several jumps is passed to the
            // writer once.
            var recordings = jrs.Select(jr => jr.FirstChild).Distinct().ToList();

            progress?.UpdateProgress(0, "Saving archive file...");
            // Output is indented only when the path has a json extension; any other extension gets
            // compact output.
            JsonFile.WriteJsonFile(version, recordings, jumps, filePath, filePath.HasFileExtension("json") ? Formatting.Indented : Formatting.None, _db, progress);

            progress?.UpdateProgress(1, "Archive export complete");
        }
    }
}
