/*
 * Produces magnitude spectrum frames at a fixed step. Incoming samples are appended to a
 * carry-over buffer, every complete window is transformed, and only the samples consumed by the
 * emitted frames are dropped. Windows that span block boundaries are therefore completed in a
 * later block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    class FreqSpectrum : FeatureExtractor
    {
        private List<float> m_Buffer;
        private Fft fft;
        private int winSize;
        private List<float[]> m_FreqSpectrum;
        private readonly float winSizeInSec, stepSizeInSec;
        public int StepSize { get; set; }

        public FreqSpectrum(float winSizeInSec, float stepSizeInSec)
        {
            this.winSizeInSec = winSizeInSec;
            this.stepSizeInSec = stepSizeInSec;
        }


        public override void Initialize(int sampleRate, int nChannels)
        {
            base.Initialize(sampleRate, nChannels);

            m_Buffer = new List<float>(100000);
            m_FreqSpectrum = new List<float[]>(1000);

            // Dictionary.Add throws if the key already exists, so Initialize can only run once per
            // instance.
            Results.Add("spectrum", m_FreqSpectrum);

            // Rounds the window down to a power of two. For 0.05 s at 22050 Hz: 1102.5 samples,
            // log2 ≈ 10.1, floor 10, so 1024.
            winSize = (int)Math.Pow(2, Math.Floor(Math.Log((winSizeInSec * sampleRate), 2)));
            this.StepSize = (int)Math.Round(stepSizeInSec * sampleRate);

            fft = new Fft(winSize, Fft.WindowEnum.Hann, false);
        }

        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            // Clearing keeps only this block's frames in Results["spectrum"].
            m_FreqSpectrum.Clear();

            m_Buffer.AddRange(wavData.Take(wavDataLength));
            var newBuffer = fft.DoFFTReturnMag(m_Buffer, StepSize);

            // Removes frames × StepSize samples. With step 315 and 3 new frames, 945 samples go
            // and the remainder waits for the next block.
            m_Buffer.RemoveRange(0, newBuffer.Count * StepSize);

            m_FreqSpectrum.AddRange(newBuffer);
        }

        public override FeatureExtractorType WhatIDo => FeatureExtractorType.Spectrum;
    }
}
