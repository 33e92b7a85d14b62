using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
	/// <summary>
	/// Evaluation functions for squats
	/// </summary>
	class SquatTestEvaluator : EvaluatorBase
	{
		private const int AVERAGE_WINDOW_MS = 200; // smoothing window in milliseconds
		private const double WEIGHT_THRESHOLD_UPPER = 1.05; // factor for calculating force considered to be concentric phase
		private const double WEIGHT_THRESHOLD_LOWER = 0.975; // as above for lower threshold for eccentric/concentric boundary
		private const double TIME_WINDOW_MIN_SECS = 0.25; // minimum time from start of a potential concentric phase the squat reps ends and new one starts
		private const double TIME_WINDOW_MAX_SECS = 4; // maximum time from start of a potential concentric phase the squat reps ends and new one starts
		private const double INTER_REP_MIN_SECS = 0.3; // minimum time between concentric phases
		private const int BOUNCE_WINDOW_MS = 1000; // no new eccentric phase will be detected if we are within this distance of the detected bounce
		private const double ONSET_THRESHOLD = 20; // force threshold for detecting eccentric phase
		private const double INTER_TRIAL_MIN_SECS = 5; // minimum time between two reps for them to be considered part of separate trials for a live trial
		private const double TRIAL_START_MARGIN = 0.5; // backtrack this far before the detected start of a trial
		private const double TRIAL_END_MARGIN = 0.5; // postpone this far after the end of the reps in a trial

		internal SquatTestEvaluator(double samplingFrequency, double bodyMass) : base(samplingFrequency, bodyMass)
		{
		}

		protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
		{
			// Uses BodyMass, while evaluation uses input.Jump.Weight. Both add the load parameter.
			RegenerateTrialPerformanceGraphsIternal(input, BodyMass + (input.Jump.Metadata.Param ?? 0));
		}

		protected void RegenerateTrialPerformanceGraphsIternal(EvaluatorInput input, double neutralMass)
		{
			var trial = input.Trial;
			var points = input.TrialPoints;
			var results = trial.ResultContainer;
			// reconstruct basic rep data based on stored result values and transient details
			var repCount = (int?)results.FindResult(Result.REPEAT_COUNT)?.ResultValue ?? 0;
			var onsets = trial.ResultContainer.FindRepeatResults(Result.REPEAT_START);
			var ends = trial.ResultContainer.FindRepeatResults(Result.REPEAT_END);
			var peaks = trial.ResultContainer.FindRepeatResults(Result.REPEAT_PEAK_FORCE);
			var weights = trial.ResultContainer.FindRepeatResults(Result.REPEAT_EFFECTIVE_SYSTEM_MASS);
			var trailingOnsets = trial.ResultContainer.FindRepeatResults(Result.REPEAT_END_OF_INTEGRATION);

			var reps = new List<SingleSquatRep>();
			for (int i = 0; i < repCount; i++)
			{
				reps.Add(new SingleSquatRep
				{
					OnsetIdx = points.IndexByTime(onsets[i].ResultTime),
					PeakIdx = points.IndexByTime(peaks[i].ResultTime),
					EndIdx = points.IndexByTime(ends[i].ResultTime),
					EffectiveWeight = i < trailingOnsets?.Count ? weights[i].ResultValue : neutralMass,
					EndOfIntegrationIdx = i < trailingOnsets?.Count ? points.IndexByTime(trailingOnsets[i].ResultTime) : points.IndexByTime(ends[i].ResultTime)
				});
			}
			// When no effective weights are stored, graphs are built over the whole recording
			// against neutralMass alone.
			_GeneratePerformanceGraphs(points, neutralMass, weights?.Count > 0 ? reps : null, trial.ResultContainer);

			// place in graph
			AddRepeatCharPoints(points, trial, CharacteristicPoint.REPEAT_START, Result.REPEAT_START);
			AddRepeatCharPoints(points, trial, CharacteristicPoint.END_OF_ECCENTRIC_PHASE, Result.REPEAT_END);
			AddRepeatCharPoints(points, trial, CharacteristicPoint.PEAK_ECCENTRIC_VELOCITY, Result.REPEAT_PEAK_ECCENTRIC_VELOCITY, 0);
			AddRepeatCharPoints(points, trial, CharacteristicPoint.PEAK_CONCENTRIC_VELOCITY, Result.REPEAT_BEGIN_CONCENTRIC_PHASE, 0);
			AddRepeatCharPoints(points, trial, CharacteristicPoint.PEAK_CONCENTRIC_VELOCITY, Result.REPEAT_END_ECCENTRIC_PHASE, 0);
		}

		/// <summary>
		/// Perform the evaluation on the given trial points
		/// </summary>
		/// <param name="input">limb-dependent data that has been marked as belonging to this trial</param>
		/// <param name="results">Evaluation object in which to place the results of the evaluation</param>
		protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
		{
			// The external load is added to the weight, since the athlete carries it on the plate.
			var neutralMass = input.Jump.Weight + (input.Jump.Metadata.Param ?? 0); // note that for squats we add the param not subtract
			EvaluateTrialInternal(input, neutralMass, results);
		}

		protected void EvaluateTrialInternal(EvaluatorInput input, double neutralMass, EvaluationResultContainer results)
		{
			var trial = input.Trial;
			var points = input.TrialPoints;
			var load = input.Jump.Metadata.Param ?? 0;

			// Stops without results if the body mass cannot be set up from the data before the
			// trial.
			if (!SetupTrialBodyMass(input, results, points[0].Time))
			{
				return;
			}

			var reps = FindTrialReps(points, neutralMass, load);
			if (reps.Count == 0)
			{
				results.AddMessage(EvaluationMessageType.Error, trial, trial.StartTime, $"Unable to identify any reps within the trial");
				return;
			}

			_GeneratePerformanceGraphs(points, neutralMass, reps, results);

			// A rep whose concentric phase cannot be found throws. The whole trial then reports
			// one error, and the combined trial results are left out.
			try
			{
				// we create our results set based on the previous results
				for (int i = 0; i < reps.Count; i++)
				{
					_EvaluateRep(i, reps[i], points, results);
				}
			}
			catch (Exception ex)
			{
				results.AddMessage(EvaluationMessageType.Error, trial, trial.StartTime, ex.Message);
				return;
			}

			var firstOnset = reps.FirstItem().OnsetIdx;
			var lastEnd = reps.LastItem().EndIdx;

			results.AddCombinedResult(Result.REPEAT_COUNT, reps.Count, points[firstOnset].Time);
			results.AddCombinedResult(Result.GEN_TRIAL_DURATION, points[lastEnd].Time - points[firstOnset].Time, points[lastEnd].Time);
		}

		private void _EvaluateRep(int repIdx, SingleSquatRep rep, ISampleList<DataPoint> points, EvaluationResultContainer results)
		{
			results.AddCombinedResult(Result.REPEAT_START, points[rep.OnsetIdx].Time, points[rep.OnsetIdx].Time, repIdx);
			results.AddCombinedResult(Result.REPEAT_END, points[rep.EndIdx].Time, points[rep.EndIdx].Time, repIdx);
			results.AddCombinedResult(Result.REPEAT_DURATION, points[rep.EndIdx].Time - points[rep.OnsetIdx].Time, points[rep.EndIdx].Time, repIdx);
			results.AddCombinedResult(Result.REPEAT_EFFECTIVE_SYSTEM_MASS, rep.EffectiveWeight, points[rep.OnsetIdx].Time, repIdx);
			results.AddCombinedResult(Result.REPEAT_END_OF_INTEGRATION, points[rep.EndOfIntegrationIdx].Time, points[rep.EndOfIntegrationIdx].Time, repIdx);

			var bothLimbsZMaxLeft = points.MaxPoint(rep.OnsetIdx, rep.EndIdx, ResultLimb.Left);
			var bothLimbsZMaxRight = points.MaxPoint(rep.OnsetIdx, rep.EndIdx, ResultLimb.Right);

			_AddResultSet(Result.REPEAT_PEAK_FORCE, points[rep.PeakIdx], bothLimbsZMaxLeft, bothLimbsZMaxRight, results, repIdx);

			// overhead analysis
			var powerGraph = results.PerformanceGraphs;

			// identify concentric and eccentric phases
			// concentric phase = when speed is positive AND force results in positive speed in next time step OR last step before dropping below zero speed (bounce start)
			var concStartIdx = powerGraph.VelocityGraph.ForwardToAboveThreshold(0.0, rep.OnsetIdx, rep.EndIdx, ResultLimb.Both) - 1; // add point before
			if (concStartIdx < 0)
			{
				throw new Exception("Unable to locate concentric phase in one or more reps, please ensure there is sufficient pre-trial steady period for weight estimation");
			}
			var concEndIdx = powerGraph.VelocityGraph.BackToBelowThreshold(0.0, rep.EndIdx, rep.OnsetIdx, ResultLimb.Both, true);
			if (concEndIdx < 0)
			{
				throw new Exception("Unable to locate concentric phase in one or more reps, please ensure there is sufficient pre-trial steady period for weight estimation");
			}
			// concStartIdx (the sample before the first upward velocity) ends the eccentric phase and
			// concEndIdx (the last downward one) begins the concentric phase; between them is the hold.
			results.AddCombinedResult(Result.REPEAT_END_ECCENTRIC_PHASE, powerGraph.DisplacementGraph[concStartIdx].Time, powerGraph.DisplacementGraph[concStartIdx].Time, repIdx);
			results.AddCombinedResult(Result.REPEAT_BEGIN_CONCENTRIC_PHASE, powerGraph.DisplacementGraph[concEndIdx].Time, powerGraph.DisplacementGraph[concEndIdx].Time, repIdx);
			var concPhaseTime = (concEndIdx - concStartIdx) * SamplingPeriod;
			results.AddCombinedResult(Result.REPEAT_HOLD_PHASE_DURATION, concPhaseTime, powerGraph.DisplacementGraph[concEndIdx].Time, repIdx);
			// This value is stored scaled by 100.
			results.AddCombinedResult(Result.REPEAT_MIN_DISPLACEMENT, powerGraph.DisplacementGraph.MinPoint(rep.OnsetIdx, rep.EndIdx, ResultLimb.Both) * 100, repIdx);

			var leftMax = points.MaxPoint(rep.OnsetIdx, concStartIdx, ResultLimb.Both);
			var rightMax = points.MaxPoint(rep.OnsetIdx, concStartIdx, ResultLimb.Left);
			var leftMaxRight = points.MaxPoint(rep.OnsetIdx, concStartIdx, ResultLimb.Right);
			_AddResultSet(Result.REPEAT_PEAK_ECCENTRIC_FORCE, leftMax, rightMax, leftMaxRight, results, repIdx);
			var leftMin = points.MaxPoint(concEndIdx, rep.EndIdx, ResultLimb.Both);
			var rightMin = points.MaxPoint(concEndIdx, rep.EndIdx, ResultLimb.Left);
			var rightMinRight = points.MaxPoint(concEndIdx, rep.EndIdx, ResultLimb.Right);
			_AddResultSet(Result.REPEAT_PEAK_CONCENTRIC_FORCE, leftMin, rightMin, rightMinRight, results, repIdx);

			var averageEccentric = points.Average(rep.OnsetIdx, concStartIdx);
			var averageConcentric = points.Average(concEndIdx, rep.EndIdx);
			_AddResultSet(Result.REPEAT_MEAN_ECCENTRIC_FORCE, averageEccentric, results, repIdx);
			_AddResultSet(Result.REPEAT_MEAN_CONCENTRIC_FORCE, averageConcentric, results, repIdx);

			var eccentricMinIdx = powerGraph.VelocityGraph.MinPointIndex(rep.OnsetIdx, concStartIdx, ResultLimb.Both);
			results.AddCombinedResult(Result.REPEAT_PEAK_ECCENTRIC_VELOCITY, powerGraph.VelocityGraph[eccentricMinIdx], repIdx);
			results.AddCombinedResult(Result.REPEAT_PEAK_CONCENTRIC_VELOCITY, powerGraph.VelocityGraph.MaxPoint(concEndIdx, rep.EndIdx, ResultLimb.Both), repIdx);
			results.AddCombinedResult(Result.REPEAT_MEAN_ECCENTRIC_VELOCITY, powerGraph.VelocityGraph.Average(rep.OnsetIdx, concStartIdx), repIdx);
			results.AddCombinedResult(Result.REPEAT_MEAN_CONCENTRIC_VELOCITY, powerGraph.VelocityGraph.Average(concEndIdx, rep.EndIdx), repIdx);

			var eccentricPowerMax = powerGraph.PowerGraph.MaxPoint(rep.OnsetIdx, concStartIdx, ResultLimb.Both);
			var concentricPowerMax = powerGraph.PowerGraph.MaxPoint(concEndIdx, rep.EndIdx, ResultLimb.Both);
			var eccentricPowerAverage = powerGraph.PowerGraph.Average(rep.OnsetIdx, concStartIdx);
			var concentricPowerAverage = powerGraph.PowerGraph.Average(concEndIdx, rep.EndIdx);
			results.AddCombinedResult(Result.REPEAT_PEAK_ECCENTRIC_POWER, eccentricPowerMax, repIdx);
			results.AddCombinedResult(Result.REPEAT_BM_REL_PEAK_ECCENTRIC_POWER, eccentricPowerMax / BodyMass, repIdx);
			results.AddCombinedResult(Result.REPEAT_PEAK_CONCENTRIC_POWER, concentricPowerMax, repIdx);
			results.AddCombinedResult(Result.REPEAT_BM_REL_PEAK_CONCENTRIC_POWER, concentricPowerMax / BodyMass, repIdx);
			results.AddCombinedResult(Result.REPEAT_MEAN_ECCENTRIC_POWER, eccentricPowerAverage, repIdx);
			results.AddCombinedResult(Result.REPEAT_BM_REL_MEAN_ECCENTRIC_POWER, eccentricPowerAverage / BodyMass, repIdx);
			results.AddCombinedResult(Result.REPEAT_MEAN_CONCENTRIC_POWER, concentricPowerAverage, repIdx);
			results.AddCombinedResult(Result.REPEAT_BM_REL_MEAN_CONCENTRIC_POWER, concentricPowerAverage / BodyMass, repIdx);
			var returnPoint = points.Impulse(BodyForce, eccentricMinIdx, concStartIdx);
			_AddResultSet(Result.REPEAT_ECCENTRIC_DECEL_IMPULSE, returnPoint, results, repIdx);

			var returnPoint2 = new RFD(points[eccentricMinIdx], points[concStartIdx]);
			_AddResultSet(Result.REPEAT_ECCENTRIC_DECEL_RFD, returnPoint2.Rfd, results, repIdx);
			results.AddCombinedResult(Result.REPEAT_BM_REL_ECCENTRIC_DECEL_RFD, returnPoint2.Rfd.Z / BodyMass, returnPoint2.Rfd.Time, repIdx);

			results.AddCharacteristicPoint(CharacteristicPoint.REPEAT_START, points[rep.OnsetIdx]);
			results.AddCharacteristicPoint(CharacteristicPoint.END_OF_ECCENTRIC_PHASE, points[rep.EndIdx]);
			results.AddCharacteristicPoint(CharacteristicPoint.PEAK_ECCENTRIC_VELOCITY, points[eccentricMinIdx].Time, 0);
			results.AddCharacteristicPoint(CharacteristicPoint.PEAK_CONCENTRIC_VELOCITY, points[concStartIdx].Time, 0);
			results.AddCharacteristicPoint(CharacteristicPoint.PEAK_CONCENTRIC_VELOCITY, points[concEndIdx].Time, 0);
		}

		public override DetectTrialResult DetectTrialsInRecording(ISampleList<DataPoint> points, JumpType jumpType, IEnumerable<ResultValue> jumpParams, int startIdx = 0, DetectTrialOptions options = DetectTrialOptions.None)
		{
			var load = jumpParams?.FindValue(Result.BAR_MASS)?.Value;
			// note that for squats we add the external load not subtract it
			var neutralMass = BodyMass + (load ?? 0);
			var jump = new Jump(Guid.NewGuid());
			var result = DetectTrialsInternal(jump, points, neutralMass, load, startIdx, options);
			if (result?.IsEmpty == false)
			{
				// The jump type follows the first trial's limb mode: both limbs or single limb.
				jump.JumpType = result.Jump.Trials[0].IsBothLimbs ? JumpTypeFactory.CreateJumpType<JumpTypeSQT>() : JumpTypeFactory.CreateJumpType<JumpTypeSLSQT>();
			}
			return result;
		}

		protected DetectTrialResult DetectTrialsInternal(Jump jump, ISampleList<DataPoint> points, double neutralMass, double? load, int startIdx, DetectTrialOptions options)
		{
			var reps = FindTrialReps(points, neutralMass, load, startIdx);
			if (reps.Count == 0)
			{
				return null;
			}

			var live = options.HasFlag(DetectTrialOptions.LiveData);
			var singleTrial = options.HasFlag(DetectTrialOptions.SingleTrial);

			if (live)
			{
				// We can't mark the last rep as complete until we are sure we have all of the data, so we will
				// need to cause it to get picked up at the next update
				var lastRepIdx = reps.Count - 1;
				// In live data the last rep is held back until TRIAL_END_MARGIN of data past its
				// end of integration has arrived. Its end may otherwise still change.
				var expectedEndTime = points[reps[lastRepIdx].EndOfIntegrationIdx].Time + TRIAL_END_MARGIN;
				if (expectedEndTime > points.LastTime())
				{
					// remove it from the results, and we'll pick it up in the next check
					reps.RemoveAt(lastRepIdx);
				}
			}

			// if a gap between reps is large, this means we've started a new trial
			int interTrialInterval = PointsInPeriod(INTER_TRIAL_MIN_SECS);

		    bool trialBreak = false;

		    double endTime = points.LastTime();
			var trialStartIdx = 0;
			for (int i = 0; i < reps.Count; i++)
			{
				// Limbs are read at the first rep of the current trial, so every rep in a trial is
				// compared against how that trial began.
				var limbs = EvaluatorServices.LimbsAtPoint(points[reps[trialStartIdx].OnsetIdx]);
				var isLastRep = i >= reps.Count - 1;
			    
				int trailingOnsetIdx = isLastRep ? reps[i].TrailingOnsetIdx : reps[i+1].OnsetIdx;
			    var limbsNext = isLastRep ? limbs : EvaluatorServices.LimbsAtPoint(points[trailingOnsetIdx]);
				// A new trial starts when the limbs in use change, or when the gap from a rep's
				// end to the next onset is more than INTER_TRIAL_MIN_SECS.
				trialBreak = limbs != limbsNext || (trailingOnsetIdx - reps[i].EndIdx) > interTrialInterval;

				if (isLastRep || trialBreak)
				{
					var trial = new Trial(jump.GetEntityLink(), Guid.NewGuid());
					trial.Limb = limbs;
					// backtrack a little so that a tiny readjustment of the load or the person preparing to start doesn't
					// flag a false end of trial
					trial.StartTime = points[reps[trialStartIdx].OnsetIdx].Time - TRIAL_START_MARGIN;
					// The end is capped at the recording's last time; the start may fall before
					// the first sample.
					trial.EndTime = Math.Min(points[reps[i].EndOfIntegrationIdx].Time + TRIAL_END_MARGIN, endTime);
				    jump.AddTrial(trial);
				    if (singleTrial)
				    {
				        break;
				    }

				    trialStartIdx = i + 1;
				}
			}


			if (jump.Trials.Count > 0)
			{
				// trialBreak tells whether the final trial ended on a break rather than at the end
				// of the rep list.
				return new DetectTrialResult(jump, trialBreak);
			}
			return DetectTrialResult.Empty;
		}

		protected struct Peak
		{
			public readonly TypeOfPoint TypeOfPoint;
			public readonly DataPoint Point;
			public readonly int PointIdx;  // index in the unaveraged point set

			public Peak(TypeOfPoint typeOfPoint, DataPoint point, int pointIdx)
			{
				TypeOfPoint = typeOfPoint;
				Point = point;
				PointIdx = pointIdx;
			}
		}

		protected class SingleSquatRep
		{
			public int OnsetIdx;
			public int PeakIdx;
			public int EndIdx;
			public int EndOfIntegrationIdx;
			/// <summary>
			/// -1 until set; it is only set for the last rep found.
			/// </summary>
			public int TrailingOnsetIdx = -1;
			public double EffectiveWeight;
		}

		protected virtual List<SingleSquatRep> FindTrialReps(ISampleList<DataPoint> trialPoints, double neutralMass, double? load, int startIdx = 0)
		{
			// reps are always detected off the smoothed graph: it's only to help detect their start/end that we use the smoothing windows
			// the actual values used for evaluation (e.g. peak force, peak force time etc) do not use smoothing
			var reps = new List<SingleSquatRep>();

			// minimum requirement
			if (trialPoints.Count < 50)
			{
				return reps;
			}

			// use in kilo to convert to Newton
			var weightNewton = MathHelper.Kilo2Newton(neutralMass);
			var loadThreshold = MathHelper.Kilo2Newton(neutralMass - (load ?? 0)) / 2;

			var avgWindowPts = PointsInPeriodMS(AVERAGE_WINDOW_MS);
			var halfAvgWindowPts = PointsInPeriodMS(AVERAGE_WINDOW_MS)/2;
			var bounceWindowPts = PointsInPeriodMS(BOUNCE_WINDOW_MS);
			var halfWindowTimeSecs = SamplingPeriod * halfAvgWindowPts;

			var averagedPoints = Smoother.AverageSmoothing(trialPoints, ResultLimb.Both, SamplingFrequency, AVERAGE_WINDOW_MS);

			// to locate peaks, we want the point to be the highest in (or equal to, if ends in a run) a window of both preceeding and following data at least equal to the maximum rep length
			// and for that feature to have varied by a specified amount from the bodyweight
			var peaks = new List<Peak>();
			var upperWeightThreshold = WEIGHT_THRESHOLD_UPPER * weightNewton;   // to be considered part of the concentric phase
			var peakWeightThreshold = ONSET_THRESHOLD + weightNewton;             // to be considered part of the eccentric phase
			var typeOfPoint = TypeOfPoint.NotDetected;
			// don't identify peaks in later trials which overlap
			for (var pointIdx = Math.Max(halfAvgWindowPts, startIdx); pointIdx < averagedPoints.Count - halfAvgWindowPts; pointIdx++)
			{
				var lastPoint2 = averagedPoints[pointIdx - halfAvgWindowPts];
				var point = averagedPoints[pointIdx];
				var nextPoint = averagedPoints[pointIdx + halfAvgWindowPts];

				// ignore peaks from weightlifting, this will be further defined below
				if (point.Z > loadThreshold)
				{
					// we are only interested in peaks above bodyweight or in the eccentric phase and not part of naturalistic movement when stepping back onto the board (when we include SLS, needs to be below bodyweight to not detect stepping back on)
					if (point.Z > upperWeightThreshold || point.Z < peakWeightThreshold)
					{
						var typeOfNewPoint = TypeOfPoint.NotDetected;
						// These are slopes over half a smoothing window on either side of the
						// point, in N/s. Both slopes must exceed 5 N/s in magnitude, with opposite
						// signs.
						var beforeGradient = (point.Z - lastPoint2.Z) / halfWindowTimeSecs;
						var afterGradient = (nextPoint.Z - point.Z) / halfWindowTimeSecs;
						const int graidentThreshold = 5;		// maths is in Newtons / second 
																// peak is when we have gradient before velocity with a magnitude of at least graidentThreshold and negative after velocity with a magnitude of at least graidentThreshold
						if (beforeGradient > graidentThreshold && afterGradient < -graidentThreshold)
						{
							typeOfNewPoint = TypeOfPoint.Maximum;
						}
						// trough is as above but reversed
						else if (beforeGradient < -graidentThreshold && afterGradient > graidentThreshold)
						{
							typeOfNewPoint = TypeOfPoint.Minimum;
						}
						// otherwise we are uninterested

						if (typeOfNewPoint != typeOfPoint)
						{
							// This is either the start of a new peak (in the eccentric phase) or trough (in the concentric phase)
							if (point.Z > upperWeightThreshold && typeOfNewPoint == TypeOfPoint.Maximum)
							{
								peaks.Add(new Peak(typeOfNewPoint, point, pointIdx));
							}
							else if (point.Z < peakWeightThreshold && typeOfNewPoint == TypeOfPoint.Minimum)  // trough
							{
								peaks.Add(new Peak(typeOfNewPoint, point, pointIdx));
							}
							typeOfPoint = typeOfNewPoint;
						}
					}
				}
			}
			// Now we have produced the peaks we use these to identify the existence and boundaries of reps

			SingleSquatRep currentRep = null;
			var onsetThreshold = weightNewton - ONSET_THRESHOLD;
			var lowerWeightThreshold = WEIGHT_THRESHOLD_LOWER * weightNewton;   // to distinguish eccentric phase from concentric in peaks
			var eccentricMinIdx = -1;
			var windowedBounceIndex = 0;
			for (var idx = 0; idx < peaks.Count; idx++)
			{
				// Eccentric phases are where we lower, concentric where we bounce back up - i.e. at the end of the eccentric, look for a sufficiently high
				// rise back towards standing weight to signify our concentric phase and when we close in on the full bodyweight, treat our current peak as
				// the maximum of the concentric phase
				if (peaks[idx].TypeOfPoint == TypeOfPoint.Minimum) // trough
				{
					eccentricMinIdx = idx;
					var eccentricMinPoint = peaks[idx].Point;
					var startTimeWindow = eccentricMinPoint.Time + TIME_WINDOW_MIN_SECS;
					var endTimeWindow = eccentricMinPoint.Time + TIME_WINDOW_MAX_SECS;
					// This is definitely the start of an eccentric phase, but we could have a 'deeper ' eccentric phase
					// so find the absolute minimum in this window
					var windowIdx = idx + 1;
					while (windowIdx < peaks.Count && peaks[windowIdx].Point.Time < startTimeWindow)
					{
						// we're still some way ahead, keep going
						if (peaks[windowIdx].Point.Z < eccentricMinPoint.Z)
						{
							eccentricMinIdx = windowIdx;
							eccentricMinPoint = peaks[eccentricMinIdx].Point;
						}

						windowIdx++;
					}
					while (windowIdx < peaks.Count && peaks[windowIdx].TypeOfPoint != TypeOfPoint.Maximum && peaks[windowIdx].Point.Time < endTimeWindow)
					{
						if (peaks[windowIdx].Point.Z < eccentricMinPoint.Z)
						{
							eccentricMinIdx = windowIdx;
							eccentricMinPoint = peaks[eccentricMinIdx].Point;
						}

						windowIdx++;
					}

					// A Max within the maximum window is needed for a rep; without one, the trough
					// is dropped and no rep is recorded for it.
					if (windowIdx < peaks.Count && peaks[windowIdx].Point.Time < endTimeWindow)
					{
						// move to the next window now
						startTimeWindow = peaks[windowIdx].Point.Time + TIME_WINDOW_MIN_SECS;
						endTimeWindow = peaks[windowIdx].Point.Time + TIME_WINDOW_MAX_SECS;
						var maxIdx = windowIdx;
						windowedBounceIndex = 0;
						while (windowIdx < peaks.Count && peaks[windowIdx].Point.Time < startTimeWindow)
						{
							if (peaks[windowIdx].Point.Z > peaks[maxIdx].Point.Z)
							{
								maxIdx = windowIdx;
							}

							windowIdx++;
						}

						// Stops at the first trough below WEIGHT_THRESHOLD_LOWER of bodyweight.
						// That trough is the provisional end of the rep, and maxIdx holds the
						// highest peak seen before it.
						while (windowedBounceIndex == 0 && windowIdx < peaks.Count && peaks[windowIdx].Point.Time < endTimeWindow)
						{
							// Track down the maximum, knowing that as soon as we fall back to the BW threshold, we have passed the maximum and are on our way down to the next eccentric phase
							if (peaks[windowIdx].Point.Z > peaks[maxIdx].Point.Z)
							{
								maxIdx = windowIdx;
							}
							// only look for next min in the window if we are past then tax threshold (i.e. provisionally concentric)
							if (peaks[windowIdx].TypeOfPoint == TypeOfPoint.Minimum && peaks[windowIdx].Point.Z < lowerWeightThreshold)
							{
								windowedBounceIndex = windowIdx;
							}

							windowIdx++;
						}

						if (windowedBounceIndex != 0)
						{
							// The bounce should lie well below bodyweight compared to how far the concentric peak rises above it
							var lowestPointBetweenBounceAndMax = weightNewton - (peaks[maxIdx].Point.Z - weightNewton) * 0.4;
							if (peaks[windowedBounceIndex].Point.Z > lowestPointBetweenBounceAndMax)
							{
								// This point is not sharp enough, move to the next trough that is & occurs before the next rep
								while (windowIdx < peaks.Count && peaks[windowIdx].Point.Time < endTimeWindow)
								{
									if (peaks[windowIdx].TypeOfPoint == TypeOfPoint.Minimum && peaks[windowIdx].Point.Z <= peaks[windowedBounceIndex].Point.Z)
									{
										// Look one bounce window ahead on the smoothed curve. If
										// the force is already back above the concentric threshold
										// there, this trough sits too close to the next concentric
										// onset, and the earlier, shallower bounce is kept.
										var windowedBounceIdx = peaks[windowIdx].PointIdx + bounceWindowPts;
										if (windowedBounceIdx < averagedPoints.Count && averagedPoints[windowedBounceIdx].Z >= upperWeightThreshold)
										{
											// this point is too close to onset of concentric phase
											break;
										}
										windowedBounceIndex = windowIdx;
										break;
									}

									windowIdx++;
								}
							}

							// Peak positions come from the smoothed curve. Each one is refined to
							// the raw minimum or maximum within ±avgWindowPts, clamped to the
							// array bounds.
							var onsetIdx = peaks[eccentricMinIdx].PointIdx;
							var minIdx = trialPoints.MinPointIndex(Math.Max(onsetIdx - avgWindowPts, 0), Math.Min(onsetIdx + avgWindowPts, trialPoints.Count - 1), ResultLimb.Both);
							var peakIdx = peaks[maxIdx].PointIdx;
							var maxIdx2 = trialPoints.MaxPointIndex(Math.Max(peakIdx - avgWindowPts, 0), Math.Min(peakIdx + avgWindowPts, trialPoints.Count - 1), ResultLimb.Both);
							var bounceNotippIdx = peaks[windowedBounceIndex].PointIdx;
							var bounceNotip = trialPoints.MinPointIndex(Math.Max(bounceNotippIdx - avgWindowPts, 0), Math.Min(bounceNotippIdx + avgWindowPts, trialPoints.Count - 1), ResultLimb.Both);
							var newRep = new SingleSquatRep() { OnsetIdx = minIdx, PeakIdx = maxIdx2, EndIdx = bounceNotip };

							// Now go back to make sure we truly capture the onset, which is through the point that we first dropped below BW threshold
							var lastRep = currentRep != null ? currentRep.EndIdx : 0;
							// Search back from the minimum, but not past the previous rep's end,
							// for where the force first fell below weight minus ONSET_THRESHOLD.
							// If that point is not found, the smoothed minimum stays as the onset.
							minIdx = trialPoints.BackToAboveThreshold(onsetThreshold, minIdx, lastRep + 1, ResultLimb.Both);

							if (minIdx >= 0)
							{
								newRep.OnsetIdx = minIdx;
							}

							reps.Add(newRep);
							currentRep = newRep;

							// move past our bounce
							var nextConsiderationTime = peaks[windowedBounceIndex].Point.Time + INTER_REP_MIN_SECS;

							for (; idx < peaks.Count && peaks[idx].Point.Time < nextConsiderationTime; idx++)
							{
								// keep going until end of our concentric phase
								// corresponding type points
							}
							// The for loop skips the peaks up to INTER_REP_MIN_SECS past the
							// bounce. The decrement cancels the outer loop's increment, so the
							// next pass starts at the first peak not skipped.
							idx--; // will be incremented again at the end of the loop, so jump to one point before the next eccentric peak
						}
					}
				}
			}

			// Second time through the list to check for the end of each rep (small lower bounce may happen after finishing concentric
			// phase, so need to consider each rep's bounce against the following rep's onset)
			for (int repIdx = 0; repIdx < reps.Count; repIdx++)
			{
				var rep = reps[repIdx];
				// The window for the end of integration reaches to the next rep's onset. For the
				// last rep it reaches INTER_TRIAL_MIN_SECS/10 (0.5 s) past its end, capped at the
				// last sample.
				var forwardWindow = repIdx < reps.Count - 1 ? reps[repIdx + 1].OnsetIdx : Math.Min(rep.EndIdx + PointsInPeriod(INTER_TRIAL_MIN_SECS/10), trialPoints.Count - 1);    // max time before the next squat repetition will appear
				var midPoint = (rep.EndIdx + forwardWindow) / 2;
				trialPoints.BackToWithinWindow(weightNewton, 20d, midPoint, rep.EndIdx, ResultLimb.Both);
				var endTargetOffsetIdx = trialPoints.ForwardToAboveThreshold(weightNewton, rep.EndIdx, forwardWindow, ResultLimb.Both);
				// If the force never climbs back to weight inside the window, integration ends at
				// the window midpoint.
				rep.EndOfIntegrationIdx = endTargetOffsetIdx > 0 ? endTargetOffsetIdx : midPoint;
				// To try to maintain accuracy, we will estimate the 'effective' weight from the drop in displacement
				rep.EffectiveWeight = EstimateBodyweightFromDisplacement(trialPoints, rep.OnsetIdx, endTargetOffsetIdx);
			}

			// where the rep below the threshold load occurs after the final rep of the trial this is marked as part of the following trial
			if (reps.Count > 0)
			{
				// Records where the trailing trough lies, for use in live trial splitting.
				// eccentricMinIdx holds the last trough examined; when that trough lies after the
				// final rep's end it is the start of a following rep, otherwise the last sample
				// index is used.
				reps.LastItem().TrailingOnsetIdx = peaks[eccentricMinIdx].PointIdx > reps.LastItem().EndIdx ? peaks[eccentricMinIdx].PointIdx : trialPoints.Count - 1;
			}

			return reps;
		}

		private void _GeneratePerformanceGraphs(IList<DataPoint> points, double neutralMass, List<SingleSquatRep> reps, EvaluationResultContainer results)
		{
			var powerGraph = results.PerformanceGraphs = new PerformanceGraphs();
			// The time step comes from the first two samples, so at least two points are required
			// and a uniform sampling step is assumed.
			var timeDiff = points[1].Time - points[0].Time;
			var previousForce = 0.0;
			var previousAcceleration = 0.0;
			var previousVelocity = 0.0;

			var inRep = reps?.Count > 0;
			var repIdx = 0;
			var repStartTime = inRep ? reps[repIdx].OnsetIdx : 0;
			var repEndTime = inRep ? reps[repIdx].EndOfIntegrationIdx : points.Count;
			var repWeight = inRep ? reps[repIdx].EffectiveWeight : neutralMass;
			var repWeightNewtons = MathHelper.Kilo2Newton(repWeight);
			var impulse = 0.0;
			var force = 0.0;
			var acceleration = 0.0;
			var velocity = 0.0;
			var displacement = 0.0;
			var power = 0.0;

			for (int i = 0; i < points.Count; i++)
			{
				previousForce = force;
				previousAcceleration = acceleration;
				previousVelocity = velocity;
				// Moving past one rep's end of integration resets impulse, velocity, displacement
				// and power. Each rep therefore integrates from rest against its own effective
				// weight. Once the reps run out, repStartTime and repEndTime are set to
				// points.Count so nothing more is integrated.
				if (i > repEndTime)
				{
					repIdx++;
					if (repIdx < reps.Count)
					{
						repStartTime = reps[repIdx].OnsetIdx;
						repEndTime = reps[repIdx].EndOfIntegrationIdx;
						repWeight = reps[repIdx].EffectiveWeight;
						repWeightNewtons = MathHelper.Kilo2Newton(repWeight);
						impulse = 0.0;
						velocity = 0.0;
						displacement = 0.0;
						power = 0.0;
					}
					else
					{
						// assume we are back to neutralMass and force recalibrated at the start of any rep end even if end is not detected in an individual live data trial
						repStartTime = repEndTime = points.Count;
						impulse = 0.0;
						velocity = 0.0;
						displacement = 0.0;
						power = 0.0;
					}
				}

				// Force and acceleration are only non-zero from a rep's onset through its end of
				// integration. Outside that span every curve stays flat, so drift between reps
				// does not add up.
				var integrating = i >= repStartTime && i <= repEndTime;
				// Force is the net force above the rep's effective weight in Newtons. Dividing it
				// by that mass in kg gives acceleration in m/s².
				force = integrating ? points[i].Z - repWeightNewtons : 0;
				acceleration = integrating ? force / repWeight : 0;

				powerGraph.AccelerationGraph.Add(new DataPoint(points[i].Time, 0, 0, acceleration));
				// Trapezoidal integration needs a previous sample, so the onset sample itself adds
				// nothing. For example, with a 1 ms step, forces of 100 N and 120 N add 0.001 *
				// 220 / 2 = 0.11 N·s of impulse.
				if (i > repStartTime)
				{
					impulse += timeDiff * (force + previousForce) / 2;
					velocity += timeDiff * (acceleration + previousAcceleration) / 2;
					displacement += timeDiff * (velocity + previousVelocity) / 2;
					power = Math.Abs(points[i].Z * velocity);
				}
				
				powerGraph.ImpulseGraph.Add(new DataPoint(points[i].Time, 0, 0, impulse));
				powerGraph.VelocityGraph.Add(new DataPoint(points[i].Time, 0, 0, velocity));
				powerGraph.DisplacementGraph.Add(new DataPoint(points[i].Time, 0, 0, displacement));
				powerGraph.PowerGraph.Add(new DataPoint(points[i].Time, 0, 0, power));
			}
		}
	}
}
