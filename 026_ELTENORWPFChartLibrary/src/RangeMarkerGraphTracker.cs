using Microsoft.Research.DynamicDataDisplay;
using System;

namespace ELTENOR.WPFChartLibrary
{
    /// <summary>
    /// Holds a range marker displayed on a graph and the ability to remove it
    /// </summary>
    class RangeMarkerGraphTracker : GraphElementHolder
    {
        /// <summary>
        /// The marker bound to the grpah
        /// </summary>
        private BindingRangeMarker _marker;
        /// <summary>
        /// The delegate that clear the bindings
        /// </summary>
        Action _clearBindings;

        /// <summary>
        /// Constructs a RangeMarkerGraphTracker
        /// </summary>
        /// <param name="marker">The marker bound to the graph</param>
        /// <param name="graph">The graph that shows the marker</param>
        /// <param name="clearBindings">The deletage that removes the bindings</param>
        public RangeMarkerGraphTracker(BindingRangeMarker marker, ChartPlotter graph, Action clearBindings)
            : base(graph)
        {
            _marker = marker;
            _clearBindings = clearBindings;
        }

        /// <summary>
        /// Removes the marker and the bindings of the graph elements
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
        /// Determines if the marker is greater than the input range start
        /// </summary>
        /// <param name="rangeStart">The range start</param>
        /// <returns>True if the marker starts after the range start, and false otherwise</returns>
        public bool IsInRange(double rangeStart)
        {
            // The comparison is strict, so a marker starting exactly at rangeStart is not in
            // range. For example, a StartTime of 5.0 is in range for a rangeStart of 4.9 but not
            // for 5.0. A tracker without a marker is never in range.
            return _marker != null && _marker.StartTime > rangeStart;
        }

        /// <summary>
        /// Gets a value indicating if a marker if part of marker being tracked
        /// </summary>
        /// <param name="marker">The marker</param>
        /// <returns>True if the markers are the same and false otherwise</returns>
        public bool IsMarker(ELTENOR.Library.RangeMarker marker)
        {
            // The match is made on the library marker wrapped by the bound marker, not on the
            // bound marker itself. A tracker without a marker never matches.
            return _marker != null &&
                   _marker.Marker == marker;
        }
    }
}
