// Stand-in for DynamicDataDisplay's plotter element contract (a renderer library, not served),
// written from this project's callers (026 GraphElementHolder): an element knows the plotter whose
// Children hold it, and can take itself off it.
namespace Microsoft.Research.DynamicDataDisplay
{
    public interface IPlotterElement
    {
        ChartPlotter Plotter { get; }

        void OnPlotterAttached(ChartPlotter plotter);

        void OnPlotterDetaching(ChartPlotter plotter);
    }

    public static class PlotterElementExtensions
    {
        public static void RemoveFromPlotter(this IPlotterElement element)
        {
            element.Plotter?.Children.Remove(element);
        }
    }
}
