/*
 * Evaluates a repeated hop trial from force samples. It finds the first takeoff and the start of
 * movement before it, splits the rest of the trial into hops (landing, takeoff, next landing),
 * analyses each hop, and records per-hop, best, top-N mean and fatigue results. EvaluateTrial does
 * the detection and writes into an EvaluationResultContainer, while
 * RegenerateTrialPerformanceGraphs rebuilds graphs and characteristic points from results already
 * stored, without detecting anything again. Both paths end in GeneratePerformanceGraphs, and
 * EvaluateTrial overwrites the shared BodyMass with a displacement-based estimate before drawing.
 * "Best" means highest RSI, the mean covers the top N hops by RSI, and fatigue compares the first
 * and last windows of hops in time order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    internal class HopJumpEvaluator : EvaluatorBase
    {
        #region Static Fields

        private const double CMJ_INTEGRATION_START_MARGIN = 0;

        #endregion

        /// <summary>
        /// Passes the sampling frequency and body weight straight to the base evaluator, which owns
        /// SamplingPeriod, BodyForce and BodyMass used below.
        /// </summary>
        internal HopJumpEvaluator(double samplingFrequency, double bodyWeight)
            : base(samplingFrequency, bodyWeight)
        { }

        #region Evaluation

        /// <summary>
        /// Rebuilds graphs and characteristic points from results stored by an earlier
        /// EvaluateTrial rather than from fresh detection, so it depends on the result keys that
        /// EvaluateTrial writes.
        /// </summary>
        protected override void RegenerateTrialPerformanceGraphs(EvaluatorInput input)
        {
            var trial = input.Trial;
            var points = input.TrialPoints;
            var resultTopN = trial.ResultContainer.FindResult(Result.REPEAT_TOP_N, ResultLimb.Both);
            // A missing top-N result yields 0. That makes the range check below fail and leaves
            // the range list empty.
            int topN = (int)(resultTopN?.ResultValue ?? 0);

            var landings = trial.ResultContainer.FindRepeatResults(Result.REPEAT_START, ResultLimb.Both);
            var takeoffs = trial.ResultContainer.FindRepeatResults(Result.HOP_REPEAT_TAKEOFF, ResultLimb.Both);
            var peaks = trial.ResultContainer.FindRepeatResults(Result.REPEAT_END, ResultLimb.Both);

            var hops = new List<TimeRange>();
            // Ranges are built only when all three per-repeat lists have exactly topN entries.
            // EvaluateTrial stores one entry per detected hop, so this holds only when the hop
            // count equals topN. For example, topN 3 with 5 stored hops gives no ranges.
            if (topN > 0 && landings.Count == topN && takeoffs.Count == topN && peaks.Count == topN)
            {
                // The first range runs from the top-N result's time to the first landing,
                // mirroring the initial flight range that EvaluateTrial builds from the first
                // takeoff.
                hops.Add(new TimeRange(resultTopN.ResultTime, landings[0].ResultTime));
                for (int i = 0; i < landings.Count; i++)
                    hops.Add(new TimeRange(takeoffs[i].ResultTime, peaks[i].ResultTime));
            }

            var resultBodyMass = trial.ResultContainer.FindResult(Result.BODY_MASS, ResultLimb.Both);
            // Prefers the stored body-mass result and otherwise falls back to the evaluator's
            // current BodyMass.
            var bodyMass = resultBodyMass?.ResultValue ?? trial.ResultContainer.FindResult(Result.BODY_MASS, ResultLimb.Both)?.ResultValue ?? BodyMass;
            var resultSOM = FindResultPoint(points, trial, Result.START_OF_MOVEMENT);
            // Graphs are skipped when no start-of-movement point is found, because that time is
            // the integration start. The characteristic points below are still added.
            if (resultSOM != null)
                GeneratePerformanceGraphs(input, bodyMass, resultSOM.Time, hops, trial.ResultContainer);

            // These four mappings pair with the points that EvaluateTrial adds at its end: the
            // start of movement, then the best hop's landing and peak force. The takeoff point is
            // read from the per-repeat takeoff result.
            AddCharPoint(points, trial, CharacteristicPoint.START_OF_MOVEMENT, Result.START_OF_MOVEMENT);
            AddCharPoint(points, trial, CharacteristicPoint.LANDING, Result.HOP_BEST_LANDING);
            AddCharPoint(points, trial, CharacteristicPoint.TAKEOFF, Result.HOP_REPEAT_TAKEOFF);
            AddCharPoint(points, trial, CharacteristicPoint.PEAK_FORCE, Result.HOP_BEST_PEAK_FORCE);
        }

        /// <summary>
        /// Order matters here. It resolves top N, sets up body mass, finds the first takeoff, then
        /// the start of movement behind it, then the hops after it. Each failed step adds a message
        /// and returns before any numeric result is written.
        /// </summary>
        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            var trial = input.Trial;
            var trialPoints = input.TrialPoints;
            // A null Param becomes 0 and the cast truncates, so both null and non-positive values
            // fall into the default branch.
            var topN = (int)input.Jump.Param.GetValueOrDefault();
            if (topN <= 0)
            {
                topN = (int)input.Jump.JumpType.JumpParamDefaultValue.GetValueOrDefault();
                if (topN > 0)
                {
                    results.AddMessage(EvaluationMessageType.Info, trial, trial.StartTime, 
                        $"A \"top n\" was not specified, the default value {topN} will be used");
                    // Writes the default back so the jump carries the top-N value actually used
                    // for this evaluation.
                    input.Jump.Param = topN;
                }
                else
                {
                    results.AddMessage(trial, trial.StartTime, "A \"top n\" value must be specified");
                    return;
                }
            }

            // A false return ends evaluation here. The first sample's time is passed as the
            // reference time.
            if (!SetupTrialBodyMass(input, results, trialPoints[0].Time))
                return;

            // Searches forward from the first sample for the first takeoff on the trial's limb. A
            // negative index means none was found.
            var iTakeoff = ForwardToTakeoff(trialPoints, 0, trial.Limb);
            if (iTakeoff < 0)
            {
                results.AddMessage(trial, trial.StartTime, Properties.Resources.TRIAL_VALIDATION_TAKEOFF_NOT_FOUND);
                return;
            }

            // Walks backward from the takeoff index to find where movement began, comparing
            // samples against the current BodyForce with the given threshold and zero margin. A
            // negative result means no start of movement was found.
            var iSOM = BackToCMJStartOfMovement(trialPoints, iTakeoff, BodyForce, standingThreshold: 20, somMargin: 0);
            if (iSOM < 0)
            {
                results.AddMessage(trial, trialPoints[iTakeoff].Time, Properties.Resources.TRIAL_VALIDATION_CMJ_SOM_NOT_FOUND);
                return;
            }

            // Hop detection starts at the first takeoff, so the initial countermovement jump
            // itself is never counted as a hop.
            var hops = FindHops(input, iTakeoff);
            if (hops.Count < 1)
            {
                results.AddMessage(trial, trialPoints[iTakeoff].Time, Properties.Resources.TRIAL_VALIDATION_NO_HOPS_FOUND);
                return;
            }

            // Enough hops must exist for the top-N mean below. GetRange(0, topN) relies on this
            // check to stay in range.
            if (hops.Count < topN)
            {
                results.AddMessage(trial, trialPoints[iTakeoff].Time, Properties.Resources.TRIAL_VALIDATION_INSUFFICIENT_HOPS_FOUND);
                return;
            }

            // Builds the flight ranges: the initial flight from the first takeoff to the first
            // hop's landing, then each hop's own flight from its takeoff to the next landing.
            var jumps = new List<TimeRange>();
            jumps.Add(new TimeRange(trialPoints[iTakeoff].Time, trialPoints[hops[0].LandingIdx].Time));
            foreach (var h in hops)
                jumps.Add(new TimeRange(trialPoints[h.TakeoffIdx].Time, trialPoints[h.EndIdx].Time));

            // BodyMass is overwritten with this estimate before graph generation, so the graphs
            // use it rather than the earlier value.
            var bodyWeight = EstimateBodyweightFromDisplacement(trialPoints, iSOM, -1);
            results.AddCombinedResult(Result.BODY_MASS, bodyWeight, trialPoints[iSOM].Time);
            BodyMass = bodyWeight;
            GeneratePerformanceGraphs(input, BodyMass, trialPoints[iSOM].Time, jumps, results);

            // Each hop computes its metrics in place. The ordering and all results below read
            // those computed values, so this must run first.
            foreach (var v in hops)
                v.Analyse(input, results, SamplingPeriod);

            // Order the hops for indexed
            var hopsOrdered = hops.OrderByDescending(h => h.RSI).ToList();

            results.AddCombinedResult(Result.START_OF_MOVEMENT, trialPoints[iSOM].Time, trialPoints[iSOM].Time);

            // Amortization relative to bodyweight
            results.AddResult(EvaluationResult.CombinedResult(Result.START_OF_MOVEMENT_THRESHOLD, Math.Abs(BodyForce - trialPoints[iSOM].Z), trialPoints[iSOM].Time), true);

            results.AddResult(EvaluationResult.CombinedResult(Result.REPEAT_COUNT, hops.Count, trialPoints[iTakeoff].Time), true);
            // Per-hop results are written in detection order with index i. A hop's end is the next
            // hop's landing, so REPEAT_DURATION spans landing to next landing.
            for (int i = 0; i < hops.Count; i++)
            {
                var v = hops[i];
                results.AddCombinedResult(Result.REPEAT_START, trialPoints[v.LandingIdx].Time, trialPoints[v.LandingIdx].Time, i);
                results.AddCombinedResult(Result.HOP_REPEAT_TAKEOFF, trialPoints[v.TakeoffIdx].Time, trialPoints[v.TakeoffIdx].Time, i);
                results.AddCombinedResult(Result.REPEAT_END, trialPoints[v.EndIdx].Time, trialPoints[v.EndIdx].Time, i);
                results.AddCombinedResult(Result.REPEAT_DURATION, trialPoints[v.EndIdx].Time - trialPoints[v.LandingIdx].Time, trialPoints[v.EndIdx].Time, i);

                _AddResultSet(Result.HOP_AVERAGE_FORCE, v.AveForce, trialPoints[v.TakeoffIdx].Time, v.AveForceLeft, trialPoints[v.TakeoffIdx].Time, v.AveForceRight, trialPoints[v.TakeoffIdx].Time, results, i);
                _AddResultSet(Result.HOP_LANDING_RFD, v.RFD, trialPoints[v.PeakForceIdx].Time, v.RFDLeft, trialPoints[v.PeakForceLeftIdx].Time, v.RFDRight, trialPoints[v.PeakForceRightIdx].Time, results, i);

                _AddResultSet(Result.HOP_TIME_TO_PEAK_FORCE, v.TimeToPeakForce, trialPoints[v.PeakForceIdx].Time, v.TimeToPeakForceLeft, trialPoints[v.PeakForceLeftIdx].Time, v.TimeToPeakForceRight, trialPoints[v.PeakForceRightIdx].Time, results, i);
                results.AddCombinedResult(Result.HOP_CONTACT_TIME, v.ContactTime, trialPoints[v.TakeoffIdx].Time, i);
                results.AddCombinedResult(Result.HOP_FLIGHT_TIME, v.FlightTime, trialPoints[v.EndIdx].Time, i);
                results.AddCombinedResult(Result.HOP_JUMP_HEIGHT, v.JumpHeight, trialPoints[v.EndIdx].Time, i);
                _AddResultSet(Result.HOP_IMPULSE, v.Impulse, results, i);
                // This overload takes peak-force sample indices rather than values, presumably
                // reading the forces from trialPoints.
                _AddResultSet(Result.HOP_PEAK_FORCE, v.PeakForceIdx, v.PeakForceLeftIdx, v.PeakForceRightIdx, trialPoints, results, i);

                results.AddCombinedResult(Result.HOP_RSI, v.RSI, trialPoints[v.TakeoffIdx].Time, i);
                results.AddCombinedResult(Result.HOP_RSI_JH, v.RSI_JH, trialPoints[v.TakeoffIdx].Time, i);
                _AddResultSet(Result.HOP_STIFFNESS, v.Stiffness, trialPoints[v.PeakForceIdx].Time, v.StiffnessLeft, trialPoints[v.PeakForceLeftIdx].Time, v.StiffnessRight, trialPoints[v.PeakForceRightIdx].Time, results, i);
                results.AddCombinedResult(Result.HOP_PEAK_POWER, v.PeakPower, trialPoints[v.TakeoffIdx].Time, i);
                results.AddCombinedResult(Result.HOP_AVERAGE_POWER, v.AvePower, trialPoints[v.TakeoffIdx].Time, i);
            }

            // Stores hop numbers in RSI order, each paired with its landing time. For example,
            // RSIs of 1.2, 1.5 and 1.0 for hops 1 to 3 give the order 2, 1, 3.
            results.AddResult(Result.REPEAT_NUMBER_ORDER, ResultLimb.None, hopsOrdered.Select(o => Tuple.Create((double)o.HopNo, trialPoints[o.LandingIdx].Time)).ToList());

            // The first hop after sorting by descending RSI. At least one hop is guaranteed by the
            // earlier check.
            var indexedHop = hopsOrdered.First();

            results.AddCombinedResult(Result.HOP_BEST_LANDING, trialPoints[indexedHop.LandingIdx].Time, trialPoints[indexedHop.LandingIdx].Time);
            _AddResultSet(Result.HOP_BEST_AVERAGE_FORCE, indexedHop.AveForce, trialPoints[indexedHop.TakeoffIdx].Time, indexedHop.AveForceLeft, trialPoints[indexedHop.TakeoffIdx].Time, indexedHop.AveForceRight, trialPoints[indexedHop.TakeoffIdx].Time, results);
            _AddResultSet(Result.HOP_BEST_LANDING_RFD, indexedHop.RFD, trialPoints[indexedHop.PeakForceIdx].Time, indexedHop.RFDLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, indexedHop.RFDRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);

            _AddResultSet(Result.HOP_BEST_TIME_TO_PEAK_FORCE, indexedHop.TimeToPeakForce, trialPoints[indexedHop.PeakForceIdx].Time, indexedHop.TimeToPeakForceLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, indexedHop.TimeToPeakForceRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);
            results.AddCombinedResult(Result.HOP_BEST_CONTACT_TIME, indexedHop.ContactTime, trialPoints[indexedHop.TakeoffIdx].Time);
            results.AddCombinedResult(Result.HOP_BEST_FLIGHT_TIME, indexedHop.FlightTime, trialPoints[indexedHop.EndIdx].Time);
            results.AddCombinedResult(Result.HOP_BEST_JUMP_HEIGHT, indexedHop.JumpHeight, trialPoints[indexedHop.EndIdx].Time);
            _AddResultSet(Result.HOP_BEST_IMPULSE, indexedHop.Impulse, results);
            _AddResultSet(Result.HOP_BEST_PEAK_FORCE, indexedHop.PeakForceIdx, indexedHop.PeakForceLeftIdx, indexedHop.PeakForceRightIdx, trialPoints, results);

            results.AddCombinedResult(Result.HOP_BEST_RSI, indexedHop.RSI, trialPoints[indexedHop.TakeoffIdx].Time);
            results.AddCombinedResult(Result.HOP_BEST_RSI_JH, indexedHop.RSI_JH, trialPoints[indexedHop.TakeoffIdx].Time);
            _AddResultSet(Result.HOP_BEST_STIFFNESS, indexedHop.Stiffness, trialPoints[indexedHop.PeakForceIdx].Time, indexedHop.StiffnessLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, indexedHop.StiffnessRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);

            results.AddCombinedResult(Result.HOP_BEST_PEAK_POWER, indexedHop.PeakPower, trialPoints[indexedHop.TakeoffIdx].Time);
            results.AddCombinedResult(Result.HOP_BEST_AVERAGE_POWER, indexedHop.AvePower, trialPoints[indexedHop.TakeoffIdx].Time);


            // Averages the topN hops with the highest RSI. For example, with topN 3 and 5 hops,
            // the three highest-RSI hops are averaged. The mean results below are timestamped at
            // the best hop's points, because an aggregate has no sample indices of its own.
            var ave = AggregateHops(hopsOrdered.GetRange(0, topN));

            _AddResultSet(Result.HOP_MEAN_AVERAGE_FORCE, ave.AveForce, trialPoints[indexedHop.TakeoffIdx].Time, ave.AveForceLeft, trialPoints[indexedHop.TakeoffIdx].Time, ave.AveForceRight, trialPoints[indexedHop.TakeoffIdx].Time, results);
            _AddResultSet(Result.HOP_MEAN_LANDING_RFD, ave.RFD, trialPoints[indexedHop.PeakForceIdx].Time, ave.RFDLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, ave.RFDRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);

            _AddResultSet(Result.HOP_MEAN_TIME_TO_PEAK_FORCE, ave.TimeToPeakForce, trialPoints[indexedHop.PeakForceIdx].Time, ave.TimeToPeakForceLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, ave.TimeToPeakForceRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);
            results.AddCombinedResult(Result.HOP_MEAN_CONTACT_TIME, ave.ContactTime, trialPoints[indexedHop.TakeoffIdx].Time);
            results.AddCombinedResult(Result.HOP_MEAN_FLIGHT_TIME, ave.FlightTime, trialPoints[indexedHop.EndIdx].Time);
            results.AddCombinedResult(Result.HOP_MEAN_JUMP_HEIGHT, ave.JumpHeight, trialPoints[indexedHop.EndIdx].Time);
            _AddResultSet(Result.HOP_MEAN_IMPULSE, ave.Impulse, results);
            _AddResultSet(Result.HOP_MEAN_PEAK_FORCE, ave.PeakForce, trialPoints[indexedHop.PeakForceIdx].Time, ave.PeakForceLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, ave.PeakForceRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);

            results.AddCombinedResult(Result.HOP_MEAN_RSI, ave.RSI, trialPoints[indexedHop.TakeoffIdx].Time);
            results.AddCombinedResult(Result.HOP_MEAN_RSI_JH, ave.RSI_JH, trialPoints[indexedHop.TakeoffIdx].Time);
            _AddResultSet(Result.HOP_MEAN_STIFFNESS, ave.Stiffness, trialPoints[indexedHop.PeakForceIdx].Time, ave.StiffnessLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, ave.StiffnessRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);

            results.AddCombinedResult(Result.HOP_MEAN_PEAK_POWER, ave.PeakPower, trialPoints[indexedHop.TakeoffIdx].Time);
            results.AddCombinedResult(Result.HOP_MEAN_AVERAGE_POWER, ave.AvePower, trialPoints[indexedHop.TakeoffIdx].Time);

            // The window comes from application settings, not from the trial.
            var window = Properties.Settings.Default.FatigueWindow;
            // Requires at least two full windows so the first and last windows do not overlap. For
            // example, a window of 3 needs 6 or more hops. A window of 0 passes this check with
            // any count but gives AggregateHops empty ranges, and Enumerable.Average over doubles
            // throws on an empty sequence.
            if (hops.Count >= window * 2)
            {
                // Uses hops in detection order, not RSI order, so fatigue compares early hops with
                // late ones.
                var worst = HopsFatigue(hops, window);
                results.AddCombinedResult(Result.REPEAT_FATIGUE_WINDOW, window, trialPoints[iTakeoff].Time);

                // Fatigue results, like the means, are timestamped at the best hop's sample
                // points.
                _AddResultSet(Result.HOP_FATIGUE_AVERAGE_FORCE, worst.AveForce, trialPoints[indexedHop.TakeoffIdx].Time, worst.AveForceLeft, trialPoints[indexedHop.TakeoffIdx].Time, worst.AveForceRight, trialPoints[indexedHop.TakeoffIdx].Time, results);
                _AddResultSet(Result.HOP_FATIGUE_LANDING_RFD, worst.RFD, trialPoints[indexedHop.PeakForceIdx].Time, worst.RFDLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, worst.RFDRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);

                _AddResultSet(Result.HOP_FATIGUE_TIME_TO_PEAK_FORCE, worst.TimeToPeakForce, trialPoints[indexedHop.PeakForceIdx].Time, worst.TimeToPeakForceLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, worst.TimeToPeakForceRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);
                results.AddCombinedResult(Result.HOP_FATIGUE_CONTACT_TIME, worst.ContactTime, trialPoints[indexedHop.TakeoffIdx].Time);
                results.AddCombinedResult(Result.HOP_FATIGUE_FLIGHT_TIME, worst.FlightTime, trialPoints[indexedHop.EndIdx].Time);
                results.AddCombinedResult(Result.HOP_FATIGUE_JUMP_HEIGHT, worst.JumpHeight, trialPoints[indexedHop.EndIdx].Time);
                _AddResultSet(Result.HOP_FATIGUE_IMPULSE, worst.Impulse, results);
                _AddResultSet(Result.HOP_FATIGUE_PEAK_FORCE, worst.PeakForce, trialPoints[indexedHop.PeakForceIdx].Time, worst.PeakForceLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, worst.PeakForceRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);

                results.AddCombinedResult(Result.HOP_FATIGUE_RSI, worst.RSI, trialPoints[indexedHop.TakeoffIdx].Time);
                results.AddCombinedResult(Result.HOP_FATIGUE_RSI_JH, worst.RSI_JH, trialPoints[indexedHop.TakeoffIdx].Time);
                _AddResultSet(Result.HOP_FATIGUE_STIFFNESS, worst.Stiffness, trialPoints[indexedHop.PeakForceIdx].Time, worst.StiffnessLeft, trialPoints[indexedHop.PeakForceLeftIdx].Time, worst.StiffnessRight, trialPoints[indexedHop.PeakForceRightIdx].Time, results);

                results.AddCombinedResult(Result.HOP_FATIGUE_PEAK_POWER, worst.PeakPower, trialPoints[indexedHop.TakeoffIdx].Time);
                results.AddCombinedResult(Result.HOP_FATIGUE_AVERAGE_POWER, worst.AvePower, trialPoints[indexedHop.TakeoffIdx].Time);
            }

            // Characteristic points use the start of movement and the best-RSI hop's landing,
            // takeoff and peak-force samples.
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.START_OF_MOVEMENT, trialPoints[iSOM]));
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.LANDING, trialPoints[indexedHop.LandingIdx]));
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.TAKEOFF, trialPoints[indexedHop.TakeoffIdx]));
            results.CharacteristicPoints.Add(Tuple.Create(CharacteristicPoint.PEAK_FORCE, trialPoints[indexedHop.PeakForceIdx]));
        }

        #endregion

        /// <summary>
        /// Splits the trial into hops starting from the first takeoff. Each hop runs from a landing
        /// to the following takeoff, ending at the next landing, and each next landing becomes the
        /// following hop's landing. Hop numbers start at 1 in detection order.
        /// </summary>
        private List<SingleHop> FindHops(EvaluatorInput input, int iStart)
        {
            var hops = new List<SingleHop>();
            var trialPoints = input.TrialPoints;
            int iTouch = ForwardToLanding(trialPoints, iStart);
            // The loop stops on a negative index and also on an index of 0.
            while (iTouch > 0)
            {
                int iTakeoff = ForwardToTakeoff(trialPoints, iTouch, input.Trial.Limb);
                // A final contact with no later takeoff, or a takeoff with no later landing, is
                // not counted as a hop.
                if (iTakeoff < 0)
                    break;

                int iNextTouch = ForwardToLanding(trialPoints, iTakeoff);
                if (iNextTouch < 0)
                    break;

                hops.Add(new SingleHop(hops.Count + 1, iTouch, iTakeoff, iNextTouch));
                iTouch = iNextTouch;
            }
            return hops;
        }

        /// <summary>
        /// Builds a synthetic hop whose metrics are the arithmetic means of the given hops. Indices
        /// and HopNo keep their defaults, so callers take timestamps from a real hop. An empty list
        /// makes Enumerable.Average over doubles throw.
        /// </summary>
        private SingleHop AggregateHops(List<SingleHop> hops)
        {
            return new SingleHop()
            {
                PeakForce = hops.Average(v => v.PeakForce),
                PeakForceLeft = hops.Average(v => v.PeakForceLeft),
                PeakForceRight = hops.Average(v => v.PeakForceRight),
                TimeToPeakForce = hops.Average(v => v.TimeToPeakForce),
                TimeToPeakForceLeft = hops.Average(v => v.TimeToPeakForceLeft),
                TimeToPeakForceRight = hops.Average(v => v.TimeToPeakForceRight),
                AveForce = hops.Average(v => v.AveForce),
                AveForceLeft = hops.Average(v => v.AveForceLeft),
                AveForceRight = hops.Average(v => v.AveForceRight),
                RFD = hops.Average(v => v.RFD),
                RFDLeft = hops.Average(v => v.RFDLeft),
                RFDRight = hops.Average(v => v.RFDRight),
                ContactTime = hops.Average(v => v.ContactTime),
                FlightTime = hops.Average(v => v.FlightTime),
                JumpHeight = hops.Average(v => v.JumpHeight),
                RSI = hops.Average(v => v.RSI),
                RSI_JH = hops.Average(v => v.RSI_JH),
                Impulse = hops.Select(hop => hop.Impulse).Average(),
                PeakPower = hops.Average(v => v.PeakPower),
                AvePower = hops.Average(v => v.AvePower),
                Stiffness = hops.Average(v => v.Stiffness),
                StiffnessLeft = hops.Average(v => v.StiffnessLeft),
                StiffnessRight = hops.Average(v => v.StiffnessRight)
            };
        }

        /// <summary>
        /// Averages the first window hops and the last window hops separately, then combines each
        /// pair of metrics with MathHelper.Fatigue, the early average first. For example, with 10
        /// hops and a window of 3, hops 1 to 3 are compared with hops 8 to 10.
        /// </summary>
        private SingleHop HopsFatigue(List<SingleHop> hops, int window)
        {
            // With fewer than two windows of hops the ranges overlap. GetRange throws only if
            // window exceeds the list length or is negative.
            var ave1 = AggregateHops(hops.GetRange(0, window));
            var ave2 = AggregateHops(hops.GetRange(hops.Count - window, window));

            return new SingleHop()
            {
                PeakForce = MathHelper.Fatigue(ave1.PeakForce, ave2.PeakForce),
                PeakForceLeft = MathHelper.Fatigue(ave1.PeakForceLeft, ave2.PeakForceLeft),
                PeakForceRight = MathHelper.Fatigue(ave1.PeakForceRight, ave2.PeakForceRight),
                TimeToPeakForce = MathHelper.Fatigue(ave1.TimeToPeakForce, ave2.TimeToPeakForce),
                TimeToPeakForceLeft = MathHelper.Fatigue(ave1.TimeToPeakForceLeft, ave2.TimeToPeakForceLeft),
                TimeToPeakForceRight = MathHelper.Fatigue(ave1.TimeToPeakForceRight, ave2.TimeToPeakForceRight),
                AveForce = MathHelper.Fatigue(ave1.AveForce, ave2.AveForce),
                AveForceLeft = MathHelper.Fatigue(ave1.AveForceLeft, ave2.AveForceLeft),
                AveForceRight = MathHelper.Fatigue(ave1.AveForceRight, ave2.AveForceRight),
                RFD = MathHelper.Fatigue(ave1.RFD, ave2.RFD),
                RFDLeft = MathHelper.Fatigue(ave1.RFDLeft, ave2.RFDLeft),
                RFDRight = MathHelper.Fatigue(ave1.RFDRight, ave2.RFDRight),
                ContactTime = MathHelper.Fatigue(ave1.ContactTime, ave2.ContactTime),
                FlightTime = MathHelper.Fatigue(ave1.FlightTime, ave2.FlightTime),
                JumpHeight = MathHelper.Fatigue(ave1.JumpHeight, ave2.JumpHeight),
                RSI = MathHelper.Fatigue(ave1.RSI, ave2.RSI),
                RSI_JH = MathHelper.Fatigue(ave1.RSI_JH, ave2.RSI_JH),
                Impulse = new DataPoint(0, MathHelper.Fatigue(ave1.Impulse.ZLeft, ave2.Impulse.ZLeft), MathHelper.Fatigue(ave1.Impulse.ZRight, ave2.Impulse.ZRight), MathHelper.Fatigue(ave1.Impulse.Z, ave2.Impulse.Z)),
                PeakPower = MathHelper.Fatigue(ave1.PeakPower, ave2.PeakPower),
                AvePower = MathHelper.Fatigue(ave1.AvePower, ave2.AvePower),
                Stiffness = MathHelper.Fatigue(ave1.Stiffness, ave2.Stiffness),
                StiffnessLeft = MathHelper.Fatigue(ave1.StiffnessLeft, ave2.StiffnessLeft),
                StiffnessRight = MathHelper.Fatigue(ave1.StiffnessRight, ave2.StiffnessRight)
            };
        }

        /// <summary>
        /// Forwards to the base CalculatePerformanceGraphs with the trial points, body mass and
        /// integration start time, passing zero for the two numeric arguments and null in place of
        /// a list.
        /// </summary>
        private void GeneratePerformanceGraphs(EvaluatorInput input, double bodyMass, double integrationStart, List<TimeRange> flights, EvaluationResultContainer results)
        {
            CalculatePerformanceGraphs(input.TrialPoints, bodyMass, 0, 0, integrationStart, null, results);
        }
    }
}
