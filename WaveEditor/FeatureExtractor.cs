/*
 * Base class for pipeline stages that analyze audio blocks and publish named feature lists in
 * Results. WhatIDo identifies a stage so other stages can find it in the shared pipe list.
 * Subclasses that override Initialize call the base so the rate and channel count are kept.
 */
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    abstract class FeatureExtractor
    {
        protected int m_SampleRate;
        protected int m_Channels;

        public Dictionary<string, object> Results { get; } = new Dictionary<string, object>();

        public virtual void Initialize(int sampleRate, int nChannels)
        {
            m_SampleRate = sampleRate;
            m_Channels = nChannels;
        }

        public virtual void Destroy() { }

        public abstract void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe);

        public abstract FeatureExtractorType WhatIDo { get; }

        /// <summary>
        /// Returns the first stage of that type, or null when none matches, as List.Find does.
        /// </summary>
        public static FeatureExtractor GetFromPipe(List<FeatureExtractor> p_ExtractorPipe, FeatureExtractorType p_Type)
        {
            return p_ExtractorPipe.Find(x => x.WhatIDo == p_Type);
        }

        /// <summary>
        /// Lazy: the filter runs only when the result is enumerated.
        /// </summary>
        public static IEnumerable<FeatureExtractor> GetAllFromPipe(List<FeatureExtractor> p_ExtractorPipe, FeatureExtractorType p_Type)
        {
            return p_ExtractorPipe.Where(x => x.WhatIDo == p_Type);
        }
    }
}
