/*
 * Buffers per-frame features taken from earlier extractors in the pipe. It requires Energy and
 * either CepstrumAndEntropy or Spectrum, and also uses DeltaFeatures and Spectrum when present. On
 * a step grid of window centres it emits one statistic per window for each requested feature, and
 * keeps frames across calls so that windows spanning call boundaries stay whole. Scalar features
 * drop silent frames, except for E and silence, and give mean, std, var, varm2 or mabs. Vector
 * features, named with a trailing "#", emit their whole window of frames concatenated. The
 * fraction of non-silent frames in each window goes to "Epercent".
 */
namespace WaveEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class Statistics : FeatureExtractor
    {
        /// <summary>
        /// Keyed by feature name without its statistic suffix. A "#" name uses a List of float
        /// arrays and any other name uses a List of floats.
        /// </summary>
        private readonly Dictionary<string, System.Collections.IList> dicBuffers = new Dictionary<string, System.Collections.IList>();
        /// <summary>
        /// Entries have the form "name_stat", or just "name#" for vectors. The name may be
        /// "base-index" to pick one column of a vector feature.
        /// </summary>
        private readonly List<string> featuresStats;
        /// <summary>
        /// Per-frame silence values, where a value above 0.5 means silent. The indices line up with
        /// dicBuffers.
        /// </summary>
        private readonly List<float> silenceBuffer = new List<float>(3000);
        private readonly List<float> energyPercent = new List<float>(1000);
        private readonly float statWinSizeSec;
        private readonly float statStepSizeSec;
        /// <summary>
        /// Buffer index of the next window centre: the frames left of it that its window needs
        /// stay buffered from the call before.
        /// </summary>
        private int nextCenter;

        public int StatWinSize { get; private set; }
        public int StatStepSize { get; private set; }

        /// <summary>
        /// By default the window is 3 s and the step is 0.1 s; both are converted to frames on
        /// every call.
        /// </summary>
        public Statistics(List<string> featuresStats, float statWinSizeSec = 3, float statStepSizeSec = 0.1f)
        {
            this.statWinSizeSec = statWinSizeSec;
            this.statStepSizeSec = statStepSizeSec;
            this.featuresStats = featuresStats;
            Results.Add("Epercent", energyPercent);
        }

        public override void Initialize(int sampleRate, int nChannels)
        {
            base.Initialize(sampleRate, nChannels);
        }

        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            // Every result list is emptied, including Epercent, so Results hold only the windows
            // computed in this call.
            Results.Values.Cast<System.Collections.IList>().ToList().ForEach(x => x.Clear());
            FeatureExtractor energy = GetFromPipe(extractorPipe, FeatureExtractorType.Energy);
            CepstrumAndEntropy cae = GetFromPipe(extractorPipe, FeatureExtractorType.CepstrumAndEntropy) as CepstrumAndEntropy;
            FeatureExtractor delta = GetFromPipe(extractorPipe, FeatureExtractorType.DeltaFeatures);
            FreqSpectrum spectrum = GetFromPipe(extractorPipe, FeatureExtractorType.Spectrum) as FreqSpectrum;

            // The Union calls work on key-value pairs. If two extractors share a key with
            // different lists, ToDictionary throws, so the keys must be distinct.
            Dictionary<string, object> allFeats = new Dictionary<string, object>(energy.Results);

            if (cae != null)
            {
                allFeats = allFeats.Union(cae.Results).ToDictionary(x => x.Key, y => y.Value);
            }
            if (delta != null)
            {
                allFeats = allFeats.Union(delta.Results).ToDictionary(x => x.Key, y => y.Value);
            }
            if (spectrum != null)
            {
                allFeats = allFeats.Union(spectrum.Results).ToDictionary(x => x.Key, y => y.Value);
            }
            
            // Frame duration is the step size over the sample rate. For example, a step of 160 at
            // 16000 Hz gives 0.01 s, which makes 300 frames per window and 10 per step.
            int analysisStep = cae?.StepSize ?? spectrum.StepSize;
            StatWinSize = (int)Math.Round(statWinSizeSec / ((float)analysisStep / m_SampleRate));
            StatStepSize = (int)Math.Round(statStepSizeSec / ((float)analysisStep / m_SampleRate));

            AddToBuffers(allFeats);

            // Windows use only frames that every buffer and the silence buffer have, which keeps
            // the indices aligned.
            int minLen = Math.Min(dicBuffers.Count > 0 ? dicBuffers.Min(x => x.Value.Count) : 0, silenceBuffer.Count);
            int nTakenSoFar = 0;
            bool bFirst = true;
            foreach (string feat in featuresStats)
            {
                string[] x = feat.Split('_');
                // Every feature starts at nextCenter and uses the same minLen, so each call
                // returns the same next centre.
                nTakenSoFar = CalcStats(x[0], x.Length == 1 ? "" : x[1], minLen, bFirst, isLastFrame);
                // Vector windows count no silence, so the first scalar feature adds Epercent.
                bFirst &= x[0].EndsWith("#");
            }

            // The returned center can pass the buffer end, hence the Min. Removing the frames
            // before the next window's left half keeps that window whole, and nextCenter
            // continues the step grid.
            int nRemove = Math.Max(0, nTakenSoFar - StatWinSize / 2);
            // For example, with StatWinSize 300 and a returned centre of 420, 270 frames are
            // removed and nextCenter becomes 150, exactly half a window in.
            nextCenter = nTakenSoFar - nRemove;
            foreach (var buffer in dicBuffers.Values)
            {
                // Removal goes one item at a time from the front because the non-generic IList has
                // no RemoveRange.
                for (int i = 0, n = Math.Min(nRemove, buffer.Count); i < n; i++)
                {
                    buffer.RemoveAt(0);
                }
            }

            silenceBuffer.RemoveRange(0, Math.Min(nRemove, silenceBuffer.Count));
        }

        private void AddToBuffers(Dictionary<string, object> allFeats)
        {
            // Distinct base names mean "E_mean" and "E_std" share one buffer.
            foreach (string feature in featuresStats.Select(x => x.Split('_')[0]).Distinct())
            {
                System.Collections.IList buffer;
                if (!dicBuffers.ContainsKey(feature))
                {
                    if (feature.EndsWith("#"))
                    {
                        buffer = new List<float[]>(1000);
                        dicBuffers.Add(feature, buffer);
                    }
                    else
                    {
                        buffer = new List<float>(1000);
                        dicBuffers.Add(feature, buffer);
                    }
                }
                else
                {
                    buffer = dicBuffers[feature];
                }

                // The source key is the name without "#" and must be a List of float arrays.
                if (feature.EndsWith("#"))
                {
                    ((List<float[]>)buffer).AddRange(((List<float[]>)allFeats[feature.Substring(0, feature.Length - 1)]));
                }
                else
                {
                    // For a name like "X-3", the whole list is taken when X is scalar; otherwise
                    // column 3 of each of X's frames is taken.
                    string[] k = feature.Split('-');
                    if (allFeats[k[0]] is List<float>)
                    {
                        ((List<float>)buffer).AddRange(allFeats[k[0]] as List<float>);
                    }
                    else
                    {
                        int nf = Convert.ToInt32(k[1]);
                        List<float> f = ((List<float[]>)allFeats[k[0]]).Select(x => x[nf]).ToList();
                        ((List<float>)buffer).AddRange(f);
                    }
                }
            }
            // Every call requires a "silence" entry among the combined results.
            silenceBuffer.AddRange(allFeats["silence"] as List<float>);
        }

        private int CalcStats(string name, string statName, int minLen, bool bFirst, bool isLastFrame)
        {
            // E and silence themselves are kept whole; every other scalar skips silent frames.
            bool bUseSilence = name != "E" && name != "silence";
            System.Collections.IList buffer = dicBuffers[name];
            List<float> bufferCopy = new List<float>(StatWinSize);
            System.Collections.IList output;
            string outputName = name;
            // Scalar outputs are named "name_stat", for example "E_std"; vector outputs keep the
            // name alone.
            if(!name.EndsWith("#"))
            {
                outputName += "_" + statName;
            }
            if (Results.ContainsKey(outputName))
            {
                output = Results[outputName] as System.Collections.IList;
            }
            else
            {
                if (outputName.EndsWith("#"))
                {
                    output = new List<float[]>(1000);
                }
                else
                {
                    output = new List<float>(1000);
                }
                Results.Add(outputName, output);
            }
            string currentOpName = statName.ToLower();

            int stat = nextCenter;
            // Unless this is the last frame, a centre is used only when its right half is
            // buffered. For example, with minLen 1000 and StatWinSize 300, centres up to 850 are
            // used.
            while (stat < minLen - (isLastFrame ? 0 : (StatWinSize/2 - 1)))
            {
                // The window runs from centre minus half to centre plus half, clipped to the
                // buffered frames.
                int min = Math.Max(0, stat - StatWinSize / 2);
                int max = Math.Min(minLen, stat + StatWinSize / 2);
                if (name.EndsWith("#"))
                {
                    // At a buffer edge the vector window is slid inward to keep its full length
                    // when enough frames exist. Any slots still unfilled stay zero.
                    if (max - min < StatWinSize)
                    {
                        if (min == 0)
                        {
                            max = Math.Min(minLen, StatWinSize);
                        }
                        else if (max == minLen)
                        {
                            min = Math.Max(0, max - StatWinSize);
                        }
                    }
                    List<float[]> fs = buffer as List<float[]>;
                    // The frame width is taken from the first frame, so all frames must have the
                    // same length.
                    int size = fs[0].Length;
                    float[] win = new float[StatWinSize * size];
                    int idx = 0;
                    for (int i = min; i < max; i++)
                    {
                        fs[i].CopyTo(win, idx);
                        idx += size;
                    }
                    output.Add(win);
                }
                else
                {
                    bufferCopy.Clear();
                    int nSilence = 0;
                    for (int i = min; i < max; i++)
                    {
                        // Only non-silent frames feed the statistic, but silent frames are still
                        // counted for Epercent.
                        if (!bUseSilence || silenceBuffer[i] <= 0.5)
                        {
                            bufferCopy.Add((float)buffer[i]);
                        }
                        if (silenceBuffer[i] > 0.5)
                        {
                            nSilence++;
                        }
                    }

                    // Computed once per window, for the first scalar feature only. The epsilon
                    // avoids dividing by zero. For example, 60 silent frames out of 300 give 0.8.
                    if (bFirst)
                    {
                        energyPercent.Add(1 - nSilence / ((max - min) + float.Epsilon));
                    }

                    if (bufferCopy.Count < 2)    // not enough usable values in the window
                    {
                        output.Add(0f);
                    }
                    else
                    {
                        float tmean = 0;

                        // A statistic name not handled below outputs 0.
                        float statVal = 0;
                        float avgSquare = 0;
                        if (currentOpName == "mean" || currentOpName == "std" || currentOpName == "var" || currentOpName == "varm2")
                        {
                            tmean = bufferCopy.Average();
                            statVal = tmean;
                        }
                        else if (currentOpName == "mabs")
                        {
                            statVal = bufferCopy.Average(x => Math.Abs(x));
                        }
                        if (currentOpName == "varm2")
                        {
                            avgSquare = bufferCopy.Average(x => x * x);
                        }
                        if (currentOpName == "std" || currentOpName == "var" || currentOpName == "varm2")
                        {
                            // Uses sample variance with an n-1 denominator. For example, 1, 2, 3
                            // give a mean of 2, squared deviations totalling 2, and a variance of
                            // 1.
                            float variance = bufferCopy.Sum(x => (x - tmean) * (x - tmean)) / (bufferCopy.Count - 1); //var
                            statVal = variance;
                            if (currentOpName == "std")
                            {
                                statVal = (float)Math.Sqrt(variance);
                            }
                            else if (currentOpName == "varm2")
                            {
                                // Variance is divided by the mean of squares. For 1, 2, 3 that is
                                // 1 / 4.667 ≈ 0.214.
                                statVal = variance / (avgSquare + float.Epsilon);
                            }
                        }

                        output.Add(statVal);
                    }
                }
                stat += StatStepSize;
            }
            
            // Returns the first centre not yet processed, which AnalyzeData uses to trim the
            // buffers.
            return stat;
        }
        public override FeatureExtractorType WhatIDo
        {
            get
            {
                return FeatureExtractorType.Statistics;
            }
        }
    }
}
