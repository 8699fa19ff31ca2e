/*
 * Computes log mel spectrogram frames. Samples collect in a carry-over buffer and are transformed
 * to power spectra with windows that overlap by half. Each frame is weighted by 64 triangular
 * filters spanning 50 to 8000 Hz, then offset and logged. Initialize builds the filters once on a
 * mel scale that is linear below 1000 Hz and logarithmic above. Each filter is stored as just its
 * positive weights plus the bin index where they start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    class MelSpectrum : FeatureExtractor
    {
        private List<float> m_Buffer;
        private Fft fft;
        private int winSize;
        private List<float[]> m_MelSpectrum;
        private readonly float winSizeInSec;


        public int NumCoeffs { get; set; }
        public int StepSize { get; set; }

        public MelSpectrum(float winSizeInSec)
        {
            this.winSizeInSec = winSizeInSec;
          
        }


        public override void Initialize(int sampleRate, int nChannels)
        {
            base.Initialize(sampleRate, nChannels);

            m_Buffer = new List<float>(100000);
            m_MelSpectrum = new List<float[]>(1000);

            Results.Add("melspectrum", m_MelSpectrum);

            // At 22050 Hz a 0.05 s window gives 1024 samples, so StepSize is 512.
            winSize = (int)Math.Pow(2, Math.Floor(Math.Log((winSizeInSec * sampleRate), 2)));
            this.StepSize = winSize / 2;

            this.NumCoeffs = 64;

            fft = new Fft(winSize, Fft.WindowEnum.Hann, false);

            // The filter bank depends on sampleRate and winSize, so it has to be built after those
            // values are known.
            var filterCoeffs = MelBankCoeffs(sampleRate, winSize, NumCoeffs, melLowFreq, melHiFreq);

            melFilterVal = filterCoeffs.Item1;
            melFilterIx = filterCoeffs.Item2;
        }

        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            m_MelSpectrum.Clear();

            m_Buffer.AddRange(wavData.Take(wavDataLength));
            var newBuffer = fft.DoFFTReturnPow(m_Buffer, StepSize);

            // Only the samples used by emitted frames are dropped. The tail waits for the next
            // block.
            m_Buffer.RemoveRange(0, newBuffer.Count * StepSize);

            List<float[]> melSpecTmp = new List<float[]>(newBuffer.Count);

            for (int i = 0; i < newBuffer.Count; i++)
            {
                float[] melSpectrum = new float[NumCoeffs];

                for (int c = 0; c < NumCoeffs; c++)
                {
                    float[] filterVal = melFilterVal[c];
                    int filterIx = melFilterIx[c];

                    // Each filter multiplies only its nonzero span, starting at bin filterIx of
                    // the power spectrum.
                    melSpectrum[c] = Helpers.DotProductFloat(filterVal, 0, newBuffer[i], filterIx, filterVal.Length);
                }

                // Adding 1e-5 keeps the log finite for silent frames: log(1e-5) ≈ -11.5 rather
                // than negative infinity.
                Helpers.AddTo(melSpectrum, 1e-5f);
                Helpers.Log(melSpectrum);


                melSpecTmp.Add(melSpectrum);

            }

            m_MelSpectrum.AddRange(melSpecTmp);
        }

        public override FeatureExtractorType WhatIDo => FeatureExtractorType.MelSpectrum;


        private float[][] melFilterVal;
        private int[] melFilterIx;
        private const int melHiFreq = 8000;
        private const int melLowFreq = 50;

        /// <summary>
        /// Builds nMels triangles from nMels + 2 edge frequencies spaced evenly in mel. Filter m
        /// rises from edge m to a peak at edge m+1 and falls back to zero at edge m+2.
        /// </summary>
        private static (float[][], int[]) MelBankCoeffs(int sr, int nFft, int nMels, float fmin, float fmax)
        {
            float[][] weights = new float[nMels][];


            float[] freqs =  FftFrequencies(sr, nFft);
            var freqCoeff = MelFrequencies(nMels + 2, fmin, fmax);


            var hz_diff =  new float[freqCoeff.Length - 1];
            for (var m = 1; m < freqCoeff.Length; m++)
            {
                hz_diff[m - 1] = freqCoeff[m] - freqCoeff[m - 1];
            }

            var ramps = new float[freqCoeff.Length][];
            for (var n = 0; n < freqCoeff.Length; n++)
            {
                ramps[n] = new float[freqs.Length];
                for (var p = 0; p < freqs.Length; p++)
                {
                    // Each entry is an edge frequency minus a bin frequency. The divisions below
                    // turn these into the rising and falling slopes.
                    ramps[n][p] = freqCoeff[n] - freqs[p];
                }
            }

            for (var m = 0; m < nMels; m++)
            {
                var lower = Helpers.DivideByCreateNew ( ramps[m], -hz_diff[m]);
                var upper = Helpers.DivideByCreateNew ( ramps[m + 2], hz_diff[m + 1]);

                // The two slopes form a triangle, and negative values are clipped to zero. For
                // edges at 100, 200 and 300 Hz, a bin at 150 Hz gets lower 0.5 and upper 1.5,
                // giving a weight of 0.5.
                weights[m] = lower.Select((x, j) => Math.Max(0, Math.Min(x, upper[j]))).ToArray();

                // Slaney-style mel is scaled to be approx constant energy per channel 
                float enorm = (2f / (freqCoeff[2 + m] - freqCoeff[m]));
                // Dividing by half the triangle's base makes wider filters weigh less. A base from
                // 100 to 300 Hz gives 2 / 200 = 0.01.
                Helpers.MultiplyBy(weights[m], enorm);
            }

            var compressedWeights = new float[weights.Length][];
            var nonEmptyIndex = new int[weights.Length];

            for (int i = 0; i < weights.Length; i++)
            {
                var nonzero =
                    weights[i].Select((x, j) => Tuple.Create(x, j)).Where(x => x.Item1 > 0).ToArray();

                compressedWeights[i] = nonzero.Select(x => x.Item1).ToArray();
                // First() throws InvalidOperationException if a filter has no positive weight.
                nonEmptyIndex[i] = nonzero.First().Item2;
            }

            return (compressedWeights, nonEmptyIndex);
        }


        /// <summary>
        /// Spaces nMels points evenly between the mel values of fmin and fmax, then converts them
        /// back to Hz.
        /// </summary>
        private static float[] MelFrequencies(int nMels, float fmin, float fmax)
        {
            float min = HzToMel(fmin);
            float max = HzToMel(fmax);

            var m = Helpers.Linspace(min, max, nMels);
            return MelToHz(m);
        }

        private static float[] MelToHz(float[] mels)
        {
            // Fill in the linear scale
            double fmin = 0.0;
            // Below 1000 Hz one mel is 200/3 Hz, so 1000 Hz maps to 15 mel.
            double fsp = 200.0 / 3;

            // And now the nonlinear scale
            double minLogHz = 1000.0; // beginning of log region (Hz)
            double minLogMel = (minLogHz - fmin) / fsp; // same (Mels)
            // This step makes 27 mel units span a factor of 6.4 in Hz, for example 1000 Hz to 6400
            // Hz.
            double logstep = (Math.Log(6.4)) / 27.0; // step size for log region

            var freqs = new float[mels.Length];

            for (int i = 0; i < mels.Length; i++)
            {
                if (mels[i] >= minLogMel)
                {
                    freqs[i] = (float)(minLogHz * Math.Exp(logstep * (mels[i] - minLogMel)));
                }
                else
                {
                    freqs[i] = (float)(fmin + fsp * mels[i]);
                }
            }

            return freqs;
        }

        private static float HzToMel(float frequency)
        {

            // Fill in the linear part
            double fmin = 0.0;
            double fsp = 200.0 / 3;

            // In the linear region 500 Hz maps to 7.5 mel. The branch below handles 1000 Hz and
            // up, where 6400 Hz maps to 15 + 27 = 42.
            double mel = (frequency - fmin) / fsp;

            // And now the nonlinear scale
            double minLogHz = 1000.0; // beginning of log region (Hz)
            double minLogMel = (minLogHz - fmin) / fsp; // same (Mels)
            double logstep = (Math.Log(6.4)) / 27.0; // step size for log region

            if (frequency >= minLogHz)
            {
                mel = minLogMel + Math.Log(frequency / minLogHz) / logstep;
            }


            return (float)mel;
        }


        private static float[] FftFrequencies(int sr, int nFft)
        {
            // Bin centre frequencies run from 0 to the Nyquist frequency in 1 + nFft/2 steps. A
            // 1024-point transform at 22050 Hz gives 513 bins about 21.5 Hz apart.
            return Helpers.Linspace(0, (float)sr / 2, 1 + nFft / 2);
        }
    }
}
