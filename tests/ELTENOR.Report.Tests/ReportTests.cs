/*
 * Tests the bulk Excel export and the saving of export profiles. JumpSource holds two athletes'
 * jumps with known force and height per trial. For every pairing of trial choice and orientation,
 * the exporter writes a workbook to a temporary file. The Open XML SDK then reads it back as lines
 * of cell text, by row or by column. Expected texts come from the same arrays through
 * EvaluationResult rounding, so the checks follow whatever rounding the result terms apply.
 * Further tests cover cancellation, a jump-type filter that matches nothing, and an XML round trip
 * of named profiles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using ELTENOR.Library;
using ELTENOR.Model;
using Xunit;

namespace ELTENOR.Report.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Force is also passed as the key result, so MaxOfKeyResult and MinOfKeyResult pick the
        /// trial by force and report that trial's height with it.
        /// </summary>
        private static readonly ResultTerm Force = Results.GetResultTerm(Result.PEAK_TAKEOFF_FORCE, ResultLimb.Both);
        private static readonly ResultTerm Height = Results.GetResultTerm(Result.JUMP_HEIGHT, ResultLimb.Both);

        public ReportTests()
        {
            // Sets the invariant culture on the test thread, for both formatting and UI, to match
            // the invariant formatting that the assertions use.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        // Hands each jump back with its results, as the database does; the export calls nothing else.
        private class JumpSource : IDataShim
        {
            public readonly List<Jump> Jumps = new List<Jump>();
            /// <summary>
            /// Counts calls to GetJumpWithResultsAsync; the cancellation test reads it to see how
            /// many jumps were fetched before the export stopped.
            /// </summary>
            public int Loads;

            public Task<Jump> GetJumpWithResultsAsync(Guid jumpId, RegisterType register = RegisterType.No)
            {
                Loads++;
                // Single throws if the id is absent or appears twice, so a request for an unknown
                // jump fails the test instead of yielding null.
                return Task.FromResult(Jumps.Single(j => j.Id == jumpId));
            }

            public void Dispose() { }
            /// <summary>
            /// These throwing bodies make any unexpected call fail with NotImplementedException
            /// rather than quietly return default data.
            /// </summary>
            public Task<AttributeType> GetAttributeTypeAsync(Guid typeId, RegisterType register) => throw new NotImplementedException();
            public Task<AttributeValue> GetAttributeValueAsync(Guid valueId, RegisterType register) => throw new NotImplementedException();
            public Task<Guid> GetAttributeValueIdByNameAsync(Guid attributeTypeId, string name) => throw new NotImplementedException();
            public Task<Guid> GetAttributeValueIdByTypeValueNamesAsync(AttributeScope scope, string typeName, string valueName) => throw new NotImplementedException();
            public Task<Guid> GetAttributeTypeIdByNameAsync(AttributeScope scope, string name) => throw new NotImplementedException();
            public Task<Athlete> GetAthleteByIdAsync(Guid athleteId, RegisterType register) => throw new NotImplementedException();
            public Task<Athlete> GetAthleteBySourceIdAsync(Guid sourceId, RegisterType register) => throw new NotImplementedException();
            public Task<Athlete> GetAthleteByNameAsync(string name, RegisterType register) => throw new NotImplementedException();
            public Task<Recording> GetRecordingByIdAsync(Guid recordingId, bool loadData, RegisterType register) => throw new NotImplementedException();
            public Task<Jump> GetJumpByIdAsync(Guid jumpId, bool loadTrialResults, RegisterType register, EntityFromType from) => throw new NotImplementedException();
            public Task<JumpRecording> GetJumpRecordingByIdAsync(Guid jumpId, bool loadData, RegisterType register) => throw new NotImplementedException();
            public Task<int> CountMatchingJumpsAsync(Guid athleteId, DateTime recordingDate, string jumpTypeId) => throw new NotImplementedException();
            public Task<Tuple<int, int, int>> CountMaxTrialsInJumpsAsync(List<Guid> jumpIds, IProgress progress, CancellationToken cancelToken) => throw new NotImplementedException();
            public Task<Guid> AddAttributeTypeAsync(AttributeType attributeType) => throw new NotImplementedException();
            public Task<Guid> AddAttributeValueAsync(AttributeValue attributeValue) => throw new NotImplementedException();
            public Task<Guid> AddAthleteAsync(Athlete newAthlete) => throw new NotImplementedException();
            public Task<Guid> AddRecordingAsync(Recording recording, EntityPart part) => throw new NotImplementedException();
            public Task<Guid> AddJumpAsync(Jump jump) => throw new NotImplementedException();
            public Task UpdateJumpAsync(Jump jump, EntityPart part) => throw new NotImplementedException();
        }

        /// <summary>
        /// Row j belongs to athlete Names[j], and element i to trial i+1. Heights are ordered
        /// unlike forces, so per-result maxima and key-result picks differ: for athlete 0,
        /// MaxResult expects height 40.4 (trial 3), while MaxOfKeyResult expects 30.1 from trial 2,
        /// the 1800.2 force.
        /// </summary>
        private static readonly double[][] Forces = { new[] { 1500.4, 1800.2, 1600.0 }, new[] { 2000.0, 1900.0 } };
        private static readonly double[][] Heights = { new[] { 35.2, 30.1, 40.4 }, new[] { 45.5, 50.3 } };
        private static readonly string[] Names = { "Ann Lee", "Bob Ray" };

        private static JumpSource TwoJumps()
        {
            var db = new JumpSource();
            for (int j = 0; j < 2; j++)
            {
                var athlete = new Athlete(Guid.NewGuid());
                athlete.SetCombinedName(Names[j]);
                var jump = new Jump(Guid.NewGuid()) { JumpTypeId = "CMJ" };
                jump.Athlete = athlete.GetEntityLink();
                // The two jumps are recorded in different months, so each jump's line is checked
                // against its own date.
                jump.Metadata.SetRecordedUtc(new DateTime(2023, 3 + j, 1, 10, 30, 0, DateTimeKind.Utc));
                for (int i = 0; i < Forces[j].Length; i++)
                {
                    var trial = new Trial(jump.GetEntityLink(), Guid.NewGuid()) { Number = i + 1, Limb = ResultLimb.Both };
                    // Each trial gets its own result container, built from the jump's metadata,
                    // type, limb and trial id, before any result is added. Results are stored as
                    // combined values to match the ResultLimb.Both terms.
                    trial.ResultContainer = new EvaluationResultContainer(jump.Metadata, jump.JumpType, trial.Limb, trial.Id);
                    trial.ResultContainer.AddCombinedResult(Result.PEAK_TAKEOFF_FORCE, Forces[j][i]);
                    trial.ResultContainer.AddCombinedResult(Result.JUMP_HEIGHT, Heights[j][i]);
                    jump.AddTrial(trial);
                }
                db.Jumps.Add(jump);
            }
            return db;
        }

        /// <summary>
        /// Gives the text a numeric cell should hold: the value passed through EvaluationResult
        /// rounding, then written with the round-trip "R" format in the invariant culture.
        /// </summary>
        private static string Cell(ResultTerm term, double value) => new EvaluationResult(term, value).RoundedValue.ToString("R", CultureInfo.InvariantCulture);

        // The cell texts each export line of a jump must hold (one line per trial when flat).
        private static List<string[]> Expected(ExportTrial choice, double[] f, double[] h)
        {
            // MaxOfKeyResult takes the index of the largest force, and every other choice the
            // smallest; only the default branch uses it. For athlete 0 with MinOfKeyResult, key is
            // 0, so the expected texts are 1500.4, 35.2 and "1". IndexOf returns the first match
            // on ties.
            int key = choice == ExportTrial.MaxOfKeyResult ? Array.IndexOf(f, f.Max()) : Array.IndexOf(f, f.Min());
            switch (choice)
            {
                case ExportTrial.AllTrials:
                    // AllTrials expects a single line with every trial's force, every height and
                    // the mean force, e.g. 1950 for athlete 1. Only presence in the line is
                    // checked, not order.
                    return new List<string[]> { f.Select(v => Cell(Force, v)).Concat(h.Select(v => Cell(Height, v))).Append(Cell(Force, f.Average())).ToArray() };
                case ExportTrial.AllTrialsFlat:
                    // Flat export expects one line per trial, each with that trial's force and
                    // height and a "Trial n" label counted from 1.
                    return f.Select((v, i) => new[] { Cell(Force, v), Cell(Height, h[i]), "Trial " + (i + 1) }).ToList();
                case ExportTrial.MaxResult:
                    // Each result's maximum is taken independently, so for athlete 0 the expected
                    // force 1800.2 and height 40.4 come from different trials.
                    return new List<string[]> { new[] { Cell(Force, f.Max()), Cell(Height, h.Max()) } };
                case ExportTrial.MinResult:
                    return new List<string[]> { new[] { Cell(Force, f.Min()), Cell(Height, h.Min()) } };
                default:
                    // Covers the key-result choices: the chosen trial's force and height, plus its
                    // 1-based trial number.
                    return new List<string[]> { new[] { Cell(Force, f[key]), Cell(Height, h[key]), (key + 1).ToString() } };
            }
        }

        // The workbook's cell texts, line by line: rows, or columns for the vertical layout.
        private static List<List<string>> ReadLines(string file, bool byColumn)
        {
            using (var doc = SpreadsheetDocument.Open(file, false))
            {
                WorkbookPart book = doc.WorkbookPart;
                // The workbook must hold exactly one sheet, named "Test Results"; Single throws if
                // there are none or several.
                Assert.Equal("Test Results", book.Workbook.Descendants<Sheet>().Single().Name.Value);
                // Shared string texts are kept in table order, so a SharedString cell's numeric
                // value indexes this list.
                var strings = book.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
                // Cells without a value are dropped. The rest are grouped by row number, or by
                // column number for the vertical layout, and ordered by that number. Each group
                // becomes one line whose texts keep document order.
                return book.WorksheetParts.Single().Worksheet.Descendants<Cell>().Where(c => c.CellValue != null)
                    .GroupBy(c => Index(c.CellReference.Value, byColumn)).OrderBy(g => g.Key)
                    .Select(g => g.Select(c => c.DataType?.Value == CellValues.SharedString ? strings[int.Parse(c.CellValue.Text)] : c.CellValue.Text).ToList())
                    .ToList();
            }
        }

        private static int Index(string cellName, bool column)
        {
            // Takes the leading letters of a reference, e.g. "AB" from "AB12".
            string letters = new string(cellName.TakeWhile(char.IsLetter).ToArray());
            // Columns read the letters as base 26 with A as 1, so "AB" gives 1*26+2 = 28. Rows
            // parse the digits after the letters, so "AB12" gives 12.
            return column ? letters.Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1) : int.Parse(cellName.Substring(letters.Length));
        }

        /// <summary>
        /// Crosses every ExportTrial value with every ExportOrientation value, so the theory runs
        /// once for each pair.
        /// </summary>
        public static IEnumerable<object[]> Choices() =>
            from ExportTrial choice in Enum.GetValues(typeof(ExportTrial))
            from ExportOrientation orientation in Enum.GetValues(typeof(ExportOrientation))
            select new object[] { choice, orientation };

        [Theory, MemberData(nameof(Choices))]
        public async Task ExportAsync_WritesAthletesDatesAndResults(ExportTrial choice, ExportOrientation orientation)
        {
            var db = TwoJumps();
            // ExportResults uses a collection initializer, which adds both terms to the list the
            // options object already holds.
            var options = new BulkExportOptions { ExportTrial = choice, ExportOrientation = orientation, ExportKeyResult = Force, ExportResults = { Force, Height } };
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            await new BulkExcelExporter(db).ExportAsync(file, db.Jumps, options, "Profile A");

            // The vertical layout lays each export line out as a column, so the workbook is read
            // by column in that case and by row otherwise.
            var lines = ReadLines(file, orientation == ExportOrientation.Vertical);
            File.Delete(file);
            // At least one line must carry both result headers with their units.
            Assert.Contains(lines, l => l.Contains(Force.ResultNameWithUnit) && l.Contains(Height.ResultNameWithUnit));
            for (int j = 0; j < 2; j++)
            {
                // A jump's lines are found by athlete name, so every line written for a jump must
                // repeat the name, and their count must equal the expected count.
                var jumpLines = lines.Where(l => l.Contains(Names[j])).ToList();
                var expected = Expected(choice, Forces[j], Heights[j]);
                Assert.Equal(expected.Count, jumpLines.Count);
                for (int i = 0; i < expected.Count; i++)
                {
                    // The recording date is expected as its OLE Automation serial number in
                    // round-trip text, i.e. stored as a number rather than a formatted date.
                    Assert.Contains(db.Jumps[j].Metadata.DateOfRecording.ToOADate().ToString("R", CultureInfo.InvariantCulture), jumpLines[i]);
                    Assert.All(expected[i], text => Assert.Contains(text, jumpLines[i]));
                }
            }
        }

        [Fact]
        public async Task ExportAsync_StopsOnCancelAndRefusesNoMatchingTests()
        {
            var db = TwoJumps();
            var options = new BulkExportOptions { ExportResults = { Force } };
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            var cancel = new CancellationTokenSource();
            // The token is cancelled before the export starts.
            cancel.Cancel();
            await new BulkExcelExporter(db).ExportAsync(file, db.Jumps, options, cancelToken: cancel.Token);
            // The jump in hand is finished, then the export stops without writing the workbook.
            Assert.Equal(1, db.Loads);
            Assert.False(File.Exists(file));

            // Both jumps are "CMJ", so an "SJ" filter matches none, and the export is expected to
            // throw InvalidOperationException.
            options.ExportJumpType = JumpTypeFactory.CreateJumpType("SJ");
            await Assert.ThrowsAsync<InvalidOperationException>(() => new BulkExcelExporter(db).ExportAsync(file, db.Jumps, options));
        }

        [Fact]
        public void BulkExportProfiles_XmlRoundTripAndProfiles()
        {
            var options = new BulkExportOptions
            {
                ExportJumpType = JumpTypeFactory.CreateJumpType("CMJ"), ExportTrial = ExportTrial.MinOfKeyResult,
                ExportKeyResult = Force, ExportResults = { Force, Height }, ExportOrientation = ExportOrientation.Vertical
            };
            var profiles = new BulkExportProfiles();
            profiles.SetProfile("A", options);
            profiles.SetProfile("B", new BulkExportOptions());
            options.ExportResults.Clear();  // the profile keeps its own copy
            profiles.RenameProfile("B", "C");
            profiles.RenameProfile("A", "A");  // keeps the profile

            // Writes the profiles through XmlSerializer and reads them back, so every value
            // asserted below must survive the XML form.
            var serializer = new XmlSerializer(typeof(BulkExportProfiles));
            var text = new StringWriter();
            serializer.Serialize(text, profiles);
            var read = (BulkExportProfiles)serializer.Deserialize(new StringReader(text.ToString()));

            // The order of profile names is not asserted, so they are sorted before comparing.
            Assert.Equal(new[] { "A", "C" }, read.ProfileNames.OrderBy(n => n));
            var a = read.GetProfile("A");
            Assert.Equal("CMJ", a.ExportJumpType.TypeId);
            Assert.Equal(ExportTrial.MinOfKeyResult, a.ExportTrial);
            Assert.Equal(Force, a.ExportKeyResult);
            Assert.Equal(new[] { Force, Height }, a.ExportResults);
            Assert.Equal(ExportOrientation.Vertical, a.ExportOrientation);
            var c = read.GetProfile("C");
            // A profile saved from a default BulkExportOptions comes back with no jump type, no
            // key result and an empty result list.
            Assert.Null(c.ExportJumpType);
            Assert.Null(c.ExportKeyResult);
            Assert.Empty(c.ExportResults);

            // Setting a profile to null removes it; this is checked on the original object, not
            // the deserialized copy.
            profiles.SetProfile("A", null);
            Assert.Equal(new[] { "C" }, profiles.ProfileNames);
            Assert.Null(profiles.GetProfile("A"));
        }
    }
}
