/*
 * Integration tests that build a synthetic countermovement-jump CSV with WriteCsv and push it
 * through the core pipeline. They cover the single-file and bulk CSV analysers, reanalysis of
 * stored jumps, athlete CSV import, JSON archive export and import between two databases, matching
 * stored recordings to CSV files, and support-zip creation. Each test then checks the database
 * contents, archived files and logs that result. The constructor gives each test instance a fresh
 * temp folder and local database. Dispose closes every database opened through OpenShim and then
 * deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Data;
using ELTENOR.Evaluation;
using ELTENOR.ImportExport;
using ELTENOR.Model;
using ELTENOR.Sample;
using Ionic.Zip;
using Xunit;

namespace ELTENOR.Core.Tests
{
    /// <summary>
    /// Each test works on a new local database file (015's Database through its DatabaseShim) in its own folder.
    /// </summary>
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// G is standard gravity in m/s²; Mass is the simulated athlete's body mass in kg.
        /// </summary>
        private const double G = 9.80665, Mass = 75;
        /// <summary>
        /// The analyser takes the athlete name, jump type and recording time from this file name,
        /// as the assertions on the saved jump show.
        /// </summary>
        private const string AnnCsv = "Ann Lee-CMJ-2024.01.31-14.05.09.csv";
        /// <summary>
        /// A fresh GUID gives each test instance its own folder, so databases and CSV files never
        /// collide.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every Database opened by OpenShim, kept so Dispose can close it.
        /// </summary>
        private readonly List<IDisposable> _open = new List<IDisposable>();
        private readonly DatabaseShim _db;

        public CoreTests()
        {
            // Fixes the thread's number and date formatting, so the CSV text written and read here
            // does not depend on the machine's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Directory.CreateDirectory(_dir);
            _db = OpenShim("test");
        }

        public void Dispose()
        {
            // The databases are disposed before the folder that holds their files is deleted.
            _open.ForEach(d => d.Dispose());
            // A failed cleanup is ignored, so it cannot fail a test that has already passed.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Joins the names under the test folder; with no names it returns the folder itself.
        /// </summary>
        private string PathOf(params string[] names) => Path.Combine(new[] { _dir }.Concat(names).ToArray());

        private DatabaseShim OpenShim(string name)
        {
            var settings = new DatabaseSettings();
            // The database file lives in the test folder as name plus the database file extension.
            settings.SetLocalDatabase(PathOf(name + Database.DATABASE_FILE_EXTN));
            var database = new Database(EntitySourceType.Local) { Settings = settings };
            database.EnsureDatabase(null, true, false);
            var shim = new DatabaseShim(database);
            // The Database itself, not the shim, is tracked; the JSON archive test relies on the
            // last entry being the most recently opened database.
            _open.Add(database);
            return shim;
        }

        /// <summary>
        /// A countermovement jump at 1 kHz (52% of the force on the left plate): 2 s quiet stance, unweighting,
        /// braking and propulsion (push scales its peak), flight at zero force for as long as the net impulse
        /// gives, landing and 2 s quiet stance. A push of 1.04 gives a flight of about 0.16 s, which the
        /// detector takes (0.15 s) and the evaluator does not (0.17 s).
        /// </summary>
        private string WriteCsv(string name, double push = 1.5, double? weight = Mass) => WriteCsv(name, push, weight, out _);

        /// <summary>
        /// Builds the force trace sample by sample at 1 kHz, derives the flight time from the
        /// pre-flight impulse, writes the CSV, and returns its path. The computed flight time is
        /// also handed back through flightTime for assertions.
        /// </summary>
        private string WriteCsv(string name, double push, double? weight, out double flightTime)
        {
            // bw is body weight in newtons (75 × 9.80665 ≈ 735.5 N); v accumulates the take-off
            // velocity.
            double bw = Mass * G, v = 0;
            var z = new List<double>();
            // Appends round(s × 1000) samples, each f(u) for u = i/n in [0, 1). For example,
            // Phase(0.3, …) adds 300 samples.
            void Phase(double s, Func<double, double> f) { int n = (int)Math.Round(s * 1000); for (int i = 0; i < n; i++) z.Add(f(i / (double)n)); }
            Phase(2, u => bw);
            // Integration starts here, after the quiet stance, when velocity is zero.
            int start = z.Count;
            // Unweighting: the force dips to 40% of body weight at mid-phase.
            Phase(0.3, u => bw * (1 - 0.6 * Math.Sin(Math.PI * u)));
            // Propulsion peaks at bw × (1 + push), which is 2.5 bw with the default push of 1.5.
            Phase(0.35, u => bw * (1 + push * Math.Sin(Math.PI * u)));
            // A quarter cosine brings the force from bw down to zero over 100 ms.
            Phase(0.1, u => bw * Math.Cos(Math.PI / 2 * u));
            // Trapezoidal integration of net acceleration over the samples present so far, before
            // any flight samples exist. Each step adds the mean force of two samples divided by
            // mass, times 1 ms, minus g times 1 ms.
            for (int i = start; i < z.Count - 1; i++) v += (z[i] + z[i + 1]) / 2 / 1000 / Mass - G / 1000;
            // Ballistic flight lasts 2v/g; a take-off velocity of 0.785 m/s gives about 0.16 s.
            flightTime = 2 * v / G;
            Phase(flightTime, u => 0);
            // Landing rises to 3.5 bw over 50 ms, then decays exponentially back toward bw.
            Phase(0.05, u => 3.5 * bw * Math.Sin(Math.PI / 2 * u));
            Phase(0.6, u => bw + 2.5 * bw * Math.Exp(-u * 12));
            Phase(2, u => bw);
            var file = PathOf(name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Sample i sits at i/1000 s, with 52% of the force on the left plate and 48% on the
            // right. A null weight leaves the body mass out of the metadata.
            CsvDataWriter.Export(file, z.Select((f, i) => new SamplePoint(i / 1000.0, f * 0.52, f * 0.48)).ToList(),
                new RecordingMetadata { BodyMass = weight, SamplingFrequency = 1000 });
            return file;
        }

        private Task<CsvFileAnalysisReport> AnalyseAsync(string file) => new CsvFileAnalyser(_db).AnalyseAsync(file, new CsvFileAnalyserOptions(), null);

        /// <summary>
        /// Single() requires the jump to hold exactly one trial.
        /// </summary>
        private static double Value(Jump jump, Result result, ResultLimb limb = ResultLimb.Both)
            => jump.Trials.Single().ResultContainer.FindResult(result, limb).ResultValue;

        [Fact]
        public async Task CsvFileAnalyser_CreatesAthleteEvaluatesAndSavesJump_OrRaisesFailure()
        {
            // The flight time computed by the generator is the reference for the evaluated results
            // below.
            var file = WriteCsv(AnnCsv, 1.5, Mass, out var flightTime);
            var analyser = new CsvFileAnalyser(_db);
            var events = new List<string>();
            analyser.AnalyseSuccess += (s, e) => events.Add("success " + Path.GetFileName(e.CsvFile));
            analyser.AnalyseFailure += (s, e) => events.Add("failure " + string.Join("|", e.Report.Messages));

            var analysis = await analyser.AnalyseAsync(file, new CsvFileAnalyserOptions(), null);
            Assert.True(analysis.Saved);
            var athlete = await _db.GetAthleteByNameAsync("Ann Lee");
            var jump = await _db.GetJumpByIdAsync(analysis.Jump.Id, true);
            Assert.Equal(("CMJ", Mass, athlete.Id), (jump.JumpTypeId, jump.Weight, jump.AthleteId));
            // The recording time comes from the "2024.01.31-14.05.09" part of the file name.
            Assert.Equal(new DateTime(2024, 1, 31, 14, 5, 9), jump.Metadata.DateOfRecording);
            Assert.Contains("Imported from csv file " + AnnCsv, jump.Notes);
            Assert.Equal(flightTime, Value(jump, Result.FLIGHT_TIME), 2);
            // Jump height in cm is g·t²/8 × 100; for t = 0.5 s that is 9.80665 × 0.25 / 8 × 100 ≈
            // 30.6.
            Assert.Equal(G * flightTime * flightTime / 8 * 100, Value(jump, Result.JUMP_HEIGHT), 0);
            // The trace holds about 5400 samples plus the flight samples, so anything above 5000
            // shows the full recording was stored.
            Assert.True((await _db.GetRecordingByIdAsync(jump.RecordingId, true)).GetDataPoints().Count > 5000);

            // The same athlete, type and time again; a jump whose take-off the evaluator rejects; no export header
            await Assert.ThrowsAsync<RecordingExistsException>(() => analyser.AnalyseAsync(file, new CsvFileAnalyserOptions(), null));
            // With a push of 1.04 the evaluator finds no take-off, so a report comes back unsaved
            // instead of an exception being thrown.
            var failed = await analyser.AnalyseAsync(WriteCsv("Ann Lee-CMJ-2024.01.31-15.00.00.csv", 1.04), new CsvFileAnalyserOptions(), null);
            Assert.False(failed.Saved);
            // A bare header with no export metadata makes the analyser throw ArgumentException.
            File.WriteAllText(PathOf("junk.csv"), "Time,Left,Right\n0,1,2\n");
            await Assert.ThrowsAsync<ArgumentException>(() => analyser.AnalyseAsync(PathOf("junk.csv"), new CsvFileAnalyserOptions(), null));
            await Assert.ThrowsAsync<AnalysisException>(() => analyser.AnalyseAsync(WriteCsv("Bob Ray-CMJ-2024.01.31-14.05.09.csv"),
                new CsvFileAnalyserOptions { AutoCreateAthlete = false }, null));
            // Only the two calls that returned a report raised events; the three calls that threw
            // raised none.
            Assert.Equal(new[] { "success " + AnnCsv, "failure Error - Trial 1 @ 3.91s: Take-off not found" }, events);
            // With AutoCreateAthlete off, the failed analysis must not leave a new athlete behind.
            Assert.Null(await _db.GetAthleteByNameAsync("Bob Ray"));
        }

        [Fact]
        public async Task BulkCsvFileAnalyser_SortsFilesIntoArchiveAndWritesLog()
        {
            await AnalyseAsync(WriteCsv(AnnCsv));
            WriteCsv(Path.Combine("in", "sub", AnnCsv));                                  // already in the database
            WriteCsv(Path.Combine("in", "Cid Fox-CMJ-2024.02.03-10.00.00.csv"));         // clean
            WriteCsv(Path.Combine("in", "Bob Ray-CMJ-2024.02.01-10.00.00.csv"), weight: null); // auto weight: a message
            WriteCsv(Path.Combine("in", "Ann Lee-CMJ-2024.02.02-10.00.00.csv"), 1.04);    // evaluation error
            File.WriteAllText(PathOf("in", "junk.csv"), "not a recording");
            Directory.CreateDirectory(PathOf("archive"));

            var bulk = new BulkCsvFileAnalyser(_db, JumpAnalyserAction.Notify, JumpAnalyserAction.Notify);
            var errors = new List<string>();
            bulk.AnalyseJumpErrors += (s, e) => errors.Add(Path.GetFileName(e.CsvFile));
            await bulk.AnalyseAsync(PathOf("in"), PathOf("archive"), null, CancellationToken.None);

            // Cid Fox and Bob Ray count as saved even though Bob's file is archived under
            // Warnings. The evaluation error and junk.csv count as failures, and the duplicate Ann
            // file is ignored.
            Assert.Equal((2, 2, 1), (bulk.SuccessCount, bulk.FailureCount, bulk.IgnoreCount));
            Assert.Equal(new[] { "Ann Lee-CMJ-2024.02.02-10.00.00.csv", "junk.csv" }, errors.OrderBy(n => n));
            var archived = Directory.GetFiles(PathOf("archive"), "*.csv", SearchOption.AllDirectories)
                .Select(f => f.Substring(PathOf("archive").Length + 1).Replace('\\', '/')).OrderBy(f => f);
            // A cleanly saved file is not archived at all. The others go into Existing, Failed or
            // Warnings, keeping their subfolder path under the input folder.
            Assert.Equal(new[] { "Existing/sub/" + AnnCsv, "Failed/Ann Lee-CMJ-2024.02.02-10.00.00.csv", "Failed/junk.csv", "Warnings/Bob Ray-CMJ-2024.02.01-10.00.00.csv" }, archived);
            var log = File.ReadAllText(Directory.GetFiles(PathOf("archive"), "CsvAnalysis-*.log").Single());
            Assert.Contains("Ignored file " + PathOf("in", "sub", AnnCsv), log);
            // With no body mass in the metadata, the weight is derived from the trace and reported
            // as 75 kg.
            Assert.Contains("Auto-weight: 75kg", log);
            Assert.Contains("2 tests saved, 2 failed, 1 ignored", log);
            Assert.NotNull(await _db.GetAthleteByNameAsync("Cid Fox"));
        }

        [Fact]
        public async Task JumpAnalyser_ReanalysesScaledSwappedAndReweighedJumps()
        {
            var id = (await AnalyseAsync(WriteCsv(AnnCsv))).Jump.Id;
            var before = await _db.GetJumpByIdAsync(id, true);
            var analyser = new JumpAnalyser(_db, JumpAnalyserAction.Notify, JumpAnalyserAction.Notify, null) { ZScaleFactor = 1.1, SwapLeftRight = true, BodyWeight = 80 };
            var errors = new List<string>();
            analyser.AnalyseJumpErrors += (s, e) => errors.Add(e.Report.Messages.Single());

            // The unknown id is skipped with an error report, so only the stored jump counts as
            // reanalysed.
            Assert.Equal(1, await analyser.ReanalyseJumpsAsync(new List<Guid> { Guid.NewGuid(), id }));
            Assert.Equal(1, analyser.SkippedCount);
            Assert.StartsWith("Unable to load test/recording", errors.Single());
            var after = await _db.GetJumpByIdAsync(id, true);
            Assert.Equal(80, after.Weight);
            Assert.Contains("(left and right swapped, forces scaled by 1.1, body weight changed to 80 kg)", after.Notes);
            Assert.Equal(1.1 * Value(before, Result.PEAK_TAKEOFF_FORCE), Value(after, Result.PEAK_TAKEOFF_FORCE), 3);
            // Swapping left and right flips the sign of the asymmetry.
            Assert.Equal(-Value(before, Result.FORCE_AT_ZERO_VELOCITY, ResultLimb.Asymmetry), Value(after, Result.FORCE_AT_ZERO_VELOCITY, ResultLimb.Asymmetry), 3);

            // Automatic body weight gives an info message: a warning handler that skips keeps the stored jump
            analyser = new JumpAnalyser(_db, JumpAnalyserAction.Notify, JumpAnalyserAction.Notify, null) { BodyWeight = -1 };
            analyser.AnalyseJumpWarnings += (s, e) => e.DoNext = JumpAnalyserAction.Skip;
            // Skipping on the warning saves nothing, so the weight of 80 from the first reanalysis
            // stays.
            Assert.Equal(0, await analyser.ReanalyseJumpsAsync(new List<Guid> { id }));
            Assert.False(analyser.AnalysisReports.Single().JumpSaved);
            Assert.Equal(80, (await _db.GetJumpByIdAsync(id)).Weight);
        }

        [Fact]
        public async Task CsvAthletesImport_AddsNewAthletesWithAttributes()
        {
            var bob = new Athlete(Guid.NewGuid());
            bob.SetCombinedName("Bob Ray");
            await _db.AddAthleteAsync(bob);
            File.WriteAllText(PathOf("athletes.csv"), "Name,Gender,DoB,Team\nAnn Lee,Female,2000-01-02,Red\nBob Ray,Male,,Blue\n");

            var import = new CsvAthletesImport(_db);
            await import.InitialiseAsync(PathOf("athletes.csv"));
            // Bob Ray already exists, so only Ann is added; the count is unsigned.
            Assert.Equal(1u, await import.ImportAthletesAsync(null));
            Assert.Equal(("Ann Lee", "Bob Ray"), (import.ImportNames, import.ExistingNames));
            var ann = await _db.GetAthleteByNameAsync("Ann Lee");
            // Bob's row has an empty date of birth, but only Ann's attributes are checked.
            Assert.Equal((Gender.Female, new DateTime(2000, 1, 2)), (ann.Gender, ann.DateOfBirth.Value));
            Assert.Equal(("Team", "Red"), (ann.Attributes.Single().Type.Name, ann.Attributes.Single().Value.Name));
        }

        /// <summary>The program gives JsonArchiveExport its full data shim; here the local DatabaseShim answers, with the list form of GetJumpRecordingByIdAsync.</summary>
        private class FullShim : RealProxy
        {
            /// <summary>
            /// The proxy answers every IFullDataShim call with this DatabaseShim.
            /// </summary>
            private readonly DatabaseShim _shim;
            public FullShim(DatabaseShim shim) : base(typeof(IFullDataShim)) { _shim = shim; }
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // The list call becomes one single-recording fetch per id, run with Task.WhenAll
                // and converted to an IList. Every other call invokes the same interface method on
                // the DatabaseShim, so the exporter can only call methods whose declaring
                // interface DatabaseShim implements.
                object result = call.MethodName == nameof(IFullDataShim.GetJumpRecordingsByIdAsync)
                    ? Task.WhenAll(((List<Guid>)call.Args[0]).Select(id => _shim.GetJumpRecordingByIdAsync(id, (bool)call.Args[1])))
                        .ContinueWith(t => (IList<JumpRecording>)t.Result.ToList())
                    : call.MethodBase.Invoke(_shim, call.Args);
                // The result, a Task, is the return value; there are no out arguments.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public async Task JsonArchive_ExportedJumpsImportIntoAnotherDatabase()
        {
            var jump = (await AnalyseAsync(WriteCsv(AnnCsv))).Jump;
            await new JsonArchiveExport((IFullDataShim)new FullShim(_db).GetTransparentProxy()).ExportJumpsAsync(2, new[] { jump.Id }, PathOf("archive.zip"));

            var other = OpenShim("other");
            var import = new JsonArchiveImport(other);
            await import.InitialiseAsync(PathOf("archive.zip"));
            await import.ImportJumpsAsync(null, new ArchiveImportOptions());
            var athlete = await other.GetAthleteByNameAsync("Ann Lee");
            // OpenShim appended the second database last, so _open.Last() is the one backing
            // "other".
            var importedId = ((Database)_open.Last()).GetJumps(new List<Guid> { athlete.Id }, EntityLinkRequest.Id).Single().Id;
            var imported = await other.GetJumpRecordingByIdAsync(importedId, true);
            Assert.Equal((athlete.Id, "CMJ", jump.Trials.Count), (imported.Item.AthleteId, imported.Item.JumpTypeId, imported.Item.Trials.Count));
            Assert.Equal(Value(jump, Result.JUMP_HEIGHT), Value(imported.Item, Result.JUMP_HEIGHT));
            Assert.Equal((await _db.GetRecordingByIdAsync(jump.RecordingId, true)).GetDataPoints().Count, imported.FirstChild.GetDataPoints().Count);
        }

        [Fact]
        public async Task CsvRecordingService_MatchesStoredRecordingsToCsvFiles()
        {
            var file = WriteCsv(Path.Combine("csv", "Ann Lee", AnnCsv));
            var recordingId = (await AnalyseAsync(file)).Jump.RecordingId;
            using (var service = new CsvRecordingService())
            {
                service.SetPaths(new[] { PathOf("csv") });
                Assert.True(service.IsBasePaths);
                var unknown = Guid.NewGuid();
                // Guid.Empty is left out of the result, while the unknown id maps to an exception
                // instead of a path.
                var matches = await service.MatchRecordings(new[] { recordingId, Guid.Empty, unknown },
                    (id, updater) => _db.GetRecordingByIdAsync(id, true), null, null, null);
                Assert.Equal(2, matches.Count);
                Assert.Equal(file, matches[recordingId]);
                Assert.IsType<RecordingFinderException>(matches[unknown]);
            }
        }

        [Fact]
        public void Support_SavesLogAndActivationsIntoSupportZip()
        {
            // A unique name keeps this run's log file apart from any other in the shared temp
            // folder.
            var name = "CoreTests" + Guid.NewGuid().ToString("N");
            Support.OpenLogFile(name);
            try
            {
                Trace.TraceInformation("Core test line");
                Support.SaveSupportFile(PathOf("support.zip"), new[] { new Activation("KEY1", "info") });
            }
            finally
            {
                // The log is closed in finally, so it is closed even when saving fails, and before
                // it is read below.
                Support.CloseLogFile();
            }
            var log = Directory.GetFiles(Path.GetTempPath(), name + "-*.log").Single();
            Assert.Contains("Core test line", File.ReadAllText(log));
            using (var zip = ZipFile.Read(PathOf("support.zip")))
            {
                Assert.Equal(new[] { "Activations.txt", Path.GetFileName(log) }, zip.Entries.Select(e => e.FileName.Split('/').Last()));
                // Every entry in the support zip must be encrypted.
                Assert.All(zip.Entries, e => Assert.True(e.UsesEncryption));
            }
            // The log lies outside the test folder, so Dispose would not remove it.
            File.Delete(log);
        }
    }
}
