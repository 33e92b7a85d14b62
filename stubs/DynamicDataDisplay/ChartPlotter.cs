// Stand-in for DynamicDataDisplay's ChartPlotter (a WPF chart renderer, not served): a plain
// stand-in written from this project's callers (026). It keeps its chart elements in Children and
// draws nothing.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class ChartPlotter : Control
    {
        public ChartPlotter()
        {
            Children = new PlotterChildrenCollection(this);
        }

        public PlotterChildrenCollection Children { get; }

        /// <summary>Adds a line graph of the data source to Children and returns it.</summary>
        public LineGraph AddLineGraph(IPointDataSource pointSource, double lineThickness, string description)
        {
            var graph = new LineGraph(pointSource) { StrokeThickness = lineThickness, Description = description };
            Children.Add(graph);
            return graph;
        }
    }

    /// <summary>The plotter's elements; adding or removing one attaches it to or detaches it from the plotter.</summary>
    public sealed class PlotterChildrenCollection : Collection<IPlotterElement>
    {
        readonly ChartPlotter _plotter;

        internal PlotterChildrenCollection(ChartPlotter plotter)
        {
            _plotter = plotter;
        }

        protected override void InsertItem(int index, IPlotterElement item)
        {
            base.InsertItem(index, item);
            item.OnPlotterAttached(_plotter);
        }

        protected override void SetItem(int index, IPlotterElement item)
        {
            this[index].OnPlotterDetaching(_plotter);
            base.SetItem(index, item);
            item.OnPlotterAttached(_plotter);
        }

        protected override void RemoveItem(int index)
        {
            this[index].OnPlotterDetaching(_plotter);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (IPlotterElement item in this)
            {
                item.OnPlotterDetaching(_plotter);
            }
            base.ClearItems();
        }
    }
}
