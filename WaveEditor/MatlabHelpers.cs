using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    /// <summary>
    /// Counterparts of the MATLAB functions the segmentation code was ported from.
    /// </summary>
    internal static class MatlabHelpers
    {
        /// <summary>
        /// True at local maxima above threshold. A flat top counts once, at its middle. NaN is
        /// never a peak and counts as lower than any value. With includeEdges a first or last
        /// value above its only neighbour is a peak too.
        /// </summary>
        internal static bool[] GetPeaks(float[] x, float threshold = 0, bool includeEdges = true)
        {
            bool[] peaks = new bool[x.Length];
            for (int i = 0; i < x.Length; )
            {
                // [i, end] is a run of equal values.
                int end = i;
                while (end + 1 < x.Length && x[end + 1] == x[i])
                    end++;
                bool rises = i > 0 ? !(x[i - 1] >= x[i]) : includeEdges;
                bool falls = end < x.Length - 1 ? !(x[end + 1] >= x[i]) : includeEdges;
                if (x[i] > threshold && rises && falls)
                    peaks[(i + end) / 2] = true;
                i = end + 1;
            }
            return peaks;
        }

        /// <summary>
        /// Indices of the true values, ascending.
        /// </summary>
        internal static IEnumerable<int> Find(bool[] x)
        {
            return Enumerable.Range(0, x.Length).Where(i => x[i]);
        }

        /// <summary>
        /// Indices of peaks at least minHeight high, ascending. NaN values are skipped. Of two
        /// peaks closer than minDistance only the higher is kept.
        /// </summary>
        internal static List<int> FindPeaks(float[] x, float minHeight, int minDistance)
        {
            List<int> byHeight = Find(GetPeaks(x, float.NegativeInfinity)).Where(i => x[i] >= minHeight)
                .OrderByDescending(i => x[i]).ToList();
            List<int> kept = new List<int>();
            foreach (int i in byHeight)
            {
                if (kept.All(j => Math.Abs(i - j) >= minDistance))
                    kept.Add(i);
            }
            kept.Sort();
            return kept;
        }

        /// <summary>
        /// Normal density at x. With unitPeak it is scaled so that its value at mu is 1.
        /// </summary>
        internal static float NormPdf(float x, float mu, float sigma, bool unitPeak = false)
        {
            double z = (x - mu) / sigma;
            double pdf = Math.Exp(-0.5 * z * z);
            return (float)(unitPeak ? pdf : pdf / (sigma * Math.Sqrt(2 * Math.PI)));
        }

        /// <summary>
        /// Normal distribution function, using the erf approximation 7.1.26 of Abramowitz and
        /// Stegun (error below 1.5e-7).
        /// </summary>
        internal static float NormCdf(float x, float mu, float sigma)
        {
            double z = Math.Abs(x - mu) / (sigma * Math.Sqrt(2));
            double t = 1 / (1 + 0.3275911 * z);
            double erf = 1 - t * (0.254829592 + t * (-0.284496736 + t * (1.421413741 + t * (-1.453152027 + t * 1.061405429)))) * Math.Exp(-z * z);
            return (float)(x < mu ? 0.5 * (1 - erf) : 0.5 * (1 + erf));
        }

        /// <summary>
        /// Makes the list count copies of value.
        /// </summary>
        internal static void Fill(List<float> list, int count, float value)
        {
            list.Clear();
            list.AddRange(Enumerable.Repeat(value, count));
        }

        /// <summary>
        /// Sets count items from start to value. Items past the end of the list are ignored.
        /// </summary>
        internal static void Fill(List<float> list, float value, int start, int count)
        {
            for (int i = start; i < Math.Min(start + count, list.Count); i++)
                list[i] = value;
        }

        /// <summary>
        /// Smallest value in x[start..end-1]; index counts from start, the first one on ties.
        /// </summary>
        internal static void Min(float[] x, int start, int end, out float value, out int index)
        {
            value = x[start];
            index = 0;
            for (int i = start + 1; i < end; i++)
            {
                if (x[i] < value)
                {
                    value = x[i];
                    index = i - start;
                }
            }
        }

        /// <summary>
        /// Largest value in x[start..end-1]; index counts from start, the first one on ties.
        /// </summary>
        internal static void Max(float[] x, int start, int end, out float value, out int index)
        {
            value = x[start];
            index = 0;
            for (int i = start + 1; i < end; i++)
            {
                if (x[i] > value)
                {
                    value = x[i];
                    index = i - start;
                }
            }
        }
    }
}
