using System;
using System.Collections.Generic;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Logic to detect balance jumps and trials in balance sample.
    /// </summary>
    public class BalanceEvaluator : EvaluatorBase
    {
        internal BalanceEvaluator(double samplingFrequency, double bodyWeight) : base(samplingFrequency, bodyWeight) { }

        /// <summary>
        /// Lead-in to initialize balance. Corresponds with DataPoint.Time.
        /// </summary>
        public const double PRETRIAL_LEADIN_DURATION = 3;
        /// <summary>
        /// Trial duration, i.e. single leg duration. Corresponds with DataPoint.Time 
        /// </summary>
        public const double MIN_TRIAL_DURATION = 3;  

        // Balance sample = only one jump
        public override DetectTrialResult DetectTrialsInRecording(ISampleList<DataPoint> points, JumpType jumpType, IEnumerable<ResultValue> jumpParams, int startIdx = 0,  DetectTrialOptions options = DetectTrialOptions.None)
        {
            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }
            // The sample must span at least lead-in plus one trial, which is 6 s in total.
            if (points.FirstTime() + PRETRIAL_LEADIN_DURATION + MIN_TRIAL_DURATION > points.LastTime())
            {
                // A sample too short for any trial gives null. A long enough sample with no
                // detected trial gives Empty instead.
                return null;
            }
            Jump jump = new Jump(Guid.NewGuid()) { JumpType = jumpType };
            double minLength = jumpParams?.FindValue(Result.EXERCISE_LENGTH)?.Value ?? 0;

            // The loop ends once no further trial fits, or if the index becomes negative.
            while (startIdx >= 0)
            {
                var trial = DetectNextTrial(points, minLength, startIdx, jump);
                if (trial == null)
                {
                    break;
                }
                jump.AddTrial(trial);
                // The next search starts at this trial's end, so the following trial begins a
                // lead-in after it. For example, a trial ending at 9 s gives a next start of 12 s.
                startIdx = points.IndexByTime(trial.EndTime);
            }
            if (jump.Trials.Count == 0)
            {
                return DetectTrialResult.Empty;
            }
            return new DetectTrialResult(jump, true);
        }


        // detect next trial from a sample
        /// <summary>
        /// Detects the next trial starting after the lead-in from the given index.
        /// </summary>
        /// <param name="points">Recorded sample.</param>
        /// <param name="minLength">Fixed trial duration; when not positive, the end is detected from the sample.</param>
        /// <param name="startIdx">Index to search from.</param>
        /// <param name="jump">Jump the trial belongs to.</param>
        /// <returns>The detected trial, or null when none is found.</returns>
        protected Trial DetectNextTrial(ISampleList<DataPoint> points, double minLength, int startIdx, Jump jump)
        {
            // A start index at 10 s puts the trial start at 13 s, so the sample must reach 16 s.
            double startTime = points[startIdx].Time + PRETRIAL_LEADIN_DURATION;
            double lastTime = points.LastTime();
            if (lastTime - startTime < MIN_TRIAL_DURATION)
            {
                return null;
            }
            // The limbs loaded at the trial start decide which channels the baseline and end
            // search use.
            var limbs = EvaluatorServices.LimbsAtPoint(points.AtTime(startTime));
            double endTime;
            if (minLength > 0)
            {
                // A fixed duration is only checked against the sample end, not against
                // MIN_TRIAL_DURATION.
                endTime = startTime + minLength;
                if (endTime > lastTime)
                {
                    return null;
                }
            }
            else
            {
                // The baseline is the mean load over the first 0.25 s of the trial.
                double baseLine = points.Average(startTime, startTime + .25, limbs);
                int endIdx = points.BackToWithinWindow(baseLine, 10, -1, coord: limbs);
                // An end closer than MIN_TRIAL_DURATION to the start rejects the trial.
                if (endIdx < 0 || points[endIdx].Time - startTime < MIN_TRIAL_DURATION)
                {
                    return null;
                }
                // yes, 0.25s from last time - to ensure end counter is still running and jump not finished
                endTime = points[endIdx].Time - .25; 
            }
            return new Trial(jump.GetEntityLink(), Guid.NewGuid()) { Limb = limbs, StartTime = startTime, EndTime = endTime };
        }
    }
}
