using System.Collections.Generic;

namespace WaveEditor
{
    /// <summary>
    /// Speech against music. The project holds no two-class coefficients, so this runs the
    /// four-class model and folds solo, choir and instrumental into music.
    /// </summary>
    class Classifier2Class : Classifier4Class
    {
        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            base.AnalyzeData(wavData, wavDataLength, isLastFrame, extractorPipe);

            // Rows are replaced within the same list, since readers hold its reference.
            for (int i = 0; i < ResultBuffer.Count; i++)
            {
                float[] p = ResultBuffer[i];
                ResultBuffer[i] = new[] { p[0] + p[1] + p[2], p[3] };
            }
        }

        /// <summary>
        /// Probability columns are read against this order.
        /// </summary>
        public override List<string> ClassNames { get; } = new List<string>() { "music", "speech" };
    }
}
