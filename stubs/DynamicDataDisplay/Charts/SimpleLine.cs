// Stand-in for DynamicDataDisplay's SimpleLine, HorizontalLine and VerticalLine (a WPF chart
// renderer, not served), written from this project's callers (026 JumpGraphActions): a marker line
// at one data value, with the shape's Stroke, StrokeThickness and Fill. It draws nothing.
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public abstract class SimpleLine : Shape, IPlotterElement
    {
        protected SimpleLine(double value)
        {
            Value = value;
        }

        /// <summary>The data coordinate the line stands at.</summary>
        public double Value { get; set; }

        public ChartPlotter Plotter { get; private set; }

        protected override Geometry DefiningGeometry => Geometry.Empty;

        public void OnPlotterAttached(ChartPlotter plotter)
        {
            Plotter = plotter;
        }

        public void OnPlotterDetaching(ChartPlotter plotter)
        {
            Plotter = null;
        }
    }

    /// <summary>A line across the chart at the Y value.</summary>
    public class HorizontalLine : SimpleLine
    {
        public HorizontalLine(double value) : base(value)
        {
        }
    }

    /// <summary>A line across the chart at the X value.</summary>
    public class VerticalLine : SimpleLine
    {
        public VerticalLine(double value) : base(value)
        {
        }
    }
}
