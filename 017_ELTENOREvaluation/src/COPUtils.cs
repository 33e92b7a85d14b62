using MathNet.Filtering.Butterworth;

namespace ELTENOR.Evaluation
{
	public static class COPUtils
	{
		public const int COP_SAMPLING_FREQUENCY = 100;
		public const double COP_CUTOFF_FREQUENCY = 10.0;

		public static (double[], double[]) TrajectoryFilterCoefficients(double samplingFrequency, double cutoffFrequency)
		{
			// We can't use band-pass filters, or the convolution will modify the point values in valid sections
			// Use low-pass filter.
			return IirCoefficients.LowPass(
				cutoffFrequency / samplingFrequency,
				cutoffFrequency * 1.2 / samplingFrequency,
				1,
				5);
		}
	}
}
