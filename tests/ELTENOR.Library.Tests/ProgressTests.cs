/*
 * Checks progress reporting with two local test doubles. Sequence records the reference count, the
 * summed counts and values, and every (info, state) pair an updater sends it; Updater records each
 * state its Run callback receives. The first test drives one updater through a count, a value, a
 * child snapshot, a cancel and disposal, then reads the balance off Sequence. The second maps the
 * progress of one stage onto a parent IProgress through Recorder.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace ELTENOR.Library.Tests
{
    public class ProgressTests
    {
        class Sequence : IProgressSequence
        {
            /// <summary>
            /// Refs follows IncRefs and DecRefs, so it must be back at zero once the updater is
            /// disposed; Counted and Valued sum the amounts passed to Count, Value and Exception.
            /// </summary>
            public int Refs, Counted, Valued;
            public List<(string, ProgressState?)> Log = new List<(string, ProgressState?)>();
            public string Name => "Test";
            public bool IncRefs() => ++Refs > 0;
            public bool DecRefs() => --Refs == 0;
            public string GetLiveInfo() => null;
            public void Reset(string info = null, bool resetState = false) { }
            public void Count(string info, int count = 1, ProgressState? state = null, ProgressLogged logged = ProgressLogged.Default) { Counted += count; Log.Add((info, state)); }
            public void Value(string info, int value = 1, ProgressState? state = null, ProgressLogged logged = ProgressLogged.Default) { Valued += value; Log.Add((info, state)); }
            public string Exception(string info, Exception ex, int value) { Valued += value; return info + " - " + ex.Message; }
            public object Update(string info, ProgressState? state = null, ProgressLogged logged = ProgressLogged.Default) => null;
            public void UpdateInfo(string info) { }
        }

        class Updater : ProgressUpdater
        {
            public List<ProgressState> States = new List<ProgressState>();
            /// <summary>
            /// Only the root updater assigns Run here, so States holds the states this updater
            /// passes to it.
            /// </summary>
            public Updater(IProgressSequence sequence) : base(sequence) { Run = (state, info) => States.Add(state); }
            Updater(Updater parent, int take) : base(parent, take) { }
            public override IProgressUpdater Snapshot(int take = 0) => new Updater(this, take);
            /// <summary>
            /// Treating OperationCanceledException as a cancel is why ExceptionValue below ends in
            /// the Cancel state.
            /// </summary>
            protected override bool IsExceptionCancel(Exception ex) => ex is OperationCanceledException;
        }

        [Fact]
        public void ProgressUpdater_ReportsAndBalancesOnDispose()
        {
            var sequence = new Sequence();
            var updater = new Updater(sequence);
            updater.Count("Start", 4);
            updater.Value("One");
            Assert.Equal(ProgressState.Value, updater.State);
            Assert.True(updater.IsAlive);
            // The child reserves 2 steps but reports only one, so its disposal logs a Warning
            // naming 1 of 2 updates.
            using (var child = updater.SnapshotCount("Child", 2))
            {
                Assert.Equal(2, updater.ProgressCount);
                child.Value("Half");
            }
            Assert.Equal(("Progress mismatch with only 1 of 2 updates", (ProgressState?)ProgressState.Warning), sequence.Log[sequence.Log.Count - 1]);
            updater.ExceptionValue("Failed", new OperationCanceledException());
            Assert.Equal(ProgressState.Cancel, updater.State);
            // Exactly these three states reach Run; the child's Value and its mismatch warning are
            // not among them.
            Assert.Equal(new[] { ProgressState.Count, ProgressState.Value, ProgressState.Cancel }, updater.States.ToArray());
            Assert.True(updater.IsFinished);
            updater.Value("Extra");
            // The updater is already finished, so the extra Value leads to a final Error entry;
            // disposal still leaves the value total equal to the count total and the reference
            // count at zero.
            updater.Dispose();
            Assert.Equal((ProgressState?)ProgressState.Error, sequence.Log[sequence.Log.Count - 1].Item2);
            Assert.Equal(sequence.Counted, sequence.Valued);
            Assert.Equal(0, sequence.Refs);
            Assert.Throws<Exception>(() => updater.Value("After"));
        }

        class Recorder : IProgress
        {
            public double Last;
            public void UpdateProgress(double progress, string status) => Last = progress;
        }

        [Fact]
        public void MultiStageProgress_MapsStagesOntoParent()
        {
            var parent = new Recorder();
            var stages = new MultiStageProgress(4, parent);
            stages.AdvanceStage();
            // With 4 stages and one AdvanceStage, the second stage is active: (1 + 0.5) / 4 =
            // 0.375.
            stages.UpdateProgress(0.5, "");
            Assert.Equal(0.375, parent.Last);
            // A progress of 2 is held at the end of the stage: (1 + 1) / 4 = 0.5.
            stages.UpdateProgress(2, "");
            Assert.Equal(0.5, parent.Last);
        }
    }
}
