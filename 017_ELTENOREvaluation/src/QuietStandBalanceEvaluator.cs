/*
 * Computes the single-valued balance results of a quiet stance trial from its centre-of-pressure
 * samples. EvaluateTrial first rejects input that has no CoP points. It then reads excursion and
 * range values only from the last CoP point, scales them, and stores combined, left, right and
 * asymmetry entries for each result, all stamped with the trial end time. Velocities divide by the
 * trial duration, ellipse areas are computed over the whole CoP list, and a mean-force result set
 * is added last.
 */
using System;

using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.Library;


namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Balance evaluator for the quiet stance test type
    /// </summary>
    internal class QuietStandBalanceEvaluator : BalanceEvaluator
    {
        /// <summary>
        /// Both values are handed unchanged to the base evaluator; this class keeps no state of its
        /// own.
        /// </summary>
        internal QuietStandBalanceEvaluator(double samplingFrequency, double bodyWeight)
            : base(samplingFrequency, bodyWeight) { }

        /// <summary>
        /// Left empty, so a quiet stance evaluation produces only the numeric results of
        /// EvaluateTrial.
        /// </summary>
        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
            // no trial performance graphs for this test type
        }

        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            // This check must come before LastItem is called, since every result below depends on
            // at least one CoP point.
            if(!input.HasTrialCOPPoints)
            {
                throw new ArgumentException("No CoP data present", nameof(input));
            }

            // evaluate the given datapoints using the algorithms

            // single valued evaluation results
            Trial trial = input.Trial;
            ISampleList<COPPoint> copPoints = input.TrialCOPPoints;

            // Excursion lengths and ranges are read only from this final point, so earlier points
            // in the list are used only by the ellipse calculation.
            COPPoint lastCOPPoint = copPoints.LastItem();
            // This duration is the divisor of every velocity result; a zero duration makes those
            // doubles infinite or NaN instead of throwing.
            double testTime = trial.EndTime - trial.StartTime;

            // 0 excursion length
            results.AddCombinedResult(Result.BAL_COP_TOTAL_EXCURSION, lastCOPPoint.MeanExcursionLength / SETUP_POINT_TYPES_FAST_SLOPE, trial.EndTime);
            // Left and right use each foot's own excursion, while the combined value uses the
            // point's mean excursion.
            results.AddLeftResult(Result.BAL_COP_TOTAL_EXCURSION, lastCOPPoint.COPLeft.ExcursionLength / SETUP_POINT_TYPES_FAST_SLOPE, trial.EndTime);
            results.AddRightResult(Result.BAL_COP_TOTAL_EXCURSION, lastCOPPoint.COPRight.ExcursionLength / SETUP_POINT_TYPES_FAST_SLOPE, trial.EndTime);
            results.AddAsymmetryResult(Result.BAL_COP_TOTAL_EXCURSION, MathHelper.Asymmetry(lastCOPPoint.COPLeft.ExcursionLength, lastCOPPoint.COPRight.ExcursionLength), trial.EndTime);
            
            // 1 excursion length per second
            results.AddCombinedResult(Result.BAL_COP_MEAN_VELOCITY, lastCOPPoint.MeanExcursionLength / SETUP_POINT_TYPES_FAST_SLOPE / testTime, trial.EndTime);
            results.AddLeftResult(Result.BAL_COP_MEAN_VELOCITY, lastCOPPoint.COPLeft.ExcursionLength / SETUP_POINT_TYPES_FAST_SLOPE / testTime, trial.EndTime);
            results.AddRightResult(Result.BAL_COP_MEAN_VELOCITY, lastCOPPoint.COPRight.ExcursionLength / SETUP_POINT_TYPES_FAST_SLOPE / testTime, trial.EndTime);
            // Asymmetry gets the same raw excursion lengths as the total-excursion asymmetry, with
            // no division by time, so it gets the same inputs for both results.
            results.AddAsymmetryResult(Result.BAL_COP_MEAN_VELOCITY, MathHelper.Asymmetry(lastCOPPoint.COPLeft.ExcursionLength, lastCOPPoint.COPRight.ExcursionLength), trial.EndTime);

            // 2 LengKsegX/s
            results.AddCombinedResult(Result.BAL_COP_MEAN_VELOCITY_MEDLAT, lastCOPPoint.MeanExcursionX / SETUP_POINT_TYPES_FAST_SLOPE / testTime, trial.EndTime);
            // The medio-lateral and antero-posterior velocities follow the same pattern, using the
            // X or Y share of the excursion.
            results.AddLeftResult(Result.BAL_COP_MEAN_VELOCITY_MEDLAT, lastCOPPoint.COPLeft.ExcursionX / SETUP_POINT_TYPES_FAST_SLOPE / testTime, trial.EndTime);
            results.AddRightResult(Result.BAL_COP_MEAN_VELOCITY_MEDLAT, lastCOPPoint.COPRight.ExcursionX / SETUP_POINT_TYPES_FAST_SLOPE / testTime, trial.EndTime);
            results.AddAsymmetryResult(Result.BAL_COP_MEAN_VELOCITY_MEDLAT, MathHelper.Asymmetry(lastCOPPoint.COPLeft.ExcursionX, lastCOPPoint.COPRight.ExcursionX), trial.EndTime);

            // 3 LengKsegY/s
            results.AddCombinedResult(Result.BAL_COP_MEAN_VELOCITY_ANTPOST, lastCOPPoint.MeanExcursionY / SETUP_POINT_TYPES_FAST_SLOPE / testTime, trial.EndTime);
            results.AddLeftResult(Result.BAL_COP_MEAN_VELOCITY_ANTPOST, lastCOPPoint.COPLeft.ExcursionY / SETUP_POINT_TYPES_FAST_SLOPE / testTime, trial.EndTime);
            results.AddRightResult(Result.BAL_COP_MEAN_VELOCITY_ANTPOST, lastCOPPoint.COPRight.ExcursionY / SETUP_POINT_TYPES_FAST_SLOPE / testTime, trial.EndTime);
            results.AddAsymmetryResult(Result.BAL_COP_MEAN_VELOCITY_ANTPOST, MathHelper.Asymmetry(lastCOPPoint.COPLeft.ExcursionY, lastCOPPoint.COPRight.ExcursionY), trial.EndTime);

            // 4 LengRangeX
            results.AddCombinedResult(Result.BAL_COP_RANGE_MEDLAT, (lastCOPPoint.COPLeft.RangeX.Range + lastCOPPoint.COPRight.RangeX.Range) / 2000d, trial.EndTime);
            // The combined range above is the mean of the two feet divided by 1000, because the
            // sum is divided by 2000. The per-foot values use SETUP_POINT_TYPES_FAST_SLOPE
            // instead.
            results.AddLeftResult(Result.BAL_COP_RANGE_MEDLAT, lastCOPPoint.COPLeft.RangeX.Range / SETUP_POINT_TYPES_FAST_SLOPE, trial.EndTime);
            results.AddRightResult(Result.BAL_COP_RANGE_MEDLAT, lastCOPPoint.COPRight.RangeX.Range / SETUP_POINT_TYPES_FAST_SLOPE, trial.EndTime);
            results.AddAsymmetryResult(Result.BAL_COP_RANGE_MEDLAT, MathHelper.Asymmetry(lastCOPPoint.COPLeft.RangeX.Range, lastCOPPoint.COPRight.RangeX.Range), trial.EndTime);

            // 5 LengRangeY
            results.AddCombinedResult(Result.BAL_COP_RANGE_ANTPOST, (lastCOPPoint.COPLeft.RangeY.Range + lastCOPPoint.COPRight.RangeY.Range) / 2000d, trial.EndTime);
            results.AddLeftResult(Result.BAL_COP_RANGE_ANTPOST, lastCOPPoint.COPLeft.RangeY.Range / SETUP_POINT_TYPES_FAST_SLOPE, trial.EndTime);
            results.AddRightResult(Result.BAL_COP_RANGE_ANTPOST, lastCOPPoint.COPRight.RangeY.Range / SETUP_POINT_TYPES_FAST_SLOPE, trial.EndTime);
            results.AddAsymmetryResult(Result.BAL_COP_RANGE_ANTPOST, MathHelper.Asymmetry(lastCOPPoint.COPLeft.RangeY.Range, lastCOPPoint.COPRight.RangeY.Range), trial.EndTime);

            // 6 95% probability ellipse area
            var (lEllipseArea, rEllipseArea) = COPAlgorithms.Calculate95EllipseArea(copPoints);
            // The combined area is the mean of both sides divided by 1e6. For example, areas of
            // 300000 and 500000 give a combined 0.4, a left 0.3 and a right 0.5.
            results.AddCombinedResult(Result.BAL_COP_ELLIPSE_AREA, (lEllipseArea + rEllipseArea) / 2e6, trial.EndTime);
            results.AddLeftResult(Result.BAL_COP_ELLIPSE_AREA, lEllipseArea / 1e6, trial.EndTime);
            results.AddRightResult(Result.BAL_COP_ELLIPSE_AREA, rEllipseArea / 1e6, trial.EndTime);
            results.AddAsymmetryResult(Result.BAL_COP_ELLIPSE_AREA, MathHelper.Asymmetry(lEllipseArea, rEllipseArea), trial.EndTime);

            // Mean force comes from the trial points rather than the CoP points, and it is stored
            // through the base helper as a complete set.
            _AddResultSet(Result.BAL_MEAN_FORCE, input.TrialPoints.Average(), results);
        }
    }
}
