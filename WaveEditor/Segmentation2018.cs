/*
 * Splits an analysed recording into segments and returns the boundary times in seconds. Segment
 * builds two change curves on the statistics time grid. One is a symmetric KL divergence between
 * energy-weighted class histograms before and after each frame, and the other is a silence curve
 * scaled by the class weights in energyScaling. Both curves are smoothed, scaled by sensitivity
 * and clamped to 0..1. Their peaks become candidates, and ProbabilisticSegmentation picks the
 * lowest-cost subset by dynamic programming, with GetSegLenProbability scoring each segment.
 * Segment pads m_AudioAnalysis.Classes and EnergyPerc in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    class Segmentation2018
    {
        private readonly AudioAnalysis m_AudioAnalysis;

        //constant parameters
        private const float KlHalfOneSideWinInSec = 5f;
        /// <summary>
        /// The smoothed KL curve is cut to 0 or 1 at this value; e.g. histograms [0.9, 0.1] and
        /// [0.1, 0.9] give 2 * 0.8 * log2 9 ≈ 5.07, which passes.
        /// </summary>
        private const float KlThreshold = 4f;


        /// <summary>
        /// Segments of this length or shorter get infinite cost in GetSegLenProbability, so they
        /// are never chosen.
        /// </summary>
        private const float DefaultMinSegLenInSec = 10f;
        private const bool DefaultUseLengthDistribution = true;

        private readonly float minSegLenInSec;
        private readonly bool useLengthDistribution;


        /// <summary>
        /// Every name in ClassNames needs an entry here and in segLengthInSec, or the lookups
        /// throw. A weight m turns a silence value s into 1 - m(1 - s), so weights above 1 push it
        /// away from 1 and weights below 1 pull it toward 1.
        /// </summary>
        readonly Dictionary<string, float> energyScaling = new Dictionary<string, float>()
        {
            {"solo", 1.2f},
            {"choir", 1f},
            {"instrumental", 0.9f},
            {"speech", 1.5f},
            {"bell", 0.8f},
            { "music", 1.0f},
        };

        /// <summary>
        /// Holds per-class normal densities keyed by span length in frames; it is filled lazily in
        /// ProbabilisticSegmentation and kept for the life of the instance.
        /// </summary>
        readonly Dictionary<int, float[]> pdfDist = new Dictionary<int, float[]>();


        //seg prior
        readonly Dictionary<string, float[]> segLengthInSec = new Dictionary<string, float[]>()
        {
            {"solo", new[]{65.94010132534193f, 52.23812524755135f}},
            {"choir", new[]{107.21991603047436f, 70.42954827377912f}},
            {"instrumental", new[]{101.69369434111965f, 99.07417857091064f}},
            {"speech", new[]{140.3333f, 234.2829f}},
            {"bell", new[]{202f, 220f}},
            { "music", new[]{150f, 120f} },
        };

        readonly float sensitivity;

        internal Segmentation2018(AudioAnalysis pAudio, float sensitivity = 0.5f, float minSegLenInSec = DefaultMinSegLenInSec,
            bool useLengthDistribution = DefaultUseLengthDistribution)
        {
            m_AudioAnalysis = pAudio;
            this.minSegLenInSec = minSegLenInSec;
            this.useLengthDistribution = useLengthDistribution;
            // Maps an input of 0..1 to a multiplier of 0.5..1.5; the default 0.5 gives 1.0, which
            // leaves the curves unscaled.
            this.sensitivity = 0.5f + sensitivity * 1.0f;
        }

        public int NumClasses => m_AudioAnalysis.ClassNames.Count;

        internal List<float> Segment()
        {
            if (m_AudioAnalysis == null) return new List<float>();
            float[] rms = GpkToRms();

            // The window covers round(1 / FeatureStepInSec) feature frames, about one second; e.g.
            // a 0.01 s step gives 100.
            PercentileBuffer percentileBuffer = new PercentileBuffer(
                (int)Math.Round(1f / m_AudioAnalysis.FeatureStepInSec),
                false,
                50);
            percentileBuffer.AddRange(m_AudioAnalysis.Silence);
            percentileBuffer.EndInput();

            // Moves the silence values from the feature step to the statistics step, the grid that
            // every later curve uses.
            float[] silence = Helpers.Subsample(percentileBuffer.AllValues, m_AudioAnalysis.FeatureStepInSec,
                m_AudioAnalysis.StatStepInSec);

            float fileLengthInSec = rms.Length * m_AudioAnalysis.StatStepInSec;

            // Classes is padded to the silence length first, so klCurve and energyCurve match.
            while (m_AudioAnalysis.Classes.Count < silence.Length)
            {
                // Last needs a non-empty list, so at least one class row is required.
                m_AudioAnalysis.Classes.Add(m_AudioAnalysis.Classes.Last());
                m_AudioAnalysis.EnergyPerc.Add(m_AudioAnalysis.EnergyPerc.Last());
            }

            float[] klCurve = CalculateKlCurve(rms, silence);
            // The smoothing window is half the file or 2.5 s, whichever is shorter.
            float[] klCurveGFilter = Helpers.CreateGaussFilter(Math.Min(fileLengthInSec * 0.5f, KlHalfOneSideWinInSec * 0.5f), m_AudioAnalysis.StatStepInSec, 0.97f);
            klCurve = Helpers.Correlate(klCurve, klCurveGFilter);

            for (int i = 0; i < klCurve.Length; i++)
                klCurve[i] = klCurve[i] > KlThreshold ? 1 : 0;

            // A wider filter of up to 7 s spreads the binary peaks into bumps before they are
            // scaled and clamped.
            float[] gFilter = Helpers.CreateGaussFilter(Math.Min(fileLengthInSec * 0.5f, 7), m_AudioAnalysis.StatStepInSec, 1.9f);
            klCurve = Helpers.Correlate(klCurve, gFilter);
            Helpers.MultiplyBy(klCurve, sensitivity);
            for (int i = 0; i < klCurve.Length; i++)
                klCurve[i] = Math.Max(0, Math.Min(klCurve[i], 1));

            // get energyCurve
            // energyMult[i] is the class-weighted scale, e.g. 0.5 solo and 0.5 speech give 1.35.
            float[] energyScale = m_AudioAnalysis.ClassNames.Select(x => energyScaling[x]).ToArray();
            float[] energyMult = new float[m_AudioAnalysis.Classes.Count];
            for (int i = 0; i < energyMult.Length; i++)
                energyMult[i] = Helpers.DotProductFloat(energyScale, 0, m_AudioAnalysis.Classes[i], 0,
                    energyScale.Length);


            // This equals 1 - energyMult * (1 - silence); e.g. s = 0.2 gives -0.2 with weight 1.5
            // (speech) and 0.36 with 0.8 (bell), before the later clamp to 0..1.
            for (int i = 0; i < silence.Length; i++)
                silence[i] = silence[i] * energyMult[i] + (1 - energyMult[i]);



            float[] energyCurve = Helpers.Correlate(silence, gFilter);
            Helpers.MultiplyBy(energyCurve, sensitivity);
            for (int i = 0; i < energyCurve.Length; i++)
                energyCurve[i] = Math.Max(0, Math.Min(energyCurve[i], 1));

            return ProbabilisticSegmentation(energyCurve, klCurve);
        }

        private float[] CalculateKlCurve(float[] energyRms, float[] silence)
        {
            // sw is the 5 s window in statistics frames; e.g. a 0.5 s step gives 10. The first and
            // last sw / 2 frames are not computed and stay 0.
            int sw = (int)Math.Round(KlHalfOneSideWinInSec / m_AudioAnalysis.StatStepInSec);
            float[] klCurve = new float[m_AudioAnalysis.Classes.Count];
            for (int c = sw / 2; c < klCurve.Length - sw / 2; c++)
            {
                klCurve[c] = KlSymDiv(m_AudioAnalysis.Classes, silence, energyRms, c, sw);
            }
            return klCurve;
        }

        private float KlSymDiv(List<float[]> classes, float[] silence, float[] energyRms, int c, int ws)
        {
            float[] h1 = new float[classes[0].Length];
            float[] h2 = new float[classes[0].Length];
            int n1 = 0;
            float e1 = 0, e2 = 0;

            // Walks back from c over at most 2 * ws frames and gathers up to ws non-silent frames
            // (silence at most 0.5), each weighted by its RMS energy; the forward loop does the
            // same from c + 1.
            for (int i = c; i >= Math.Max(0, c - ws * 2) + 1 && n1 < ws; i--)
            {
                if (silence[i] <= 0.5f)
                {
                    for (int j = 0; j < h1.Length; j++)
                        h1[j] += classes[i][j] * energyRms[i];
                    e1 += energyRms[i];
                    n1++;
                }
            }

            int n2 = 0;
            for (int i = c + 1; i < Math.Min(classes.Count, c + ws * 2) && n2 < ws; i++)
            {
                if (silence[i] <= 0.5f)
                {
                    for (int j = 0; j < h2.Length; j++)
                        h2[j] += classes[i][j] * energyRms[i];
                    e2 += energyRms[i];
                    n2++;
                }
            }

            // Fewer than two non-silent frames on either side gives no evidence of a change.
            if (n1 < 2 || n2 < 2) return 0;

            // Dividing by total energy makes each histogram sum to 1; the epsilon avoids division
            // by zero, and the 1e-3 floor keeps Log2 finite.
            Helpers.DivideBy(h1, e1 + float.Epsilon);
            Helpers.DivideBy(h2, e2 + float.Epsilon);
            Helpers.MaxBy(h1, 1e-3f);
            Helpers.MaxBy(h2, 1e-3f);

            float[] lh1 = (float[])h1.Clone();
            Helpers.Log2(lh1);
            float[] lh2 = (float[])h2.Clone();
            Helpers.Log2(lh2);

            float sum = 0;
            for (int i = 0; i < h1.Length; i++)
                sum += h1[i] * lh1[i] - h1[i] * lh2[i] + h2[i] * lh2[i] - h2[i] * lh1[i];

            return sum;
        }

        private List<float> ProbabilisticSegmentation(float[] energyCurve, float[] klCurve)
        {
            var cClassNames = m_AudioAnalysis.ClassNames;
            float[] segLengthMean = new float[cClassNames.Count];
            float[] segLengthSd = new float[cClassNames.Count];
            for (int i = 0; i < cClassNames.Count; i++)
            {
                // Mean and standard deviation of segment length per class, converted from seconds
                // to statistics frames.
                segLengthMean[i] = segLengthInSec[cClassNames[i]][0] / m_AudioAnalysis.StatStepInSec;
                segLengthSd[i] = segLengthInSec[cClassNames[i]][1] / m_AudioAnalysis.StatStepInSec;
            }

            int minLength = (int)Math.Round(minSegLenInSec / m_AudioAnalysis.StatStepInSec);
            const int winSize = 80;
            // Row i holds class sums over Classes[i .. i + 79], and rows past Count - 80 stay
            // zero. GetSegLenProbability reads only rows whose whole block ends before the
            // segment's last frame.
            float[,] partialSum = new float[m_AudioAnalysis.Classes.Count, m_AudioAnalysis.Classes[0].Length];
            {
                for (int i = 0; i < Math.Min(m_AudioAnalysis.Classes.Count, winSize); i++)
                    for (int j = 0; j < partialSum.GetLength(1); j++)
                        partialSum[0, j] += m_AudioAnalysis.Classes[i][j];
                for (int i = 1; i <= m_AudioAnalysis.Classes.Count - winSize; i++)
                    for (int j = 0; j < partialSum.GetLength(1); j++)
                        partialSum[i, j] = partialSum[i - 1, j] - m_AudioAnalysis.Classes[i - 1][j] + m_AudioAnalysis.Classes[i + winSize - 1][j];

            }

            float[] totalCurve = new float[energyCurve.Length];
            Helpers.SumArrays(energyCurve, 0, 1, klCurve, 0, 1, totalCurve, 0, energyCurve.Length);
            // Union drops indices found in more than one curve, and the sort keeps the candidates
            // in time order for the dynamic program.
            List<int> candidates = MatlabHelpers.Find(MatlabHelpers.GetPeaks(energyCurve))
                .Union(MatlabHelpers.Find(MatlabHelpers.GetPeaks(klCurve)))
                .Union(MatlabHelpers.Find(MatlabHelpers.GetPeaks(totalCurve)))
                .OrderBy(x => x).ToList();

            // Without any peak, the whole file is one segment.
            if (candidates.Count == 0) return new List<float> { 0, energyCurve.Length * m_AudioAnalysis.StatStepInSec };

            List<Tuple<float, float>> values = new List<Tuple<float, float>>();
            foreach (var c in candidates)
            {
                values.Add(Tuple.Create<float, float>(energyCurve[c], klCurve[c]));
            }

            // After this step, frame 0 is always the first candidate; it gets a neutral 0.5 when
            // no peak lies there.
            if (candidates[0] > 0)
            {
                candidates.Insert(0, 0);
                values.Insert(0, Tuple.Create<float, float>(0.5f, 0.5f));
            }
            float[] hazards = new float[values.Count];
            float[] trackRsts = new float[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                // Placing a boundary at a candidate costs -ln p and skipping it costs -ln(1 - p),
                // where p is the larger of its two curve values; e.g. p = 0.9 gives 0.105 and
                // 2.303.
                double prob = Math.Max(values[i].Item1, values[i].Item2);
                prob = Math.Min(Math.Max(0.01, prob), 0.99999999); // to avoid NaN below
                hazards[i] = (float)-Math.Log(prob);
                trackRsts[i] = (float)-Math.Log(1.0 - prob);
            }

            float[,] costMat = new float[hazards.Length, hazards.Length];
            int[] prec = new int[hazards.Length];
            for (int i = 0; i < prec.Length; i++) prec[i] = -1;
            // costMat[i, i] is the lowest cost of a path from candidate 0 that ends with a
            // boundary at i. costMat[i, j] for j < i is the summed skip cost of the candidates
            // strictly between j and i, and prec[i] records the best j.
            costMat[0, 0] = hazards[0];
            for (int i = 1; i < hazards.Length; i++)
            {
                // costMat[i, i - 1] stays 0 because no candidate lies between them.
                for (int j = 0; j <= i - 2; j++)
                    costMat[i, j] = costMat[i - 1, j] + trackRsts[i - 1];
                // Starts at infinity so that any finite path replaces it; if every path is
                // infinite, prec[i] stays -1.
                costMat[i, i] = float.PositiveInfinity;
                for (int j = 0; j <= i - 1; j++)
                {
                    int nplen = candidates[i] - candidates[j] + 1;


                    if (useLengthDistribution && nplen > 0 && !pdfDist.ContainsKey(nplen))
                    {

                        var pdf = new float[cClassNames.Count];
                        for (int k = 0; k < cClassNames.Count; k++)
                            pdf[k] = MatlabHelpers.NormPdf(nplen, segLengthMean[k], segLengthSd[k]);

                        pdfDist.Add(nplen, pdf);
                    }

                    float nlp = GetSegLenProbability(i, j, candidates, partialSum, minLength, nplen);
                    // The total is the best path to j, plus the skipped candidates between j and
                    // i, the boundary at i, and the segment's own length and class cost.
                    float cpt = costMat[i, j] + costMat[j, j] + hazards[i] + nlp;

                    if (cpt < costMat[i, i])
                    {
                        costMat[i, i] = cpt;
                        prec[i] = j;
                    }
                }
            }

            // -1 means no finite path reaches the last candidate, so the whole file is returned as
            // one segment.
            if (prec.Last() != -1)
            {
                // Backtracks through prec from the last candidate until frame 0, prepending each
                // predecessor.
                List<int> path = new List<int> { prec.Last(), candidates.Count - 1 };
                while (path[0] != 0)
                    path.Insert(0, prec[path[0]]);

                // Each boundary is its frame time plus 2 s, capped at the file length.
                List<float> boundaries = path.Select(x => Math.Min(candidates[x] * m_AudioAnalysis.StatStepInSec + 2f, energyCurve.Length * m_AudioAnalysis.StatStepInSec)).ToList();

                return boundaries; // seconds
            }
            return new List<float> { 0, energyCurve.Length * m_AudioAnalysis.StatStepInSec };
        }

        internal float GetSegLenProbability(int to, int from, List<int> candidates, float[,] partialSum, int minLength, int nplen)
        {
            int toIndex = candidates[to];
            int fromIndex = candidates[from];
            // numSegs counts frames inclusively and equals nplen; e.g. candidates 20 and 219 span
            // 200 frames.
            int numSegs = toIndex - fromIndex + 1;
            float res;
            if (numSegs <= minLength)
                res = float.PositiveInfinity;
            else
            {
                float[] classSum = new float[partialSum.GetLength(1)];

                const int winSize = 80;
                
                 // Long spans add whole 80-frame blocks from partialSum and then the leftover
                 // frames one by one; e.g. frames 0..199 use the blocks at 0 and 80, then frames
                 // 160..199.
                 if (numSegs > winSize)
                 {
                     int i;
                     for (i = fromIndex; i <= toIndex - winSize; i += winSize)
                         for (int j = 0; j < classSum.Length; j++)
                             classSum[j] += partialSum[i, j];
                     for (; i <= toIndex; i++)
                         for (int j = 0; j < classSum.Length; j++)
                             classSum[j] += m_AudioAnalysis.Classes[i][j];

                     for (int j = 0; j < classSum.Length; j++)
                         classSum[j] /= numSegs;
                 }
                 else
                 {
                     for (int i = fromIndex; i <= toIndex; i++)
                         for (int j = 0; j < classSum.Length; j++)
                             classSum[j] += m_AudioAnalysis.Classes[i][j];
                     for (int j = 0; j < classSum.Length; j++)
                         classSum[j] /= numSegs;
                 }
                 
                // Weighs the likelihood of this span length by the mean class content, using
                // pdfDist entries filled for nplen before this call; the -ln below turns the
                // result into a cost, and a zero sum gives infinity.
                if (useLengthDistribution)
                {
                    res = 0;
                    for (int i = 0; i < classSum.Length; i++)
                        res += pdfDist[nplen][i] * classSum[i];
                }
                else
                {
                    res = 0;
                    for (int i = 0; i < classSum.Length; i++)
                        res += classSum[i];
                }

                res = -(float)Math.Log(res);
            }

            return res;
        }

        private float[] GpkToRms()
        {
            if (m_AudioAnalysis == null) return null;

            const float dbOffset = 1e-8f; // <- hand tuned parameter
            // Gpk holds one value per GpkSizeInSamples samples, and windows of StatWinSizeInSec
            // start every StatStepInSec; e.g. a 0.01 s Gpk step, a 0.5 s stat step and a 1 s
            // window give a ratio of 50 and windows of 100 values starting at 0, 50, 100.
            float stepInSec = (float)m_AudioAnalysis.GpkSizeInSamples / m_AudioAnalysis.SampleRate;
            float gpkStatsRatio = m_AudioAnalysis.StatStepInSec / stepInSec;
            int gpkWinSize = (int)Math.Round(m_AudioAnalysis.StatWinSizeInSec / stepInSec);
            List<float> rms = new List<float>((int)Math.Ceiling(m_AudioAnalysis.Gpk.Count / gpkStatsRatio));
            int i = 0;
            int cnt = 0;
            while (i < m_AudioAnalysis.Gpk.Count)
            {
                float srms = 0;
                int from = i;
                int to = Math.Min(i + gpkWinSize, m_AudioAnalysis.Gpk.Count);
                int count = 0;
                for (int j = from; j < to; j++)
                {
                    // Values are divided by 256 before squaring, and the mean square is floored at
                    // 1e-8, so each RMS is at least 1e-4.
                    float gpkValue = m_AudioAnalysis.Gpk[j] / 256f;
                    srms += gpkValue * gpkValue;
                    count++;
                }

                srms /= count;
                if (srms < dbOffset)
                    srms = dbOffset;
                rms.Add((float)Math.Sqrt(srms));
                cnt++;
                // Each start is recomputed from cnt, so a fractional ratio does not drift through
                // accumulated rounding; windows near the end are shorter.
                i = (int)Math.Round(cnt * gpkStatsRatio);
            }

            return rms.ToArray();
        }
    }
}
