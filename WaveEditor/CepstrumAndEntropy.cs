/*
 * Turns a stream of audio samples into per-frame MFCCs, plus optional cepstral pitch measures, a 4
 * Hz modulation measure over mel energies and a semitone-band spectral entropy. Initialize must
 * run first. It derives the power-of-two window and the half-window hop, registers the output
 * lists in Results, and builds the mel bank, entropy filters and cosine taps that AnalyzeData
 * reads. Each AnalyzeData call appends samples to a carry-over buffer and takes a power spectrum
 * for every complete hop. Each spectrum yields magnitudes for the mel bank and a floored
 * fourth-root spectrum for a DCT cepstrum. The output lists are cleared at the start of every
 * call, while unconsumed samples and the 4 Hz mel history carry into the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    class CepstrumAndEntropy : FeatureExtractor
    {
        /// <summary>
        /// Flag values can be combined, and each one selects one optional output list; MFCCs are
        /// produced whatever the flags say.
        /// </summary>
        [Flags]
        internal enum Features
        {
            Entropy = 0x01,
            PitchDensity = 0x02,
            FourHzMod = 0x04,
            Tonality = 0x08,
            Tonality1 = 0x10
        }

        internal Features CalcFeatures { get; }

        /// <summary>
        /// Linear mel frames waiting for the 4 Hz modulation window; nothing clears it, so it
        /// carries across AnalyzeData calls.
        /// </summary>
        readonly List<float[]> fourHzMelBuf = new List<float[]>();

        /// <summary>
        /// Samples not yet consumed by a complete hop; the leftovers wait here for the next
        /// AnalyzeData call.
        /// </summary>
        List<float> m_Buffer;
        Fft fft;
        Dct dctcepst;
        int winSize;
        int numCepstralFilters;
        List<float[]> m_CepstralCoeffs;
        List<float> m_Entropy;
        List<float> m_PitchDensity;
        List<float> m_Tonality;
        List<float> m_Tonality1;
        List<float> m_FourHzMod;
        /// <summary>
        /// First FFT bin of each semitone filter, or -1 when no bin falls inside that filter; it is
        /// paired by index with m_EntropyFiltValues.
        /// </summary>
        int[] m_EntropyFiltStart;

        /// <summary>
        /// Include first coefficient.
        /// </summary>
        public bool KeepFirst { get; set; }
        /// <summary>
        /// Initialize overwrites NumCoeffs, StepSize and KeepFirst, so values set before it are
        /// lost. NumCoeffs must fit within the DCT output, counted after coefficient 0 when
        /// KeepFirst is false.
        /// </summary>
        public int NumCoeffs { get; set; }
        public int StepSize { get; set; }

        float[][] m_EntropyFiltValues;
        float[] fourHzCos;
        /// <summary>
        /// Upper edge of the mel bank as a fraction of the sample rate (5000 Hz); fl, the lower
        /// edge, is 0.
        /// </summary>
        double fh;
        const double fl = 0;
        readonly float winSizeInSec;
        const int entropyHiFreq = 2200, entropyLoFreq = 55;
        /// <summary>
        /// Floor that lifts near-zero magnitudes before the cepstrum's square root. Scaled by each
        /// filter's peak weight, it also lifts near-zero mel energies before the log.
        /// </summary>
        const float ath = 1.52587890625E-05f;
        /// <summary>
        /// Start of each mel filter, counted from FFT bin 1; the filter's weights are in lstMelVal.
        /// </summary>
        int[] lstMelIdx;
        float[][] lstMelVal;
        /// <summary>
        /// Lower bound on each filter's mel energy: the filter's largest weight times ath.
        /// </summary>
        float[] maxMelVal;

        public CepstrumAndEntropy(Features calcWhat, float winSizeInSec) : base()
        {
            CalcFeatures = calcWhat;
            this.winSizeInSec = winSizeInSec;
        }

        public override void Initialize(int sampleRate, int nChannels)
        {
            base.Initialize(sampleRate, nChannels);

            m_Buffer = new List<float>(100000);

            m_CepstralCoeffs = new List<float[]>(1000);
            m_Entropy = new List<float>(1000);
            m_Tonality = new List<float>(1000);
            m_Tonality1 = new List<float>(1000);
            m_PitchDensity = new List<float>(1000);
            m_FourHzMod = new List<float>(1000);

            Results.Add("mfcc", m_CepstralCoeffs);
            if (CalcFeatures.HasFlag(Features.FourHzMod))
                Results.Add("4hzmod", m_FourHzMod);
            if (CalcFeatures.HasFlag(Features.Entropy))
                Results.Add("H", m_Entropy);
            if (CalcFeatures.HasFlag(Features.PitchDensity))
                Results.Add("pitchdensity", m_PitchDensity);
            if (CalcFeatures.HasFlag(Features.Tonality))
                Results.Add("tonality", m_Tonality);
            if (CalcFeatures.HasFlag(Features.Tonality1))
                Results.Add("tonality1", m_Tonality1);

            // Largest power of two not above the requested length. Example: 0.025 s at 44100 Hz is
            // 1102.5 samples, log2 is about 10.1, floor gives 10, so the window is 1024 and the
            // hop 512.
            winSize = (int)Math.Pow(2.0, Math.Floor(Math.Log(winSizeInSec * sampleRate, 2.0)));
            StepSize = winSize / 2;
            numCepstralFilters = 27;
            KeepFirst = false;
            NumCoeffs = 10;
            fh = 5000.0 / sampleRate;

            fft = new Fft(winSize, Fft.WindowEnum.Hamming, doScale: true);
            // DCT over half the window length; the pitch methods read its output index as a lag in
            // samples.
            dctcepst = new Dct(winSize / 2, 0.5f);

            MelBankM(numCepstralFilters, winSize, m_SampleRate, fl, fh, out lstMelIdx, out lstMelVal);

            maxMelVal = new float[lstMelVal.Length];
            for (int i = 0; i < lstMelVal.Length; i++)
                maxMelVal[i] = lstMelVal[i].Max() * ath;

            if (CalcFeatures.HasFlag(Features.Entropy))
                InitEntropy();
            if (CalcFeatures.HasFlag(Features.FourHzMod))
                InitFourHzMod();
        }

        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            // Clearing here makes each call's results replace those of the previous call.
            m_CepstralCoeffs.Clear();
            m_Entropy.Clear();
            m_Tonality.Clear();
            m_Tonality1.Clear();
            m_FourHzMod.Clear();
            m_PitchDensity.Clear();

            m_Buffer.AddRange(wavData.Take(wavDataLength));
            // One power spectrum per complete window, stepping StepSize samples. Removing
            // Count*StepSize samples keeps the partial tail for the next call.
            List<float[]> sPow = fft.DoFFTReturnPow(m_Buffer, StepSize);
            m_Buffer.RemoveRange(0, sPow.Count * StepSize);
            List<float[]> result = new List<float[]>(sPow.Count);

            for (int frame = 0; frame < sPow.Count; frame++)
            {
                // Cloned because sPow frames are needed unchanged later by Tonality1 and the
                // entropy; the square root gives magnitudes for the mel bank.
                float[] fftPow = (float[])sPow[frame].Clone();
                Helpers.Sqrt(fftPow);

                // Magnitudes floored at ath and square-rooted again, so the DCT receives the
                // fourth root of power.
                float[] cepst_out = (float[])fftPow.Clone();
                for (int i = 0; i < cepst_out.Length; i++)
                {
                    if (cepst_out[i] < ath)
                        cepst_out[i] = ath;
                }
                Helpers.Sqrt(cepst_out);
                dctcepst.Transform(cepst_out);

                // The pitch measures read cepstrum indices round(fs/1000) to round(fs/90), which
                // covers 1000 Hz down to 90 Hz. At 44100 Hz that is indices 44 to 490, so the
                // cepstrum must be longer than 490 there.
                if (CalcFeatures.HasFlag(Features.PitchDensity))
                    m_PitchDensity.Add(PitchDensity(cepst_out));
                if (CalcFeatures.HasFlag(Features.Tonality))
                    m_Tonality.Add(Tonality(cepst_out));
                if (CalcFeatures.HasFlag(Features.Tonality1))
                    m_Tonality1.Add(Tonality1(cepst_out, sPow[frame]));


                float[] mfccsLin = new float[numCepstralFilters];
                for (int i = 0; i < numCepstralFilters; i++)
                {
                    float[] xM = lstMelVal[i];
                    // Adding 1 turns the filter start, which MelBankM counts from bin 1, into an
                    // FFT bin index.
                    int xMStart = lstMelIdx[i] + 1;
                    mfccsLin[i] = Helpers.DotProductFloat(xM, 0, fftPow, xMStart, xM.Length);
                    if (mfccsLin[i] < maxMelVal[i])
                        mfccsLin[i] = maxMelVal[i];
                }

                // The 4 Hz measure needs linear mel energies, so it runs before the in-place log;
                // the final-frame flag makes it flush its history.
                if (CalcFeatures.HasFlag(Features.FourHzMod))
                    m_FourHzMod.AddRange(FourHzMod(mfccsLin, isLastFrame && frame == sPow.Count - 1));
                Helpers.Log(mfccsLin);

                // The log mel energies go through a 27-point DCT, matching numCepstralFilters.
                result.Add(Dct.Spiral_dct2_float_27(mfccsLin, 2f));
            }

            // Transform nDctCoefifcients to requested nMFCC
            if (!KeepFirst)
            {
                // Drops coefficient 0 and keeps 1..NumCoeffs; with NumCoeffs 10 that is indices 1
                // to 10.
                for (int i = 0; i < result.Count; i++)
                {
                    float[] oldResult = result[i];
                    result[i] = new float[NumCoeffs];
                    Array.Copy(oldResult, 1, result[i], 0, NumCoeffs);
                }
            }
            else
            {
                for (int i = 0; i < result.Count; i++)
                {
                    float[] oldResult = result[i];
                    result[i] = new float[NumCoeffs];
                    // Coefficient 0 is divided by sqrt(2) before indices 0..NumCoeffs-1 are
                    // copied.
                    oldResult[0] = oldResult[0] / (float)Math.Sqrt(2.0);
                    Array.Copy(oldResult, 0, result[i], 0, NumCoeffs);
                }
            }
            m_CepstralCoeffs.AddRange(result);

            // Entropy is computed from the raw power spectra, not from the magnitudes used for the
            // mel bank.
            if (CalcFeatures.HasFlag(Features.Entropy))
                m_Entropy.AddRange(SpectralEntropy(sPow));
        }

        public override FeatureExtractorType WhatIDo { get { return FeatureExtractorType.CepstrumAndEntropy; } }

        /// <summary>
        /// Builds overlapping triangular filters one semitone apart. Filter i rises from
        /// tuningFreq[i] to a peak at tuningFreq[i+1] and falls to tuningFreq[i+2]. Its height,
        /// 2/(width), gives it unit area over continuous frequency.
        /// </summary>
        void InitEntropy()
        {
            List<float> tuningFreq = new List<float>(100);
            // With 55 and 2200 Hz, 12*log2(40) is about 63.9, so i runs from -1 to 64. That gives
            // 66 frequencies, and the end points serve as the outer edges of 64 filters.
            for (int i = -1; i <= (int)Math.Floor(12 * Math.Log((double)entropyHiFreq / entropyLoFreq, 2.0)) + 1; i++)
            {
                tuningFreq.Add((float)(entropyLoFreq * Math.Pow(2.0, i / 12.0)));
            }

            int nFilt = tuningFreq.Count - 2;
            // For a 1024 window this is 513 bins from 0 Hz to half the sample rate; the last bin
            // is set exactly rather than computed.
            int nFreq = (int)Math.Ceiling((winSize + 1.0) / 2);
            float[] filtConst = new float[nFilt];
            for (int i = 0; i < filtConst.Length; i++)
            {
                filtConst[i] = 2.0f / (tuningFreq[i + 2] - tuningFreq[i]);
            }
            float[] freqVec = new float[nFreq];
            for (int i = 0; i < freqVec.Length - 1; i++)
            {
                freqVec[i] = (float)i * m_SampleRate / 2.0f / (freqVec.Length - 1);
            }
            freqVec[freqVec.Length - 1] = m_SampleRate / 2.0f;

            m_EntropyFiltStart = new int[nFilt];
            m_EntropyFiltValues = new float[nFilt][];
            for (int fi = 0; fi < nFilt; fi++)
            {
                List<float> fval = new List<float>(20);
                m_EntropyFiltStart[fi] = -1;
                // The Nyquist bin is skipped. Weights are appended in bin order, so they line up
                // with a contiguous dot product from the start bin. A filter narrower than the bin
                // spacing can catch no bin, leaving its start at -1 and its weight array empty.
                for (int fvi = 0; fvi < freqVec.Length - 1; fvi++)
                {
                    if (freqVec[fvi] > tuningFreq[fi] && freqVec[fvi] <= tuningFreq[fi + 1])
                    {
                        m_EntropyFiltStart[fi] = m_EntropyFiltStart[fi] == -1 ? fvi : m_EntropyFiltStart[fi];
                        fval.Add(filtConst[fi] * (freqVec[fvi] - tuningFreq[fi]) / (tuningFreq[fi + 1] - tuningFreq[fi]));
                    }
                    else if (freqVec[fvi] > tuningFreq[fi + 1] && freqVec[fvi] < tuningFreq[fi + 2])
                    {
                        m_EntropyFiltStart[fi] = m_EntropyFiltStart[fi] == -1 ? fvi : m_EntropyFiltStart[fi];
                        fval.Add(filtConst[fi] * (tuningFreq[fi + 2] - freqVec[fvi]) / (tuningFreq[fi + 2] - tuningFreq[fi + 1]));
                    }
                    m_EntropyFiltValues[fi] = fval.ToArray();
                }
            }
        }

        /// <summary>
        /// For each frame, sums the power in each semitone band and normalizes the bands into a
        /// distribution. It returns that distribution's entropy in bits, so uniform energy over 64
        /// filters gives 6. A frame whose band sum is zero yields 0.
        /// </summary>
        List<float> SpectralEntropy(List<float[]> fftPow)
        {
            List<float> result = new List<float>(fftPow.Count);
            if (fftPow.Count == 0)
                return result;

            float[] mag_spec = new float[m_EntropyFiltStart.Length];
            for (int ix = 0; ix < fftPow.Count; ix++)
            {
                float[] fp = fftPow[ix];
                float magspecSum = 0.0f;
                for (int i = 0; i < m_EntropyFiltStart.Length; i++)
                {
                    float[] filt2 = m_EntropyFiltValues[i];
                    mag_spec[i] = Helpers.DotProductFloat(fp, m_EntropyFiltStart[i], filt2, 0, filt2.Length);
                    magspecSum += mag_spec[i];
                }
                float H = 0;
                if (magspecSum != 0)
                {
                    Helpers.DivideBy(mag_spec, magspecSum);
                    float[] mag_spec_log = (float[])mag_spec.Clone();
                    Helpers.Log2(mag_spec_log);
                    H = Helpers.DotProductFloat(mag_spec, 0, mag_spec_log, 0, mag_spec.Length);
                }
                result.Add(-H);
            }
            return result;
        }

        /// <summary>
        /// Mean absolute cepstrum over the 90–1000 Hz lag range; at 44100 Hz it averages 447
        /// values, indices 44 through 490.
        /// </summary>
        float PitchDensity(float[] cepst)
        {
            int minSamples = (int)Math.Round(m_SampleRate / 1000.0);
            int maxSamples = (int)Math.Round(m_SampleRate / 90.0);

            float result = 0;
            for (int i = minSamples; i <= maxSamples; i++)
            {
                result += Math.Abs(cepst[i]);
            }
            return result / (maxSamples - minSamples + 1);
        }

        /// <summary>
        /// Largest cepstral value in the same lag range, so a strong periodicity between 90 and
        /// 1000 Hz gives a high value.
        /// </summary>
        float Tonality(float[] cepst)
        {
            int minSamples = (int)Math.Round(m_SampleRate / 1000.0);
            int maxSamples = (int)Math.Round(m_SampleRate / 90.0);
            float result = float.MinValue;
            for (int i = minSamples; i <= maxSamples; i++)
            {
                if (cepst[i] > result)
                    result = cepst[i];
            }
            return result;
        }

        /// <summary>
        /// Ratio of the power at the first five harmonics of the cepstral pitch estimate to the sum
        /// of the five largest power bins.
        /// </summary>
        float Tonality1(float[] cepst, float[] fftPow)
        {
            int minSamples = (int)Math.Round(m_SampleRate / 1000.0);
            int maxSamples = (int)Math.Round(m_SampleRate / 90.0);
            int winSamples = (fftPow.Length - 1) * 2;
            float max = float.MinValue;
            float maxCepIdx = minSamples;
            for (int i = minSamples; i <= maxSamples; i++)
            {
                if (cepst[i] > max)
                {
                    max = cepst[i];
                    maxCepIdx = i;
                }
            }
            // Example: 513 bins make winSamples 1024, and a peak at lag 200 puts f0 at bin 5.12,
            // so the harmonics are bins 5, 10, 15, 20 and 26. Harmonics past the end of the
            // spectrum stop the sum early.
            float f0 = winSamples / maxCepIdx;
            float pSum = 0;
            for (int i = 1; i <= 5; i++)
            {
                int fi = (int)Math.Round(f0 * i);
                if (fi >= fftPow.Length)
                    break;
                pSum += fftPow[fi];
            }

            // pow5 keeps the five largest powers in ascending order. A new value replaces pow5[0],
            // the smallest, and is swapped upward until the order holds. All entries start at
            // zero, so only positive powers enter.
            float[] pow5 = new float[5];
            for(int i=0; i<fftPow.Length; i++)
            {
                if(fftPow[i] > pow5[0])
                {
                    pow5[0] = fftPow[i];
                    for(int j=0; j<4 && pow5[j] > pow5[j+1]; j++)
                    {
                        float tmp = pow5[j];
                        pow5[j] = pow5[j + 1];
                        pow5[j + 1] = tmp;
                    }
                }
            }
            // float.Epsilon keeps an all-zero spectrum from dividing by zero.
            float psum5 = pow5.Sum()+float.Epsilon;
            return pSum / psum5;
        }

        void InitFourHzMod()
        {
            // This is the number of hops in half a second. With a 1024 hop at 44100 Hz it is
            // 21.53, rounded to 22 taps. The taps span the half second, so the cosine makes two
            // turns over them: 4 Hz. The divisor on the next line needs at least 2 taps.
            double fourHzFrames = 0.5 / ((double)StepSize / m_SampleRate);
            int fourHzFramesInt = (int)Math.Round(fourHzFrames);
            fourHzCos = new float[fourHzFramesInt];
            for (int i = 0; i < fourHzFramesInt; i++)
            {
                // The argument runs from 0 to 4π across the taps, so the first and last taps are
                // both 1.
                fourHzCos[i] = (float)Math.Cos(8.0 * Math.PI * 0.5 * i / (fourHzFramesInt - 1));
            }
        }

        /// <summary>
        /// Adds one mel frame to the history and emits one value for each frame beyond
        /// fourHzCos.Length, dropping the oldest frame each time. Each value takes, for every mel
        /// band, the cosine-weighted sum over the window divided by the plain sum, and adds the
        /// absolute results over all bands.
        /// </summary>
        List<float> FourHzMod(float[] melFrame, bool isLastFrame)
        {
            List<float> result = new List<float>();
            float[] lastFrame =  (float[])melFrame.Clone();
            fourHzMelBuf.Add(lastFrame);
            
            if (fourHzMelBuf.Count >= fourHzCos.Length)
            {
                // Padding with copies of the last frame flushes the tail windows. With 22 taps,
                // values start at frame 23, and over a stream of F frames (F at least 22) exactly
                // F values come out. With fewer frames than taps, nothing is emitted.
                if (isLastFrame)
                {
                    for(int i=0; i<fourHzCos.Length; i++)
                    {
                        fourHzMelBuf.Add(lastFrame);
                    }
                }
                while (fourHzMelBuf.Count > fourHzCos.Length)
                {
                    fourHzMelBuf.RemoveAt(0);

                    float[] xMQ = new float[lastFrame.Length];
                    float[] xMQsum = new float[lastFrame.Length];
                    for (int i = 0; i < fourHzCos.Length; i++)
                    {
                        float[] fSpec = fourHzMelBuf[i];
                        for (int j = 0; j < lastFrame.Length; j++)
                        {
                            xMQ[j] += fourHzCos[i] * fSpec[j];
                            xMQsum[j] += fSpec[j];
                        }
                    }

                    float fhz = 0;
                    for (int i = 0; i < xMQ.Length; i++)
                        fhz += Math.Abs(xMQ[i] / xMQsum[i]);
                    result.Add(fhz);
                }
            }

            return result;
        }


        /// <summary>
        /// Builds p triangular filters spaced evenly on a log(f + 700 Hz) scale between fl and fh,
        /// both given as fractions of fs, for an n-point FFT. The array m holds the bin positions
        /// of the lower edge, the first peak, the last peak and the upper edge. Each bin's v is its
        /// position in filter-spacing units: floor(v) picks the filter whose rising slope it lies
        /// on, the fraction sets the weight, and the same bin lies on the falling slope of the
        /// filter below.
        /// </summary>
        static void MelBankM(int p, int n, int fs, double fl, double fh, out int[] startIndex, out float[][] p_Values)
        {
            const double j_k = 700.0;

            double aj_k = j_k / fs;
            int kEnd = (int)Math.Floor(n / 2.0);
            double melinc = Math.Log((aj_k + fh) / (aj_k + fl)) / (p + 1);

            double[] m = {n*(aj_k+fl-aj_k),
                          n*((aj_k+fl)*Math.Exp(1.0*melinc)-aj_k),
                          n*((aj_k+fl)*Math.Exp(p*melinc)-aj_k),
                          n*((aj_k+fl)*Math.Exp((p+1)*melinc)-aj_k)};

            int mLeftMax = (int)Math.Ceiling(m[1]);
            int mRightMin = (int)Math.Floor(m[2]);

            int kStart = (int)Math.Floor(m[0]) + 1;
            int mHigh = (int)Math.Min(kEnd, Math.Ceiling(m[3])) - 1;

            double[] v = new double[mHigh - kStart + 1];
            int[] u1 = new int[v.Length];
            double[] w1 = new double[v.Length];
            for (int k = 0; k <= mHigh - kStart; k++)
            {
                // Index k stands for bin k+kStart; with fl at 0, kStart is 1, so index 0 is bin 1.
                v[k] = Math.Log((aj_k + (k + kStart) / (double)n) / (aj_k + fl)) / melinc;
                u1[k] = (int)Math.Floor(v[k]);
                w1[k] = v[k] - u1[k];
            }

            int indexLeft = mLeftMax - kStart;
            int indexRight = mRightMin - kStart;
            int idxmax = mHigh - kStart;

            startIndex = new int[p];
            p_Values = new float[p][];
            var lstMelVal = new List<float>[p];
            for (int mstart = 0; mstart < p; mstart++)
            {
                startIndex[mstart] = -1;
                lstMelVal[mstart] = new List<float>(20);
            }
            // Rising slopes are added for bins up to the last peak, then falling slopes from the
            // first peak on. A filter's rising bins all come before its falling bins, so its
            // weights stay contiguous and in bin order from startIndex.
            for (int l = 0; l < indexRight; l++)
            {
                int iu = u1[l];
                startIndex[iu] = startIndex[iu] == -1 ? l : startIndex[iu];
                lstMelVal[iu].Add((float)(2.0 * w1[l]));
            }

            for (int k = indexLeft; k <= idxmax; k++)
            {
                int iu1 = u1[k] - 1;
                startIndex[iu1] = startIndex[iu1] == -1 ? k : startIndex[iu1];
                lstMelVal[iu1].Add((float)(2.0 * (1 - w1[k])));
            }
            for (int z = 0; z < p; z++)
            {
                p_Values[z] = lstMelVal[z].ToArray();
                // Divides each weight by the filter's bin count; a filter spanning 8 bins gets
                // each slope value divided by 8.
                Helpers.DivideBy(p_Values[z], p_Values[z].Length);
            }
        }
    }
}
