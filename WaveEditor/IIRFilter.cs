using System;

namespace WaveEditor
{
    /// <summary>
    /// Zero-phase IIR low-pass smoothing of curves sampled once per statistics step.
    /// </summary>
    internal class IIRFilter
    {
        /// <summary>
        /// 2nd-order Butterworth low-pass, cutoff 0.04 of Nyquist (about 0.04 Hz at a 0.51 s
        /// step, i.e. periods above about 25 s pass). Gives the slow baseline.
        /// </summary>
        internal readonly (double[] B, double[] A) FilterEnergy = Butterworth2(0.04);

        /// <summary>
        /// 2nd-order Butterworth low-pass, cutoff 0.25 of Nyquist (about 0.25 Hz at a 0.51 s
        /// step). Removes frame-to-frame jitter but keeps peaks a few seconds wide.
        /// </summary>
        internal readonly (double[] B, double[] A) FilterKL = Butterworth2(0.25);

        /// <summary>
        /// Filters x forwards, then the result backwards, so the output has no phase shift. Each
        /// end is padded with an odd reflection of 3 * order samples, and each pass starts in the
        /// steady state for its first sample, so the ends do not ring.
        /// </summary>
        internal float[] FiltFilt(float[] x, (double[] B, double[] A) filter)
        {
            int n = x.Length;
            if (n == 0)
                return new float[0];
            int pad = Math.Min(n - 1, 3 * (filter.A.Length - 1));
            double[] y = new double[n + 2 * pad];
            for (int i = 0; i < y.Length; i++)
            {
                int j = i - pad;
                y[i] = j < 0 ? 2 * x[0] - x[-j] : j >= n ? 2 * x[n - 1] - x[2 * (n - 1) - j] : x[j];
            }
            Filter(y, filter);
            Array.Reverse(y);
            Filter(y, filter);
            Array.Reverse(y);

            float[] result = new float[n];
            for (int i = 0; i < n; i++)
                result[i] = (float)y[i + pad];
            return result;
        }

        // Direct form II transposed, in place. The state starts as if y[0] had been the input
        // forever, which needs a DC gain of 1.
        private static void Filter(double[] y, (double[] B, double[] A) filter)
        {
            double[] b = filter.B, a = filter.A, z = new double[a.Length];
            for (int k = a.Length - 2; k >= 0; k--)
                z[k] = z[k + 1] + (b[k + 1] - a[k + 1]) * y[0];
            for (int i = 0; i < y.Length; i++)
            {
                double x = y[i];
                y[i] = b[0] * x + z[0];
                for (int k = 0; k < a.Length - 1; k++)
                    z[k] = b[k + 1] * x - a[k + 1] * y[i] + z[k + 1];
            }
        }

        // Bilinear-transform design; cutoff is a fraction of the Nyquist frequency.
        private static (double[] B, double[] A) Butterworth2(double cutoff)
        {
            double k = Math.Tan(Math.PI * cutoff / 2), norm = 1 / (1 + Math.Sqrt(2) * k + k * k);
            double b0 = k * k * norm;
            return (new[] { b0, 2 * b0, b0 }, new[] { 1, 2 * (k * k - 1) * norm, (1 - Math.Sqrt(2) * k + k * k) * norm });
        }
    }
}
