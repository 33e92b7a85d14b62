// Stand-in for DynamicDataDisplay's LineGraph (a WPF chart renderer, not served): a plain stand-in
// written from this project's callers (026 JumpGraphPoints). It holds its data source and pen and
// draws nothing.
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class LineGraph : FrameworkElement, IPlotterElement
    {
        public LineGraph(IPointDataSource pointSource)
        {
            DataSource = pointSource;
        }

        public IPointDataSource DataSource { get; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }

        public string Description { get; set; }

        /// <summary>Whether points are thinned out before drawing.</summary>
        public bool FilteringEnabled { get; set; } = true;

        public ChartPlotter Plotter { get; private set; }

        public void OnPlotterAttached(ChartPlotter plotter)
        {
            Plotter = plotter;
        }

        public void OnPlotterDetaching(ChartPlotter plotter)
        {
            Plotter = null;
        }
    }
}
