/*
 * Measures frame energy over fixed-size windows of incoming audio and flags each frame as silence
 * by comparing a short running median with noise floors from longer percentile windows. Samples
 * are buffered across calls so windows can span call boundaries. Each energy is fed to four queues
 * whose heads are consumed together once every queue has a value. Results expose this call's
 * energies under "E" and the 1/0 flags under "silence".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    class EnergyFeatureExtractor : FeatureExtractor
    {
        private List<float> inputBuffer;
        private List<float> energyBuffer;
        private PercentileBuffer energyMedianShort;
        private PercentileBuffer noiseFloorLocal;
        private PercentileBuffer noiseFloorGlobal;

        private List<float> outputEBuffer;
        private List<float> outputSilence;

        private int winSize;
        private int stepSize;

        private readonly float winSizeInSec, stepSizeInSec;

        private const float EnergyMedianShortInSec = 1f;
        private const float NoiseFloorLocalInSec = 12f;
        private const float NoiseFloorGlobalInSec = 20f;
        private const float EnergyFloor = 0.000001f;

        public EnergyFeatureExtractor(float winSizeInSec, float stepSizeInSec)
        {
            this.winSizeInSec = winSizeInSec;
            this.stepSizeInSec = stepSizeInSec;
        }

        public override void Initialize(int sampleRate, int nChannels)
        {
            base.Initialize(sampleRate, nChannels);
            // winSize is the largest power of two not above winSizeInSec·sampleRate: 0.025 s at
            // 16000 Hz gives 400, log2 ≈ 8.64, floored to 8, so 256. A step of 0.01 s rounds to
            // 160.
            winSize = (int)Math.Pow(2, Math.Floor(Math.Log(winSizeInSec * sampleRate, 2)));
            stepSize = (int)(Math.Round(stepSizeInSec * sampleRate));

            inputBuffer = new List<float>(10000);
            energyBuffer = new List<float>(10000);
            outputEBuffer = new List<float>(1000);
            outputSilence = new List<float>(1000);

            // Lengths are in frames: at 16000 Hz with step 160, 1 s, 12 s and 20 s become 100,
            // 1200 and 2000.
            energyMedianShort = new PercentileBuffer((int)Math.Round(EnergyMedianShortInSec * sampleRate / stepSize), false);
            noiseFloorLocal = new PercentileBuffer((int)Math.Round(NoiseFloorLocalInSec * sampleRate / stepSize), false);
            noiseFloorGlobal = new PercentileBuffer((int)Math.Round(NoiseFloorGlobalInSec * sampleRate / stepSize), true, 1);

            // Initialize can run only once per instance, since Dictionary.Add throws on an
            // existing key.
            this.Results.Add("E", outputEBuffer);
            this.Results.Add("silence", outputSilence);
        }

        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            outputEBuffer.Clear();
            outputSilence.Clear();
            inputBuffer.AddRange(wavData.Take(wavDataLength));

            var start = 0;
            float[] inputBufferArray = inputBuffer.ToArray();
            // Windows start every stepSize samples while a full window fits. With 1000 samples,
            // window 256 and step 160, the starts are 0, 160, 320, 480 and 640; start ends at 800,
            // so 200 samples carry over.
            for (; start < inputBuffer.Count - winSize + 1; start += stepSize)
            {
                // calculate energy of the current window
                float energy = Helpers.DotProductFloat(inputBufferArray, start, inputBufferArray, start, winSize) / winSize;

                energyBuffer.Add(energy);
                outputEBuffer.Add(energy);
                energyMedianShort.Add(energy);
                noiseFloorLocal.Add(energy);
                // The global floor queue receives energy raised to 0.9, not raw energy.
                noiseFloorGlobal.Add((float)Math.Pow(energy, 0.9));
            }

            if(isLastFrame)
            {
                energyMedianShort.EndInput();
                noiseFloorLocal.EndInput();
                noiseFloorGlobal.EndInput();
            }
            // calculate whether it is silence in each window
            this.CalculateEt();

            // delete processed data
            inputBuffer.RemoveRange(0, start);
        }

        private void CalculateEt()
        {
            // Only frames present in all four queues are judged; the rest wait for later calls.
            var count = Math.Min(noiseFloorGlobal.Count,
                Math.Min(Math.Min(noiseFloorLocal.Count, energyBuffer.Count), energyMedianShort.Count));
            for (int i = 0; i < count; i++)
            {
                float noiseFloor = 0.001f * (float)Math.Sqrt(noiseFloorLocal[i]);
                float noiseFloorGlb = noiseFloorGlobal[i];
                // The global floor is replaced by the local one when it is above it, above 0.0001,
                // and below 0.3·local^0.9.
                if (noiseFloorGlb > noiseFloor && noiseFloorGlb > 0.0001
                                        && noiseFloorGlb < 0.3 * Math.Pow(noiseFloorLocal[i], 0.9))
                {
                    noiseFloorGlb = noiseFloor;
                }

                if (noiseFloorGlb < EnergyFloor)
                {
                    noiseFloorGlb = EnergyFloor;
                }

                // A frame is silence when the short median is below either floor.
                var result = energyMedianShort[i] < noiseFloorGlb || energyMedianShort[i] < noiseFloor;
                outputSilence.Add(result ? 1f : 0f);
            }

            // Removing the same count from all four keeps index i pointing at the same frame in
            // each.
            energyBuffer.RemoveRange(0, count);
            energyMedianShort.RemoveRange(0, count);
            noiseFloorLocal.RemoveRange(0, count);
            noiseFloorGlobal.RemoveRange(0, count);
        }

        public override FeatureExtractorType WhatIDo
        {
            get { return FeatureExtractorType.Energy;  }
        }
    }
}
