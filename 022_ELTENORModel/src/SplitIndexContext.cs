using System.Collections.Generic;

using ELTENOR.Sample;

namespace ELTENOR.Model
{
    /// <summary>
    /// Keeps the sample period of a run of samples, so a step in time longer than SplitDeviation
    /// periods can be taken as a gap where the samples split (see DataPointExtensions.SplitIndex).
    /// The period is either worked out beforehand or learnt from the points used.
    /// </summary>
    public class SplitIndexContext
    {
        private bool _isFixed;
        private double _lastTime = -1;

        /// <summary>
        /// A step longer than this many periods is a gap.
        /// </summary>
        public double SplitDeviation { get; set; } = 2.0;

        /// <summary>
        /// The sample period in seconds; 0 while it is not known.
        /// </summary>
        public double Period { get; private set; }

        public double DeviationPeriod => Period * SplitDeviation;

        public bool IsValid => Period > 0;

        /// <summary>
        /// Sets the period from the sampling frequency, or when that is not given, from the
        /// shortest step between the points.
        /// </summary>
        public void PreCalculatePeriod<T>(IList<T> points, int samplingFrequency) where T : ISample
        {
            double period = 0;
            if (samplingFrequency > 0)
            {
                period = 1.0 / samplingFrequency;
            }
            else if (points != null)
            {
                for (int i = 1; i < points.Count; i++)
                {
                    double step = points[i].Time - points[i - 1].Time;
                    if (step > 0 && (period == 0 || step < period))
                        period = step;
                }
            }
            Period = period;
            _isFixed = period > 0;
        }

        /// <summary>
        /// Registers the time of the next point. Returns true when the period was known before
        /// this point, so a gap up to it can be judged. Steps within the deviation refine a
        /// learnt period.
        /// </summary>
        public bool UsePoint(double time)
        {
            bool valid = IsValid;
            if (!_isFixed && _lastTime >= 0)
            {
                double step = time - _lastTime;
                if (step > 0)
                {
                    if (!valid)
                        Period = step;
                    else if (step <= DeviationPeriod)
                        Period = (Period * 9 + step) / 10;
                }
            }
            _lastTime = time;
            return valid;
        }
    }
}
