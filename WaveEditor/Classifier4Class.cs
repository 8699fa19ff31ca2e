/*
 * Scores four classes with a logistic model. For each block it takes the Statistics stage's
 * results, feeds the 16 named inputs and the coefficient table to ScoreModel, and replaces the
 * probability rows that the labeller copies.
 */
using System.Collections.Generic;

namespace WaveEditor
{
    class Classifier4Class : LogisticClassifier
    {

        /// <summary>
        /// The position of each name is paired with the row of m_Coeffs at the same index, so
        /// reordering either array changes the model. Names beginning with "Δ" also decide which
        /// delta features the labeller's DeltaFeatures stage computes.
        /// </summary>
        private readonly string[] m_Inputs = {"H_mean", "pitchdensity_mean", "tonality_mean", "tonality1_mean", "4hzmod_mean", "mfcc-2_mean", "mfcc-3_mean", "mfcc-4_mean", "ΔH_var",
            "tonality_varm2", "mfcc-2_std", "mfcc-3_std", "mfcc-4_std", "Δmfcc-2_std", "Δmfcc-3_std", "Δmfcc-4_std"};



        /// <summary>
        /// A new list is returned on every call, so callers cannot alter m_Inputs.
        /// </summary>
        public override List<string> AllFeatures => new List<string>(m_Inputs);

        /// <summary>
        /// The table has 17 rows, one more than the 16 inputs, and 3 columns, against 4 class
        /// names.
        /// </summary>
        private readonly float[ , ] m_Coeffs = {{-2.1976705f, 0.1151542f, 0.295018f },
            { -4.1804833f    , -0.5142265f     , 7.508156f},
            {  1.2488043f    ,  0.8181851f     , 0.0897894f},
            {  7.0745544f    , -3.366937f      , -3.3821976f},
            { -0.5761174f    , -1.1054169f     , 1.2423049f},
            { -0.025652f     , -0.0828397f     , -0.0344253f},
            { -0.0077422f    , -0.0847591f     , 0.0136526f},
            { 0.0157511f     , -0.0326101f     , 0.0248258f},
            { -12.957507f    , -5.331371f      , 10.475313f},
            { -4.857346f     , -12.726023f     , -14.879025f},
            { 0.0614925f     , 0.1449088f      , -0.1149866f},
            { 0.1876196f     , 0.2053852f      , -0.2059334f},
            { 0.0631265f     , 0.2281697f      , -0.1294025f},
            { -0.3364186f    , -0.571016f      , -0.8978105f},
            { -0.6081117f    , -0.9514698f     , -0.3925311f},
            { -0.5448314f    , -1.286325f      , -1.8871356f},
            { 7.42546f       , 6.6249223f      , 3.8146465f}};

        public override void AnalyzeData(float[] wavData, int wavDataLength, bool isLastFrame, List<FeatureExtractor> extractorPipe)
        {
            FeatureExtractor fe = GetFromPipe(extractorPipe, FeatureExtractorType.Statistics);

            // Without a Statistics stage the method returns before clearing, so the buffer keeps
            // its earlier rows.
            if (fe == null)
            {
                return;
            }

            // Clearing is needed because the labeller appends this buffer after every block.
            // Leftover rows would be appended a second time.
            ResultBuffer.Clear();

            Dictionary<string, object> d = fe.Results;

            var classes = ScoreModel(m_Inputs, m_Coeffs, d);
            ResultBuffer.AddRange(classes);
        }


        /// <summary>
        /// The order follows the class layout the model's output is read against.
        /// </summary>
        public override List<string> ClassNames { get; } = new List<string>() { "solo", "choir", "instrumental", "speech" };
    }
}
