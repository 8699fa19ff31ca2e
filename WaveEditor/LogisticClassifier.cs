using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    /// <summary>
    /// Base for classifiers that score statistics windows with a multinomial logistic regression.
    /// </summary>
    abstract class LogisticClassifier : Classifier
    {
        /// <summary>
        /// Row i of coeffs belongs to inputs[i] and the last row is the intercept. Column j is the
        /// logit of class j against the last class, whose logit is 0. Gives one row of K =
        /// columns + 1 probabilities (softmax) per statistics window.
        /// </summary>
        protected static List<float[]> ScoreModel(string[] inputs, float[,] coeffs, Dictionary<string, object> stats)
        {
            List<float>[] values = inputs.Select(x => (List<float>)stats[x]).ToArray();
            int nLogits = coeffs.GetLength(1);
            int nWindows = values.Min(x => x.Count);
            var res = new List<float[]>(nWindows);
            for (int w = 0; w < nWindows; w++)
            {
                double[] logits = new double[nLogits + 1];
                for (int j = 0; j < nLogits; j++)
                {
                    logits[j] = coeffs[inputs.Length, j];
                    for (int i = 0; i < inputs.Length; i++)
                    {
                        logits[j] += coeffs[i, j] * values[i][w];
                    }
                }

                // The largest logit is subtracted so that Exp cannot overflow.
                double max = logits.Max();
                double[] e = logits.Select(x => Math.Exp(x - max)).ToArray();
                double sum = e.Sum();
                res.Add(e.Select(x => (float)(x / sum)).ToArray());
            }
            return res;
        }
    }
}
