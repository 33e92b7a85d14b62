using ELTENOR.Sample;

namespace ELTENOR.Model
{
    /// <summary>
    /// The graphs worked out from the force of a trial by integration: acceleration, velocity,
    /// power, impulse and displacement, one point per force sample.
    /// </summary>
    public class PerformanceGraphs
    {
        public SampleList<DataPoint> AccelerationGraph { get; }
        public SampleList<DataPoint> VelocityGraph { get; }
        public SampleList<DataPoint> PowerGraph { get; }
        public SampleList<DataPoint> ImpulseGraph { get; }
        public SampleList<DataPoint> DisplacementGraph { get; }

        /// <summary>
        /// True when the graphs hold points.
        /// </summary>
        public bool IsCalculated => VelocityGraph?.Count > 0;

        /// <summary>
        /// Empty graphs, filled point by point by the caller.
        /// </summary>
        public PerformanceGraphs() : this(new SampleList<DataPoint>(), new SampleList<DataPoint>(), new SampleList<DataPoint>(), new SampleList<DataPoint>(), new SampleList<DataPoint>()) { }

        /// <summary>
        /// Net impulse between two sample indices, read from the cumulative impulse graph and
        /// stamped with the time of iTo.
        /// </summary>
        public DataPoint Impulse(int iFrom, int iTo) => new DataPoint(ImpulseGraph[iTo].Time, 0, 0, ImpulseGraph[iTo].Z - ImpulseGraph[iFrom].Z);

        public PerformanceGraphs(SampleList<DataPoint> accelerationGraph, SampleList<DataPoint> velocityGraph, SampleList<DataPoint> powerGraph,
            SampleList<DataPoint> impulseGraph, SampleList<DataPoint> displacementGraph)
        {
            AccelerationGraph = accelerationGraph;
            VelocityGraph = velocityGraph;
            PowerGraph = powerGraph;
            ImpulseGraph = impulseGraph;
            DisplacementGraph = displacementGraph;
        }
    }
}
