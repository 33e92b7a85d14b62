// Stand-in for MathNet.Filtering's Butterworth IirCoefficients (the library is not served here):
// a small replacement written from this project's callers (017 COPUtils). It designs the digital
// Butterworth low-pass filter for real and returns its transfer function in the form the
// caller's IIRFilter consumes: numerator b and denominator a, both of length order + 1, a[0] = 1.
using System;
using System.Numerics;

namespace MathNet.Filtering.Butterworth
{
    public static class IirCoefficients
    {
        /// <summary>
        /// Lowest-order Butterworth low-pass that passes frequencies up to passbandFreq with at most
        /// passbandRipple dB loss and damps frequencies from stopbandFreq on by at least
        /// stopbandAttenuation dB. Frequencies are normalised to the sampling rate (f / fs, below 0.5).
        /// The cut-off is placed so that the pass band edge is met exactly.
        /// </summary>
        public static (double[] numerator, double[] denominator) LowPass(double passbandFreq, double stopbandFreq, double passbandRipple, double stopbandAttenuation)
        {
            // Pre-warped analogue edge frequencies of the bilinear transform.
            double wp = Math.Tan(Math.PI * passbandFreq);
            double ws = Math.Tan(Math.PI * stopbandFreq);
            double gs = Math.Pow(10, stopbandAttenuation / 10) - 1;
            double gp = Math.Pow(10, passbandRipple / 10) - 1;
            int order = Math.Max(1, (int)Math.Ceiling(Math.Log10(gs / gp) / (2 * Math.Log10(ws / wp))));
            double wc = wp / Math.Pow(gp, 1.0 / (2 * order));

            // Analogue poles on the left half circle of radius wc, mapped by z = (1 + s) / (1 - s);
            // all zeros land on z = -1.
            Complex[] poles = new Complex[order];
            for (int k = 0; k < order; k++)
            {
                Complex s = wc * Complex.Exp(new Complex(0, Math.PI * (2 * k + order + 1) / (2 * order)));
                poles[k] = (1 + s) / (1 - s);
            }

            double[] a = ExpandReal(poles);
            double[] b = new double[order + 1];
            b[0] = 1;
            for (int i = 1; i <= order; i++)
            {
                b[i] = b[i - 1] * (order - i + 1) / i;
            }

            // Unity gain at DC: H(z = 1) = sum(b) / sum(a).
            double sumA = 0, sumB = 0;
            for (int i = 0; i <= order; i++)
            {
                sumA += a[i];
                sumB += b[i];
            }
            for (int i = 0; i <= order; i++)
            {
                b[i] *= sumA / sumB;
            }
            return (b, a);
        }

        // Coefficients of prod(1 - r z^-1), highest power of z first; conjugate pairs make them real.
        static double[] ExpandReal(Complex[] roots)
        {
            Complex[] c = new Complex[roots.Length + 1];
            c[0] = Complex.One;
            for (int r = 0; r < roots.Length; r++)
            {
                for (int i = r + 1; i > 0; i--)
                {
                    c[i] -= roots[r] * c[i - 1];
                }
            }
            double[] result = new double[c.Length];
            for (int i = 0; i < c.Length; i++)
            {
                result[i] = c[i].Real;
            }
            return result;
        }
    }
}
