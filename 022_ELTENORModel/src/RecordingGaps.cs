/*
 * Finds gaps in a recording's point times and shifts the points after each gap back, so the
 * timeline becomes continuous. Scan finds the gaps and keeps a running total of the time they add.
 * Fix first runs several checks: the enabled flag, the inputs, generated recordings, client name
 * and version, and data source. It then refuses to shift if any jump trial would fall outside the
 * shifted range or across a gap. If all checks pass, FixPoints moves each run of points in place
 * by its total.
 */
namespace ELTENOR.Model {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using ELTENOR.Sample;
	using ELTENOR.Library;

	public static class RecordingGaps {

		/// <summary>
		/// One gap: the index of the first point after it, the times on either side, the time
		/// beyond one period, and the total shift up to and including this gap.
		/// </summary>
		private class GapItem {

			public int StartIndex { get; set; }

			public double GapTime { get; set; }

			public double StartTime { get; set; }

			public double GapLength { get; set; }

			public double Delta { get; set; }

			/// <summary>
			/// The time the point after the gap lands on once shifted.
			/// </summary>
			public double FixedStartTime => this.StartTime - this.Delta;

			public override string ToString() {
				return string.Format(
					"GapTime={0}, GapLength={1}, StartTime={2}, Delta={3}, StartIndex={4}, FixedStartTime={5}",
					this.GapTime.RoundTo(4),
					this.GapLength.RoundTo(4),
					this.StartTime.RoundTo(4),
					this.Delta.RoundTo(4),
					this.StartIndex,
					this.FixedStartTime.RoundTo(4)
				);
			}
		}

		private static List<GapItem> Scan(ISampleList<DataPoint> points, int samplingFrequency, out double period) {
			period = 0.0;
			var ret = new List<GapItem>();
			if (points == null || points.Count == 0) {
				return ret;
			}
			// Points are split where the spacing deviates by the 1.5 factor. An invalid context
			// gives no gaps and a period of 0.
			var ctx = new SplitIndexContext() { SplitDeviation = 1.5 };
			ctx.PreCalculatePeriod(points, samplingFrequency);
			if (!ctx.IsValid) {
				return ret;
			}
			period = ctx.Period;
			// The previous time and A start one period before zero. For index 0 the gap length
			// then equals the first point's time, so a late first sample counts as a gap.
			double prevTime = -period;
			var count = points.Count;
			var lastIndex = count - 1;
			for (int i = 0; i < count; i++) {
				var si = points.SplitIndex(ctx, i, lastIndex, prevTime, -1);
				if (si == null) {
					break;
				}
				// i becomes the first index after the split, and the loop increment starts the
				// next search one index further on.
				i = si.Value + 1;
				double A = ((i == 0) ? -period : points[i - 1].Time);
				var B = points[i].Time;
				// Example: with period 0.001, times 1.000 and 1.050 give g = 0.049. A following
				// gap of 0.02 then gets Delta 0.069.
				var g = (B - A) - period;
				var d = g + (ret.LastItem()?.Delta ?? 0.0);
				ret.Add(new GapItem() {
					StartIndex = i,
					GapTime = A,
					StartTime = B,
					GapLength = g,
					Delta = d
				});
				prevTime = B;
			}
			return ret;
		}

		private static void FixPoints(IList<DataPoint> points, List<GapItem> gaps) {
			if (points == null || gaps == null || points.Count == 0 || gaps.Count == 0) {
				return;
			}
			for (int gapListFrom = 0, gapListCount = gaps.Count; gapListFrom < gapListCount; gapListFrom++) {
				var gapItem = gaps[gapListFrom];
				// Each point from this gap's StartIndex up to the next gap's StartIndex, or to the
				// end, moves back by this gap's total Delta.
				var offsetTime = -gapItem.Delta;
				int from = gapItem.StartIndex;
				var offsetTo = gapListFrom + 1;
				int to = offsetTo >= gapListCount ? points.Count : gaps[offsetTo].StartIndex;
				for (; from < to; from++) {
					points[from].OffsetTime(offsetTime);
				}
			}
		}

		public static bool IsEnabled { get; set; } = true;

		/// <summary>
		/// this checks that the trial lies within the fixed recording and does not overlap a gap
		/// </summary>
		private static bool CheckTrialFixed(Trial trial, List<GapItem> gaps, double fixedFirstTime, double fixedLastTime, double period) {

			// Each trial is trimmed by 1.5 periods at both ends before testing. A trial that trims
			// to nothing passes.
			var deltaTime = period * 1.5;
			var trialFirstTime = trial.StartTime + deltaTime;
			var trialLastTime = trial.EndTime - deltaTime;
			if (trialLastTime <= trialFirstTime) {
				return true;
			}
			if (trialFirstTime < fixedFirstTime) {
				return false;
			}
			if (trialLastTime > fixedLastTime) {
				return false;
			}
			foreach (var gapItem in gaps) {
				double r = gapItem.FixedStartTime;
				double q = r - period;
				// A trial fails if it overlaps the span from one period before a gap's shifted
				// start up to that start.
				if (trialFirstTime < r && trialLastTime > q) {
					return false;
				}
			}
			return true;
		}

		public enum FixResult {
			Disabled,
			Invalid,
			NotRequired,
			NoGaps,
			NotFixed,
			Fixed,
		}

		public static FixResult Fix(Recording recording, Jump jump, ISampleList<DataPoint> points, bool checkJumps = true, bool checkVersions = true, bool checkEnabled = true) {

			if (checkEnabled && !IsEnabled) {
				return FixResult.Disabled;
			}

			// A jump with trials is required only when checkJumps is set.
			if (recording == null || points == null || points.Count == 0 || checkJumps && (jump == null || jump.Trials.Count == 0)) {
				return FixResult.Invalid;
			}

			if (recording.IsGenerated) {
				return FixResult.NotRequired;
			}

			if (checkVersions) {
				var clientName = Library.Utils.AppInfo.ParseClientInfo(recording.RecordingInfo, out var clientVersion);
				if (clientName == null || clientName != "Jump") {
					return FixResult.NotRequired;
				}
				// Only Jump client 2.0 up to build 7033 is corrected. Recordings whose data source
				// mentions File or CSV are left alone.
				if (clientVersion == null || clientVersion.Major != 2 || clientVersion.Minor != 0 || clientVersion.Build > 7033) {
					return FixResult.NotRequired;
				}
				if (!recording.DataSource.IsEmptyOrWhiteSpace()) {
					if (recording.DataSource.Contains("File") || recording.DataSource.Contains("CSV")) {
						return FixResult.NotRequired;
					}
				}
			}


			var gaps = Scan(points, recording.SamplingFrequency, out var period);

			if (gaps.Count == 0) {
				return FixResult.NoGaps;
			}
			var orgFirstTime = points.FirstItem().Time;
			var orgLastTime = points.LastItem().Time;
			var f = gaps.FirstItem();
			var l = gaps.LastItem();
			// The first point moves only when a gap starts at index 0. The last point always moves
			// by the final total delta.
			var fixedFirstTime = f.StartIndex == 0 ? orgFirstTime - f.Delta : orgFirstTime;
			var fixedLastTime = orgLastTime - l.Delta;

			// The check runs before any point is changed, so NotFixed leaves the points untouched.
			if (checkJumps && jump.Trials.Any(trial => !CheckTrialFixed(trial, gaps, fixedFirstTime, fixedLastTime, period))) {
				return FixResult.NotFixed;
			}

			FixPoints(points, gaps);
			return FixResult.Fixed;
		}

	}
}
