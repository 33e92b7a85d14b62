/*
 * Round-trip tests for the import and export layer, each working in its own temporary directory
 * that the constructor creates and Dispose deletes. Small 1 kHz point lists from Points are
 * written as CSV, JSON archives, auto-exports and recording-store entries, then read back and
 * compared field by field. A hand-built BSF binary checks the conversion from pounds to SI units
 * and the check of data length against the header. An in-memory IMappingTableDatabase receives the
 * JSON and CSV athlete imports, so their results can be checked by inspecting its lists, including
 * that a second import run adds nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ELTENOR.Model;
using ELTENOR.Sample;
using Xunit;
using Attribute = ELTENOR.Model.Attribute;

namespace ELTENOR.ImportExport.Tests
{
    public class ImportExportTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, and the GUID suffix gives every
        /// one of those instances its own empty directory.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ie-tests-" + Guid.NewGuid().ToString("N"));

        public ImportExportTests() { Directory.CreateDirectory(_dir); }

        /// <summary>
        /// Deletion is recursive; an IOException, such as a file still held open, is swallowed so
        /// that cleanup never fails a test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(_dir, true); } catch (IOException) { } }

        private string PathOf(string name) => Path.Combine(_dir, name);

        // 1 kHz, left/right vertical force
        private static List<SamplePoint> Points(int count, double offset = 0)
            => Enumerable.Range(0, count).Select(i => new SamplePoint(i * 0.001, 300 + i + offset, 400 - i + offset)).ToList();

        /// <summary>
        /// Requires that the header parses before reading the data; the stream and the reader are
        /// both disposed before the data is returned.
        /// </summary>
        private static RecordingData Read(string file)
        {
            using (var stream = File.OpenRead(file))
            using (var reader = new RecordingDataReader())
            {
                Assert.True(reader.ReadHeader(stream));
                return reader.ReadData();
            }
        }

        [Fact]
        public void CsvExport_IsReadBack_PlainAndCompressed()
        {
            // Five points at 1 ms steps, with left Fz running 300 to 304 and right Fz running 400
            // down to 396.
            var points = Points(5);
            // The single non-zero Fx value is expected back both as the ForceX output flag and in
            // the first point's data.
            points[0].ForceLeft.Fx = points[0].ForceRight.Fx = 1.5;
            var meta = new RecordingMetadata
            {
                BodyMass = 70.5, SamplingFrequency = 1000, DataSource = "plate", AthleteId = Guid.NewGuid(),
                DateOfRecording = new DateTime(2024, 1, 31, 14, 5, 9), DateOfAnalysis = new DateTime(2024, 2, 1, 8, 0, 0)
            };
            // The same data goes through the plain writer and the compressed writer; only the
            // extension and the reported Type differ in the expectations.
            foreach (var compressed in new[] { false, true })
            {
                var file = PathOf(compressed ? "a.csvz" : "a.csv");
                // Export returns the byte count it wrote, and that count must equal the file size
                // on disk.
                var length = CsvDataWriter.Export(file, points, meta, compressed);
                Assert.Equal(new FileInfo(file).Length, length);
                using (var stream = File.OpenRead(file))
                using (var reader = new RecordingDataReader())
                {
                    Assert.True(reader.ReadHeader(stream));
                    Assert.Equal(compressed ? "CSVZ" : "CSV", reader.Type);
                    Assert.Equal("2.0", reader.Version);
                    Assert.Equal(RecordingType.Dual, reader.RecordingType);
                    Assert.Equal(RecordingOutput.ForceZ | RecordingOutput.ForceX, reader.RecordingOutput);
                    Assert.Equal(70.5, reader.Metadata.BodyMass);
                    Assert.Equal(meta.AthleteId, reader.Metadata.AthleteId);
                    // Both dates carry seconds and must compare equal, so the header has to keep
                    // full time precision to the second.
                    Assert.Equal(meta.DateOfRecording, reader.Metadata.DateOfRecording);
                    Assert.Equal(meta.DateOfAnalysis, reader.Metadata.DateOfAnalysis);
                    var data = reader.ReadData();
                    Assert.Equal(1000, data.SamplingFrequency);
                    Assert.Equal(points.Select(p => p.ForceRight.Fz), data.Points.Select(p => p.ForceRight.Fz));
                    Assert.Equal(1.5, data.Points[0].ForceLeft.Fx);
                }
            }
        }

        [Fact]
        public void RecordingExporter_ExportsAndAutoExports()
        {
            var exporter = new RecordingExporter();
            var athleteId = Guid.NewGuid();
            // Of these arguments, the athlete id, body mass 80 and the info text are checked below
            // through ReadMetaData.
            var file = exporter.ExportRecording(PathOf("e.csv"), Points(4), null, null, athleteId, 1000, "src", "info", null, 80);
            Assert.Equal(new FileInfo(PathOf("e.csv")).Length, file.Length);
            var meta = file.ReadMetaData();
            Assert.Equal(athleteId, meta.AthleteId);
            Assert.Equal(80, meta.BodyMass);
            Assert.Equal("info", meta.RecordingInfo);

            var recording = new Recording(Guid.NewGuid()) { SamplingFrequency = 1000, File = Points(6).CreateTempRecordingFile() };
            // With no ExportFolder set, auto-export has no target and throws ExportException.
            Assert.Throws<ExportException>(() => exporter.AutoExportRecording(recording, null, athleteId, "Ann Lee"));
            exporter.ExportFolder = _dir;
            var auto = exporter.AutoExportRecording(recording, null, athleteId, "Ann Lee");
            // Auto-export writes into a subfolder named after the athlete name and starts the file
            // name with that name and a dash.
            Assert.Equal(Path.Combine(_dir, "Ann Lee"), Path.GetDirectoryName(auto.FilePath));
            Assert.StartsWith("Ann Lee-", Path.GetFileName(auto.FilePath));
            // All six points from the recording's temporary file reach the exported copy.
            Assert.Equal(6, Read(auto.FilePath).Count);
            // A name made only of whitespace is refused with the same exception.
            Assert.Throws<ExportException>(() => exporter.AutoExportRecording(recording, null, athleteId, " "));
        }

        // A version 105 BSF file: two 6-channel platforms, values as doubles in pounds
        private string WriteBsf(int frames, int extraBytes = 0)
        {
            var file = PathOf("t.bsf");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                // Writes a fixed-width ASCII field: the text is copied into a zero-filled buffer
                // of n bytes, so shorter text is padded with zeros.
                void Str(string s, int n) { var b = new byte[n]; Encoding.ASCII.GetBytes(s).CopyTo(b, 0); w.Write(b); }
                w.Write(105u); w.Write(0); w.Write(2); w.Write(0);
                Str("Ann", 100); Str("", 12); Str("", 12);
                w.Write(150.0); w.Write(new byte[16]); w.Write(frames / 100.0); w.Write(new byte[40]);
                w.Write(100);
                Str("", 750); w.Write(new byte[2]); w.Write(0);
                for (int p = 0; p < 2; p++)
                {
                    // The 6 after the plate name matches the six doubles each platform contributes
                    // to every frame below.
                    w.Write(948); w.Write(1); w.Write(p); Str("plate", 20); w.Write(6);
                    w.Write(new byte[16]); w.Write(20f); w.Write(16f);
                    w.Write(new byte[12 + 128]);
                    for (short c = 0; c < 32; c++) { w.Write(c); w.Write((short)0); }
                    w.Write(new byte[64 + 12 + 384 + 20 + 128]);
                    w.Write(100); w.Write(new byte[8]);
                }
                // Frames interleave the platforms, writing platform 0 and then platform 1, six
                // doubles each. The third value is 10 × (p + 1) + f, so frame 1 gives 11 on the
                // left and 21 on the right, and the first value, 1, is read back as XLeft.
                for (int f = 0; f < frames; f++)
                    for (int p = 0; p < 2; p++)
                        foreach (var v in new double[] { 1, 2, 10 * (p + 1) + f, 0, 0, 0 }) w.Write(v);
                // Any bytes added after the frames make the data length disagree with the header.
                w.Write(new byte[extraBytes]);
            }
            return file;
        }

        [Fact]
        public void BsfImport_ReadsPlatformsInNewtons()
        {
            using (var reader = new ImportReader(WriteBsf(3), new DataImportOptions()))
            {
                Assert.True(reader.ReadHeader());
                Assert.Equal("BSF", reader.Type);
                Assert.Equal(100, reader.SamplingFrequency);
                // 150 lb converted to kilograms, compared to six decimal places.
                Assert.Equal(150 * 0.45359237, reader.BodyMass, 6);
                var lists = reader.GetPoints(10);
                var points = lists.Single();
                // Times start at zero and step by 1/100 s.
                Assert.Equal(new[] { 0, 0.01, 0.02 }, points.Select(p => p.Time));
                // Values are in pounds-force and come back in newtons rounded to four decimals: 11
                // × 4.4482216152605 = 48.93043…, which rounds to 48.9304.
                Assert.Equal(Math.Round(11 * 4.4482216152605, 4), points[1].ZLeft);
                Assert.Equal(Math.Round(21 * 4.4482216152605, 4), points[1].ZRight);
                Assert.Equal(Math.Round(4.4482216152605, 4), points[1].XLeft);
                // Once all points have been read, the reader reports that the file is closed.
                Assert.False(reader.IsOpen);
            }
            // Data length disagrees with the header
            using (var reader = new ImportReader(WriteBsf(3, 8), new DataImportOptions()))
            {
                // Eight trailing bytes are enough to reject the header and leave the reader
                // invalid.
                Assert.False(reader.ReadHeader());
                Assert.False(reader.IsValid);
            }
        }

        /// <summary>
        /// Builds a CMJ jump linked to an athlete and a 100-point recording, with two trials
        /// spanning 0.01–0.04 s and 0.05–0.08 s, each holding a single body-mass result of 70 and
        /// 71.
        /// </summary>
        private static Jump MakeJump(out Recording recording)
        {
            var athlete = new Athlete(Guid.NewGuid());
            athlete.SetCombinedName("Ann Lee");
            // At 1 kHz, 100 points cover 0 to 0.099 s, which contains both trial windows.
            recording = new Recording(Guid.NewGuid()) { SamplingFrequency = 1000, File = Points(100).CreateTempRecordingFile() };
            recording.Athlete = athlete.GetEntityLink();
            var jump = new Jump(Guid.NewGuid()) { JumpTypeId = "CMJ" };
            jump.Athlete = athlete.GetEntityLink();
            jump.Recording = recording.GetEntityLink();
            for (int i = 0; i < 2; i++)
            {
                // Trial i spans 0.01 + 0.04i to 0.04 + 0.04i, so the two windows do not overlap.
                var trial = new Trial(jump.GetEntityLink(), Guid.NewGuid()) { Number = i, Limb = ResultLimb.Both, StartTime = 0.01 + i * 0.04, EndTime = 0.04 + i * 0.04 };
                trial.ResultContainer = new EvaluationResultContainer(trial, new[] { new EvaluationResult(Result.BODY_MASS, ResultLimb.Both, 70 + i) }, null, null);
                jump.AddTrial(trial);
            }
            return jump;
        }

        [Fact]
        public void JsonArchive_RoundTripsJumpsWithTrialsAndResults()
        {
            var jump = MakeJump(out var recording);
            var archive = PathOf("a.zip");
            // Version 1 is written with no recording list; the recording is read back from the
            // trial points held in the archive.
            JsonFile.WriteJsonFile(1, null, new[] { jump }, archive);

            var file = JsonFile.ReadJsonFile(archive);
            Assert.Equal(1, file.Version);
            var read = file.Jumps.Single();
            Assert.Equal("CMJ", read.JumpTypeId);
            Assert.Equal("Ann Lee", read.Athlete.GetRecord(EntityPart.None, RegisterType.No).Name);
            Assert.Equal(new[] { 0.01, 0.05 }, read.Trials.Select(t => t.StartTime));
            Assert.Equal(new[] { 70.0, 71.0 }, read.Trials.Select(t => t.ResultContainer.Results.Single().ResultValue));
            // The recording is rebuilt from the trials' points
            var data = read.Recording.GetRecord(EntityPart.None, RegisterType.No).GetData();
            // The rebuilt data run from the first trial's start at 0.01 to the last trial's end at
            // 0.08, not over the recording's full 0 to 0.099 s.
            Assert.Equal(0.01, data.StartTime, 6);
            Assert.Equal(0.08, data.EndTime, 6);

            // Version 2 lists the recordings and writes trials without points
            JsonFile.WriteJsonFile(2, new[] { recording }, new[] { jump }, PathOf("a.json"));
            file = JsonFile.ReadJsonFile(PathOf("a.json"));
            Assert.Equal(2, file.Version);
            // Only ForceZ is listed, since Points fills nothing but the vertical forces.
            Assert.Equal(RecordingOutput.ForceZ, file.Recordings.Single().RecordingOutput);
            Assert.Equal(100, file.Recordings[0].GetData().Count);
            // The jump refers to the listed recording by its id.
            Assert.Equal(recording.Id, file.Jumps.Single().RecordingId);

            File.WriteAllText(PathOf("empty.json"), "");
            // An empty file is reported as an ImportException.
            Assert.Throws<ImportException>(() => JsonFile.ReadJsonFile(PathOf("empty.json")));
        }

        /// <summary>
        /// Lookups match attribute types by scope and name, attribute values by type id and name,
        /// and athletes by name; each Add call appends the entity and returns its own id.
        /// </summary>
        private class MemoryDatabase : IMappingTableDatabase
        {
            public readonly List<Athlete> Athletes = new List<Athlete>();
            public readonly List<Recording> Recordings = new List<Recording>();
            public readonly List<Jump> Jumps = new List<Jump>();
            public readonly List<AttributeType> Types = new List<AttributeType>();
            public readonly List<AttributeValue> Values = new List<AttributeValue>();

            public Task<AttributeType> FindAttributeTypeAsync(AttributeType t, AttributeValue v)
                => Task.FromResult(Types.FirstOrDefault(x => x.Scope == t.Scope && x.Name == t.Name));
            public Task<Guid> AddAttributeTypeAsync(AttributeType t) { Types.Add(t); return Task.FromResult(t.Id); }
            public Task<AttributeValue> FindAttributeValueAsync(AttributeValue v, Guid typeId)
                => Task.FromResult(Values.FirstOrDefault(x => x.TypeId == typeId && x.Name == v.Name));
            public Task<Guid> AddAttributeValueAsync(AttributeValue v) { Values.Add(v); return Task.FromResult(v.Id); }
            public Task<Athlete> FindAthleteAsync(Athlete a) => Task.FromResult(Athletes.FirstOrDefault(x => x.Name == a.Name));
            public Task<Guid> AddAthleteAsync(Athlete a) { Athletes.Add(a); return Task.FromResult(a.Id); }
            public Task<Guid> AddRecordingAsync(Recording r) { Recordings.Add(r); return Task.FromResult(r.Id); }
            public Task<Guid> AddJumpAsync(Jump j) { Jumps.Add(j); return Task.FromResult(j.Id); }
            /// <summary>
            /// Finds or creates a type and a value and adds each one only if it is not already
            /// held, so repeated calls for the same team reuse one type and one value.
            /// </summary>
            public async Task<Attribute> GetCreateAttributeAsync(AttributeScope scope, string typeName, string valueName)
            {
                // The Guid.Empty in the probe has no effect, because the lookup compares only
                // scope and name.
                var t = await FindAttributeTypeAsync(new AttributeType(Guid.Empty, scope, typeName), null) ?? new AttributeType(Guid.NewGuid(), scope, typeName);
                if (!Types.Contains(t)) Types.Add(t);
                var v = Values.FirstOrDefault(x => x.TypeId == t.Id && x.Name == valueName) ?? new AttributeValue(Guid.NewGuid(), t, valueName);
                if (!Values.Contains(v)) Values.Add(v);
                return new Attribute(t, v);
            }
        }

        [Fact]
        public async Task JsonFileImport_WritesJumpsThroughMappingTable()
        {
            var archive = PathOf("b.zip");
            JsonFile.WriteJsonFile(1, null, new[] { MakeJump(out _) }, archive);
            var db = new MemoryDatabase();
            var import = new JsonFileImport();
            // The archive path passed here is expected later in the jump's notes and in its Import
            // attribute value.
            await import.InitialiseAsync(JsonFile.ReadJsonFile(archive), db, archive);
            await import.ImportJumpsAsync(null, new ArchiveImportOptions { IsTestAttributeAuto = true });

            var jump = db.Jumps.Single();
            Assert.Equal("Ann Lee", db.Athletes.Single().Name);
            // The stored jump points at the athlete and recording rows that the import added to
            // the database.
            Assert.Equal(db.Athletes[0].Id, jump.AthleteId);
            Assert.Equal(db.Recordings.Single().Id, jump.RecordingId);
            Assert.NotNull(db.Recordings[0].File);
            Assert.Equal(2, jump.Trials.Count);
            Assert.Contains(archive, jump.Metadata.Notes);
            Assert.Contains(jump.Attributes, a => a.Type.Name == "Import" && a.Value.Name.Contains("b.zip"));
            Assert.Equal(1, import.ImportMapping.JumpImportCount);

            // Imported jumps are deselected, so a second run adds nothing
            await import.ImportJumpsAsync();
            Assert.Single(db.Jumps);
        }

        [Fact]
        public async Task CsvAthletes_ReadAndImport()
        {
            // The rows are a complete athlete, a row with no name, and a row whose team differs
            // from the first only in letter case.
            File.WriteAllText(PathOf("ath.csv"), "Name,Gender,DoB,Team\nAnn Lee,Female,2000-01-02,Red\n,Male,,Blue\nBob Ray,Male,,red\n");
            var file = CsvAthletesFile.ReadFile(PathOf("ath.csv"));
            Assert.Equal(2u, file.SuccessCount);
            Assert.Equal(0u, file.FailedCount); // a row with no name cell is skipped
            Assert.Equal(Gender.Female, file.Athletes[0].Gender);
            Assert.Equal(new DateTime(2000, 1, 2), file.Athletes[0].DateOfBirth);
            // Team values match regardless of case, so "Red" and "red" share one attribute value
            // id.
            Assert.Equal(file.Athletes[0].Attributes.Single().ValueId, file.Athletes[1].Attributes.Single().ValueId);

            var db = new MemoryDatabase();
            var bob = new Athlete(Guid.NewGuid());
            bob.SetCombinedName("Bob Ray");
            // An athlete with the same name already in the database makes the import treat that
            // row as existing and skip it.
            db.Athletes.Add(bob);
            var import = new CsvAthletesFileImport();
            await import.InitialiseAsync(file, db, PathOf("ath.csv"));
            Assert.Equal(1u, await import.ImportAthletesAsync());
            Assert.Equal("Ann Lee", import.ImportNames);
            Assert.Equal("Bob Ray", import.ExistingNames);
            Assert.Equal("Team", db.Types.Single().Name);
            // One Team type with one value, which keeps the spelling from the first row.
            Assert.Equal("Red", db.Values.Single().Name);

            File.WriteAllText(PathOf("bad.csv"), "Team,Name\nRed,Ann\n");
            // Name is present but not in the first column, and the last message is expected to
            // quote 'Name'.
            Assert.Contains("'Name'", CsvAthletesFile.ReadFile(PathOf("bad.csv")).Messages.Last());
        }

        [Fact]
        public void RecordingStore_StoresCompressedCopiesById()
        {
            var dbPath = PathOf("data.sdf");
            // With create set to false, a store that does not yet exist is not made, and null is
            // returned.
            Assert.Null(RecordingStore.GetRecordingStore(dbPath, false));
            var store = RecordingStore.GetRecordingStore(dbPath, true);
            // The base path is a RecordingStore folder beside the database file, with a subfolder
            // named after the file without its extension.
            Assert.Equal(Path.Combine(_dir, "RecordingStore", "data"), store.BasePath);

            var id = Guid.NewGuid();
            var stored = store.SetRecordingFile(id, Points(3).CreateTempRecordingFile(isCompressed: false));
            var sid = id.ToString("N");
            // Files are grouped into subfolders named by the first two characters of the id's "N"
            // string and stored as the full id with a .zip extension.
            Assert.Equal(Path.Combine(store.BasePath, sid.Substring(0, 2), sid + ".zip"), stored.FilePath);
            // A file handed over uncompressed is stored compressed and is no longer marked as
            // temporary.
            Assert.True(stored.IsCompressed);
            Assert.False(stored.IsTemp);

            // Reading hands out a temporary copy, not the stored file itself.
            var copy = store.GetRecordingFile(id);
            Assert.True(copy.IsTemp);
            Assert.Equal(3, copy.ReadData().Count);

            // Setting null deletes the stored file, and later lookups return null.
            store.SetRecordingFile(id, null);
            Assert.False(File.Exists(stored.FilePath));
            Assert.Null(store.GetRecordingFile(id));
            Assert.True(store.ClearRecordingFiles());
        }

        [Fact]
        public void CsvRecordingFinder_FindsFileByContent()
        {
            var athleteDir = Path.Combine(_dir, "Ann");
            Directory.CreateDirectory(athleteDir);
            // Two recordings sit in the athlete's folder; the second has every force shifted up by
            // 50.
            CsvDataWriter.Export(Path.Combine(athleteDir, "Ann-2024.01.31-14.05.09.csv"), Points(3000));
            CsvDataWriter.Export(Path.Combine(athleteDir, "Ann-2024.01.31-15.00.00.csv"), Points(3000, 50));
            // The trial is points 500 to 1999 of the shifted data, so only the second file
            // contains it, even though the requested time is closer to the first file's name.
            var trial = new RecordingData(RecordingType.Dual, RecordingOutput.ForceZ, new SampleList<SamplePoint>(Points(3000, 50).Skip(500).Take(1500)));

            var finder = new CsvRecordingFinder();
            finder.SetPaths(new[] { _dir });
            var found = finder.FindRecordingFile(Guid.NewGuid(), new DateTime(2024, 1, 31, 14, 5, 0), Guid.Empty, "Ann", null, trial, null, out var path);
            Assert.EndsWith("15.00.00.csv", path);
            Assert.Equal(path, found.FilePath);

            var other = new RecordingData(RecordingType.Dual, RecordingOutput.ForceZ, new SampleList<SamplePoint>(Points(1000, 7)));
            // Data shifted by 7 match neither file, so the finder throws.
            Assert.Throws<RecordingFinderException>(() => finder.FindRecordingFile(Guid.NewGuid(), DateTime.Now, Guid.Empty, "Ann", null, other, null, out _));

            // The decoded name keeps its inner dash, because the date and time are taken from the
            // last two dash-separated fields.
            Assert.True(CsvRecordingFinder.DecodeFilename("Ann-Lee-2024.01.31-14.05.09.csv", out var date, out var name, out _, false));
            Assert.Equal(new DateTime(2024, 1, 31, 14, 5, 9), date);
            Assert.Equal("Ann-Lee", name);
        }
    }
}
