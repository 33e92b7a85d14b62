/*
 * Derives centre-of-pressure balance metrics for a single-leg stance trial and adds them to the
 * result container. EvaluateTrial first checks that CoP samples exist and that the trial names one
 * limb. It then reads that limb's excursion and range values from the last CoP sample, so they
 * count as totals for the whole trial. Each total is divided by SETUP_POINT_TYPES_FAST_SLOPE, and
 * the velocity metrics are also divided by the trial duration. The ellipse area is computed from
 * every CoP sample.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    internal class SingleLegStandBalanceEvaluator : BalanceEvaluator
    {
        #region Fields

        private const double UNBALANCE_LOWER_THRESHOLD = 0.90;
        private const double UNBALANCE_UPPER_THRESHOLD = 0.95;

        #endregion

        #region Constructors

        /// <summary>
        /// Both values are passed unchanged to the base evaluator. This class adds no state of its
        /// own.
        /// </summary>
        internal SingleLegStandBalanceEvaluator(double samplingFrequency, double bodyWeight)
            : base(samplingFrequency, bodyWeight)
        { }

        #endregion

        #region Public Interface

        #endregion

        #region Protected Interface

        /// <summary>
        /// Recalculates all of the graphs used to illustrate jump performance in a trial of this jump type.
        /// </summary>
        /// <param name="input">Input data to use in calculating the performance graphs.</param>
        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
        }

        /// <summary>
        /// Derives a series of metrics based on the properties of a specific trial.
        /// </summary>
        /// <param name="input">Input data to use in the evaluation.</param>
        /// <param name="results">Results into which to add derived results.</param>
        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            // Every metric below is read from CoP samples, so a trial without them is rejected
            // before any result is added.
            if (!input.HasTrialCOPPoints)
            {
                throw new ArgumentException(@"No CoP data present", nameof(input));
            }

            Trial trial = input.Trial;
            ResultLimb limb = trial.Limb;

            // ResultLimb.Both and any other value are rejected, because GetLimbCOP is queried for
            // one limb only.
            if (!(limb == ResultLimb.Left || limb == ResultLimb.Right))
            {
                throw new InvalidOperationException(@"Single-limb stand requires only left or right limb trial");
            }

            IList<DataPoint> points = input.TrialPoints;
            ISampleList<COPPoint> copPoints = input.TrialCOPPoints;

            COPPoint last = copPoints.LastItem();
            // The duration is the divisor for the three mean-velocity results. For example,
            // StartTime 2 and EndTime 32 give 30. Equal start and end times make the velocities
            // infinite or NaN.
            double duration = trial.EndTime - trial.StartTime;

            results.AddCombinedResult(
                Result.BAL_COP_TOTAL_EXCURSION,
                last.GetLimbCOP(limb).ExcursionLength / SETUP_POINT_TYPES_FAST_SLOPE,
                last.Time
            );

            // The mean velocity is the whole scaled path length spread over the duration. The two
            // results after it split the same path into its X and Y parts.
            results.AddCombinedResult(
                Result.BAL_COP_MEAN_VELOCITY,
                last.GetLimbCOP(limb).ExcursionLength / SETUP_POINT_TYPES_FAST_SLOPE / duration,
                last.Time
            );

            results.AddCombinedResult(
                Result.BAL_COP_MEAN_VELOCITY_MEDLAT,
                last.GetLimbCOP(limb).ExcursionX / SETUP_POINT_TYPES_FAST_SLOPE / duration,
                last.Time
            );

            results.AddCombinedResult(
                Result.BAL_COP_MEAN_VELOCITY_ANTPOST,
                last.GetLimbCOP(limb).ExcursionY / SETUP_POINT_TYPES_FAST_SLOPE / duration,
                last.Time
            );

            // The range results take the spread of the X and Y values across the trial, with no
            // division by duration.
            results.AddCombinedResult(
                Result.BAL_COP_RANGE_MEDLAT,
                last.GetLimbCOP(limb).RangeX.Range / SETUP_POINT_TYPES_FAST_SLOPE,
                last.Time
            );

            results.AddCombinedResult(
                Result.BAL_COP_RANGE_ANTPOST,
                last.GetLimbCOP(limb).RangeY.Range / SETUP_POINT_TYPES_FAST_SLOPE,
                last.Time
            );

            // The area is divided by 1e6 before it is stored. For example, 2,500,000 is reported
            // as 2.5.
            double ellipseArea = COPAlgorithms.Calculate95EllipseArea(copPoints, limb);
            results.AddCombinedResult(
                Result.BAL_COP_ELLIPSE_AREA,
                ellipseArea / 1e6,
                last.Time
            );
        }
        #endregion
    }
}
