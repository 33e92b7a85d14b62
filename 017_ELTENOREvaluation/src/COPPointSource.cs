using System;
using System.Collections.Generic;
using System.Linq;

using ELTENOR.Sample;
using ELTENOR.Model;

namespace ELTENOR.Evaluation
{
    /// <summary>
    /// A source of live COP data.
    /// Note: if used to render live ellipses, most recent points are stored in temp lists; these are flushed when starting a new trial
    /// </summary>
    public class COPPointSource : ICOPPointSource
    {
        private int _samplingFrequency = 100;
        private int _subsamplingFrequency = 100;
        private int _rawPointsPerCOPPoint = 1;
        private readonly SampleList<COPPoint> _sampleBuffer = new SampleList<COPPoint>();

        private int _rawPointsReceived;
        private IIRFilter _filterXLeft, _filterYLeft, _filterXRight, _filterYRight;
        private COPPoint _prevCOPPoint;
        private CovarianceEllipse _ellipseLeft, _ellipseRight;
        private double _ellipseStartTime;
        private bool _ellipseReset, _ellipseTransition;

        // events
        // ReSharper disable once InconsistentNaming
        public event EventHandler<COPPointsReceivedEventArgs> COPPointsReceived;

        // internal interfaces
        public int PlatformIdx { get; set; }

        /// <summary>
        /// The source sampling frequency (Hz).
        /// This property must be set.
        /// If smoothing is enabled, the smoothing calculations are done at this rate.
        /// </summary>
        public int SamplingFrequency
        {
            get { return _samplingFrequency; }
            set
            {
                // A frequency below 10 Hz is refused; every accepted change resets buffers,
                // filters and ellipses.
                if (value < 10)
                    throw new InvalidOperationException($"Sampling frequency must not be below {10}Hz");
                _samplingFrequency = value;
                Reset();
            }
        }

        /// <summary>
        /// The output sampling frequency (Hz).
        /// This property must be set.
        /// </summary>
        public int SubsamplingFrequency
        {
            get { return _subsamplingFrequency; }
            set
            {
                // Zero is refused because Reset divides by this value.
                if (value < 1)
                    throw new InvalidOperationException("A non-zero subsampling frequency must be set");
                _subsamplingFrequency = value;
                Reset();
            }
        }

        /// <summary>
        /// The calculated COP ellipse start time (UTC).
        /// </summary>
        public double EllipseStartTime => _ellipseStartTime;

        /// <summary>
        /// COP Point Source default constructor.
        /// </summary>
        public COPPointSource()
        {
        }

        /// <summary>
        /// Constructs a live COP point source.
        /// </summary>
        /// <param name="samplingFrequency">The source sampling frequency (Hz).</param>
        /// <param name="platformIdx">The platform location index.</param>
        public COPPointSource(int samplingFrequency, int platformIdx)
        {
            // Goes through the setter, so validation and Reset run.
            SamplingFrequency = samplingFrequency;
            PlatformIdx = platformIdx;
        }

        /// <summary>
        /// Empties buffers and resets filters.
        /// Must be called before first use, if not valid filter property values set.
        /// </summary>
        public void Clear()
        {
            if (SamplingFrequency < 1)
                throw new InvalidOperationException("A valid sampling frequency must be set");
            if (SubsamplingFrequency < 1)
                throw new InvalidOperationException("A valid subsampling frequency must be set");
            // Needed because integer division would otherwise give zero raw points per output
            // point, which Reset then clamps to 1.
            if (SamplingFrequency < SubsamplingFrequency)
                throw new InvalidOperationException("Subsampling frequency must not be greater than sampling frequency");

            Reset();
        }

        /// <summary>
        /// Adds sample point to the queue.
        /// Generates and distributes new COP points according to current options.
        /// </summary>
        /// <param name="samplePoint">The sample point.</param>
        public void AddSamplePoint(SamplePoint samplePoint)
        {
            // Returns null until enough raw points are buffered, so most calls emit nothing.
            var newPoint = ProcessSamplePoint(samplePoint, out var isReset);

            // emit result if we have one (depends on desired subsampling frequency)
            if (newPoint != null)
            {
                // The event carries ellipses for both sides; a reset point comes first, so its
                // index is 0, and -1 means no reset.
                var args = new COPPointsReceivedEventArgs(PlatformIdx,
                    new SampleList<COPPoint> { newPoint },
                    new COPCovarianceEllipse()
                    {
                        EllipseLeft = _ellipseLeft.Calculate95Ellipse(),
                        EllipseRight = _ellipseRight.Calculate95Ellipse()
                    },
                    isReset ? 0 : -1);
                COPPointsReceived?.Invoke(this, args);
            }
        }

