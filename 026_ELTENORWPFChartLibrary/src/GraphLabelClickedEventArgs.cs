using System;

namespace ELTENOR.WPFChartLibrary
{
    /// <summary>
    /// Carries the payload of the GraphLabel that was clicked.
    /// </summary>
    public class GraphLabelClickedEventArgs : EventArgs
    {
        public object Data { get; }

        public GraphLabelClickedEventArgs(object data)
        {
            Data = data;
        }
    }
}
