/*
 * Reduces the incoming sample stream to one byte per block of 128 frames, where a block is 128
 * times the channel count interleaved values. Samples that do not fill a whole block stay in
 * m_Buffer until the next call. The "gpk" result is cleared on each call, so it holds only the
 * bytes produced by that call.
 */
namespace WaveEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class GpkFeatureExtractor : FeatureExtractor
    {
        /// <summary>
        /// Carries the leftover samples from one call to the next.
        /// </summary>
        private readonly List<float> m_Buffer = new List<float>(100000);
        private List<byte> m_ResultBuffer;

        public GpkFeatureExtractor()
        {

        }
        
        public override void Initialize(int sampleRate, int nChannels)
        {
            base.Initialize(sampleRate, nChannels);

            m_ResultBuffer = new List<byte>(100000);

            Results.Add("gpk", m_ResultBuffer);
        }

        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            m_ResultBuffer.Clear();

            m_Buffer.AddRange(wavData.Take(wavDataLength));
            // Rounds down to whole blocks. For example, with 2 channels and 600 buffered values,
            // the block is 256, nSamples is 512 and 88 values are kept.
            int nSamples = m_Buffer.Count / (128 * m_Channels) * 128 * m_Channels;

            for (int i = 0; i < nSamples; i += 128 * m_Channels)
            {
                // Starting from 0 means a block with no positive sample yields 0.
                float f = 0;

                for (int j = i; j < i + 128 * m_Channels; j++)
                {
                    if (m_Buffer[j] > f) f = m_Buffer[j];
                }
                // The peak is scaled to short range and its high byte kept. For example, 0.5 gives
                // ceil(16383.5) = 16384 and 16384 >> 8 = 64, while 1.0 gives 127.
                m_ResultBuffer.Add((byte)((short)Math.Ceiling(f * short.MaxValue) >> 8));
            }

            m_Buffer.RemoveRange(0, nSamples);
        }

        public override FeatureExtractorType WhatIDo
        {
            get
            {
                return FeatureExtractorType.Gpk;
            }
        }
    }
}
