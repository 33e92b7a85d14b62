/*
 * Draws sample actions as straight lines across the chart at each action's time, horizontal or
 * vertical according to IsVertical, and coloured and weighted by the action's name. It remembers
 * the last action drawn. A new action at the same moment, or one that starts right after the
 * previous one ended, replaces the previous line instead of stacking on it.
 */
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using ELTENOR.Sample;
using ELTENOR.Library;

namespace ELTENOR.WPFChartLibrary
{
    internal class JumpGraphActions : GraphElementHolder
    {
        public bool IsVertical { get; }

        public JumpGraphActions(ChartPlotter graph, bool isVertical) : base(graph)
        {
            IsVertical = isVertical;
        }

        ISampleAction _lastAction = null;
        public void AddAction(ISampleAction action)
        {
            if (action == null)
            {
                return;
            }

            if (_lastAction != null)
            {
                // Example: a last action at 12.00 flagged IsLast, followed by an IsFirst action at
                // 12.05, is under 0.1 apart, so the older line is removed before the new one is
                // drawn.
                if (action.Time == _lastAction.Time ||
                    _lastAction.IsLast && action.IsFirst && (action.Time - _lastAction.Time) < 0.1)
                {
                    RemoveElement(_graphElements.LastItem());
                }
            }
            SimpleLine graphElement;

            if (!IsVertical)
            {
                graphElement = new HorizontalLine(action.Time)
                {
                    Stroke = new SolidColorBrush(_ActionColour(action))
                };
            }
            else
            {
                graphElement = new VerticalLine(action.Time)
                {
                    Stroke = new SolidColorBrush(_ActionColour(action))
                };
            }

            graphElement.StrokeThickness = _ActionThickness(action);

            Brush stroke = graphElement.Stroke;
            graphElement.Fill = stroke;

            AddGraphElement(graphElement, true);
            _lastAction = action;
        }

        static Color _ActionColour(ISampleAction action)
        {
            if (action != null && action.Name.IsEmptyOrWhiteSpace())
            {
                return Colors.Red;
            }
            switch (action.Name)
            {
                case "Started":
                case "Stopped":
                case "Unpaused":
                    return Colors.DarkCyan;
                case "Paused":
                    return Colors.Orange;
                default:
                    return Colors.Purple;
            }
        }

        static double _ActionThickness(ISampleAction action)
        {
            if (action != null && action.Name.IsEmptyOrWhiteSpace())
            {
                return 10d;
            }
            // A first action other than Started is drawn thinner than the normal 2, while blank
            // names get the widest line.
            if (action.IsFirst && action.Name != "Started")
            {
                return 1.2d;
            }
            return 2d;
        }
    }
}
