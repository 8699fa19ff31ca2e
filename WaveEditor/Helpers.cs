using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace WaveEditor
{
    /// <summary>
    /// Array and bitmap helpers for analysis and drawing. Methods without a return value work in
    /// place.
    /// </summary>
    internal static class Helpers
    {
        /// <summary>
        /// Shifts every row delta columns left (delta > 0) or right (delta < 0). The exposed strip
        /// keeps its old pixels for the caller to repaint.
        /// </summary>
        internal static void MoveImageHorizontally(Bitmap bmp, int delta)
        {
            int width = bmp.Width - Math.Abs(delta);
            if (delta == 0 || width <= 0)
                return;
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, bmp.PixelFormat);
            try
            {
                int pixelSize = Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
                int from = Math.Max(delta, 0) * pixelSize, to = Math.Max(-delta, 0) * pixelSize;
                byte[] row = new byte[width * pixelSize];
                for (int y = 0; y < bmp.Height; y++)
                {
                    IntPtr line = bmd.Scan0 + y * bmd.Stride;
                    Marshal.Copy(line + from, row, 0, row.Length);
                    Marshal.Copy(row, 0, line + to, row.Length);
                }
            }
            finally
            {
                bmp.UnlockBits(bmd);
            }
        }

        /// <summary>
        /// dst[i] is the maximum of src[i*group .. (i+1)*group-1]; the last group may be shorter.
        /// </summary>
        internal static void DecimateVectorByte(byte[] src, int group, byte[] dst)
        {
            for (int i = 0; i < dst.Length; i++)
            {
                byte max = 0;
                for (int j = i * group; j < Math.Min((i + 1) * group, src.Length); j++)
                {
                    if (src[j] > max)
                        max = src[j];
                }
                dst[i] = max;
            }
        }

        /// <summary>
        /// Sum of a[aStart+i]*b[bStart+i] for i &lt; n. n = 0 reads nothing and gives 0.
        /// </summary>
        internal static float DotProductFloat(float[] a, int aStart, float[] b, int bStart, int n)
        {
            float sum = 0;
            for (int i = 0; i < n; i++)
                sum += a[aStart + i] * b[bStart + i];
            return sum;
        }

        internal static void Sqrt(float[] x)
        {
            for (int i = 0; i < x.Length; i++)
                x[i] = (float)Math.Sqrt(x[i]);
        }

        /// <summary>
        /// Natural log. Arguments are floored at the smallest positive float, so 0 gives about
        /// -103 instead of -infinity.
        /// </summary>
        internal static void Log(float[] x)
        {
            for (int i = 0; i < x.Length; i++)
                x[i] = (float)Math.Log(Math.Max(x[i], float.Epsilon));
        }

        /// <summary>
        /// Base-2 log with the same floor as Log, so 0 gives -149 and p * log2(p) stays 0.
        /// </summary>
        internal static void Log2(float[] x)
        {
            for (int i = 0; i < x.Length; i++)
                x[i] = (float)Math.Log(Math.Max(x[i], float.Epsilon), 2);
        }

        internal static void DivideBy(float[] x, float d)
        {
            for (int i = 0; i < x.Length; i++)
                x[i] /= d;
        }

        internal static float[] DivideByCreateNew(float[] x, float d)
        {
            float[] result = (float[])x.Clone();
            DivideBy(result, d);
            return result;
        }

        internal static void MultiplyBy(float[] x, float m)
        {
            for (int i = 0; i < x.Length; i++)
                x[i] *= m;
        }

        /// <summary>
        /// Element-wise x[i] *= m[i].
        /// </summary>
        internal static void MultiplyBy(float[] x, float[] m)
        {
            for (int i = 0; i < x.Length; i++)
                x[i] *= m[i];
        }

        internal static void AddTo(float[] x, float a)
        {
            for (int i = 0; i < x.Length; i++)
                x[i] += a;
        }

        /// <summary>
        /// Element-wise x[i] += a[i].
        /// </summary>
        internal static void AddTo(float[] x, float[] a)
        {
            for (int i = 0; i < x.Length; i++)
                x[i] += a[i];
        }

        /// <summary>
        /// x[i] = max(x[i], floor).
        /// </summary>
        internal static void MaxBy(float[] x, float floor)
        {
            for (int i = 0; i < x.Length; i++)
                x[i] = Math.Max(x[i], floor);
        }

        /// <summary>
        /// n evenly spaced values from min to max, both included.
        /// </summary>
        internal static float[] Linspace(float min, float max, int n)
        {
            float[] result = new float[n];
            for (int i = 0; i < n; i++)
                result[i] = n == 1 ? min : (float)(min + (double)(max - min) * i / (n - 1));
            return result;
        }

        /// <summary>
        /// dst[dstStart+i] = a[aStart+i*aStep] + b[bStart+i*bStep] for i &lt; n.
        /// </summary>
        internal static void SumArrays(float[] a, int aStart, int aStep, float[] b, int bStart, int bStep, float[] dst, int dstStart, int n)
        {
            for (int i = 0; i < n; i++)
                dst[dstStart + i] = a[aStart + i * aStep] + b[bStart + i * bStep];
        }

        /// <summary>
        /// Resamples a series taken every fromStepInSec seconds to one every toStepInSec seconds,
        /// ceil(n*from/to) values, each the input value nearest in time.
        /// </summary>
        internal static float[] Subsample(float[] values, float fromStepInSec, float toStepInSec)
        {
            float[] result = new float[(int)Math.Ceiling((double)values.Length * fromStepInSec / toStepInSec)];
            for (int i = 0; i < result.Length; i++)
                result[i] = values[Math.Min(values.Length - 1, (int)Math.Round((double)i * toStepInSec / fromStepInSec))];
            return result;
        }

        /// <summary>
        /// Gaussian kernel over ±halfWidthInSec sampled every stepInSec (2*round(halfWidth/step)+1
        /// taps), normalised to sum 1.
        /// </summary>
        internal static float[] CreateGaussFilter(float halfWidthInSec, float stepInSec, float sigmaInSec)
        {
            int half = (int)Math.Round(halfWidthInSec / stepInSec);
            float[] result = new float[2 * half + 1];
            double sum = 0;
            for (int i = 0; i < result.Length; i++)
            {
                double t = (i - half) * stepInSec / sigmaInSec;
                result[i] = (float)Math.Exp(-0.5 * t * t);
                sum += result[i];
            }
            DivideBy(result, (float)sum);
            return result;
        }

        /// <summary>
        /// Correlates x with the kernel centred on each sample, with zeros outside x. The result
        /// has the length of x.
        /// </summary>
        internal static float[] Correlate(float[] x, float[] kernel)
        {
            float[] result = new float[x.Length];
            int centre = kernel.Length / 2;
            for (int i = 0; i < x.Length; i++)
            {
                float sum = 0;
                for (int j = Math.Max(0, centre - i); j < Math.Min(kernel.Length, x.Length - i + centre); j++)
                    sum += kernel[j] * x[i + j - centre];
                result[i] = sum;
            }
            return result;
        }
    }

    /// <summary>
    /// A value with its distance from a target, to sort candidates by.
    /// </summary>
    internal class ValueWithDistance<V, D>
    {
        public V Value;
        public D Distance;

        public ValueWithDistance(V value, D distance)
        {
            Value = value;
            Distance = distance;
        }
    }

    /// <summary>
    /// A value with its index.
    /// </summary>
    internal class ValueWithIndex<V, I>
    {
        public V Value;
        public I Index;

        public ValueWithIndex(V value, I index)
        {
            Value = value;
            Index = index;
        }
    }
}
