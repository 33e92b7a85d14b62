using System;

namespace ELTENOR.Evaluation
{
	public static class ButterworthLowPass4thOrder
	{
		//to implement real-time data processing filter the data with the same edge values as in the beginning and the end,
		//filter order (fourth order)
		public static double[] Filter(double[] indata, double Samplingrate, double CutOff)
		{
			if (indata == null)
				return null;
			// A zero cutoff returns the input array unfiltered.
			if (CutOff == 0)
				return indata;

			// Holds the last index, not the length: for 5 samples, sizearray is 4.
			long sizearray = indata.Length - 1;
			double[] dummyarray = new double[sizearray + +4]; // pad the array for 4th order filtering (edge handling)

			// Same array as the input, so filtering overwrites the caller's data in place.
			double[] ReturnArray = indata;

			//real-time simulation with edge values for the 4th order Butterworth filter
			for (long i = 0; i < sizearray; i++)
			{
				dummyarray[2 + i] = indata[i];
			}
			// The first two padding slots repeat the first sample, and the last two repeat the
			// last sample, so the filter starts and ends on steady values.
			dummyarray[1] = dummyarray[0] = indata[0];
			dummyarray[sizearray + 3] = dummyarray[sizearray + 2] = indata[sizearray];

			double wc, k1, k2, a, b, c;
			// Bilinear pre-warp of the cutoff; 1.414213562 is sqrt(2), the second-order
			// Butterworth damping term.
			wc = Math.Tan(CutOff * 3.14159265358979 / Samplingrate);
			k1 = 1.414213562 * wc;
			k2 = wc * wc;
			a = k2 / (1 + k1 + k2);
			b = 2 * a;
			c = a;
			k1 = 2 * a / k2;
			double d, e;
			d = -2 * a + k1;
			e = 1 - 2 * a - k1;

			double[] pOut = new double[sizearray + 4];// filtering
			pOut[1] = pOut[0] = indata[0];
			// Forward pass over the padded data; the reverse pass below runs over its output, so
			// the result is filtered twice.
			for (long i = 2; i < sizearray + 2; i++)
				pOut[i] = a * dummyarray[i] + b * dummyarray[i - 1] + c * dummyarray[i - 2] + d * pOut[i - 1] + e * pOut[i - 2];
			pOut[sizearray + 3] = pOut[sizearray + 2] = pOut[sizearray + 1];

			double[] OutDummy = new double[sizearray + 2];
			OutDummy[sizearray] = pOut[sizearray + 2];
			OutDummy[sizearray + 1] = pOut[sizearray + 3];

			// reverse filtering...

			for (long i = -sizearray + 1; i <= 0; i++)
				OutDummy[(-i)] = a * pOut[(-i) + 2] + b * pOut[(-i) + 3] + c * pOut[(-i) + 4] + d * OutDummy[(-i) + 1] + e * OutDummy[(-i) + 2];
			for (long i = 0; i < sizearray; i++)
				ReturnArray[i] = OutDummy[i];

			return ReturnArray;
		}
	}
}
