using System;
using System.Linq;
using NAudio.Dsp;

namespace WaveEditor
{
    /// <summary>
    /// Output-driven resampler for NAudioChangeSampleRateSampleProvider (NAudio's own is internal).
    /// Output frames are linearly interpolated between input frames. The unread input and the
    /// fractional read position carry over from call to call, so a stream resampled in pieces has
    /// no seams. While the output rate is below the input rate, new input first passes a cascade
    /// of NAudio's low-pass biquads.
    /// </summary>
    public class ChangeSampleRateResampler
    {
        private float[] m_Buffer = new float[0];    // held frames, then the frames written after ResamplePrepare
        private int m_Held;                         // frames kept from the previous call
        private double m_Pos;                       // read position in frames from the start of m_Buffer
        private double m_Step = 1;                  // input frames per output frame
        private int m_FilterCount;
        private float m_FilterPos, m_FilterQ;
        private double m_FilterStep;                // step the filters below were set for
        private BiQuadFilter[] m_Filters;           // one per stage and channel, null while unfiltered

        /// <summary>
        /// Interpolation is always linear (sinc is not implemented). filterCount is the number of
        /// biquads in the low-pass cascade.
        /// </summary>
        public void SetMode(bool interp, int filterCount, bool sinc, int sincSize, int sincInterpSize)
        {
            m_FilterCount = filterCount;
        }

        /// <summary>
        /// filterPos is the cutoff as a fraction of the output Nyquist frequency, filterQ the Q of
        /// each biquad.
        /// </summary>
        public void SetFilterParms(float filterPos, float filterQ)
        {
            m_FilterPos = filterPos;
            m_FilterQ = filterQ;
            m_FilterStep = 0;
        }

        /// <summary>
        /// Only output-driven feeding (false) is implemented: ResamplePrepare is told how many
        /// output frames are wanted.
        /// </summary>
        public void SetFeedMode(bool inputDriven)
        {
        }

        /// <summary>
        /// May be called from another thread while a stream runs; the next call uses the new ratio.
        /// </summary>
        public void SetRates(double rateIn, double rateOut)
        {
            m_Step = rateIn / rateOut;
        }

        /// <summary>
        /// Returns how many input frames to write into inBuffer at inBufferOffset for outFrames
        /// output frames.
        /// </summary>
        public int ResamplePrepare(int outFrames, int channels, out float[] inBuffer, out int inBufferOffset)
        {
            // The last output frame reads input frames floor(pos) and floor(pos) + 1.
            int needed = Math.Max(0, (int)(m_Pos + (outFrames - 1) * m_Step) + 2 - m_Held);
            if (m_Buffer.Length < (m_Held + needed) * channels)
                Array.Resize(ref m_Buffer, (m_Held + needed) * channels);
            inBuffer = m_Buffer;
            inBufferOffset = m_Held * channels;
            return needed;
        }

        /// <summary>
        /// Resamples the held frames and the inFrames just written. Returns the frames written to
        /// outBuffer, at most outFrames; 0 once the input has run out.
        /// </summary>
        public int ResampleOut(float[] outBuffer, int outOffset, int inFrames, int outFrames, int channels)
        {
            double step = m_Step;
            int avail = m_Held + inFrames;
            if (step > 1 && m_FilterCount > 0)
                LowPass(m_Held, avail, channels, step);
            else
                m_Filters = null;

            int n = 0;
            for (; n < outFrames; n++, m_Pos += step)
            {
                int i = (int)m_Pos;
                if (i + 1 >= avail)
                    break;
                float f = (float)(m_Pos - i);
                for (int c = 0; c < channels; c++)
                {
                    float a = m_Buffer[i * channels + c];
                    outBuffer[outOffset + n * channels + c] = a + (m_Buffer[(i + 1) * channels + c] - a) * f;
                }
            }

            // Frames before the read position are done with; the rest move to the front.
            int used = Math.Min((int)m_Pos, avail);
            m_Held = avail - used;
            m_Pos -= used;
            Array.Copy(m_Buffer, used * channels, m_Buffer, 0, m_Held * channels);
            return n;
        }

        private void LowPass(int from, int to, int channels, double step)
        {
            // In units of the output Nyquist frequency the input rate is 2 * step, so the cutoff
            // lies at m_FilterPos of the output Nyquist frequency.
            float rate = (float)(2 * step);
            if (m_Filters == null || m_Filters.Length != m_FilterCount * channels)
                m_Filters = Enumerable.Range(0, m_FilterCount * channels).Select(i => BiQuadFilter.LowPassFilter(rate, m_FilterPos, m_FilterQ)).ToArray();
            else if (m_FilterStep != step)
                foreach (BiQuadFilter f in m_Filters)
                    f.SetLowPassFilter(rate, m_FilterPos, m_FilterQ);
            m_FilterStep = step;

            for (int s = 0; s < m_FilterCount; s++)
            {
                for (int c = 0; c < channels; c++)
                {
                    BiQuadFilter f = m_Filters[s * channels + c];
                    for (int k = from * channels + c; k < to * channels; k += channels)
                        m_Buffer[k] = f.Transform(m_Buffer[k]);
                }
            }
        }
    }
}
