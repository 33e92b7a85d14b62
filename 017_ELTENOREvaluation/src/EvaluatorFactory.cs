using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.Library.Utils;
using Newtonsoft.Json;


namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Static class for obtaining an evaluator of a specific jump type, as well as convenience generation methods.
    /// </summary>
    public static class EvaluatorFactory
    {
        /// <summary>
        /// The information (name and version number) of the analysing software.
        /// </summary>
        public static string AnalyserInfo { get; private set; }

        /// <summary>
        /// Static constructor, obtain analyser info (this component) name and version.
        /// </summary>
        // Note: use Assembly rather than FileVersionInfo, since the latter does not consider assembly version set by code.
        static EvaluatorFactory()
        {
            // The version is cut to three parts, so AnalyserInfo reads like "Name;1.2.3" with the
            // revision dropped.
            var assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            AnalyserInfo = $"{assemblyName.Name};{assemblyName.Version.ToString(3)}";
        }

        /// <summary>
        /// Builds an evaluator that can evaluate the given test type.
        /// </summary>
        /// <param name="jumpType">Jump type.</param>
        /// <param name="samplingFrequency">The sampling frequency.</param>
        /// <param name="bodyMass">The mass of the athlete.</param>
        /// <returns>The evaluator.</returns>
        public static IEvaluator BuildEvaluatorForJump(JumpType jumpType, double samplingFrequency, double bodyMass)
        {
            // Stays null for any type without a branch below, and each caller turns that null into
            // an ArgumentException.
            IEvaluator evaluator = null;

            // Order matters where types are related: a derived type must be tested before its
            // base, or the base branch captures it.
            if (jumpType is JumpTypeLCMJ)
            {
                // Loaded variants never take a known body mass; they always use the
                // automatic-weight evaluator with 0.25 as its second argument.
                evaluator = new LoadedSquatJumpEvaluator(samplingFrequency, 0.25, true);
            }
            else if (jumpType is JumpTypeCMJ)
            {
                // A non-positive mass means no known mass, so the weight is inferred from the data
                // instead.
                if (bodyMass > 0)
                    evaluator = new SquatJumpEvaluator(samplingFrequency, bodyMass, true);
                else
                    evaluator = new SquatJumpEvaluatorWithAutoBodyWeight(samplingFrequency, 0.25, true);
            }
            else if (jumpType is JumpTypeLSJ)
            {
                evaluator = new LoadedSquatJumpEvaluator(samplingFrequency, 0.25, false);
            }
            else if (jumpType is JumpTypeSJ)
            {
                if (bodyMass > 0)
                    evaluator = new SquatJumpEvaluator(samplingFrequency, bodyMass, false);
                else
                    evaluator = new SquatJumpEvaluatorWithAutoBodyWeight(samplingFrequency, 0.25, false);
            }
            else if (jumpType is JumpTypeSLJ || jumpType is JumpTypeSLDL)
            {
                // Single-leg jump and deadlift types share the countermovement setup, including
                // the true flag.
                if (bodyMass > 0)
                    evaluator = new SquatJumpEvaluator(samplingFrequency, bodyMass, true);
                else
                    evaluator = new SquatJumpEvaluatorWithAutoBodyWeight(samplingFrequency, 0.25, true);
            }
            else if (jumpType is JumpTypeDJ)
            {
                if (bodyMass > 0)
                    evaluator = new DropJumpEvaluator(samplingFrequency, bodyMass);
                else
                    evaluator = new DropJumpEvaluatorWithAutoBodyWeight(samplingFrequency, 0.25);
            }
            else if (jumpType is JumpTypeSLDJ)
            {
                if (bodyMass > 0)
                    evaluator = new DropJumpEvaluator(samplingFrequency, bodyMass);
                else
                    evaluator = new DropJumpEvaluatorWithAutoBodyWeight(samplingFrequency, 0.25);
            }
            else if (jumpType is JumpTypeISOT)
            {
                // Isometric and the remaining test types receive the mass as given, even when it
                // is zero.
                evaluator = new IsometricTestEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeSLISOT)
            {
                evaluator = new IsometricTestEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeLAH)
            {
                evaluator = new LandAndHoldEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeSLLAH)
            {
                evaluator = new LandAndHoldEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeSLHAR)
            {
                evaluator = new HopAndReturnEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeGFTA)
            {
                evaluator = new GeneralFTAnalysisEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeHJ || jumpType is JumpTypeSLHJ)
            {
                evaluator = new HopJumpEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeCMRJ || jumpType is JumpTypeSLCMRJ)
            {
                evaluator = new ReboundJumpEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeSQT || jumpType is JumpTypeSLSQT)
            {
                evaluator = new SquatTestEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypePUSHUPT)
            {
                evaluator = new PushUpTestEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeQSB || jumpType is JumpTypeTSB)
            {
                evaluator = new QuietStandBalanceEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeSLSB || jumpType is JumpTypeSLROSB)
            {
                evaluator = new SingleLegStandBalanceEvaluator(samplingFrequency, bodyMass);
            }
            else if (jumpType is JumpTypeSTSTS)
            {
                evaluator = new SitToStandToSitEvaluator(samplingFrequency, bodyMass);
            }

            // the evaluator can be null (if we ask for an evaluator for an unsupported type)
            return evaluator;
        }

        /// <summary>
        /// Evaluates all the trials for the specified jump.
        /// </summary>
        /// <param name="points">The sample point list. Does not need to contain all the samples for the trial's recording, only the trial's sample range.</param>
        /// <param name="recording">The recording containing the trial (used to determine the platform).</param>
        /// <param name="jump">The test.</param>
        /// <returns>Enumeration of evaluation results for each trial.</returns>
        /// <exception cref="ArgumentException">Exception gets thrown if test type is not recognized.</exception>
        public static ObservableCollection<EvaluationResultContainer> Evaluate(ISampleList<DataPoint> points, Recording recording, Jump jump)
        {
            // The frequency is measured from the points rather than taken from metadata, so fewer
            // than 50 points throws before any evaluation.
            var evaluator = BuildEvaluatorForJump(jump.JumpType, CalculateSamplingFrequency(points), jump.Weight);
            if (evaluator == null)
                throw new ArgumentException($"Unknown test type {jump.JumpType} in test", nameof(jump));

            var resultContainers = new ObservableCollection<EvaluationResultContainer>();

            // One evaluator serves every trial, so its report below covers the whole test.
            foreach (var trial in jump.Trials)
            {
                var resultContainer = evaluator.Evaluate(EvaluatorInput.Create(points, recording, jump, trial));
                // Each result is attached to its trial before the jump's analysis info is written.
                trial.ResultContainer = resultContainer;
                resultContainers.Add(resultContainer);
            }
            
            // note: trial results must have been set before the analysis info is set, since this method logs the evaluation report
            jump.SetAnalysedUtc(DateTime.UtcNow);
            // Records both client and analyser identity, separated by ';'.
            jump.AnalysisInfo = AppInfo.Info.ClientInfo + ";" + AnalyserInfo;
            var report = evaluator.EvaluatorReport;
            if (report != null)
            {
                jump.AppendNote(Properties.Resources.COMMENT_ANALYSIS_INFO, true);
                // Report lines are joined on new lines with a two-space indent under the analysis
                // heading note.
                jump.AppendNote(Environment.NewLine + "  " + string.Join(Environment.NewLine + "  ", report), false);
            }
            // Cleared only after evaluation succeeded; an exception above leaves the state
            // unchanged.
            jump.SetAvailable(DataState.None, false);

            return resultContainers;
        }

        /// <summary>
        /// Re-generates the force validation and COP trail graphs for all trials within a given jump - for use when the evaluation criteria are changed.
        /// </summary>
        /// <param name="points">An array of data points for all platforms and sensors between the session's StartTime and EndTime, ordered by time.</param>
        /// <param name="recording">The recording containing the trial (used to determine the platform).</param>
        /// <param name="jump">The jump whose performance graphs are to be regenerated.</param>
        public static void RegeneratePerformanceGraphs(ISampleList<DataPoint> points, Recording recording, Jump jump)
        {
            if (jump == null)
                throw new ArgumentNullException(nameof(jump));
            if (recording == null)
                throw new ArgumentNullException(nameof(recording));
            if (points == null)
                throw new ArgumentNullException(nameof(points));

            // A jump with no known weight passes 0 here and therefore gets the automatic-weight
            // evaluators.
            var evaluator = BuildEvaluatorForJump(jump.JumpType, CalculateSamplingFrequency(points), jump.Weight);
            if (evaluator == null)
                throw new ArgumentException($"Unknown test type {jump.JumpType} in test", nameof(jump));

            foreach (var trial in jump.Trials)
            {
                // Only the graphs are rebuilt; the trial result containers are not replaced.
                evaluator.RegeneratePerformanceGraphs(EvaluatorInput.Create(points, recording, jump, trial));
            }
        }

        /// <summary>
        /// Re-generates the performance graphs for a given jump-trial - for use when the evaluation criteria are changed.
        /// This version also re-sets the trial result container.
        /// </summary>
        /// <param name="input">The container of evaluation inputs.</param>
        public static void RegeneratePerformanceGraphs(EvaluatorInput input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            // Input.Jump is read without a null check, so a null jump throws
            // NullReferenceException here.
            var evaluator = BuildEvaluatorForJump(input.Jump.JumpType, CalculateSamplingFrequency(input.Points), input.Jump.Weight);
            if (evaluator == null)
                throw new ArgumentException($"Unknown test type {input.Jump.JumpType} in test", "jump");

            evaluator.RegeneratePerformanceGraphs(input);
        }

        /// <summary>
        /// Evaluates an entire recording as a single jump, creating and returning a new jump entity.
        /// Generated jump is not added to the recording.
        /// </summary>
        /// <param name="points">The full set of points in the analysis window.</param>
        /// <param name="recording">The recording containing the data.</param>
        /// <param name="jumpType">The jump type.</param>
        /// <param name="limb">The limb performing the jump.</param>
        /// <param name="startTime">The start time (UTC since recording start).</param>
        /// <param name="endTime">The end time (UTC since recording start).</param>
        /// <param name="samplingFrequency">The data point sampling frequency.</param>
        /// <param name="bodyMass">The athlete body mass.</param>
        /// <param name="jumpParam">A custom parameter for the jump (meaning is specific to the jump type).</param>
        /// <returns>The new jump.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the sample parameter set does not have sufficient data.</exception>
        public static Jump GenerateJump(ISampleList<DataPoint> points, Recording recording, JumpType jumpType,
            ResultLimb limb, double startTime, double endTime,
            int samplingFrequency, double bodyMass = 0.0, double? jumpParam = null)
        {
            // Checked before anything is built, so an unsupported limb leaves no partly made jump.
            if (!jumpType.IsLimbSupported(limb))
                throw new InvalidOperationException("Jump type does not support specified trial limb");

            var jump = new Jump(Guid.NewGuid());
            jump.JumpType = jumpType;
            // The frequency stored here is the one passed in, while evaluation still measures it
            // from the points.
            jump.Metadata.SamplingFrequency = samplingFrequency;
            jump.Weight = bodyMass;
            jump.Recording = recording?.GetEntityLink();
            jump.Metadata.Param = jumpParam;

            // The trial links to the jump, which must therefore exist first.
            var trial = new Trial(jump.GetEntityLink(), Guid.NewGuid());
            trial.Limb = limb;
            trial.StartTime = startTime;
            trial.EndTime = endTime;

            jump.AddTrial(trial);

            // Evaluation fills in the result, analysis info and notes on the new jump, which is
            // returned without being added to the recording.
            Evaluate(points, recording, jump);
            return jump;
        }

        /// <summary>
        /// Evaluates an entire recording as a single jump, creating and returning a new jump entity.
        /// Generated jump is not added to the recording.
        /// </summary>
        /// <param name="recording">The recording containing the data.</param>
        /// <param name="jumpType">The jump type.</param>
        /// <param name="limb">The limb performing the jump.</param>
        /// <param name="startTime">The start time (UTC since recording start).</param>
        /// <param name="endTime">The end time (UTC since recording start).</param>
        /// <param name="bodyMass">The athlete body mass.</param>
        /// <param name="jumpParam">A custom parameter for the jump (meaning is specific to the jump type).</param>
        /// <returns>The new jump.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the sample parameter set does not have sufficient data.</exception>
        public static Jump GenerateJump(ISampleList<DataPoint> points, Recording recording, JumpType jumpType,
            ResultLimb limb, double startTime, double endTime, 
            double bodyMass = 0.0, double? jumpParam = null)
        {
            if (!jumpType.IsLimbSupported(limb))
                throw new InvalidOperationException("Jump type does not support specified trial limb");

            var jump = new Jump(Guid.NewGuid());
            jump.JumpType = jumpType;
            // This reads the recording before the null-conditional below, so a null recording
            // throws here.
            jump.Metadata.SamplingFrequency = recording.SamplingFrequency;
            jump.Weight = bodyMass;
            jump.Recording = recording?.GetEntityLink();
            jump.Metadata.Param = jumpParam;

            var trial = new Trial(jump.GetEntityLink(), Guid.NewGuid());
            trial.Limb = limb;
            trial.StartTime = startTime;
            trial.EndTime = endTime;

            jump.AddTrial(trial);

            Evaluate(points, recording, jump);
            return jump;
        }

        /// <summary>
        /// Calculate the sampling frequency (in Hz) from a list of data points.
        /// </summary>
        /// <param name="points">The sample points.</param>
        /// <returns>The sampling frequency, rounded to an integer.</returns>
        private static int CalculateSamplingFrequency(IList<DataPoint> points)
        {
            if (points == null)
                throw new ArgumentNullException(nameof(points));
            if (points.Count < 50)
                throw new ArgumentOutOfRangeException(nameof(points), "Insufficient sample points for evaluation");

            // Only the first 50 samples are used, so a gap later in the list does not affect the
            // estimate.
            return points.CalculateSamplingFrequency(0, 50);
        }
    }
}
