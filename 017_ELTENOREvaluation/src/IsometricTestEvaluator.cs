/*
 * Computes isometric-trial force metrics from a sampled force trace that has total (Z), left and
 * right channels. EvaluateTrial first finds the peak-force indices, then asks FindStartOfMovement
 * for a start index. That start comes from a low-pass filtered trace: the steepest force rise
 * before the peak is found, then the search runs backwards along a yank curve until it drops below
 * a target. Every later metric is read at a fixed millisecond window after that start. If no start
 * is found, the evaluation stops with an error message and adds no metrics. Both search and report
 * depend on the EvaluatorOptions instance made in the constructor.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.Evaluation.Properties;
using System.Linq;
using MathNet.Filtering;

namespace ELTENOR.Evaluation
{
	internal class IsometricTestEvaluator : EvaluatorBase
	{
		/// <summary>
		/// Relative metrics are gated on this value: body-weight net forces and net impulses are
		/// added only when BodyMass is at least 30, and are skipped entirely below it.
		/// </summary>
		private const Double MIN_BODYMASS_FOR_RELATIVE_METRICS = 30d;

		private IsometricTestEvaluatorOptions EvaluatorOptions { get; set; }

		public override List<String> EvaluatorReport {
			get {
				// A null report means the options were left at their defaults, so callers get a
				// report only after options have been changed.
				if(EvaluatorOptions.IsDefault ) return null;
				return EvaluatorOptions.Report;
			}
		}

		internal IsometricTestEvaluator(Double samplingFrequency, Double bodyWeight)
			: base(samplingFrequency, bodyWeight) {
			EvaluatorOptions = new IsometricTestEvaluatorOptions();
		}

		/// <summary>
		/// Creates additional characteristic points for this evaluator.
		/// </summary>
		protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input) {
			Trial trial = input.Trial;
			ISampleList<DataPoint> samples = input.TrialPoints;

			// Each characteristic point is paired with the result of the same name, so
			// EvaluateTrial must have stored these points for them to be drawn.
			this.AddCharPoint(samples, trial, CharacteristicPoint.START_OF_MOVEMENT, Result.START_OF_MOVEMENT);

			this.AddCharPoint(samples, trial, CharacteristicPoint.PEAK_VERTICAL_FORCE, Result.PEAK_VERTICAL_FORCE);
		}

		protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results) {
			Trial trial = input.Trial;
			ISampleList<DataPoint> trialPoints = input.TrialPoints;

			Boolean isBothLimbs = trial.IsBothLimbs;
			// A both-limb trial enables both sides; a single-limb trial enables only its own side.
			// The index of a disabled side stays 0.
			Boolean processLeft = isBothLimbs || trial.IsLeftLimb;
			Boolean processRight = isBothLimbs || trial.IsRightLimb;

			// Find the peak (maximum) force on either total, left, or right values.
			Int32 maxIndex = 0;
			Int32 maxIndexLeft = 0;
			Int32 maxIndexRight = 0;

			// This algorithm only detects the first max in a sequence.
			for(Int32 i = 0; i < trialPoints.Count; i++) {
				DataPoint dp = trialPoints[i];
				// The strict comparison keeps the earliest of equal maxima. For Z values 5, 8, 8
				// the peak index stays 1.
				if(dp.Z > trialPoints[maxIndex].Z) maxIndex = i;
				if(processLeft && dp.ZLeft > trialPoints[maxIndexLeft].ZLeft) maxIndexLeft = i;
				if(processRight && dp.ZRight > trialPoints[maxIndexRight].ZRight) maxIndexRight = i;
			}

			// The start is found from the combined peak only, and both limb starts copy it. So
			// every left and right window below is measured from the same index.
			Int32 startOfMovement = this.FindStartOfMovement(input, results, maxIndex);
			Int32 startOfMovementLeft = startOfMovement;
			Int32 startOfMovementRight = startOfMovement;

			// A negative start means the search failed. The evaluation returns before any result
			// or characteristic point is added, with the message placed at the first sample's
			// time.
			if(startOfMovement < 0) {
				results.AddMessage(trial, trialPoints[0].Time, Resources.ERROR_ISOT_NO_START_COMBINED);
				return;
			}

			// Sample counts for each millisecond window come from the base class. Later code reads
			// startOfMovement plus a window, so these counts decide how far past the start each
			// metric is read.
			Int32 window30ms = this.PointsInPeriodMS(30);
			Int32 window50ms = this.PointsInPeriodMS(50);
			Int32 window75ms = this.PointsInPeriodMS(75);
			Int32 window100ms = this.PointsInPeriodMS(100);
			Int32 window150ms = this.PointsInPeriodMS(150);
			Int32 window200ms = this.PointsInPeriodMS(200);
			Int32 windowStiffness = this.PointsInPeriodMS(250);

			results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.START_OF_MOVEMENT, trialPoints[startOfMovement]));

			this._AddResultTimeSet(
				Result.START_OF_MOVEMENT,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				trialPoints,
				results);

			// The force at the start of movement acts as the baseline; every NET_ result subtracts
			// it per channel.
			DataPoint highPointAtMovement = trialPoints[startOfMovement];
			this._AddResultSet(Result.BASELINE_FORCE, highPointAtMovement, results);

			results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.PEAK_VERTICAL_FORCE, trialPoints[maxIndex]));
			this._AddResultSet(Result.PEAK_VERTICAL_FORCE, maxIndex, maxIndexLeft, maxIndexRight, trialPoints, results);

			this._AddResultDeltaTimeSet(
				Result.START_TO_PEAK_FORCE,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				maxIndex,
				maxIndexLeft,
				maxIndexRight,
				trialPoints,
				results);

			// These peak ratios are added regardless of body mass, unlike the guarded block at the
			// end of the method.
			results.AddResult(EvaluationResult.CombinedResult(
				Result.ISO_BM_REL_FORCE_PEAK,
				trialPoints[maxIndex].Z/BodyMass,
				trialPoints[maxIndex].Time), true);

			results.AddResult(EvaluationResult.CombinedResult(
				Result.ISO_BW_REL_FORCE_PEAK,
				trialPoints[maxIndex].Z/BodyForce,
				trialPoints[maxIndex].Time), true);

			// Each limb's net peak uses its own peak index and its own baseline channel, so the
			// three values can carry different times.
			this._AddResultSet(
				Result.NET_PEAK_VERTICAL_FORCE,
				trialPoints[maxIndex].Z - highPointAtMovement.Z,
				trialPoints[maxIndex].Time,
				trialPoints[maxIndexLeft].ZLeft - highPointAtMovement.ZLeft,
				trialPoints[maxIndexLeft].Time,
				trialPoints[maxIndexRight].ZRight - highPointAtMovement.ZRight,
				trialPoints[maxIndexRight].Time,
				results);

			// The threshold sits 80% of the way from baseline to peak. For a baseline of 800 and a
			// peak of 2000 it is 0.8*2000 + 0.2*800 = 1760. The forward search starts at index 0,
			// not at the start of movement.
			Double thresholdForceMax = 0.8*trialPoints[maxIndex].Z + 0.2*highPointAtMovement.Z;
			Int32 startIndexMax = trialPoints.ForwardToAboveThreshold(thresholdForceMax, 0, -1);

			Double thresholdForceMaxLeft = 0.8*trialPoints[maxIndexLeft].ZLeft + 0.2*highPointAtMovement.ZLeft;
			Int32 startIndexMaxLeft = trialPoints.ForwardToAboveThreshold(thresholdForceMaxLeft, 0, -1, ResultLimb.Left);

			Double thresholdForceMaxRight = 0.8*trialPoints[maxIndexRight].ZRight + 0.2*highPointAtMovement.ZRight;
			Int32 startIndexMaxRight = trialPoints.ForwardToAboveThreshold(thresholdForceMaxRight, 0, -1, ResultLimb.Right);

			this._AddResultDeltaTimeSet(
				Result.START_TO_80PC_PEAK_FORCE,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				startIndexMax,
				startIndexMaxLeft,
				startIndexMaxRight,
				trialPoints,
				results);

			// For each of 50, 100, 150 and 200 ms, four results are added: the window's force
			// delta, its RFD, force over body mass, and net force over baseline.
			this._AddResultDeltaSet(
				Result.FORCE_AT_50MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window50ms,
				trialPoints,
				results);

			this._AddResultRFDSet(
				Result.RFD_AT_50MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window50ms,
				trialPoints,
				results);

			results.AddResult(EvaluationResult.CombinedResult(
				Result.ISO_BM_REL_FORCE_50,
				trialPoints[startOfMovement + window50ms].Z/BodyMass,
				trialPoints[startOfMovement + window50ms].Time), true);

			// Subtracting whole DataPoints yields total, left and right differences in one value
			// per limb entry.
			this._AddResultSet(Result.NET_FORCE_AT_50MS,
				trialPoints[startOfMovement + window50ms] - highPointAtMovement,
				trialPoints[startOfMovementLeft + window50ms] - highPointAtMovement,
				trialPoints[startOfMovementRight + window50ms] - highPointAtMovement,
				results);

			this._AddResultDeltaSet(
				Result.FORCE_AT_100MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window100ms,
				trialPoints,
				results);

			this._AddResultRFDSet(
				Result.RFD_AT_100MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window100ms,
				trialPoints,
				results);

			results.AddResult(EvaluationResult.CombinedResult(
				Result.ISO_BM_REL_FORCE_100,
				trialPoints[startOfMovement + window100ms].Z/BodyMass,
				trialPoints[startOfMovement + window100ms].Time), true);

			this._AddResultSet(Result.NET_FORCE_AT_100MS,
				trialPoints[startOfMovement + window100ms] - highPointAtMovement,
				trialPoints[startOfMovementLeft + window100ms] - highPointAtMovement,
				trialPoints[startOfMovementRight + window100ms] - highPointAtMovement,
				results);

			this._AddResultDeltaSet(
				Result.FORCE_AT_150MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window150ms,
				trialPoints,
				results);

			this._AddResultRFDSet(
				Result.RFD_AT_150MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window150ms,
				trialPoints,
				results);

			results.AddResult(EvaluationResult.CombinedResult(
				Result.ISO_BM_REL_FORCE_150,
				trialPoints[startOfMovement + window150ms].Z/BodyMass,
				trialPoints[startOfMovement + window150ms].Time), true);

			this._AddResultSet(Result.NET_FORCE_AT_150MS,
				trialPoints[startOfMovement + window150ms] - highPointAtMovement,
				trialPoints[startOfMovementLeft + window150ms] - highPointAtMovement,
				trialPoints[startOfMovementRight + window150ms] - highPointAtMovement,
				results);

			this._AddResultDeltaSet(
				Result.FORCE_AT_200MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window200ms,
				trialPoints,
				results);

			this._AddResultRFDSet(
				Result.RFD_AT_200MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window200ms,
				trialPoints,
				results);

			results.AddResult(EvaluationResult.CombinedResult(
				Result.ISO_BM_REL_FORCE_200,
				trialPoints[startOfMovement + window200ms].Z/BodyMass,
				trialPoints[startOfMovement + window200ms].Time), true);

			this._AddResultSet(Result.NET_FORCE_AT_200MS,
				trialPoints[startOfMovement + window200ms] - highPointAtMovement,
				trialPoints[startOfMovementLeft + window200ms] - highPointAtMovement,
				trialPoints[startOfMovementRight + window200ms] - highPointAtMovement,
				results);

			// These three RFDs (30, 75 and 250 ms) have no matching force-at-time results.
			this._AddResultRFDSet(
				Result.RFD_AT_30MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window30ms,
				trialPoints,
				results);

			this._AddResultRFDSet(
				Result.RFD_AT_75MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				window75ms,
				trialPoints,
				results);

			this._AddResultRFDSet(
				Result.RFD_AT_250MS,
				startOfMovement,
				startOfMovementLeft,
				startOfMovementRight,
				windowStiffness,
				trialPoints,
				results);

			// Interval RFDs shift the start by one window and then span another. Here start+50 ms
			// over 50 ms gives 50–100 ms; the 100_200 entry below spans 100 ms from start+100 ms.
			this._AddResultRFDSet(
				Result.RFD_50_100MS,
				startOfMovement + window50ms,
				startOfMovementLeft + window50ms,
				startOfMovementRight + window50ms,
				window50ms,
				trialPoints,
				results);

			this._AddResultRFDSet(
				Result.RFD_100_150MS,
				startOfMovement + window100ms,
				startOfMovementLeft + window100ms,
				startOfMovementRight + window100ms,
				window50ms,
				trialPoints,
				results);

			this._AddResultRFDSet(
				Result.RFD_100_200MS,
				startOfMovement + window100ms,
				startOfMovementLeft + window100ms,
				startOfMovementRight + window100ms,
				window100ms,
				trialPoints,
				results);

			this._AddResultRFDSet(
				Result.RFD_150_200MS,
				startOfMovement + window150ms,
				startOfMovementLeft + window150ms,
				startOfMovementRight + window150ms,
				window50ms,
				trialPoints,
				results);

			// Each absolute impulse covers the samples from the start of movement to the end of
			// its window.
			this._AddResultSet(Result.ISO_ABS_IMPULSE_50,
				trialPoints.AbsoluteImpulse(startOfMovement, startOfMovement + window50ms),
				results);

			this._AddResultSet(Result.ISO_ABS_IMPULSE_75,
				trialPoints.AbsoluteImpulse(startOfMovement, startOfMovement + window75ms),
				results);

			this._AddResultSet(Result.ISO_ABS_IMPULSE_100,
				trialPoints.AbsoluteImpulse(startOfMovement, startOfMovement + window100ms),
				results);

			this._AddResultSet(Result.ISO_ABS_IMPULSE_150,
				trialPoints.AbsoluteImpulse(startOfMovement, startOfMovement + window150ms),
				results);

			this._AddResultSet(Result.ISO_ABS_IMPULSE_200,
				trialPoints.AbsoluteImpulse(startOfMovement, startOfMovement + window200ms),
				results);

			// Net values here subtract body weight (BodyForce), not the baseline. A mass under 30
			// adds none of them.
			if(this.BodyMass >= MIN_BODYMASS_FOR_RELATIVE_METRICS) {
				results.AddCombinedResult(Result.BW_NET_FORCE_AT_50MS,
					trialPoints[startOfMovement + window50ms].Z - this.BodyForce,
					trialPoints[startOfMovement + window50ms].Time);

				results.AddCombinedResult(Result.BW_NET_FORCE_AT_100MS,
					trialPoints[startOfMovement + window100ms].Z - this.BodyForce,
					trialPoints[startOfMovement + window100ms].Time);

				results.AddCombinedResult(Result.BW_NET_FORCE_AT_150MS,
					trialPoints[startOfMovement + window150ms].Z - this.BodyForce,
					trialPoints[startOfMovement + window150ms].Time);

				results.AddCombinedResult(Result.BW_NET_FORCE_AT_200MS,
					trialPoints[startOfMovement + window200ms].Z - this.BodyForce,
					trialPoints[startOfMovement + window200ms].Time);

				results.AddCombinedResult(Result.BW_NET_FORCE_PEAK,
					trialPoints[maxIndex].Z - this.BodyForce,
					trialPoints[maxIndex].Time);

				// Net impulse is taken over the same spans as the absolute impulses, with
				// BodyForce passed as the offset.
				results.AddCombinedResult(Result.ISO_NET_IMPULSE_50,
					trialPoints.Impulse(this.BodyForce, startOfMovement, startOfMovement + window50ms));

				results.AddCombinedResult(Result.ISO_NET_IMPULSE_75,
					trialPoints.Impulse(this.BodyForce, startOfMovement, startOfMovement + window75ms));

				results.AddCombinedResult(Result.ISO_NET_IMPULSE_100,
					trialPoints.Impulse(this.BodyForce, startOfMovement, startOfMovement + window100ms));

				results.AddCombinedResult(Result.ISO_NET_IMPULSE_150,
					trialPoints.Impulse(this.BodyForce, startOfMovement, startOfMovement + window150ms));

				results.AddCombinedResult(Result.ISO_NET_IMPULSE_200,
					trialPoints.Impulse(this.BodyForce, startOfMovement, startOfMovement + window200ms));
			}
		}

		/// <summary>
		/// Finds the index of the start of movement, from the given max, in tha isometric test trial points.
		/// Returns a negative index if the start of movement cannot be found. Also adds an error messages to the results.
		/// </summary>
		/// <returns>The start of movement.</returns>
		/// <param name="input">Input values for the evaluation.</param>
		/// <param name="results">Container for the evaluation result.</param>
		/// <param name="peakForceIdx">Index of the peak force in the supplied trial.</param>
		private Int32 FindStartOfMovement(EvaluatorInput input, EvaluationResultContainer results, Int32 peakForceIdx) {
			// For comparison with existing studies
			if(EvaluatorServices.DebugLogEnabled) {
				// The older method runs only when debug logging is on. Its outcome is only
				// recorded as a warning or a characteristic point and never changes the returned
				// index.
				int soMIdxOld = this.FindStartOfMovementOld(input);
				if(soMIdxOld < 0) {
					results.AddMessage(EvaluationMessageType.Warning, input.Trial, input.TrialPoints[0].Time, "Unable to locate SoM using the original ISO method");
				} else {
					results.AddCharacteristicPoint(CharacteristicPoint.ISOSOM_OLD_SOM, input.TrialPoints[soMIdxOld]);
				}
			}
			// The returned index always comes from the newer method. A negative value makes
			// EvaluateTrial stop.
			return this.FindStartOfMovementNew(input, results, peakForceIdx);
		}

		/// <summary>
		/// Finds the index of the start of movement in the trial points supplied in the inputs.
		/// Returns a negative index if the start of movement cannot be found.
		/// </summary>
		/// <returns>The start of movement.</returns>
		/// <param name="input">Input values for the evaluation.</param>
		private Int32 FindStartOfMovementOld(EvaluatorInput input) {
			// This method finds the highest LeftAverage, searches back to where force falls to
			// halfway between body weight and that sample, then walks further back until the
			// right-left average gap shrinks below a tenth of its value there.
			ISampleList<DataPoint> samples = input.TrialPoints;

			// Find the peak of depth >= peak force
			Int32 iDepth = samples.MaxIndexOf(0, samples.Count - 1, d => d.LeftAverage);

			// Peak depth must be after BW established
			Double depthFlag = 0.5;
			// With BodyForce 700 and Z 1500 at the depth index, the threshold is (700 + 1500) *
			// 0.5 = 1100.
			Double depthFlagThreshold = (this.BodyForce + samples[iDepth].Z)*depthFlag;
			Int32 depthPointIdx = samples.BackToBelowThreshold(
				depthFlagThreshold,
				iDepth,
				0,
				ResultLimb.Both,
				false);

			if(depthPointIdx < 0) {
				// A failed back search passes its negative index straight to the caller.
				return depthPointIdx;
			}

			// If the gap at the depth point is 200, the walk stops at the first earlier sample
			// whose gap is under 20.
			Double deltaLeftRight = (samples[depthPointIdx].RightAverage
			  - samples[depthPointIdx].LeftAverage) * 0.1;

			// Find the start of the main movement		
			for(; depthPointIdx > 0; depthPointIdx--) {
				// If no earlier sample qualifies, the loop ends at index 0, so a found depth point
				// never yields a negative result.
				if(samples[depthPointIdx].RightAverage - samples[depthPointIdx].LeftAverage < deltaLeftRight) {
					break;
				}
			}

			return depthPointIdx;
		}

		/// <summary>
		/// Finds the index of the start of movement in the trial points supplied in the inputs.
		/// Returns a negative index if the start of movement cannot be found.
		/// </summary>
		/// <returns>The start of movement.</returns>
		/// <param name="input">Input values for the evaluation.</param>
		private Int32 FindStartOfMovementNew(EvaluatorInput input, EvaluationResultContainer results, Int32 peakForceIdx) {

			ISampleList<DataPoint> allPoints = input.TrialPoints;

			// Strong pulls (peak at or above HighModeMinPeakForce) use the high-mode filter cutoff
			// and yank target. Weaker pulls use the low-mode pair.
			bool highMode = allPoints[peakForceIdx].Z >= EvaluatorOptions.HighModeMinPeakForce;
			double fcCutOff = highMode ? EvaluatorOptions.FilterCutoffHighMode : EvaluatorOptions.FilterCutoffLowMode;
			double yank = highMode ? EvaluatorOptions.StartOfMovementTargetYankHighMode : EvaluatorOptions.StartOfMovementTargetYankLowMode;

			// Apply low pass filter
			ISampleList<DataPoint> filteredPoints = Smoother.LowPassFilter(
				allPoints,
				ResultLimb.Both,
				this.SamplingFrequency,
				fcCutOff);

			// Generate RFD
			var rfdPoints = GenerateRFDCurve(filteredPoints, this.SamplingFrequency, EvaluatorOptions.MovementMaxRFDWindowMS, 0);
			// The steepest window is searched only between index 0 and the peak, so it lies before
			// the peak. This RFD index is where the yank back-search begins.
			int movementMaxRFDIdx = rfdPoints.MaxPointIndex(0, peakForceIdx, ResultLimb.Both);
			if(movementMaxRFDIdx < 0) {
				results.AddMessage(EvaluationMessageType.Error, input.Trial, allPoints[0].Time, "Unable to locate point of maximum RFD 200 for locating start of movement");
				return -1;
			}

			// For comparison with existing studies
			if(EvaluatorServices.DebugLogEnabled) {
				results.AddCharacteristicPoint(CharacteristicPoint.ISOSOM_250RFD, filteredPoints[movementMaxRFDIdx]);
				// A second curve with a 250 ms window is built only for debug characteristic
				// points and does not affect the start index.
				int maxRfd250RFDIdx = GenerateRFDCurve(filteredPoints, this.SamplingFrequency, 250, 0).MaxPointIndex(0, peakForceIdx, ResultLimb.Both);
				if(maxRfd250RFDIdx >= 0) {
					results.AddCharacteristicPoint(CharacteristicPoint.ISOSOM_200RFD, filteredPoints[maxRfd250RFDIdx]);
				}
			}
			// Yanker from max RFD
			return this.SearchForYankBelow(filteredPoints, movementMaxRFDIdx, yank, 0);
		}

		/// <summary>
		/// This builds a forward-difference curve. Each point holds the left and right force change
		/// from sample i to sample i + window, without dividing by time.
		/// </summary>
		private SampleList<DataPoint> GenerateRFDCurve(ISampleList<DataPoint> points, double samplingFrequency, double slopeMS, double cutOff) {
			if(points == null) return null;

			// Filtering runs only for a cutoff above 0.1. Callers here pass 0 and supply
			// pre-filtered points.
			ISampleList<DataPoint> inPoints = cutOff > 0.1
				? Smoother.LowPassFilter(points, ResultLimb.Both, samplingFrequency, cutOff)
				: points;

			double sampleInterval = 1000d / samplingFrequency;
			// The window is truncated to whole samples. At 1000 Hz and 200 ms the interval is 1
			// ms, giving 200 samples.
			int rfdWindowIdx = (int)(slopeMS / sampleInterval);
			// With 1000 samples and a 200-sample window the limit is 799. Indices 800–999 have no
			// full window and get zero entries, which keeps the curve aligned with the input.
			int rfdMaxLimit = inPoints.Count - rfdWindowIdx - 1;

			var rfdPoints = new SampleList<DataPoint>();
			for(int i = 0; i < inPoints.Count; i++) {
				DataPoint curPoint = inPoints[i];
				if(i > rfdMaxLimit) {
					rfdPoints.Add(new DataPoint(curPoint.Time, 0, 0));
					continue;
				}
				DataPoint maxPoint = inPoints[i + rfdWindowIdx];
				rfdPoints.Add(new DataPoint(curPoint.Time, maxPoint.ZLeft - curPoint.ZLeft, maxPoint.ZRight - curPoint.ZRight));
			}
			return rfdPoints;
		}

		/// <summary>
		/// The search finds the sample where the unrectified yank curve falls to the target,
		/// starting from a given index. The result is an index into points, or negative when
		/// nothing is found.
		/// </summary>
		private Int32 SearchForYankBelow(ISampleList<DataPoint> points, Int32 startBackSearchIdx, double yankDropsBelow, double cutOff) {

			// Generate a low pass filtered "yanker" curve
			SampleList<DataPoint> yankPoints = Yanker.GenerateFilteredYankCurve(
				points,
				(int)this.SamplingFrequency,
				cutOff,
				rectified: false);

			// If the startBackSearchIdx is already at or below the target then search forward instead.
			// The regular back search was designed for a search point in the "yank" phase.
			if(yankPoints[startBackSearchIdx].Z <= yankDropsBelow) {
				// The forward search is limited to a window named by a base-class constant,
				// converted to samples.
				int searchRange = this.PointsInPeriodMS(SETUP_POINT_TYPES_LANDING_WINDOW);
				int searchEndIdx = startBackSearchIdx + searchRange;

				int searchTargetAbove = yankPoints.ForwardToAboveThreshold(yankDropsBelow, startBackSearchIdx, searchEndIdx);
				// The result is one sample before the first point above the target, so it is the
				// last point still at or below it. Math.Max keeps any failure, or a crossing at
				// index 0, at -1.
				return Math.Max(searchTargetAbove - 1, -1);
			}

			// Normal case: search back from the max-RFD index toward 0 for the point where the
			// yank drops below the target.
			int target = yankPoints.BackToBelowThreshold(
				yankDropsBelow,
				startBackSearchIdx,
				0,
				ResultLimb.Both,
				false);
			return target;
		}
	}
}
