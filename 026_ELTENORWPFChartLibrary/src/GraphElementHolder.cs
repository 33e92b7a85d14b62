/*
 * Keeps a list of the plotter elements it has added so they can be removed as a group, one at a
 * time, or looked up by type. When Graph is set, removal goes through the plotter's Children
 * collection. When Graph is null, each element is asked to remove itself from its plotter.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Research.DynamicDataDisplay;

namespace ELTENOR.WPFChartLibrary
{
    internal class GraphElementHolder
    {
        public ChartPlotter Graph { get; }

        // List to hold graph elements
        protected List<IPlotterElement> _graphElements = new List<IPlotterElement>();

        public GraphElementHolder(ChartPlotter graph)
        {
            this.Graph = graph;
        }

        // Adds single graph element
        public void AddGraphElement(IPlotterElement element, bool addChild)
        {
            // Passing addChild false only tracks an element that is already on the plotter, as
            // with the line graphs JumpGraphPoints adds through AddLineGraph.
            if (addChild && Graph != null)
            {
                Graph.Children.Add(element);
            }
            _graphElements.Add(element);
        }

        // Removes all graph items
        public void RemoveGraphElements()
        {
            if (_graphElements.Count == 0)
            {
                return;
            }

            if (Graph == null)
            {
                foreach (IPlotterElement element in _graphElements)
                {
                    element.RemoveFromPlotter();
                }
            }
            else
            {
                foreach (IPlotterElement element in _graphElements)
                {
                    Graph.Children.Remove(element);
                }
            }
            _graphElements.Clear();
        }

        // Remove element
        protected void RemoveElement(IPlotterElement element)
        {
            // Null or untracked elements are ignored, so removing the same element a second time
            // has no effect.
            if ((element == null) || !_graphElements.Contains(element))
            {
                return;
            }

            if (Graph == null)
            {
                element.RemoveFromPlotter();
            }
            else
            {
                Graph.Children.Remove(element);
            }
            _graphElements.Remove(element);
        }

        // Returns a list of graph elements based on their type
        public List<IPlotterElement> GetGraphElements(System.Type type)
        {
            // Matches the exact runtime type only; elements of derived types are not returned.
            return _graphElements.Where(element => element.GetType() == type).ToList();
        }
    }
}
