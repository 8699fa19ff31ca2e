/*
 * Reads an audio file through NAudio as float samples at a requested rate. The constructor builds
 * a provider chain once. First, 32-bit float input is converted to 16-bit PCM, then a stereo file
 * is averaged to mono, and a resampler is added only when the rate still differs from the
 * requested one. Read pulls from the end of that chain, and Dispose closes the file reader
 * underneath it.
 */
using System;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace WaveEditor
{
    public class NAudioAudioReader : IDisposable
    {
        private readonly int m_SampleRate;

        private readonly AudioFileReader m_AudioFileReader;
        private readonly ISampleProvider m_SampleProvider;

        public int SampleRate => m_SampleProvider?.WaveFormat.SampleRate ?? 0;
        /// <summary>
        /// The result is 1 for mono or stereo files; other channel counts pass through the chain
        /// unchanged.
        /// </summary>
        public int Channels => m_SampleProvider?.WaveFormat.Channels ?? 0;

        public NAudioAudioReader(string fileName, int sampleRate)
        {
            m_AudioFileReader = new AudioFileReader(fileName);
            m_SampleRate = sampleRate;
            m_SampleProvider = GetSampleProvider(m_AudioFileReader);
        }

        private ISampleProvider GetSampleProvider(WaveStream reader)
        {
            IWaveProvider p = reader;
            if (p.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat && p.WaveFormat.BitsPerSample == 32)
            { // convert float to pcm16
                p = new WaveFloatTo16Provider(reader);
            }

            if (reader.WaveFormat.Channels == 2)
            { // convert stereo to MONO
                // Both channels get weight 0.5, so each mono sample is the average of left and
                // right.
                p = new StereoToMonoProvider16(p) { RightVolume = 0.5f, LeftVolume = 0.5f };
            }

            // After this step the chain's output rate, which SampleRate reports, equals
            // m_SampleRate.
            if (p.WaveFormat.SampleRate != this.m_SampleRate)
            {
                return new WdlResamplingSampleProvider(p.ToSampleProvider(), this.m_SampleRate);
            }

            return p.ToSampleProvider();
        }

        public void Dispose()
        {
            m_AudioFileReader?.Dispose();
        }

        public int Read(float[] buffer, int offset, int count)
        {
            return m_SampleProvider?.Read(buffer, offset, count) ?? 0;
        }

    }
}
