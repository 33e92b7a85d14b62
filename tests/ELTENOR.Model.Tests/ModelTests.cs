/*
 * Exercises the model types directly: jump type lookup, result definitions and formatting, repeat
 * results, trial merging, sample statistics and splitting, gap repair, token serialisation, record
 * copying and links, permission scopes and centre-of-pressure accumulation. Each fact builds its
 * own data inline, and the facts share no state beyond the culture the constructor sets.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using ELTENOR.Model;
using ELTENOR.Sample;
using Xunit;

namespace ELTENOR.Model.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every fact runs with the invariant culture
        /// and formatted strings such as "-12.3 % L,R" keep a period as the decimal separator.
        /// </summary>
        public ModelTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Each value v becomes a sample at i milliseconds, with v/4 as ZLeft, 3v/4 as the other
        /// part and v as Z; for v = 20 that is 5, 15 and 20.
        /// </summary>
        private static SampleList<DataPoint> Points(params double[] z)
            => new SampleList<DataPoint>(z.Select((v, i) => new DataPoint(i * 0.001, v / 4, 3 * v / 4, v)));

        [Fact]
        public void JumpTypeFactory_CreatesEachTypeById()
        {
            Assert.True(JumpTypeFactory.JumpTypesList.Count > 30);
            foreach (var type in JumpTypeFactory.JumpTypesList)
            {
                // Creating a type from its own id must give back the very instance in the list,
                // not a new one.
                var created = JumpTypeFactory.CreateJumpType(type.TypeId);
                Assert.Same(type, created);
                Assert.False(string.IsNullOrEmpty(type.TypeName));
            }
            Assert.Equal("Countermovement Jump", JumpTypeFactory.CreateJumpType("CMJ").TypeName);
            Assert.True(JumpType.AutoDetect.TypeOrder() < JumpTypeFactory.CreateJumpType("CMJ").TypeOrder());
            Assert.IsType<JumpTypeSLDJ>(JumpTypeFactory.CreateJumpType("SLDJ"));
            Assert.Same(JumpType.All, JumpTypeFactory.CreateJumpType("ALL"));
            // Ids that match nothing, and a null id, both fall back to the shared Unknown instance
            // rather than null.
            Assert.Same(JumpType.Unknown, JumpTypeFactory.CreateJumpType("NOPE"));
            Assert.Same(JumpType.Unknown, JumpTypeFactory.CreateJumpType((string)null));
        }

        [Fact]
        public void Results_LookupAndFormat()
        {
            var defn = Results.GetResultDefinition(Result.JUMP_HEIGHT);
            Assert.Equal(Result.JUMP_HEIGHT, defn.Result);
            Assert.Equal(Result.NONE, Results.GetResultDefinition((Result)12345).Result);

            // The left-limb term's reference id must resolve back to the same result and limb,
            // while an unknown id gives null.
            var left = Results.LookupReferenceResult(Results.GetResultTerm(Result.PEAK_TAKEOFF_FORCE, ResultLimb.Left).ReferenceId);
            Assert.Equal(Result.PEAK_TAKEOFF_FORCE, left.Result);
            Assert.Equal(ResultLimb.Left, left.ResultLimb);
            Assert.Null(Results.LookupReferenceResult("NO_SUCH_RESULT"));

            var terms = Results.GetAllResultTerms();
            Assert.Equal(terms.Count, terms.Select(t => t.ReferenceId).Distinct().Count());
            Assert.Contains(terms, t => t.Result == Result.PEAK_TAKEOFF_FORCE && t.ResultLimb == ResultLimb.Asymmetry);
            Assert.DoesNotContain(terms, t => t.Result == Result.JUMP_HEIGHT && t.ResultLimb == ResultLimb.Left);

            // Flight time is stored in seconds and shown in milliseconds; names come from the resources.
            var flight = new EvaluationResult(Result.FLIGHT_TIME, ResultLimb.Both, 0.4567);
            // 0.4567 s is shown as 456.7 ms and rounded to 457, with no decimals.
            Assert.Equal("457", flight.ResultValueString);
            Assert.Equal("457 ms", flight.ResultValueWithUnitString);
            Assert.Equal("Flight Time based on Landing Time [ms]", flight.ResultTerm.ResultNameWithUnit);
            var asym = new EvaluationResult(Result.PEAK_TAKEOFF_FORCE, ResultLimb.Asymmetry, -12.345);
            // The asymmetry percentage keeps one decimal, so -12.345 is shown as -12.3.
            Assert.Equal("-12.3 % L,R", asym.ResultValueWithUnitString);
            Assert.EndsWith("(Asymmetry)", asym.ResultName);
        }

        // A plain test's single result and a repeat test's per-repeat results (008's charts, 017, 023).
        [Fact]
        public void FindRepeatResults_GivesAPlainTestsResult_AndRepeatsInOrder()
        {
            var cmj = new EvaluationResultContainer();
            cmj.AddCombinedResult(Result.JUMP_HEIGHT, 24.9);
            Assert.Equal(24.9, cmj.FindRepeatResults(Result.JUMP_HEIGHT).Single().ResultValue);

            var hops = new EvaluationResultContainer();
            hops.AddCombinedResult(Result.HOP_JUMP_HEIGHT, 21.0, 0, 1);
            hops.AddCombinedResult(Result.HOP_JUMP_HEIGHT, 24.9, 0, 0);
            // The repeat added with trailing argument 1 goes in first, yet the results come back
            // ordered 0 then 1.
            Assert.Equal(new int?[] { 0, 1 }, hops.FindRepeatResults(Result.HOP_JUMP_HEIGHT).Select(r => r.ResultRepeat));
        }

        // A detected jump merged into its context's test as 008's AppControl merges it: its trials
        // are added, and only held trials of the same start count as replaced.
        [Fact]
        public void DuplicateTrials_ReplacingStarts_CountsOnlyReplacedTrials()
        {
            Jump Detected(double start)
            {
                var jump = new Jump(Guid.NewGuid()) { JumpTypeId = "CMJ" };
                jump.AddTrial(new Trial(jump.GetEntityLink(), Guid.NewGuid()) { StartTime = start });
                return jump;
            }
            var first = Detected(1);
            var local = first.DuplicateJump(true, false);
            // Merging the source into its own duplicate counts 0, the first trial at start 3 is
            // added and counts 0, and the second at start 3 replaces the held one and counts 1,
            // leaving starts 1 and 3.
            Assert.Equal(0, first.DuplicateTrials(local, false, false, replaceDuplicateTrialStarts: true));
            Assert.Equal(0, Detected(3).DuplicateTrials(local, false, false, replaceDuplicateTrialStarts: true));
            Assert.Equal(1, Detected(3).DuplicateTrials(local, false, false, replaceDuplicateTrialStarts: true));
            Assert.Equal(new[] { 1.0, 3.0 }, local.Trials.Select(t => t.StartTime));
        }

        [Fact]
        public void DataPoints_AverageStdDevThresholdsAndSplit()
        {
            var points = Points(0, 10, 20, 30, 20, 10, 0);
            // Indexes 1 to 3 are inclusive: Z values 10, 20 and 30 average 20, ZLeft values 2.5, 5
            // and 7.5 average 5, and the time is that of index 3.
            var avg = points.Average(1, 3);
            Assert.Equal(20, avg.Z, 6);
            Assert.Equal(5, avg.ZLeft, 6);
            Assert.Equal(points[3].Time, avg.Time);
            // The deviations -10, 0 and 10 square to a sum of 200, which is divided by the count
            // 3, not 2.
            Assert.Equal(Math.Sqrt(200.0 / 3), points.StandardDeviation(1, 3).Z, 6);
            Assert.Throws<ArgumentException>(() => points.Average(3, 1));

            // From index 3 (value 30), the search goes outward to the first values below 15: index
            // 1 (value 10) before it and index 5 (value 10) after it.
            var below = points.RangeToBelowThreshold(15, 3);
            Assert.Equal(1, below.Start);
            Assert.Equal(5, below.End);
            // With a threshold of -1 no value falls below it, so End stays -1.
            Assert.Equal(-1, points.RangeToBelowThreshold(-1, 3).End);
            // By default the backward search starts at the last sample.
            Assert.Equal(5, Points(5, 0, 10, 20, 20, 20).BackToStdDevBelowThreshold(2, 1));

            // A step of 5 periods splits before it; a backward step always splits.
            var ctx = new SplitIndexContext();
            var gap = new SampleList<DataPoint>(new[] { 0.0, 0.001, 0.002, 0.007, 0.008 }.Select(t => new DataPoint(t, 1)));
            // The step from 0.002 to 0.007 is five periods of 0.001, so the split index is 2, the
            // last sample before the step.
            Assert.Equal(2, gap.SplitIndex(ctx, 0, 4, -1, -1));
            var back = new SampleList<DataPoint>(new[] { 0.0, 0.001, 0.0005 }.Select(t => new DataPoint(t, 1)));
            // Time drops from 0.001 to 0.0005 at index 2, so the split comes at index 1.
            Assert.Equal(1, back.SplitIndex(new SplitIndexContext(), 0, 2, -1, -1));
            Assert.Null(Points(1, 2, 3).SplitIndex(new SplitIndexContext(), 0, 2, -1, -1));
        }

        [Fact]
        public void RecordingGaps_FixClosesAGap()
        {
            var recording = new Recording(Guid.NewGuid()) { SamplingFrequency = 1000 };
            var times = new[] { 0.0, 0.001, 0.002, 0.010, 0.011 };
            var points = new SampleList<DataPoint>(times.Select(t => new DataPoint(t, 1)));
            // At 1000 Hz the period is 0.001 s, and the 0.008 s step after 0.002 is closed by
            // re-timing the last two samples to 0.003 and 0.004.
            var result = RecordingGaps.Fix(recording, null, points, checkJumps: false, checkVersions: false);
            Assert.Equal(RecordingGaps.FixResult.Fixed, result);
            Assert.Equal(new[] { 0.0, 0.001, 0.002, 0.003, 0.004 }, points.Select(p => Math.Round(p.Time, 6)));
            Assert.Equal(RecordingGaps.FixResult.NoGaps, RecordingGaps.Fix(recording, null, points, false, false));
        }

        [Fact]
        public void Tokens_RoundTripThroughJson()
        {
            var id = Guid.NewGuid();
            var when = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            var tokens = new Tokens { Holder = new TokenHolder(Token.FromULong("CoreStored", 42), Token.FromString("User", "abc"),
                Token.FromGuid("TeamId", id), Token.FromDateTime("LastFullSync", when)) };
            // The copy is built only from the JSON string, so every value read below has passed
            // through serialisation.
            var copy = new Tokens { ValueJson = tokens.ValueJson };
            Assert.Equal(42UL, copy.Holder.CoreStored.ULongValue);
            Assert.Equal("abc", copy.Holder.GetToken("User").String);
            Assert.Equal(id, copy.Holder.GetToken("TeamId").Guid);
            Assert.Equal(when, copy.Holder.GetToken("LastFullSync").DateTime.ToUniversalTime());
            Assert.Equal(42UL, copy.Holder.StoredToSync().CoreSync.ULongValue);
            // A zero value gives no token unless the third argument is true.
            Assert.Null(Token.FromULong("CoreStored", 0));
            Assert.Equal(0UL, Token.FromULong("TestsStored", 0, true).ULongValue);
        }

        [Fact]
        public void CopyEntity_AndEntityLink()
        {
            var jump = new Jump(Guid.NewGuid()) { JumpTypeId = "CMJ" };
            var trial = new Trial(jump.GetEntityLink(), Guid.NewGuid()) { Number = 1, Limb = ResultLimb.Both, StartTime = 1, EndTime = 2 };
            trial.ResultContainer = new EvaluationResultContainer(jump.Metadata, jump.JumpType, trial.Limb, trial.Id);
            trial.ResultContainer.AddCombinedResult(Result.JUMP_HEIGHT, 0.3, 1.5);
            // A second JUMP_HEIGHT result is refused with false, so the 0.3 added above is the
            // value later found in the copy.
            Assert.False(trial.ResultContainer.AddResult(new EvaluationResult(Result.JUMP_HEIGHT, ResultLimb.Both, 0.4, 1.5), false));
            jump.AddTrial(trial);

            var copy = jump.CopyRecord();
            Assert.NotSame(jump, copy);
            Assert.Equal(jump.Id, copy.Id);
            Assert.Equal("CMJ", copy.JumpTypeId);
            var copiedTrial = Assert.Single(copy.Trials);
            Assert.NotSame(trial, copiedTrial);
            Assert.Equal(0.3, copiedTrial.ResultContainer.FindResult(Result.JUMP_HEIGHT).ResultValue);

            var link = EntityLink<Jump>.FromDirect(jump);
            Assert.True(link.IsDirect);
            Assert.Same(jump, link.DirectRecord);
            Assert.Equal(EntityType.Test, link.Entity);
            Assert.True(EntityLink.IsEqualIds(link, EntityLink<Jump>.FromId(EntityType.Test, jump.Id)));
            Assert.Same(jump, link.GetRecord(EntityPart.None, RegisterType.No));
        }

        [Fact]
        public void EffectivePermissions_GlobalAndAttributeScopes()
        {
            var attr = Guid.NewGuid();
            // The first grant has no attribute and is global; the second applies only under attr.
            var perms = EffectivePermissions.BuildPermissions(null, true, new[]
            {
                new EffectivePermission(Permission.ReadAthlete, null, DateTime.Now),
                new EffectivePermission(Permission.ReadTest | Permission.UpdateTest, attr, DateTime.Now),
            });
            Assert.True(perms.CheckGlobal(Permission.ReadAthlete));
            // ReadTest is granted only under attr, so the global check fails while CheckPossible
            // still succeeds.
            Assert.False(perms.CheckGlobal(Permission.ReadTest));
            Assert.True(perms.CheckAttributes(new[] { attr }, Permission.UpdateTest));
            Assert.False(perms.CheckAttributes(new[] { Guid.NewGuid() }, Permission.UpdateTest));
            Assert.True(perms.CheckPossible(Permission.ReadTest));

            // A None update removes the scope it names; a relative update leaves the source as it was.
            var less = EffectivePermissions.BuildPermissions(perms, false, new[] { new EffectivePermission(Permission.None, attr, DateTime.Now) });
            // After the None update for attr, ReadTest is no longer possible in the new set, while
            // the original set still allows it.
            Assert.False(less.CheckPossible(Permission.ReadTest));
            Assert.True(perms.CheckPossible(Permission.ReadTest));
        }

        [Fact]
        public void COPData_AccumulatesExcursionAndRange()
        {
            var a = new COPData(0, 0);
            var b = new COPData(3, 4, a);
            var c = new COPData(0, 4, b);
            // Steps of 5 (from 0,0 to 3,4) and 3 (from 3,4 to 0,4) give an excursion of 8, and the
            // x steps of 3 and 3 give 6.
            Assert.Equal(8, c.ExcursionLength, 6);
            Assert.Equal(6, c.ExcursionX, 6);
            Assert.Equal(3, c.RangeX.Range, 6);
            Assert.Equal(4, c.RangeY.Range, 6);
        }
    }
}
