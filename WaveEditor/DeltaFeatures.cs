/*
 * Turns per-frame feature streams from the cepstrum and energy extractors into first-order deltas
 * using a symmetric regression filter over WinSize frames. Each named stream keeps its own
 * carry-over buffer between calls. The buffer is padded with copies of the first value at the
 * start and of the last value when the last frame arrives, so the whole run yields one delta per
 * input frame. Initialize must run before AnalyzeData, because it builds the filter from the
 * WinSize current at that time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    class DeltaFeatures : FeatureExtractor
    {
        float[] m_DeltaFilter = null;
        readonly Dictionary<string, string> m_FeatureNames;

        public int WinSize { get; set; }

        /// <summary>
        /// Carry-over frames per input name, stored as List&lt;float[]&gt; or List&lt;float&gt; to
        /// match that stream; they persist across calls.
        /// </summary>
        private readonly Dictionary<string, object> dicBuffers = new Dictionary<string, object>();

        public DeltaFeatures(IEnumerable<string> featureNames)
        {
            // Keeps the part before any '_' or '-' and drops a leading 'Δ', so "mfcc_1", "mfcc-2"
            // and "Δmfcc" all map mfcc to Δmfcc; Distinct keeps ToDictionary from failing on
            // repeated bases.
            m_FeatureNames =
                featureNames.Select(x => x.Split(new[] { '_', '-' })[0].TrimStart(new[] { 'Δ' })).Distinct()
                    .ToDictionary(x => x, y => "Δ" + y);
            WinSize = 5;
        }

        public override void Initialize(int sampleRate, int nChannels)
        {
            base.Initialize(sampleRate, nChannels);

            // WinSize = 5 gives k = 2, sum = 4 + 1 + 0 + 1 + 4 = 10 and weights [-0.2, -0.1, 0,
            // 0.1, 0.2]. An even WinSize such as 6 also gives k = 2, so the filter length is
            // always odd.
            var k = (WinSize - 1) / 2;
            m_DeltaFilter = new float[2 * k + 1];

            var sum = 0f;
            for (var n = -k; n <= k; n++)
            {
                sum += n * n;
            }
            for (var n = -k; n <= k; n++)
            {
                m_DeltaFilter[k + n] = n / sum;
            }
        }

        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            // Empties the previous call's output lists but keeps them in Results, so Results hold
            // only this call's deltas; every value in Results must be an IList for the cast.
            Results.Values.Cast<System.Collections.IList>().ToList().ForEach(x => x.Clear());

            // Reads what the cepstrum and energy extractors hold in Results at this moment, so
            // they must already have processed the same block.
            var mfcc = GetFromPipe(extractorPipe, FeatureExtractorType.CepstrumAndEntropy);
            var energy = GetFromPipe(extractorPipe, FeatureExtractorType.Energy);

            // Only entries whose key equals a base name exactly are used; values of other types
            // are skipped below.
            foreach (var e in mfcc.Results.Union(energy.Results).Where(x => m_FeatureNames.ContainsKey(x.Key)))
            {
                var value = e.Value;

                if (value is List<float[]>)
                {
                    this.CalcDeltas(e.Key, value as List<float[]>,isLastFrame);
                }
                else if (value is List<float>)
                {
                    this.CalcDeltas(e.Key, value as List<float>,isLastFrame);
                }
            }
        }

        private void CalcDeltas(string name, List < float[] > vals, bool isLastFrame)
        {
            // can only calculate features for n buffers;
            // first (n - 1) / 2 values are lost if this is not the last frame;
            if (vals.Count == 0)
            {
                // An empty batch returns before any padding, including the tail padding on the
                // last frame.
                return;
            }
            
            // if there is no saved buffer: calculates first (n - 1) / 2 values
            if (!dicBuffers.ContainsKey(name))
            {
                // On the first call for a name, (WinSize - 1)/2 copies of the first frame are
                // prepended so the earliest frames get a full window.
                var buffer = new List<float[]>(1000);
                dicBuffers.Add(name, buffer);

                for (var i = 0; i < (WinSize - 1) / 2; i++)
                {
                    buffer.Add(vals[0]);
                }
            }

            var processingBuffer = dicBuffers[name] as List<float[]>;

            // if there is no output buffer: initialize one
            if (!Results.ContainsKey(m_FeatureNames[name]))
            {
                this.Results.Add(m_FeatureNames[name], new List<float[]>(1000));
            }
            var results = Results[m_FeatureNames[name]] as List<float[]>;

            processingBuffer.AddRange(vals);
            if (isLastFrame)
            {
                for (var i = 0; i < (WinSize - 1) / 2; i++)
                {
                    processingBuffer.Add(vals.Last());
                }
            }

            // Each position j with a full window gives one delta, and the first j entries are then
            // dropped, leaving filter length - 1 frames for the next call. With WinSize 5, a first
            // batch of 10 frames gives 12 entries, 8 deltas and 4 kept; N frames plus 4 padding
            // give exactly N deltas.
            var j = 0;
            for (; j < processingBuffer.Count - m_DeltaFilter.Length + 1; j++)
            {
                // The vector length comes from the oldest buffered frame, so all frames of a
                // stream must share one length.
                var result = new float[processingBuffer[0].Length];
                for (var n = 0; n < m_DeltaFilter.Length; n++)
                {
                    for(var i = 0; i < result.Length; i++)
                    {
                        result[i] += m_DeltaFilter[n] * processingBuffer[j + n][i];
                    }
                }
                results.Add(result);
            }

            processingBuffer.RemoveRange(0, j);
        }

        private void CalcDeltas(string name, List < float > vals, bool isLastFrame)
        {
            // Scalar twin of the vector overload, with the same padding, windowing and carry-over.
            if (vals.Count == 0)
            {
                return;
            }

            // if there is no saved buffer
            if (!dicBuffers.ContainsKey(name))
            {
                var buffer = new List<float>(1000);
                dicBuffers.Add(name, buffer);

                for (var i = 0; i < (WinSize - 1) / 2; i++)
                {
                    buffer.Add(vals[0]);
                }
            }

            var processingBuffer = dicBuffers[name] as List<float>;

            if (!Results.ContainsKey(m_FeatureNames[name]))
            {
                this.Results.Add(m_FeatureNames[name], new List<float>(1000));
            }
            var results = Results[m_FeatureNames[name]] as List<float>;

            processingBuffer.AddRange(vals);
            if (isLastFrame)
            {
                for (var i = 0; i < (WinSize - 1) / 2; i++)
                {
                    processingBuffer.Add(vals.Last());
                }
            }

            var j = 0;
            for (; j < processingBuffer.Count - m_DeltaFilter.Length + 1; j++)
            {
                var result = 0f;
                for (var n = 0; n < m_DeltaFilter.Length; n++)
                {
                    result += m_DeltaFilter[n] * processingBuffer[j + n];
                }
                results.Add(result);
            }

            processingBuffer.RemoveRange(0,j);
        }

        public override FeatureExtractorType WhatIDo
        {
            get { return FeatureExtractorType.DeltaFeatures; }
        }
    }
}
