using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// Flags that determine how a recording is evaluated for trials.
    /// </summary>
    [Flags]
    public enum DetectTrialOptions : byte
    {
        /// <summary>
        /// Default.
        /// </summary>
        None = 0b0,

        /// <summary>
        /// A flag for whether time validation should be evaluated each sample.
        /// </summary>
        LiveData = 0b1,

        /// <summary>
        /// This flag will only detect a single trial. Most useful when your trying to validate 
        /// a user specified range.
        /// </summary>
        SingleTrial = 0b10,
    }

    /// <summary>
    /// This interfaces describes the stateful evaluation of trials.
    /// </summary>
    public interface IEvaluator
    {
        /// <summary>
        /// This property returns the more detailed messages from the evaluation that 
        /// allow the performance, trial validation and scientist to assess the validity of the report.
        /// </summary>
        List<string> EvaluatorReport { get; }

        /// <summary>
        /// This method determines whether trials are in the recording of the specified type. It breaks
        /// up the recording to verify valid hops of the specified type.
        /// </summary>
        /// <returns>Returns a valid <see cref="DetectTrialResult"/>.</returns>
        DetectTrialResult DetectTrialsInRecording(ISampleList<DataPoint> points, JumpType jumpType, IEnumerable<ResultValue> jumpParams, int startIdx = 0,
            DetectTrialOptions options = DetectTrialOptions.None);

        /// <summary>
        /// This method examines the inputted value to verify the viability of the trial, and evaluate all values.
        /// </summary>
        /// <remarks>
        /// This method will always return a valid trial results. If the trial is a Hop on Hops >1 SubHopResults Array will be generated.
        /// </remarks>
        EvaluationResultContainer Evaluate(EvaluatorInput input);

        /// <summary>
        /// This method will create default performance graph colors for hand evaluation. The user
        /// can then edit with the 'Disable' property.
        /// </summary>
        void RegeneratePerformanceGraphs(EvaluatorInput input);
    }

    /// <summary>
    /// This interface is used to detect if a trial exists within the recording.
    /// </summary>
    public interface IJumpDetector
    {
        /// <summary>
        /// This method detects any trials types within the recording.
        /// </summary>
        /// <param name="points">A valid set of sample points.</param>
        /// <param name="startIdx">Can be used to search the recording for subsequent trials.</param>
        /// <param name="options">Options for the detection of hops.</param>
        /// <returns>Returns a detect trial result.</returns>
        DetectTrialResult DetectTrials(ISampleList<DataPoint> points, int startIdx = 0, DetectTrialOptions options = DetectTrialOptions.None);
    }

    /// <summary>
    /// This interface is used to calculate the weight of a person based on the sample movement. This is a stateless
    /// interface.
    /// </summary>
    public interface IWeightDetector
    {
        /// <summary>
        /// This method calculates the body weight based on the <paramref name="points"/> passed in.
        /// </summary>
        /// <param name="points">A valid set of sample points.</param>
        /// <param name="lastIndex">This is the index of the last sample.</param>
        /// <param name="activeIndex">This is the index of the active sample.</param>
        /// <returns>The result of the weight value and detection state.</returns>
        WeightResult CalculateWeight(ISampleList<DataPoint> points, int lastIndex, int activeIndex);
    }
}
