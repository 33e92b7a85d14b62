/*
 * Checks the evaluation code against force recordings generated by ForceData. Its members,
 * including Mass, BW, G, Fs, Cmj, MakeJump and Recording, come in through the static import. For
 * each test family, Case builds a recording whose physics implies a known value for one result,
 * with a tolerance. MakeJump wraps the points in a jump, and EvaluatorFactory.Evaluate fills the
 * first trial's result container. Other tests drive trial detection, weight detection, the live
 * jump monitor fed by a fake point source, re-analysis, the centre-of-pressure ellipse and the
 * low-pass filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ELTENOR.Model;
using ELTENOR.Sample;
using Xunit;
using static ELTENOR.Evaluation.Tests.ForceData;

namespace ELTENOR.Evaluation.Tests
{
    public class EvaluationTests
    {
        /// <summary>
        /// Each name becomes one theory case. "CMJ auto weight" is the CMJ with weight 0, so the
        /// evaluator must find the body mass itself.
        /// </summary>
        public static IEnumerable<object[]> Families() =>
            new[] { "CMJ", "CMJ auto weight", "SJ", "DJ", "CMRJ", "HJ", "SLHAR", "LAH", "ISOT", "SQT", "PUSHUPT", "QSB", "SLSB", "STSTS", "GFTA" }
                .Select(f => new object[] { f });

        /// <summary>The test type, its recording, and one result with the value the data implies.</summary>
        private static (JumpType type, SampleList<DataPoint> points, double weight, double? param, ResultLimb limb, Result result, double expected, double tolerance) Case(string family)
        {
            // tf receives the flight time the ForceData builder produced. v1 is the CMRJ take-off
            // speed derived from it.
            double v1, tf;
            switch (family)
            {
                case "CMJ":
                    var cmj = Cmj(out tf);
                    // Height from flight time: h = g·tf²/8 in metres, times 100 for centimetres.
                    // With g = 9.81 and tf = 0.5 s, this gives about 30.7 cm.
                    return (new JumpTypeCMJ(), cmj, Mass, null, ResultLimb.Both, Result.JUMP_HEIGHT, 100 * G * tf * tf / 8, 0.3);
                case "CMJ auto weight":
                    // Weight 0 is passed, so the checked result is the body mass the evaluator
                    // detects, which must match Mass within 0.01.
                    return (new JumpTypeCMJ(), Cmj(out tf), 0, null, ResultLimb.Both, Result.BODY_MASS, Mass, 0.01);
                case "SJ":
                    // Stands 2 s at body weight. Then a 0.35 s push peaks at 2.5 BW halfway, and a
                    // 0.1 s release falls to zero, with no dip before the push.
                    var sj = new ForceData().Hold(2, BW).Phase(0.35, u => BW * (1 + 1.5 * Math.Sin(Math.PI * u))).Phase(0.1, u => BW * Math.Cos(Math.PI / 2 * u));
                    return (new JumpTypeSJ(), sj.FlightAndLanding(2, out tf).Hold(2, BW).Build(), Mass, null, ResultLimb.Both, Result.FLIGHT_TIME, tf, 0.003);
                case "DJ":
                    // from a 30 cm box: 0.25 s contact that sends the athlete up at 2.2 m/s
                    double peak = (Mass * (Math.Sqrt(2 * G * 0.3) + 2.2) + BW * 0.25) * Math.PI / 0.5;
                    var dj = new ForceData().Hold(1, 0).Contact(0.25, peak).Hold(2 * 2.2 / G, 0).Landing().Hold(2, BW).Build();
                    return (new JumpTypeDJ(), dj, Mass, 30, ResultLimb.Both, Result.CONTACT_TIME, 0.25, 0.003);
                case "CMRJ":
                    // Built only to read the flight time of a plain CMJ. The athlete lands at v1 =
                    // g·tf/2, and the rebound contact sends them up at 2 m/s, so the rebound
                    // flight is 2·2/g = 4/G.
                    new ForceData().Hold(2, BW).Countermovement().FlightAndLanding(2, out tf);
                    v1 = G * tf / 2;
                    var rebound = new ForceData().Hold(2, BW).Countermovement().Hold(tf, 0)
                        .Contact(0.25, (Mass * (v1 + 2) + BW * 0.25) * Math.PI / 0.5).Hold(4 / G, 0).Landing().Hold(2, BW).Build();
                    return (new JumpTypeCMRJ(), rebound, Mass, null, ResultLimb.Both, Result.CMRJ_REBOUND_FLIGHT_TIME, 4 / G, 0.003);
                case "HJ":
                    new ForceData().Hold(2, BW).Countermovement().FlightAndLanding(2, out tf);
                    var hops = new ForceData().Hold(2, BW).Countermovement().Hold(tf, 0);
                    // Six 0.2 s half-sine contacts. The first absorbs the landing speed from the
                    // CMJ flight, the later ones g·0.35/2 from the previous hop. Each take-off is
                    // g·0.35/2, so every flight lasts 0.35 s and the mean contact is 0.2 s.
                    for (int i = 0; i < 6; i++)
                        hops.Contact(0.2, (Mass * ((i == 0 ? G * tf / 2 : G * 0.35 / 2) + G * 0.35 / 2) + BW * 0.2) * Math.PI / 0.4).Hold(0.35, 0);
                    return (new JumpTypeHJ(), hops.Landing().Hold(2, BW).Build(), Mass, null, ResultLimb.Both, Result.HOP_MEAN_CONTACT_TIME, 0.2, 0.003);
                case "SLHAR":
                    // hop over, 0.4 s on the other plate, hop back
                    var har = new ForceData { Left = 1 }.Hold(2, BW).Countermovement().Hold(0.3, 0)
                        .Contact(0.4, (Mass * G * 0.3 + BW * 0.4) * Math.PI / 0.8).Hold(0.3, 0).Landing().Hold(3, BW).Build();
                    return (new JumpTypeSLHAR(), har, Mass, null, ResultLimb.Left, Result.CONTACT_TIME, 0.4, 0.005);
                case "LAH":
                    // No load for 1 s, then the landing, so the drop landing is expected at 1.0 s.
                    return (new JumpTypeLAH(), new ForceData().Hold(1, 0).Landing().Hold(3, BW).Build(), Mass, null, ResultLimb.Both, Result.DROP_LANDING, 1.0, 0.002);
                case "ISOT":
                    // The pull ramps to 2.5 BW over 0.3 s, holds 3 s and ramps back, so the peak
                    // force is 2.5 BW.
                    var pull = new ForceData().Hold(2, BW).Phase(0.3, u => BW * (1 + 1.5 * Math.Sin(Math.PI / 2 * u))).Hold(3, 2.5 * BW)
                        .Phase(0.3, u => BW * (2.5 - 1.5 * Math.Sin(Math.PI / 2 * u))).Hold(2, BW).Build();
                    return (new JumpTypeISOT(), pull, Mass, null, ResultLimb.Both, Result.PEAK_VERTICAL_FORCE, 2.5 * BW, 0.5);
                case "SQT":
                case "PUSHUPT":
                    // three reps: down for 1 s, held 0.5 s (sinking a little), up for 1 s; push-ups load the plate with 65% of the weight
                    double load = family == "SQT" ? BW : 0.65 * BW;
                    var reps = new ForceData().Hold(2, load);
                    for (int i = 0; i < 3; i++)
                        reps.Phase(1, u => load * (1 - 0.3 * Math.Sin(2 * Math.PI * u))).Phase(0.5, u => load * (1 - 0.02 * Math.Sin(2 * Math.PI * u)))
                            .Phase(1, u => load * (1 + 0.3 * Math.Sin(2 * Math.PI * u))).Hold(1, load);
                    JumpType repType = family == "SQT" ? (JumpType)new JumpTypeSQT() : new JumpTypePUSHUPT();
                    // The repeat count must be exactly 3, since the tolerance is 0.
                    return (repType, reps.Hold(1, load).Build(), Mass, 0, ResultLimb.Both, Result.REPEAT_COUNT, 3, 0);
                case "QSB":
                case "SLSB":
                    // centre of pressure on a 20 x 10 mm ellipse: 95% area = pi * 5.991 * var x * var y, in m²
                    var sway = new ForceData { Left = family == "QSB" ? 0.52 : 1 }.Sway(20, 20, 10).Build();
                    JumpType balance = family == "QSB" ? (JumpType)new JumpTypeQSB() : new JumpTypeSLSB();
                    return (balance, sway, Mass, null, family == "QSB" ? ResultLimb.Both : ResultLimb.Left, Result.BAL_COP_ELLIPSE_AREA, Math.PI * 5.991 * 200 / 2 / 1e6, 2e-5);
                case "STSTS":
                    // Seated on the plate at 0.3 BW until the rise begins at 2 s, the expected
                    // start of movement.
                    var sts = new ForceData().Hold(2, 0.3 * BW).Phase(0.8, u => BW * (0.3 + Math.Sin(Math.PI / 2 * u) + 0.3 * Math.Sin(Math.PI * u))).Hold(3, BW)
                        .Phase(0.8, u => BW * (1 - 0.7 * Math.Sin(Math.PI / 2 * u) - 0.3 * Math.Sin(Math.PI * u))).Hold(3, 0.3 * BW).Build();
                    return (new JumpTypeSTSTS(), sts, Mass, null, ResultLimb.Both, Result.STS_START_OF_MOVEMENT, 2.0, 0.02);
                default:
                    // general force-time analysis: time on the plate is the recording less the flight
                    var all = Cmj(out tf);
                    return (new JumpTypeGFTA(), all, 0, null, ResultLimb.Both, Result.GEN_CONTACT_TIME, all.Last().Time - tf, 0.003);
            }
        }

        /// <summary>More results the test type lists, with the values the data implies (of the first repeat).</summary>
        private static (Result result, int? repeat, double expected, double tolerance)[] Listed(string family)
        {
            switch (family)
            {
                case "HJ": // the best hop: 0.2 s contact peaking halfway, 0.35 s flight
                    // From a 0.35 s flight: height 100·g·0.35²/8 cm, about 15 cm with g = 9.81.
                    // RSI = 0.35 / 0.2 = 1.75. Time to peak is half of the 0.2 s half-sine
                    // contact.
                    return new (Result, int?, double, double)[] { (Result.HOP_BEST_TIME_TO_PEAK_FORCE, null, 0.1, 0.003), (Result.HOP_BEST_CONTACT_TIME, null, 0.2, 0.003),
                        (Result.HOP_BEST_FLIGHT_TIME, null, 0.35, 0.003), (Result.HOP_BEST_JUMP_HEIGHT, null, 100 * G * 0.35 * 0.35 / 8, 0.3), (Result.HOP_BEST_RSI, null, 0.35 / 0.2, 0.03) };
                case "SQT": // the first rep goes down from 2 s to 3 s and up from 3.5 s
                    // After 2 s of standing, rep 0 goes down from 2 to 3 s, holds until 3.5 s,
                    // then rises.
                    return new (Result, int?, double, double)[] { (Result.REPEAT_END_ECCENTRIC_PHASE, 0, 3, 0.03), (Result.REPEAT_BEGIN_CONCENTRIC_PHASE, 0, 3.5, 0.05), (Result.REPEAT_HOLD_PHASE_DURATION, 0, 0.5, 0.03) };
                default:
                    return new (Result, int?, double, double)[0];
            }
        }

        [Theory]
        [MemberData(nameof(Families))]
        public void Evaluate_EachFamilyGivesResultsConsistentWithTheData(string family)
        {
            var c = Case(family);
            var jump = MakeJump(c.type, c.points, c.weight, c.param, c.limb);

            var containers = EvaluatorFactory.Evaluate(c.points, Recording(), jump);

            var container = Assert.Single(containers);
            // The returned container is the one now stored on the jump's first trial, so Evaluate
            // writes its results into the jump.
            Assert.Same(container, jump.Trials[0].ResultContainer);
            Assert.DoesNotContain(container.Messages, m => m.Type == EvaluationMessageType.Error);
            // each result checked is one the test type lists (the ones its dashboards show)
            foreach (var (listed, repeat, expected, tolerance) in Listed(family).Prepend((c.result, null, c.expected, c.tolerance)))
            {
                Assert.True(c.type.IsResultSupported(listed), $"{listed} is not listed");
                var result = container.FindResult(listed, ResultLimb.Both, repeat);
                Assert.NotNull(result);
                Assert.InRange(result.ResultValue, expected - tolerance, expected + tolerance);
            }
        }

        [Fact]
        public void DropJump_EccentricPeaksFallInTheContactBeforeTakeoff()
        {
            // the 0.25 s contact runs from 1 s to take-off at 1.25 s
            var c = Case("DJ");
            // The case holds 1 s of no load before the contact, so both eccentric peaks must lie
            // between 1.0 and 1.25 s.
            var container = EvaluatorFactory.Evaluate(c.points, Recording(), MakeJump(c.type, c.points, c.weight, c.param, c.limb)).Single();
            foreach (var result in new[] { Result.ECCENTRIC_PEAK_ACCELERATION, Result.ECCENTRIC_PEAK_POWER })
                Assert.InRange(container.FindResult(result).ResultTime, 1.0, 1.25);
        }

        [Fact]
        public void BuildEvaluatorForJump_HasNoEvaluatorForUnknownTypes()
        {
            var cmj = Cmj(out _);
            // Building an evaluator for an unknown type gives null, while Evaluate throws
            // ArgumentException for it.
            Assert.Null(EvaluatorFactory.BuildEvaluatorForJump(new JumpTypeUnknown(), Fs, Mass));
            Assert.Throws<ArgumentException>(() => EvaluatorFactory.Evaluate(cmj, Recording(), MakeJump(new JumpTypeUnknown(), cmj)));
        }

        [Fact]
        public void Evaluate_ReportsMissingTakeoffAndEmptyTrials()
        {
            // Standing only, with no flight, so the trial is reported with a take-off-not-found
            // error.
            var stance = new ForceData().Hold(5, BW).Build();
            var jump = MakeJump(new JumpTypeCMJ(), stance);
            var results = EvaluatorFactory.Evaluate(stance, Recording(), jump).Single();
            Assert.Contains(results.Messages, m => m.Type == EvaluationMessageType.Error && m.Message == Properties.Resources.TRIAL_VALIDATION_TAKEOFF_NOT_FOUND);

            // a trial outside the recorded points has no trial points
            jump.Trials[0].StartTime = 10;
            jump.Trials[0].EndTime = 12;
            var empty = EvaluatorFactory.Evaluate(stance, Recording(), jump).Single();
            Assert.Equal(Properties.Resources.TRIAL_VALIDATION_FZ_EMPTY, Assert.Single(empty.Messages).Message);
        }

        [Fact]
        public void DetectTrials_FindsEachCountermovementJump()
        {
            var d = new ForceData().Hold(2, BW);
            d.Countermovement().FlightAndLanding(2, out double tf).Hold(2, BW);
            // The start time of the second jump, after the first landing and 2 s of standing.
            double second = d.Time;
            var points = d.Countermovement().FlightAndLanding(second, out _).Hold(2, BW).Build();
            var detector = new JumpDetector(Fs, Mass);
            // The points are labelled before DetectTrials runs on them.
            detector.SetupPointTypes(points);

            var found = detector.DetectTrials(points);

            Assert.IsType<JumpTypeCMJ>(found.Jump.JumpType);
            Assert.Equal(2, found.Jump.Trials.Count);
            // each trial holds its own take-off: 2.75 s and 0.75 s after the second start
            Assert.InRange(2.75, found.Jump.Trials[0].StartTime, found.Jump.Trials[0].EndTime);
            Assert.InRange(second + 0.75, found.Jump.Trials[1].StartTime, found.Jump.Trials[1].EndTime);
            // The first trial ends no later than the second begins, so the detected trials do not
            // overlap.
            Assert.True(found.Jump.Trials[0].EndTime <= found.Jump.Trials[1].StartTime);
        }

        /// <summary>
        /// 4 s of steady stance is accepted at Mass, 1.5 s is still measuring, and no stance stays
        /// active with weight 0.
        /// </summary>
        [Theory]
        [InlineData(4.0, WeightResultTypeEnum.Accepted, Mass)]
        [InlineData(1.5, WeightResultTypeEnum.Measuring, Mass)]
        [InlineData(0.0, WeightResultTypeEnum.Active, 0)]
        public void CalculateWeight_AcceptsOnlyASteadyStanceLongEnough(double stance, WeightResultTypeEnum type, double weight)
        {
            // a small 5 Hz wobble of 2 N stays inside the target standard deviation
            var points = new ForceData().Hold(1, 0).Phase(stance, u => BW + 2 * Math.Sin(2 * Math.PI * 5 * stance * u)).Build();

            var result = new WeightDetector(Fs).CalculateWeight(points, points.Count, 0);

            Assert.Equal(type, result.Type);
            Assert.InRange(result.Weight, weight - 0.2, weight + 0.2);
        }

        /// <summary>
        /// A single-platform fake source. Play raises StartedRecording, then PointsReceived for
        /// each block of up to 100 points (the last block may be shorter), then StoppedRecording,
        /// all on the calling thread.
        /// </summary>
        private class PointSource : IPointSource
        {
            public int PlatformCount => 1;
            public int SamplingFrequency { get; set; } = Fs;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public event EventHandler StartedRecording;
            public event EventHandler StoppedRecording;
            public event EventHandler<PausedRecordingEventArgs> PausedRecording;
            public event EventHandler<SamplingActionEventArgs> SamplingAction;
            public event EventHandler<SamplingErrorEventArgs> SamplingError;
            public event EventHandler<PointsReceivedEventArgs> PointsReceived;

            public void Play(IList<DataPoint> points, int pauseMs = 0)
            {
                StartedRecording?.Invoke(this, EventArgs.Empty);
                for (int i = 0; i < points.Count; i += 100)
                {
                    PointsReceived?.Invoke(this, new PointsReceivedEventArgs(0, points.Skip(i).Take(100).ToList()));
                    Thread.Sleep(pauseMs);
                }
                StoppedRecording?.Invoke(this, EventArgs.Empty);
            }
        }

        [Fact]
        public void LiveJumpMonitor_RaisesLoadJumpAndCompletedEventsFromThePointSource()
        {
            // step on, jump, step off
            var d = new ForceData().Hold(1, 0).Hold(2, BW);
            // 1 s with nobody on the plate, 2 s of standing, the jump, 2 s of standing, then 2 s
            // empty after stepping off.
            var points = d.Countermovement().FlightAndLanding(3, out _).Hold(2, BW).Hold(2, 0).Build();
            var source = new PointSource();
            var events = new List<string>();
            JumpEndEventArgs jumpEnd = null;
            var completed = new ManualResetEventSlim();
            // The source is passed to the constructor here. The drop-jump test assigns it later
            // through Platform.
            using (var monitor = new LiveJumpMonitor(0, source))
            {
                monitor.LoadStart += (s, e) => events.Add("LoadStart " + e.StartTime.ToString("F1"));
                monitor.LoadEnd += (s, e) => events.Add("LoadEnd");
                monitor.JumpEnd += (s, e) => jumpEnd = e;
                monitor.Completed += (s, e) => completed.Set();

                source.Play(points);

                // Bounded wait for Completed, so the test fails rather than hangs if the event
                // never comes.
                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
            }
            Assert.Equal(new[] { "LoadStart 1.0", "LoadEnd" }, events);
            Assert.NotNull(jumpEnd);
            Assert.IsType<JumpTypeCMJ>(jumpEnd.JumpType);
            // Take-off falls at 3.75 s (1 s empty + 2 s standing + 0.75 s), which must lie inside
            // the reported jump window.
            Assert.InRange(3.75, jumpEnd.StartTime, jumpEnd.EndTime);
        }

        [Fact]
        public void LiveJumpMonitor_FedAsTheProgramFeedsIt_FindsDropJumpsWithTheirContactTimes()
        {
            // weighed on the plate, step off, then two drops from a 30 cm box, each followed by a step off;
            // the points come in blocks of 100 with a pause after each, as a live platform sends them
            var d = new ForceData().Hold(4, BW).Hold(1.5, 0);
            // The same half-sine impulse rule as the DJ case, with contact length T = 0.22 s and
            // then 0.28 s, so the peak is impulse·π/(2T).
            foreach (var contact in new[] { 0.22, 0.28 })
                d.Contact(contact, (Mass * (Math.Sqrt(2 * G * 0.3) + 2.2) + BW * contact) * Math.PI / (2 * contact)).Hold(2 * 2.2 / G, 0).Landing().Hold(2, BW).Hold(1.5, 0);
            var points = d.Build();
            var source = new PointSource();
            var ends = new List<JumpEndEventArgs>();
            double weight;
            var completed = new ManualResetEventSlim();
            using (var monitor = new LiveJumpMonitor(0))
            {
                // as 008's DataService: events, then the platform, then weighing
                monitor.JumpEnd += (s, e) => { lock (ends) ends.Add(e); };
                monitor.Completed += (s, e) => completed.Set();
                monitor.Platform = source;
                // As the inline comment says: events first, then the platform, then weighing.
                monitor.WeightDetector = new WeightDetector(Fs, new WeightDetectorOptions());
                monitor.IsWeightWanted = true;

                source.Play(points, 10);

                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
                // Read before the monitor is disposed.
                weight = monitor.AnyWeight;
            }
            // Precision 0 compares the weight to Mass at whole units.
            Assert.Equal(Mass, weight, 0);
            // Only complete jump ends are evaluated, using the monitor's weight and each type's
            // default parameter. Contact times are rounded to 2 decimals.
            var trials = ends.Where(e => e.IsComplete).Select(e => EvaluatorFactory.GenerateJump(points, Recording(), e.JumpType, e.Limb, e.StartTime, e.EndTime, Fs, weight, e.JumpType.JumpParamDefaultValue)).ToList();
            Assert.All(trials, j => Assert.IsType<JumpTypeDJ>(j.JumpType));
            Assert.Equal(new[] { 0.22, 0.28 }, trials.Select(j => Math.Round(j.Trials[0].ResultContainer.FindResult(Result.CONTACT_TIME).ResultValue, 2)));
        }

        [Fact]
        public void ReanalyseJump_ReturnsResultsOrReportsFailure()
        {
            var cmj = Cmj(out _);
            var analyser = new Analyser();
            JumpAnalysedEventArgs failed = null;
            analyser.AnalyseJumpFailure += (s, e) => failed = e;
            var jump = MakeJump(new JumpTypeCMJ(), cmj);

            // A CMJ re-analyses to a single container with a flight time, and "Re-evaluated" is
            // added to the jump's notes.
            var containers = analyser.ReanalyseJump(cmj, Recording(), jump);

            Assert.NotNull(Assert.Single(containers).FindResult(Result.FLIGHT_TIME));
            Assert.Contains("Re-evaluated", jump.Notes);
            Assert.Null(failed);

            var stance = new ForceData().Hold(5, BW).Build();
            // Standing only gives null, raises AnalyseJumpFailure and leaves errors in the report.
            Assert.Null(analyser.ReanalyseJump(stance, Recording(), MakeJump(new JumpTypeCMJ(), stance)));
            Assert.NotNull(failed);
            Assert.True(analyser.Report.HasErrors);
        }

        [Fact]
        public void EllipseArea_Is95PercentConfidenceAreaOfTheCentreOfPressure()
        {
            // points on an ellipse with radii 2 and 1: variances 2 and 0.5
            var xs = Enumerable.Range(0, 1000).Select(i => 2 * Math.Cos(2 * Math.PI * i / 1000)).ToArray();
            var ys = Enumerable.Range(0, 1000).Select(i => Math.Sin(2 * Math.PI * i / 1000)).ToArray();
            var copPoints = new SampleList<COPPoint>(xs.Select((x, i) => new COPPoint(i, x, ys[i], 0, 0)));

            double expected = Math.PI * 5.991 * Math.Sqrt(2 * 0.5);
            Assert.Equal(expected, COPAlgorithms.Calculate95EllipseArea(copPoints, ResultLimb.Left), 6);
            // The same points give 0 for the both-limb case.
            Assert.Equal(0, COPAlgorithms.Calculate95EllipseArea(copPoints, ResultLimb.Both));

            var running = new CovarianceEllipse();
            // Shifted by 3 on both axes: the area and radii do not change, and the centre moves to
            // 3. The major radius is √(5.991·2) ≈ 3.46.
            for (int i = 0; i < xs.Length; i++) running.ProcessSample(xs[i] + 3, ys[i] + 3);
            var ellipse = running.Calculate95Ellipse();
            Assert.Equal(expected, ellipse.Area, 6);
            Assert.Equal(3, ellipse.CentreX, 6);
            Assert.Equal(Math.Sqrt(5.991 * 2), ellipse.MajorRadius, 6);
        }

        /// <summary>
        /// n samples of a unit-amplitude sine at hz cycles per second, sampled at fs.
        /// </summary>
        private static double[] Sine(double hz, double fs, int n) => Enumerable.Range(0, n).Select(i => Math.Sin(2 * Math.PI * hz * i / fs)).ToArray();

        [Fact]
        public void LowPassFilters_PassSlowAndDampFastSignals()
        {
            // zero-phase 4th order Butterworth at 10 Hz, 1000 Hz sampling
            Assert.InRange(ButterworthLowPass4thOrder.Filter(Sine(1, 1000, 2000), 1000, 10).Skip(200).Take(1600).Max(), 0.98, 1.01);
            Assert.InRange(ButterworthLowPass4thOrder.Filter(Sine(100, 1000, 2000), 1000, 10).Skip(200).Take(1600).Max(), 0, 0.02);

            // the centre-of-pressure IIR low-pass (10 Hz at 100 Hz sampling) from the stand-in coefficients
            var (b, a) = COPUtils.TrajectoryFilterCoefficients(100, 10);
            // Each call uses a fresh filter and adds 5 to the input, so a passed sine peaks near 6
            // and a damped one stays near 5. The first 100 outputs are skipped because they
            // include the start-up response.
            Func<double[], double[]> iir = x => { var f = new IIRFilter(b, a); return x.Select(v => f.ProcessSample(v + 5)).ToArray(); };
            Assert.InRange(iir(Sine(1, 100, 400)).Skip(100).Max(), 5.95, 6.05);
            Assert.InRange(iir(Sine(30, 100, 400)).Skip(100).Max(), 5, 5.1);
            // A fresh filter fed 0 outputs 0.
            Assert.Equal(0, new IIRFilter(b, a).ProcessSample(0));

            // Smoother filters a copy of the force and leaves the points as they were
            var points = new ForceData().Phase(2, u => BW + 100 * Math.Sin(2 * Math.PI * 100 * u)).Build();
            var smooth = Smoother.LowPassFilter(points, ResultLimb.Both, Fs, 5);
            Assert.InRange(smooth.Skip(200).Take(1600).Max(p => Math.Abs(p.Z - BW)), 0, 2);
            Assert.Equal(100, points.Max(p => p.Z - BW), 0);
        }
    }
}
