/*
 * Wraps a RangeMarker in a DependencyObject so its start and end can be bound as StartTime and
 * EndTime, both defaulting to 0. The constructor copies Start and End once. The properties have no
 * change callbacks, so later edits to them are not written back to Marker.
 */
using System.Windows;
using ELTENOR.Library;

namespace ELTENOR.WPFChartLibrary
{
    public class BindingRangeMarker : DependencyObject
    {
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime",
            typeof(double), typeof(BindingRangeMarker), new FrameworkPropertyMetadata(0d));

        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime",
            typeof(double), typeof(BindingRangeMarker), new FrameworkPropertyMetadata(0d));

        public RangeMarker Marker { get; private set; }

        public double StartTime
        {
            get { return (double)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public double EndTime
        {
            get { return (double)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public BindingRangeMarker(RangeMarker marker)
        {
            Marker = marker;
            StartTime = marker.Start;
            EndTime = marker.End;
        }
    }
}
