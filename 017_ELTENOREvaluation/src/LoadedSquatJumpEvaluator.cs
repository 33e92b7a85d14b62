/*
 * Evaluates a squat jump performed with external load. Before the base squat-jump evaluation runs,
 * it measures the standing weight (athlete plus load) at the start of the trial and subtracts the
 * pre-test body weight to get the load. It then sets BodyMass from the result. Trials without a
 * positive pre-test weight or a plausible standing weight get a message and are not evaluated. A
 * load under 2 kg is treated as an unloaded jump.
 */
using System;
using System.Linq;

using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    internal class LoadedSquatJumpEvaluator : SquatJumpEvaluator
    {
        /// <summary>
        /// All four thresholds are in kilograms.
        /// </summary>
        private const double MIN_AUTO_WEIGHT_KG = 10.0;
        private const double MIN_AUTO_LOAD_KG = 2.0;
        private const double LOAD_DETECT_MARGIN_KG = 3.0;
        private const double AUTO_LOAD_NEAREST_KG = 2.0;

        /// <summary>
        /// The base's second constructor argument is fixed at 0.0. The window time goes into the
        /// inherited AutoWeightWindowTime property.
        /// </summary>
        internal LoadedSquatJumpEvaluator(double samplingFrequency, double autoWeightWindowTime, bool expectEccentricPhase) 
            : base(samplingFrequency, 0.0, expectEccentricPhase)
        {
            AutoWeightWindowTime = autoWeightWindowTime;

        }



        protected override void EvaluateTrial(EvaluatorInput input, EvaluationResultContainer results)
        {
            Trial trial = input.Trial;

            // A non-positive pre-test weight stops evaluation here, so base.EvaluateTrial never
            // runs.
            if (input.Jump.Weight <= 0)
            {
                results?.AddMessage(trial, trial.StartTime, "Loaded jump requires a pre-test weight measurement (without load)");
                return;
            }

            DataPoint standingWeight = CalculateAutoBodyWeight(input, trial.StartTime, results);

            if (standingWeight == null || standingWeight.Z < MIN_AUTO_WEIGHT_KG)
            {
                results?.AddMessage(trial, trial.StartTime, "Unable to automatically determine a sensible pre-jump standing weight");
                return;
            }

            // The load is the standing weight minus the recorded athlete weight. For example, 100
            // − 80 = 20 kg.
            double athLoad = standingWeight.Z - input.Jump.Metadata.Weight;

            // Below 2 kg the trial is analysed as unloaded, with a warning. Param is left as it
            // was.
            if (athLoad < MIN_AUTO_LOAD_KG)
            {
                results?.AddMessage(EvaluationMessageType.Warning, trial, trial.StartTime,
                    $"Additional load calculated from standing weight is less than {MIN_AUTO_LOAD_KG}kg - test will be analysed as a non-loaded CMJ");

                // Note: must keep param set to null to maintain "unloaded" mode

                // Set body mass using pre-test athlete weight
                BodyMass = input.Jump.Weight;
            }
            else
            {
                // Set body mass using standing weight during test
                BodyMass = standingWeight.Z;

                // Add this weighting result for info
                results.AddCombinedResult(Result.EFFECTIVE_BAR_MASS, athLoad, standingWeight.Time);

                // check load calculated from standing weight is within range of user entred
                if (input.Jump.Metadata.Param != null && input.Jump.Metadata.Param > 0)
                {
                    // A mismatch only adds a warning and evaluation continues. For example, an
                    // entered load of 20 against a detected 24.5 differs by 4.5, which is more
                    // than 3, so the warning is added.
                    if (Math.Abs((double)input.Jump.Metadata.Param - athLoad) > LOAD_DETECT_MARGIN_KG)
                    {
                        results?.AddMessage(EvaluationMessageType.Warning, trial, trial.StartTime,
                            "Standing weight at the start of the trial (athlete with load) does not match the pre-test athlete weight and additional load value, results may be unreliable");
                    }
                }
                else // override default param with delta weight (nearest 2kg)
                {
                    // The load is rounded to the nearest 2 kg using Math.Round's default to-even
                    // rounding. For example, 21.3 gives 10.65, which rounds to 11 and then 22. A
                    // load of 21 gives 10.5, which rounds to 10 and then 20.
                    input.Jump.Metadata.Param = Math.Round(athLoad / AUTO_LOAD_NEAREST_KG) * AUTO_LOAD_NEAREST_KG;
                }
            }

            // This is reached only when every check above passes, with BodyMass already set for
            // the base evaluation.
            base.EvaluateTrial(input, results);
        }
    }
}
