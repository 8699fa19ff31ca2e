/*
 * Classifies spectrum windows into four class probabilities with a TensorFlow graph read from a
 * file. Initialize imports the graph and opens a session, which AnalyzeData uses on every call and
 * Destroy releases. AnalyzeData takes the spectrum windows collected by the Statistics extractor
 * in the pipe and packs them into one batch tensor. It then runs the graph from its xinput node to
 * its predictions node and replaces ResultBuffer with one output row per window.
 */
using System;
using System.Collections.Generic;
using TensorFlow;
using System.IO;

namespace WaveEditor
{
    // ---------------------------------------------------------------
    // Tensorflow classifier (inference only)
    // ---------------------------------------------------------------
    class TensorflowClassifier : Classifier
    {
        /// <summary>
        /// Each window is 140 x 513 values, so its flat length must be 71820.
        /// </summary>
        private readonly int[] m_ModelDims = new[] { 140, 513 };
        private const string InputName = "spectrum#";
        private const string ModelFile = "tfmodel/saved_model.pb";


        public override List<string> AllFeatures => new List<string>() { InputName };
        public override List<string> ClassNames { get; } = new List<string>() { "solo", "choir", "instrumental", "speech" };
        private TFSession m_Session;


        public override void Initialize(int sampleRate, int nChannels)
        {
            base.Initialize(sampleRate, nChannels);
            // The read happens outside the try, so a missing model file raises its own I/O
            // exception rather than the message below.
            var model = File.ReadAllBytes(ModelFile);
            try
            {
                TFGraph graph = new TFGraph();
                graph.Import(new TFBuffer(model));
                m_Session = new TFSession(graph);
            }
            catch (Exception)
            {
                throw new Exception("Tensorflow could not be initialized. Does your system have a (Tensorflow compatible) GPU?");
            }
        }

        public override void Destroy()
        {
            base.Destroy();

            // The graph is taken before the session is disposed, and the null checks let Destroy
            // run even when Initialize never did.
            TFGraph graph = m_Session?.Graph;
            m_Session?.Dispose();
            graph?.Dispose();
        }

        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            FeatureExtractor statistics = FeatureExtractor.GetFromPipe(extractorPipe, FeatureExtractorType.Statistics);
            // When the pipe has no Statistics extractor, ResultBuffer keeps its previous contents.
            if (statistics == null) return;

            ResultBuffer.Clear();

            List<float[]> spectrumWindows = statistics.Results[InputName] as List<float[]>;

            if (spectrumWindows == null || spectrumWindows.Count == 0) return;

            int windowSize = spectrumWindows[0].Length;
            if (windowSize != m_ModelDims[0] * m_ModelDims[1]) throw new ArgumentException("Model size does not correspond to input array dimensions!");

            var data = new float[spectrumWindows.Count, m_ModelDims[0], m_ModelDims[1], 1];
            for (int i = 0; i < spectrumWindows.Count; i++)
                Buffer.BlockCopy(spectrumWindows[i], 0, data, i * windowSize * sizeof(float), windowSize * sizeof(float));

            var tensor = new TFTensor(data);
            var runner = m_Session.GetRunner();
            runner.AddInput(m_Session.Graph["xinput"][0], tensor).Fetch(m_Session.Graph["predictions"][0]);
            var output = runner.Run();
            var result = output[0];
            var rr = (float[][])result.GetValue(true);
            // The tensors hold native memory; the rows are managed copies.
            tensor.Dispose();
            result.Dispose();

            ResultBuffer.AddRange(rr);
        }



    }
}
