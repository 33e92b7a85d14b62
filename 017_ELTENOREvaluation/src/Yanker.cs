using System;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Evaluation
{
    public static class Yanker
    {
        /// <summary>
        /// This function low pass filters the vertical point load at the given cut off (when above 0.1 Hz),
        /// then uses a center difference method to create the yank values.
        /// </summary>
        public static SampleList<DataPoint> GenerateFilteredYankCurve(
            ISampleList<DataPoint> points, int samplingFrequency, double cutOff, bool rectified = true)
        {
            if (points == null)
                return null;

            // Filter out the noise.
            var filteredCurve = cutOff > .1 ? Smoother.LowPassFilter(points, ResultLimb.Both, samplingFrequency, cutOff) : points;

            // Use a center difference interval.
            SampleList<DataPoint> filteredYankCurve = new SampleList<DataPoint>();
            // Central difference spans two samples. At 1000 Hz the step is 0.002 s, so a Z change
            // of 4 between neighbours gives a yank of 2000.
            var step = 2.0 / samplingFrequency;
            for (int i = 0; i < filteredCurve.Count; i++)
            {
                double yank = 0;
                // The first two and last two samples stay at zero, so the output has the same
                // count and times as the input.
                if (i > 1 && i < filteredCurve.Count - 2)
                {
                    yank = (filteredCurve[i + 1].Z - filteredCurve[i - 1].Z) / step;
                    if (rectified) yank = Math.Abs(yank);
                }

                // The yank is split into two equal halves, 1000 and 1000 for a yank of 2000.
                filteredYankCurve.Add(new DataPoint(filteredCurve[i].Time, yank / 2, yank / 2));
            }
            return filteredYankCurve;
        }

        /// <summary>
        /// This function creates the filtered yank curve, then uses another center difference method to create the derivative.
        /// </summary>
        /// <remarks> if rectified is false, the yanker will startup the curve negatively, as there would be an unobtainable
        /// dip before the yank starts up. Therefore the default for rectified is true </remarks>
        public static SampleList<DataPoint> GenerateFilteredYankDerivativeCurve(
            ISampleList<DataPoint> points, int samplingFrequency, double cutOff, out SampleList<DataPoint> filteredYankCurve, bool rectified = true)
        {
            // This is cleared first so a null input leaves the out value null.
            filteredYankCurve = null;

            if (points == null)
                return null;

            // Create the filtered yank curve
            var yankCurve = GenerateFilteredYankCurve(points, samplingFrequency, cutOff, rectified);

            // Now create the yank derivative.
            SampleList<DataPoint> filteredYankDerivativeCurve = new SampleList<DataPoint>();
            var step = 2.0 / samplingFrequency;
            for (int i = 0; i < yankCurve.Count; i++)
            {
                double yank = 0;
                // The margin is one sample wider than in the yank curve, whose own edge samples
                // are zero. A difference across them would give false spikes.
                if (i > 2 && i < yankCurve.Count - 3)
                {
                    // The derivative is not rectified, even when the yank curve is.
                    yank = (yankCurve[i + 1].Z - yankCurve[i - 1].Z) / step;
                }

                filteredYankDerivativeCurve.Add(new DataPoint(yankCurve[i].Time, yank / 2, yank / 2));
            }
            filteredYankCurve = yankCurve;
            return filteredYankDerivativeCurve;
        }

        /// <summary>
        /// This function creates the filtered yank curve, then uses another center difference method to create the derivative.
        /// </summary>
        /// <remarks>if rectified is false, the yanker will startup the curve negatively, as there would be an unobtainable
        /// dip before the yank starts up. Therefore the default for rectified is true </remarks>
        public static SampleList<DataPoint> GenerateFilteredYankDerivativeCurve(
            ISampleList<DataPoint> points, int samplingFrequency, double cutOff, bool rectified = true)
        {
            // invoke  the master version of this function.
            return GenerateFilteredYankDerivativeCurve(points, samplingFrequency, cutOff, out _, rectified);
        }
    }
}