        /// <summary>
        /// Adds a list of sample points to the queue.
        /// Generates and distributes new COP points according to current options.
        /// </summary>
        /// <param name="samplePoints">The sample points.</param>
        public void AddSamplePoints(IEnumerable<SamplePoint> samplePoints)
        {
            // only add if X/Y values are available
            if (samplePoints == null || !samplePoints.Any() || !samplePoints.First().HasCOPValues)
                return;

            var newPoints = new SampleList<COPPoint>();
            var resetIndex = -1;

            foreach (var samplePoint in samplePoints)
            {
                var newPoint = ProcessSamplePoint(samplePoint, out var isReset);
                if (newPoint != null)
                {
                    // A later reset in the same batch overwrites an earlier one, so only the last
                    // reset position is reported.
                    if (isReset)
                        resetIndex = newPoints.Count;
                    newPoints.Add(newPoint);
                }
            }

            // emit result if we have one (depends on desired subsampling frequency)
            if (newPoints.Count != 0)
            {
                var args = new COPPointsReceivedEventArgs(PlatformIdx, newPoints,
                    new COPCovarianceEllipse()
                    {
                        EllipseLeft = _ellipseLeft.Calculate95Ellipse(),
                        EllipseRight = _ellipseRight.Calculate95Ellipse()
                    },
                    resetIndex);
                COPPointsReceived?.Invoke(this, args);
            }
        }

        /// <summary>
        /// Adds a list of source data points to the queue.
        /// Generates and distributes new COP points according to current options.
        /// </summary>
        /// <param name="dataPoints">The data points.</param>
        public void AddDataPoints(IEnumerable<DataPoint> dataPoints)
        {
            if (dataPoints == null)
                return;

            AddSamplePoints(dataPoints.Select(d => d.SourceSamplePoint));
        }

        /// <summary>
        /// Sets the point time and then resets the COP ellipse if the start time has increased; use to determine trial start in real time.
        /// </summary>
        /// <param name="startTime">The new start time.</param>
        public void SetEllipseStartTime(double startTime)
        {
            // Equal times are a no-op; an earlier time only moves the start without clearing the
            // ellipses.
            if (startTime == _ellipseStartTime)
                return;
            // reset only if starting a new (non-simulated) trial
            if (startTime > _ellipseStartTime)
            {
                // Null-conditional because the ellipses exist only after the first sample has set
                // up the filters.
                _ellipseLeft?.Reset();
                _ellipseRight?.Reset();
                // The reset flag marks the next output point, while the transition flag waits for
                // the first point at or after the start time.
                _ellipseReset = true;
                _ellipseTransition = true;
            }
            _ellipseStartTime = startTime;
        }

        // internal functions
        protected void Reset()
        {
            _prevCOPPoint = null;
            // Integer division: 1000 Hz in and 100 Hz out gives 10 raw points per COP point; 150
            // and 100 give 1.
            _rawPointsPerCOPPoint = Math.Max(SamplingFrequency / SubsamplingFrequency, 1);
            _rawPointsReceived = 0;
            // Also clears the ellipse start time, so the next SetEllipseStartTime call above 0
            // counts as a new trial.
            _ellipseStartTime = 0.0;
            _sampleBuffer.Clear();
            _filterXLeft = null;
            _filterYLeft = null;
            _filterXRight = null;
            _filterYRight = null;
            _ellipseLeft = null;
            _ellipseRight = null;
            _ellipseReset = false;
            _ellipseTransition = false;
        }

        protected void SetupFilters()
        {
            // set up filters with default parameters
            var coeffs = COPUtils.TrajectoryFilterCoefficients(SamplingFrequency, 10.0);
            _filterXLeft = new IIRFilter(coeffs.Item1, coeffs.Item2);
            _filterYLeft = new IIRFilter(coeffs.Item1, coeffs.Item2);
            _filterXRight = new IIRFilter(coeffs.Item1, coeffs.Item2);
            _filterYRight = new IIRFilter(coeffs.Item1, coeffs.Item2);

            _ellipseLeft = new CovarianceEllipse();
            _ellipseRight = new CovarianceEllipse();
        }

        protected COPPoint ProcessSamplePoint(SamplePoint dataPoint, out bool isReset)
        {
            if (_filterXLeft == null)
                SetupFilters();

            // prepare for averaging; first, smooth the data points as they are added by using a Butterworth filter
            var newPoint = new COPPoint(dataPoint.Time, _filterXLeft.ProcessSample(dataPoint.ForceLeft.COPx), _filterYLeft.ProcessSample(dataPoint.ForceLeft.COPy),
                _filterXRight.ProcessSample(dataPoint.ForceRight.COPx), _filterYRight.ProcessSample(dataPoint.ForceRight.COPy));
            _sampleBuffer.Add(newPoint);
            _rawPointsReceived++;
            isReset = false;

            // calculate subsampled points
            if (_rawPointsReceived == _rawPointsPerCOPPoint)
            {
                // first account for ellipse resets
                if (_ellipseReset)
                {
                    isReset = true;
                    _ellipseReset = false;
                }

                // The previous point is passed to the averaging step; its exact use there is not
                // shown here.
                var copPoint = _sampleBuffer.Average(_prevCOPPoint);
                // Points earlier than the start time are emitted but kept out of the ellipse.
                if (copPoint.Time >= _ellipseStartTime)
                {
                    // first account for ellipse transitions
                    if (_ellipseTransition)
                    {
                        isReset = true;
                        _ellipseTransition = false;
                    }

                    _ellipseLeft.ProcessSample(copPoint.COPLeft.X, copPoint.COPLeft.Y);
                    _ellipseRight.ProcessSample(copPoint.COPRight.X, copPoint.COPRight.Y);
                }

                _prevCOPPoint = copPoint;

                _sampleBuffer.Clear();
                _rawPointsReceived = 0;

                return copPoint;
            }

            return null;
        }
    }
}
