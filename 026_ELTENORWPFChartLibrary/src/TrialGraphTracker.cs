using Microsoft.Research.DynamicDataDisplay;
using System;

namespace ELTENOR.WPFChartLibrary
{
    /// <summary>
    /// Holds a trial displayed on a graph and the ability to remove it
    /// </summary>
    class TrialGraphTracker : GraphElementHolder
    {
        /// <summary>
        /// The trial bound to the graph
        /// </summary>
        private BindingTrial _trial;
        /// <summary>
        /// The delegate that clear the bindings
        /// </summary>
        Action _clearBindings;

        /// <summary>
        /// Consructs a trial graph tracker
        /// </summary>
        /// <param name="trial">The trial bound to the graph</param>
        /// <param name="graph">The graph that shows the trial</param>
        /// <param name="clearBindings">The delegate that removes the bindings</param>
        public TrialGraphTracker(BindingTrial trial, ChartPlotter graph, Action clearBindings)
            : base(graph)
        {
            _trial = trial;
            _clearBindings = clearBindings;
        }

        /// <summary>
        /// Removes the trial and the bindings of the graph elements
        /// </summary>
        public void RemoveGraphElements()
        {
            // The delegate is optional. When none was given, only the chart elements are removed.
            if (_clearBindings != null)
                _clearBindings();

            // The bindings are cleared before the elements are removed from the graph, so that no
            // binding still points at an element being removed.
            base.RemoveGraphElements();
        }

        /// <summary>
        /// Determines if the trial is greater than the input range start
        /// </summary>
        /// <param name="rangeStart">The range start</param>
        /// <returns>True if the trial starts after the range start, and false otherwise</returns>
        public bool IsInRange(double rangeStart)
        {
            // The comparison is strict, so a trial starting exactly at rangeStart is not in range.
            // For example, a StartTime of 2.0 is not in range for a rangeStart of 2.0. A tracker
            // without a trial is never in range.
            return _trial != null && _trial.StartTime > rangeStart;
        }

        /// <summary>
        /// Determines if the given trial tracked by this tracker
        /// </summary>
        /// <param name="trialId">The trial id</param>
        /// <returns>True of the trial is tracked and false otherwise</returns>
        public bool IsTrial(Guid trialId)
        {
            // Trials are matched by the id of the wrapped trial, not by reference. A tracker
            // without a trial never matches.
            return _trial != null &&
                   _trial.Trial.Id == trialId;
        }
    }
}
