/*
 * Evaluates a land-and-hold trial from vertical force samples, both the total and each included
 * limb. EvaluateTrial checks that the opening stretch is unloaded and finds the last unloaded
 * sample before contact. It then scans forward for peak force and for the first window whose
 * standard deviation drops below 15, and reports landing time, peak force and time to
 * stabilisation. Each failed step adds a message and stops the evaluation.
 * RegenerateTrialPerformanceGraphs maps the same three characteristic points to their results.
 */
namespace ELTENOR.Evaluation
{
    using System;
    using ELTENOR.Library;
    using ELTENOR.Model;
    using ELTENOR.Sample;

    internal class LandAndHoldEvaluator : EvaluatorBase
    {
        private const double ZERO_WINDOW = 0.5;

        internal LandAndHoldEvaluator(
            double samplingFrequency,
            double bodyWeight)
            :
            base(samplingFrequency, bodyWeight)
        { }

        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
            var trial = input.Trial;
            var list = input.TrialPoints;

            AddCharPoint(list, trial, CharacteristicPoint.DROP_LANDING, Result.DROP_LANDING, null);
            AddCharPoint(list, trial, CharacteristicPoint.PEAK_DROP_FORCE, Result.PEAK_DROP_FORCE, null);
            AddCharPoint(list, trial, CharacteristicPoint.STABILISED, Result.TIME_TO_STABILISATION, null);
        }

        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            var trial = input.Trial;
            var list = input.TrialPoints;

            var includeL = trial.IsBothLimbs || trial.IsLeftLimb;
            var includeR = trial.IsBothLimbs || trial.IsRightLimb;

            // The force must read near zero over the opening window, before landing; otherwise the
            // trial is rejected before any search starts.
            double averageFzMVC = list.Average(0, PointsInPeriod(0.5)).Z;
            if (!EqualsWithThresh(averageFzMVC, 0.0))
            {
                results.AddMessage(trial, list[0].Time, Properties.Resources.TRIAL_VALIDATION_DROP_JUMP_FZ_NOT_ZERO);
                return;
            }

            var indexIC = -1;
            // Excluded limbs start at list.Count, so they already count as found and don't keep
            // the loop running. The stabilisation indices below use the same scheme.
            var indexICL = includeL ? -1 : list.Count;
            var indexICR = includeR ? -1 : list.Count;

            //V point
            for (int i = 0; i < list.Count && (indexIC < 0 || indexICL < 0 || indexICR < 0); ++i)
            {
                // Contact is stored as the sample before the first non-zero reading, which is the
                // last unloaded one. Example: if samples 0 to 2 read as zero and sample 3 does
                // not, indexIC becomes 2. If sample 0 is already loaded, the index becomes -1 and
                // the checks below report no landing.
                if (indexIC < 0 && !EqualsWithThresh(list[i].Z, 0.0))
                    indexIC = i - 1;

                if (indexICL < 0 && !EqualsWithThresh(list[i].ZLeft, 0.0))
                    indexICL = i - 1;

                if (indexICR < 0 && !EqualsWithThresh(list[i].ZRight, 0.0))
                    indexICR = i - 1;
            }

            if (indexIC < 0)
            {
                results.AddMessage(trial, list[0].Time, Properties.Resources.ERROR_LAH_NO_LANDING_LIMB);
                return;
            }
            if (includeL && indexICL < 0)
            {
                results.AddMessage(trial, list[0].Time, Properties.Resources.ERROR_LAH_NO_LANDING_LEFT);
                return;
            }
            if (includeR && indexICR < 0)
            {
                results.AddMessage(trial, list[0].Time, Properties.Resources.ERROR_LAH_NO_LANDING_RIGHT);
                return;
            }

            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.DROP_LANDING, list[indexIC]));
            results.AddTimeResult(Result.DROP_LANDING, list[indexIC].Time);


            // E point (LAH Peak Force).
            var indexLH = indexIC;
            var indexLHL = indexICL;
            var indexLHR = indexICR;
            var numPointsInWindow = PointsInPeriod(0.5);
            var indexLim = -1;
            var indexLimL = includeL ? -1 : list.Count;
            var indexLimR = includeR ? -1 : list.Count;

            // The scan starts at the earliest contact among the channels. The stop bound keeps
            // each standard-deviation window inside the list. The loop ends once every channel has
            // stabilised, so peaks are only sought up to that point.
            for (int i = MathHelper.Min(indexIC, indexICL, indexICR), stop = list.Count - numPointsInWindow; i < stop && (indexLim < 0 || indexLimL < 0 || indexLimR < 0); ++i)
            {
                var point = list[i];

                if (point.Z > list[indexLH].Z)
                    indexLH = i;
                if (includeL && point.ZLeft > list[indexLHL].ZLeft)
                    indexLHL = i;
                if (includeR && point.ZRight > list[indexLHR].ZRight)
                    indexLHR = i;

                // A channel counts as stabilised at the first sample whose following window has a
                // standard deviation below 15.
                var stdDev = list.StandardDeviation(i, i + numPointsInWindow);

                if (indexLim < 0 && stdDev.Z < 15.0)
                    indexLim = i;
                if (indexLimL < 0 && stdDev.ZLeft < 15.0)
                    indexLimL = i;
                if (indexLimR < 0 && stdDev.ZRight < 15.0)
                    indexLimR = i;
            }

            // The peak is recorded before the stabilisation checks, so a trial that never settles
            // still reports peak force.
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.PEAK_DROP_FORCE, list[indexLH]));
            _AddResultSet(Result.PEAK_DROP_FORCE, indexLH, indexLHL, indexLHR, list, results);

            // G point (LAH Duration).
            if (indexLim < 0)
            {
                results.AddMessage(trial, list[indexIC].Time, Properties.Resources.ERROR_LAH_NO_STABLE_LIMB);
                return;
            }
            if (includeL && indexLimL < 0)
            {
                results.AddMessage(trial, list[indexIC].Time, Properties.Resources.ERROR_LAH_NO_STABLE_LEFT);
                return;
            }
            if (includeR && indexLimR < 0)
            {
                results.AddMessage(trial, list[indexIC].Time, Properties.Resources.ERROR_LAH_NO_STABLE_RIGHT);
                return;
            }

            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.STABILISED, list[indexLim]));
            // The contact and stabilisation indices are passed for the total and for each limb.
            _AddResultDeltaTimeSet(Result.TIME_TO_STABILISATION, indexIC, indexICL, indexICR, indexLim, indexLimL, indexLimR, list, results);
        }
    }
}
