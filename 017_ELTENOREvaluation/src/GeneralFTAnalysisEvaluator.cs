using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Evaluates general force-time trials (JumpTypeGFTA): the trial is not a jump and needs no
    /// body weight, so only the GEN_* force and time results of the whole trial are reported.
    /// </summary>
    internal class GeneralFTAnalysisEvaluator : EvaluatorBase
    {
        internal GeneralFTAnalysisEvaluator(double samplingFrequency, double bodyWeight)
            : base(samplingFrequency, bodyWeight)
        { }

        /// <summary>
        /// Without a body weight there is nothing to integrate into performance graphs.
        /// </summary>
        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
        }

        /// <summary>
        /// Reports the trial duration, the minimum, peak and average force with their times from
        /// the trial start, the absolute impulse and the time in contact with the plate. The
        /// impulse is integrated from the first trial sample, which is reported as the start of
        /// integration.
        /// </summary>
        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            ISampleList<DataPoint> points = input.TrialPoints;
            int lastIdx = points.Count - 1;

            results.AddTimeResult(Result.START_OF_INTEGRATION, points[0].Time);
            results.AddCombinedResult(Result.GEN_TRIAL_DURATION, points[lastIdx].Time - points[0].Time, points[lastIdx].Time);

            int minIdx = points.MinPointIndex(0, lastIdx, ResultLimb.Both);
            int minIdxLeft = points.MinPointIndex(0, lastIdx, ResultLimb.Left);
            int minIdxRight = points.MinPointIndex(0, lastIdx, ResultLimb.Right);
            _AddResultSet(Result.GEN_MIN_FORCE, minIdx, minIdxLeft, minIdxRight, points, results);
            _AddResultDeltaTimeSet(Result.GEN_TIME_TO_MIN_FORCE, 0, 0, 0, minIdx, minIdxLeft, minIdxRight, points, results);

            int peakIdx = points.MaxPointIndex(0, lastIdx, ResultLimb.Both);
            int peakIdxLeft = points.MaxPointIndex(0, lastIdx, ResultLimb.Left);
            int peakIdxRight = points.MaxPointIndex(0, lastIdx, ResultLimb.Right);
            _AddResultSet(Result.GEN_PEAK_FORCE, peakIdx, peakIdxLeft, peakIdxRight, points, results);
            _AddResultDeltaTimeSet(Result.GEN_TIME_TO_PEAK_FORCE, 0, 0, 0, peakIdx, peakIdxLeft, peakIdxRight, points, results);

            _AddResultSet(Result.GEN_AVERAGE_FORCE, points.Average(0, lastIdx), results);
            _AddResultSet(Result.GEN_ABSOLUTE_IMPULSE, points.AbsoluteImpulse(0, lastIdx), results);

            // Contact time counts the sample periods whose force is above the zero threshold, so
            // a flight in the middle of the trial is left out.
            int contact = 0, contactLeft = 0, contactRight = 0;
            for (int i = 0; i < lastIdx; i++)
            {
                if (points[i].Z > ZERO_THRESHOLD) contact++;
                if (points[i].ZLeft > ZERO_THRESHOLD) contactLeft++;
                if (points[i].ZRight > ZERO_THRESHOLD) contactRight++;
            }
            double endTime = points[lastIdx].Time;
            _AddResultSet(Result.GEN_CONTACT_TIME, contact * SamplingPeriod, endTime, contactLeft * SamplingPeriod, endTime, contactRight * SamplingPeriod, endTime, results);
        }
    }
}
