/*
 * Splits audio into segments and stores their times in seconds in m_Segments. GpkToEnergy squares
 * and averages the Gpk values into smoothed energy windows. CalculateEKCurves turns those windows
 * and the per-frame class vectors into two curves of boundary weights. The first curve scores dips
 * in energy; the second scores jumps in a divergence between the class statistics on either side
 * of a frame. Segment takes the peaks of those curves as candidate boundaries and picks a subset
 * by dynamic programming. The three methods share state through fields, so they must run in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    internal class SegmentationOld
    {
        private readonly AudioAnalysis m_AudioAnalysis = null;

        /// <summary>
        /// Holds one averaged energy per statistics window. It stays null until GpkToEnergy runs,
        /// and CalculateEKCurves checks for that.
        /// </summary>
        private List<float> m_Energy = null;
        /// <summary>
        /// Per-frame boundary weights from energy dips. Its length is the smaller of the m_Energy
        /// and Classes counts. Segment reads it without a null check.
        /// </summary>
        private float[] m_EnergyCurve = null;
        /// <summary>
        /// Per-frame boundary weights from the class divergence, with the same length as
        /// m_EnergyCurve. Frames outside any detected run stay 0.
        /// </summary>
        private float[] m_KLCurve = null;

        // this variable stores segment starting times (in seconds)
        internal List<float> m_Segments = null;

        /// <summary>
        /// Used as a floor before taking logarithms and as a guard in the inverse variances.
        /// </summary>
        private const float eps = 2.2204e-16f;
        private const int winSize = 512;
        private const int step = 256;
        private const int statWinSize = 132;
        private const float statStep = 0.510839f;

        /// <summary>
        /// A cache of length-probability values. The row is a segment length in frames and the
        /// column is a pdfParams column. A value of -1 marks a row not yet computed. The cache
        /// lives as long as the instance, so later Segment calls reuse rows.
        /// </summary>
        private float[,] m_PdfDist = new float[30000, 5];

        internal SegmentationOld(AudioAnalysis pAudio)
        {
            m_AudioAnalysis = pAudio;

            for (int i = 0; i < m_PdfDist.GetLength(0); i++)
            {
                for (int j = 0; j < m_PdfDist.GetLength(1); j++)
                {
                    m_PdfDist[i, j] = -1;
                }
            }
        }

        /// <summary>
        /// Reads every second Gpk value together with its neighbours to build a list of energies,
        /// with one entry per pair of Gpk values. It then averages that list over 132-entry windows
        /// into m_Energy.
        /// </summary>
        internal void GpkToEnergy()
        {
            if (m_AudioAnalysis == null)
                return;

            float minEnergy = (float)Math.Pow(10, -7.5);
            List<float> energy = new List<float>(m_AudioAnalysis.Gpk.Count / 2 + 1);

            for (int i = 0; i < m_AudioAnalysis.Gpk.Count; i = i + 2)
            {
                float temp = 0f;

                // For i = 2 this sums the squares at indices 1 through 4; for i = 0 it sums only
                // indices 0 through 2.
                for (int j = Math.Max(0, i - 1); j < i + 3 && j < m_AudioAnalysis.Gpk.Count; j++)
                {
                    float t = m_AudioAnalysis.Gpk[j] / 512f;
                    temp += t * t;
                }

                // The sum is always divided by 4, even at the edges where fewer than four terms
                // were added.
                temp /= 4;

                // The floor keeps every energy positive, which the later dB conversion depends on.
                if (temp < minEnergy)
                {
                    temp = minEnergy;
                }

                energy.Add(temp);
            }

            // 0.023219954 equals 256 / 11025, so this capacity estimates the number of windows
            // that the loop below produces.
            m_Energy = new List<float>((int)Math.Ceiling(0.023219954f * energy.Count / statStep) + 1);

            int ii = 0;
            // Window starts are recomputed from ii rather than accumulated, so rounding does not
            // drift. Each step is statStep × 11025 / 256 ≈ 22 entries, giving starts at 0, 22, 44
            // and so on. When fewer than 132 energies exist, m_Energy stays empty.
            for (int i = 0; i < energy.Count - statWinSize + 1; i = (int)Math.Round(ii * statStep * 11025.0 / step))
            {
                float temp = 0;
                for (int j = i; j < i + statWinSize; j++)
                {
                    temp += energy[j];
                }
                m_Energy.Add(temp / statWinSize);
                ii++;
            }
        }

        /// <summary>
        /// Fills m_EnergyCurve and m_KLCurve. Each detected run in a curve adds a Gaussian bump
        /// whose height is a logistic weight from hand-set coefficients. GpkToEnergy must have run
        /// first, and Classes must hold at least one frame.
        /// </summary>
        internal void CalculateEKCurves()
        {
            if (m_AudioAnalysis == null || m_Energy == null)
                return;

            int fsPeakAreaLength = 7;
            float fsPeakAreaFactor = -16f;
            int fsPeakWindowLength = 3;
            float fsPeakMinWidth = 0.75f;
            float fsPeakMinHeight = -55f;
            float fsPeakMinContrast = -7f;
            float klPeakMinHeight = 2f;
            float klPeakMinContrast = 1f;
            int klSegmentLengthInFrames = 20;

            float[] fsPeakProbabilityWeights = new float[3] { 3.471505f, -5.736095f, -0.07645635f };
            float[] klPeakProbabilityWeights = new float[3] { 11.349359f, 0.18188034f, -2.5629616f };

            int noOfSegments = Math.Min(m_Energy.Count, m_AudioAnalysis.Classes.Count);
            m_EnergyCurve = new float[noOfSegments];
            float[] fsLinear = m_Energy.ToArray();

            IIRFilter iir = new IIRFilter();
            // The forward-backward filtering gives a smooth baseline for the contrast test below.
            float[] fsLowPass = iir.FiltFilt(fsLinear, iir.FilterEnergy);

            float[] fsLinearDB = new float[fsLinear.Length];
            float[] fsLowPassDB = new float[fsLinear.Length];
            List<int> detectedPeakStartPoints = new List<int>();
            List<int> detectedPeakEndPoints = new List<int>();

            // Find peaks of the spectral flux curve
            bool[] peakDetectorBinaryOutput = new bool[fsLinear.Length];
            for (int i = 0; i < fsLinear.Length; i++)
            {
                if (fsLinear[i] < eps)
                {
                    fsLinear[i] = eps;
                }
                fsLinearDB[i] = (float)(10 * Math.Log10(fsLinear[i]));

                if (fsLowPass[i] < eps)
                {
                    fsLowPass[i] = eps;
                }
                fsLowPassDB[i] = (float)(10 * Math.Log10(fsLowPass[i]));

                // A frame is flagged when its energy is below -55 dB or more than 7 dB under the
                // smoothed baseline. Consecutive flagged frames form one run, which the start and
                // end lists record.
                peakDetectorBinaryOutput[i] =
                    fsLinearDB[i] < fsPeakMinHeight || fsLinearDB[i] < fsLowPassDB[i] + fsPeakMinContrast;

                if ((i == 0 && peakDetectorBinaryOutput[i]) || (i > 0 && !peakDetectorBinaryOutput[i - 1] && peakDetectorBinaryOutput[i]))
                {
                    detectedPeakStartPoints.Add(i);
                }
                if (i > 0 && peakDetectorBinaryOutput[i - 1] && !peakDetectorBinaryOutput[i])
                {
                    detectedPeakEndPoints.Add(i - 1);
                }
            }
            // A run still open at the last frame is closed here, so the start and end lists always
            // pair up.
            if (fsLinear.Length > 0 && peakDetectorBinaryOutput[fsLinear.Length - 1])
            {
                detectedPeakEndPoints.Add(fsLinear.Length - 1);
            }

            int nChroma = m_AudioAnalysis.Classes[0].Length;

            for (int i = 0; i < detectedPeakStartPoints.Count; i++)
            {
                float min;
                int idx;
                // idx is relative to the run start, which is why the run start is added back.
                MatlabHelpers.Min(fsLinearDB, detectedPeakStartPoints[i], detectedPeakEndPoints[i] + 1, out min, out idx);
                // A dip past the end of the class list takes the classes of its last frame.
                int absoluteIndex = Math.Min(detectedPeakStartPoints[i] + idx, m_AudioAnalysis.Classes.Count - 1);

                float[] leftMean = new float[nChroma];
                float[] rightMean = new float[nChroma];

                // The left mean covers up to ten frames ending at the dip, and the right mean up
                // to ten frames starting at it. Each mean is divided by the number of frames it
                // actually summed, so for a dip at frame 3 the left mean averages 4 frames.
                for (int j = Math.Max(absoluteIndex - 9, 0); j <= absoluteIndex; j++)
                {
                    Helpers.AddTo(leftMean, m_AudioAnalysis.Classes[j]);
                }
                Helpers.MultiplyBy(leftMean, 1f / (absoluteIndex - Math.Max(absoluteIndex - 9, 0) + 1));
                for (int j = absoluteIndex; j <= Math.Min(absoluteIndex + 9, m_AudioAnalysis.Classes.Count - 1); j++)
                {
                    Helpers.AddTo(rightMean, m_AudioAnalysis.Classes[j]);
                }
                Helpers.MultiplyBy(rightMean, 1f / (Math.Min(absoluteIndex + 9, m_AudioAnalysis.Classes.Count - 1) - absoluteIndex + 1));
                float performanceAreaMeasure = 0;

                for (int j = detectedPeakStartPoints[i]; j <= detectedPeakEndPoints[i]; j++)
                {
                    // Sums how far each frame falls below the contrast threshold. The result is
                    // clamped to [-40, 40] so that a long run cannot dominate the score.
                    performanceAreaMeasure += fsLowPassDB[j] + fsPeakMinContrast - fsLinearDB[j];
                }
                performanceAreaMeasure = Math.Max(-40, Math.Min(40, performanceAreaMeasure));

                float leftRightDifference = leftMean.Select((x, k) => Math.Abs(leftMean[k] - rightMean[k])).Max();

                double probabilityOfPeak;
                float featureVector =
                    fsPeakProbabilityWeights[0] + leftRightDifference * fsPeakProbabilityWeights[1]
                    + performanceAreaMeasure * fsPeakProbabilityWeights[2];

                // After normalising, entry 1 equals 1 / (1 + e^f). A large jump between the class
                // means makes f more negative and pushes this weight toward 1.
                probabilityOfPeak = Math.Exp(featureVector);
                float[] normalizedProbAndInverse = new float[] { (float)probabilityOfPeak, 1 };
                float divSum = normalizedProbAndInverse[0] + normalizedProbAndInverse[1];
                normalizedProbAndInverse[0] /= divSum;
                normalizedProbAndInverse[1] /= divSum;

                // generate gaussian pulse
                float startWindowing = 0, startWindowingDenom = 0;
                for (int j = detectedPeakStartPoints[i]; j <= detectedPeakEndPoints[i]; j++)
                {
                    // The centre is the run's frame indices weighted by the negated dB values, so
                    // the quietest frames pull it hardest.
                    startWindowing += j * -fsLinearDB[j];
                    startWindowingDenom += -fsLinearDB[j];
                }
                startWindowing /= startWindowingDenom;
                float sigma = -fsPeakAreaFactor;

                for (int j = Math.Max(0, detectedPeakStartPoints[i] - fsPeakAreaLength); j <= Math.Min(m_EnergyCurve.Length - 1, detectedPeakEndPoints[i] + fsPeakAreaLength); j++)
                {
                    // Values are assigned rather than added, so where the ±7-frame windows of two
                    // runs overlap, the later run replaces the earlier one.
                    m_EnergyCurve[j] = normalizedProbAndInverse[1] * MatlabHelpers.NormPdf(j, startWindowing, sigma, true);
                }
            }

            // KL algorithm

            float[] klSum = new float[m_AudioAnalysis.Classes.Count];
            float[] leftHarmMean = new float[nChroma];
            float[] rightHarmMean = new float[nChroma];
            float[] leftHarmVariance = new float[nChroma];
            float[] rightHarmVariance = new float[nChroma];
            // Compares the 20 frames up to and including i with the 20 frames after i. The first
            // and last 20 frames keep a score of 0.
            for (int i = klSegmentLengthInFrames; i < m_AudioAnalysis.Classes.Count - klSegmentLengthInFrames; i++)
            {
                Array.Clear(leftHarmMean, 0, leftHarmMean.Length);
                Array.Clear(rightHarmMean, 0, rightHarmMean.Length);
                for (int j = 0; j < nChroma; j++)
                {
                    for (int k = i - klSegmentLengthInFrames + 1; k <= i; k++)
                    {
                        leftHarmMean[j] += m_AudioAnalysis.Classes[k][j];
                    }
                    leftHarmMean[j] /= klSegmentLengthInFrames;

                    for (int k = i + 1; k <= i + klSegmentLengthInFrames; k++)
                    {
                        rightHarmMean[j] += m_AudioAnalysis.Classes[k][j];
                    }
                    rightHarmMean[j] /= klSegmentLengthInFrames;
                }

                Array.Clear(leftHarmVariance, 0, leftHarmVariance.Length);
                Array.Clear(rightHarmVariance, 0, rightHarmVariance.Length);

                for (int j = 0; j < nChroma; j++)
                {
                    for (int k = i - klSegmentLengthInFrames + 1; k <= i; k++)
                    {
                        leftHarmVariance[j] += (m_AudioAnalysis.Classes[k][j] - leftHarmMean[j]) * (m_AudioAnalysis.Classes[k][j] - leftHarmMean[j]);
                    }
                    // Both variances divide by n − 1, which is 19 here.
                    leftHarmVariance[j] /= (klSegmentLengthInFrames - 1);
                    for (int k = i + 1; k <= i + klSegmentLengthInFrames; k++)
                    {
                        rightHarmVariance[j] += (m_AudioAnalysis.Classes[k][j] - rightHarmMean[j]) * (m_AudioAnalysis.Classes[k][j] - rightHarmMean[j]);
                    }
                    rightHarmVariance[j] /= (klSegmentLengthInFrames - 1);
                }

                for (int j = 0; j < nChroma; j++)
                {
                    // Each inverse variance is capped at 20, so a nearly constant class does not
                    // blow up the score.
                    float invLeftVariance = Math.Min(20, 1 / (leftHarmVariance[j] + eps));
                    float invRightVariance = Math.Min(20, 1 / (rightHarmVariance[j] + eps));

                    // Adds, for each class, the two variance ratios plus the squared mean
                    // difference scaled by both inverse variances.
                    klSum[i] += leftHarmVariance[j] * invRightVariance + rightHarmVariance[j] * invLeftVariance + (leftHarmMean[j] - rightHarmMean[j]) * (leftHarmMean[j] - rightHarmMean[j]) * (invRightVariance + invLeftVariance);
                }

                // The 2 is subtracted once from the total, not once per class, and the result is
                // then halved.
                klSum[i] = 0.5f * (klSum[i] - 2);
            }

            m_KLCurve = new float[noOfSegments];
            IIRFilter iirKL = new IIRFilter(), iirKL2 = new IIRFilter();
            // fsLowPassDB is reused here to hold the smoothed baseline of the raw divergence.
            fsLowPassDB = iirKL.FiltFilt(klSum, iirKL.FilterEnergy);
            float[] klSumFilt = iirKL2.FiltFilt(klSum, iirKL2.FilterKL);
            float[] klSumFiltOriginal = klSumFilt;

            peakDetectorBinaryOutput = new bool[klSumFilt.Length];
            detectedPeakStartPoints.Clear();
            detectedPeakEndPoints.Clear();
            for (int i = 0; i < klSumFilt.Length; i++)
            {
                // A frame is flagged when the filtered divergence is above 2 and at least 1 above
                // the baseline.
                peakDetectorBinaryOutput[i] = klSumFilt[i] > klPeakMinHeight && klSumFilt[i] > fsLowPassDB[i] + klPeakMinContrast;

                if ((i == 0 && peakDetectorBinaryOutput[i]) || (i > 0 && !peakDetectorBinaryOutput[i - 1] && peakDetectorBinaryOutput[i]))
                {
                    detectedPeakStartPoints.Add(i);
                }
                if (i > 0 && peakDetectorBinaryOutput[i - 1] && !peakDetectorBinaryOutput[i])
                {
                    detectedPeakEndPoints.Add(i - 1);
                }
            }
            if (peakDetectorBinaryOutput[klSumFilt.Length - 1])
            {
                detectedPeakEndPoints.Add(klSumFilt.Length - 1);
            }

            for (int i = 0; i < detectedPeakStartPoints.Count - 1;)
            {
                float maxFirst;
                int idxFirst;
                MatlabHelpers.Max(klSumFilt, detectedPeakStartPoints[i], detectedPeakEndPoints[i] + 1, out maxFirst, out idxFirst);

                float maxSecond;
                int idxSecond;
                MatlabHelpers.Max(klSumFilt, detectedPeakStartPoints[i + 1], detectedPeakEndPoints[i + 1] + 1, out maxSecond, out idxSecond);
                // Runs whose maxima are under 40 frames apart merge into one run, and i is not
                // advanced, so the merged run is then tested against the next one.
                if (idxSecond + detectedPeakStartPoints[i + 1] - idxFirst - detectedPeakStartPoints[i] < 40)
                {
                    detectedPeakEndPoints[i] = detectedPeakEndPoints[i + 1];
                    detectedPeakStartPoints.RemoveAt(i + 1);
                    detectedPeakEndPoints.RemoveAt(i + 1);
                }
                else
                {
                    i++;
                }
            }

            // Merging runs does not change the flags, so frames in a gap between merged runs add
            // nothing to pos or neg.
            for (int i = 0; i < detectedPeakStartPoints.Count; i++)
            {
                float pos = 0, neg = 0;
                for (int j = detectedPeakStartPoints[i]; j <= detectedPeakEndPoints[i]; j++)
                {
                    if (peakDetectorBinaryOutput[j])
                    {
                        pos += klSumFilt[j] - (fsLowPassDB[j] + klPeakMinContrast);
                        neg += klSumFilt[j];
                    }
                }

                // Signed log compression, for example pos = 9 gives ln 10 ≈ 2.30.
                float normedPos = Math.Sign(pos) * (float)Math.Log(Math.Abs(pos) + 1);
                float normedNeg = Math.Sign(neg) * (float)Math.Log(Math.Abs(neg) + 1);

                float probabilityOfPeak = (float)Math.Exp(klPeakProbabilityWeights[0] + normedPos * klPeakProbabilityWeights[1] + normedNeg * klPeakProbabilityWeights[2]);
                float[] normalizedProbAndInverse = new float[] { probabilityOfPeak, 1 };
                float divSum = normalizedProbAndInverse[0] + normalizedProbAndInverse[1];
                normalizedProbAndInverse[0] /= divSum;
                normalizedProbAndInverse[1] /= divSum;

                float windowingStartIndex = 0;
                float windowingStartIndexDenom = 0;
                for (int j = detectedPeakStartPoints[i]; j <= detectedPeakEndPoints[i]; j++)
                {
                    windowingStartIndex += j * klSumFilt[j];
                    windowingStartIndexDenom += klSumFilt[j];
                }

                windowingStartIndex /= windowingStartIndexDenom;
                // A wider run gets a wider bump; a 3-frame run gives a sigma of 4. Only the run
                // and 3 frames on each side are written.
                float sigma = (detectedPeakEndPoints[i] - detectedPeakStartPoints[i] + 1) / 0.75f;

                for (int j = Math.Max(0, detectedPeakStartPoints[i] - fsPeakWindowLength); j <= Math.Min(m_KLCurve.Length - 1, detectedPeakEndPoints[i] + fsPeakWindowLength); j++)
                {
                    m_KLCurve[j] = normalizedProbAndInverse[1] * MatlabHelpers.NormPdf(j, windowingStartIndex, sigma, true);
                }
            }
        }

        /// <summary>
        /// Chooses boundaries among candidate frames by minimising a total cost. Picking a
        /// candidate costs −log p and skipping it costs −log(1 − p). Each segment between chosen
        /// boundaries adds a length-and-class cost from GetSegLenProbability.
        /// </summary>
        internal void Segment()
        {
            int[,] pdfParams = new int[,] {
                { 127, 213, 405, 167, 281 },
                { 102,135,458,95,467 } };

            float[] priorProbs = { 0f, 0f };
            int windowStep = 80;
            int minSegmentLength = 25;
            float v = 1; // prior param
            int g = 1; // weight
            // Row i holds the per-class sums over frames i through i + 79, updated by sliding the
            // window one frame at a time.
            float[,] partialSum = new float[m_AudioAnalysis.Classes.Count, m_AudioAnalysis.Classes[0].Length];

            for (int i = 0; i < Math.Min(m_AudioAnalysis.Classes.Count, windowStep); i++)
            {
                for (int j = 0; j < partialSum.GetLength(1); j++)
                {
                    partialSum[0, j] += m_AudioAnalysis.Classes[i][j];
                }
            }
            // Rows past Count − 80 are never filled and stay zero. GetSegLenProbability reads only
            // rows whose whole 80-frame block lies inside the segment.
            for (int i = 1; i <= m_AudioAnalysis.Classes.Count - windowStep; i++)
            {
                for (int j = 0; j < partialSum.GetLength(1); j++)
                {
                    partialSum[i, j] = partialSum[i - 1, j] - m_AudioAnalysis.Classes[i - 1][j] + m_AudioAnalysis.Classes[i + windowStep - 1][j];
                }
            }

            float[] sumMaxSum = new float[m_EnergyCurve.Length];
            Helpers.SumArrays(m_EnergyCurve, 0, 1, m_KLCurve, 0, 1, sumMaxSum, 0, m_EnergyCurve.Length);

            // The candidates are the union of the peak positions reported for the energy curve,
            // the divergence curve and their combination. Union drops duplicates, and the list is
            // sorted ascending.
            List<int> candidates = MatlabHelpers.Find(MatlabHelpers.GetPeaks(m_EnergyCurve, 0, false)).Union(MatlabHelpers.Find(MatlabHelpers.GetPeaks(m_KLCurve, 0, false))).Union(MatlabHelpers.Find(MatlabHelpers.GetPeaks(sumMaxSum, 0, false))).OrderBy(x => x).ToList();

            if (candidates.Count == 0)
            {
                // With no candidates, the result falls back to the start of the audio and the time
                // of the last frame.
                m_Segments = new List<float>() { 0, (m_EnergyCurve.Length - 1) * statStep };
                return;
            }

            List<float[]> vali = new List<float[]>();
            foreach (int index in candidates)
            {
                vali.Add(new float[] { m_EnergyCurve[index], m_KLCurve[index] });
            }

            // Frame 0 is always made a candidate, with neutral weights of 0.5, so that the path
            // search has a start.
            if (candidates[0] > 0)
            {
                candidates.Insert(0, 0);
                vali.Insert(0, new float[] { 0.5f, 0.5f });
            }

            List<float> theta = new List<float>();
            List<float> theta2 = new List<float>();

            for (int i = 0; i < vali.Count; i++)
            {
                vali[i][0] = Math.Max(0.01f, Math.Min(vali[i][0] + priorProbs[0], 1));
                vali[i][1] = Math.Max(0.01f, Math.Min(vali[i][1] + priorProbs[1], 1));

                // Clamping to [0.01, 1] keeps the logarithms below finite except at p = 1. For p =
                // 0.9, theta ≈ 0.105 and theta2 ≈ 2.303.
                vali[i][0] = (float)Math.Pow(vali[i].Max(), v);

                theta.Add(-(float)Math.Log(vali[i][0]));
                theta2.Add(-(float)Math.Log(1 - vali[i][0]));
            }

            float[,] table = new float[theta.Count, theta.Count];
            int[] path = new int[theta.Count];
            for (int i = 0; i < path.Length; i++)
            {
                path[i] = -1;
            }

            // Diagonal cell [i, i] holds the best cost of a path ending with a boundary at
            // candidate i. Off-diagonal cell [i, k] holds the cost of skipping every candidate
            // strictly between k and i.
            table[0, 0] = theta[0];
            for (int i = 1; i < theta.Count; i++)
            {
                for (int j = 0; j <= i - 2; j++)
                {
                    // Cell [i, i−1] is never written and stays 0, so [i+1, i−1] becomes theta2[i],
                    // and each further row adds one more skip cost.
                    table[i, j] = table[i - 1, j] + theta2[i - 1];
                }
                table[i, i] = float.PositiveInfinity;

                for (int k = 0; k <= i - 1; k++)
                {
                    int candLen = candidates[i] - candidates[k] + 1;
                    if (candLen > 0 && m_PdfDist[candLen, 0] == -1)
                    {
                        for (int idx = 0; idx < m_PdfDist.GetLength(1); idx++)
                        {
                            m_PdfDist[candLen, idx] = MatlabHelpers.NormPdf(candLen, pdfParams[0, idx], pdfParams[1, idx], true);
                        }
                    }

                    float segmentProb = GetSegLenProbability(i, k, candidates, partialSum, minSegmentLength, candLen);

                    // A candidate k whose own cost is still infinite cannot win this comparison.
                    // Because of that, every recorded path leads back to candidate 0.
                    float fitted = table[i, k] + table[k, k] + theta[i] + g * segmentProb;
                    if (fitted < table[i, i])
                    {
                        table[i, i] = fitted;
                        path[i] = k;
                    }
                }
            }

            // The path is traced from the last candidate back to 0. Candidate indices are
            // converted to seconds as index × statStep + 2, capped at the last frame's time.
            // Candidate 100 becomes about 53.08 s.
            if (path.Last() != -1)
            {
                List<int> segments = new List<int>() { path.Last(), candidates.Count - 1 };
                while (segments[0] != 0)
                {
                    segments.Insert(0, path[segments[0]]);
                }

                m_Segments = segments.Select(x => Math.Min(candidates[x] * statStep + 2, (m_EnergyCurve.Length - 1) * statStep)).ToList();
            }
            else
            {
                m_Segments = new List<float>() { 0, (m_EnergyCurve.Length - 1) * statStep };
            }
        }

        /// <summary>
        /// Returns +∞ for segments of 25 frames or fewer. Otherwise it returns −log of the
        /// class-weighted sum of the cached length densities for nplen, where the weights come from
        /// the mean class vector over frames ff to tt.
        /// </summary>
        internal float GetSegLenProbability(int to, int from, List<int> candidates, float[,] partialSum, int minLength, int nplen)
        {
            float result;
            int tt = candidates[to];
            int ff = candidates[from];
            int segmentLength = tt - ff + 1;

            if (segmentLength <= minLength)
            {
                result = float.PositiveInfinity;
            }
            else
            {
                float[] segment = new float[partialSum.GetLength(1)];

                // Longer segments reuse 80-frame sums and then add the tail frame by frame. For ff
                // = 10 and tt = 200, blocks start at 10 and 90, and frames 170 to 200 are added
                // singly: 80 + 80 + 31 = 191.
                if (segmentLength > 80)
                {
                    int j = ff;
                    for (; j <= tt - 80; j += 80)
                    {
                        for (int k = 0; k < segment.Length; k++)
                        {
                            segment[k] += partialSum[j, k];
                        }
                    }
                    for (; j <= tt; j++)
                    {
                        for (int k = 0; k < segment.Length; k++)
                        {
                            segment[k] += m_AudioAnalysis.Classes[j][k];
                        }
                    }

                    for (int k = 0; k < segment.Length; k++)
                    {
                        segment[k] /= segmentLength;
                    }
                }
                else
                {
                    for (int k = ff; k <= tt; k++)
                    {
                        for (int j = 0; j < segment.Length; j++)
                        {
                            segment[j] += m_AudioAnalysis.Classes[k][j];
                        }
                    }

                    for (int k = 0; k < segment.Length; k++)
                    {
                        segment[k] /= segmentLength;
                    }
                }

                result = 0;

                for (int k = 0; k < segment.Length; k++)
                {
                    // This reads the m_PdfDist row for nplen, which Segment fills just before the
                    // call. A row left at -1 would give negative terms.
                    result += m_PdfDist[nplen, k] * segment[k];
                }

                result = -(float)Math.Log(result);
            }

            return result;
        }
    }
}
