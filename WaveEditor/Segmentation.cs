/*
 * Turns an analysed recording into a list of segment boundary times in seconds, using the
 * per-frame vectors in Classes, the energy percentages in EnergyPerc and the Silence track of an
 * AudioAnalysis. Either entry point first calls CalculateKlCurve once, lazily, and that call fills
 * klCurve and speechCurve, which both entry points then share. Segment1 scores every pause by its
 * length and by the KL values inside it, keeps the strong and well-spaced ones and cuts at their
 * middles. Segment labels the stretches between KL peaks and long pauses by their dominant class,
 * merges runs that are too short, and cuts inside the silences that remain. Indices move between
 * feature frames (FeatureStepInSec) and stat frames (StatStepInSec) through the ratio of the two
 * steps.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    class Segmentation
    {
        AudioAnalysis m_AudioAnalysis;

        /// <summary>
        /// Length of each of the two windows compared around every stat frame, in seconds.
        /// </summary>
        private const float klSegWindowInSec = 15f;
        /// <summary>
        /// One entry per stat frame, holding a pair of ratios for the near halves of the left and
        /// right windows; an entry stays null where either half had no frame above the energy cut.
        /// </summary>
        private float[][] speechCurve;
        /// <summary>
        /// Divergence between the two windows around each stat frame, or NaN near either end or
        /// where a side had too few energetic frames.
        /// </summary>
        private float[] klCurve;
        /// <summary>
        /// Durations in seconds that are rounded to stat-frame counts in Segment.
        /// </summary>
        private float pauseRemoveSec = 0.8f, pauseKeepSec = 3.0f, pauseSegSec = 1.5f, tooShortSegSec = 2.0f;
        private float klCurveThreshold = 10;
        private float minPeakDistanceSec = 2;
        private float minSegBoundarySec = 8;

        internal Segmentation(AudioAnalysis pAudio)
        {
            m_AudioAnalysis = pAudio;
        }

        public int NumClasses
        {
            get
            {
                return m_AudioAnalysis.ClassNames.Count;
            }
        }

        /// <summary>
        /// Fills klCurve and speechCurve for every stat frame; only ever called when klCurve is
        /// still null.
        /// </summary>
        private void CalculateKlCurve()
        {
            // For example, a StatStepInSec of 0.5 gives 30 frames per window.
            int windowSize = (int)Math.Round(klSegWindowInSec / m_AudioAnalysis.StatStepInSec);
            klCurve = new float[m_AudioAnalysis.Classes.Count];
            speechCurve = new float[m_AudioAnalysis.Classes.Count][];
            for (int i = 0; i < klCurve.Length; i++)
            {
                // Border frames lack a full window on one side; at the highest computed index,
                // length minus windowSize, the right window ends exactly on the last frame.
                if (i < windowSize || i > klCurve.Length - windowSize)
                {
                    klCurve[i] = float.NaN;
                }
                else
                {
                    klCurve[i] = KlSymDiv(m_AudioAnalysis.Classes, m_AudioAnalysis.EnergyPerc, i, windowSize);
                }
            }
        }

        /// <summary>
        /// Compares the ws frames before c with the ws frames starting at c, using only frames
        /// whose energyPerc is above 0.1, and returns the mean over all vector dimensions of a
        /// symmetric divergence between two Gaussians.
        /// </summary>
        private float KlSymDiv(List<float[]> classes, List<float> energyPerc, int c, int ws)
        {
            var leftNonSilframes = new List<float[]>(ws);
            var rightNonSilframes = new List<float[]>(ws);
            var leftNonSilframesSpeech = new List<float[]>(ws);
            var rightNonSilframesSpeech = new List<float[]>(ws);

            for (int i = 0; i < ws; i++)
            {
                if (energyPerc[c - ws + i] > 0.1)
                {
                    leftNonSilframes.Add(classes[c - ws + i]);
                    // speechCurve looks only at the half of each window next to c: the second half
                    // on the left and the first half on the right.
                    if (i >= ws/2)
                        leftNonSilframesSpeech.Add(classes[c - ws + i]);
                }

                if (energyPerc[c + i] > 0.1)
                {
                    rightNonSilframes.Add(classes[c + i]);
                    if (i < ws/2)
                        rightNonSilframesSpeech.Add(classes[c + i]);
                }
            }

            if (leftNonSilframesSpeech.Any() && rightNonSilframesSpeech.Any())
            {
                // The vector length picks which components form the numerator of each ratio; each
                // ratio is that sum over the total of the two sums, and float.Epsilon keeps an
                // all-zero total from dividing by zero.
                if (leftNonSilframesSpeech[0].Length == 2)
                {
                    var l1 = leftNonSilframesSpeech.Average(x => x[0]);
                    var l2 = leftNonSilframesSpeech.Average(x => x[1]);
                    var r1 = rightNonSilframesSpeech.Average(x => x[0]);
                    var r2 = rightNonSilframesSpeech.Average(x => x[1]);
                    speechCurve[c] = new[]
                        {l2/ (l1+l2+float.Epsilon), r2/ (r1+r2+float.Epsilon)};
                }
                else if (leftNonSilframesSpeech[0].Length == 5)
                {
                    var l1 = leftNonSilframesSpeech.Average(x => x[4] + x[0]);
                    var l2 = leftNonSilframesSpeech.Average(x => x[1] + x[2] + x[3]);
                    var r1 = rightNonSilframesSpeech.Average(x => x[4] + x[0]);
                    var r2 = rightNonSilframesSpeech.Average(x => x[1] + x[2] + x[3]);
                    speechCurve[c] = new[]
                        {l1/ (l1+l2+float.Epsilon), r1/ (r1+r2+float.Epsilon)};
                }
                else
                {
                    // Taken by any vector length other than 2 or 5.
                    var l1 = leftNonSilframesSpeech.Average(x => x[3] + x[0]);
                    var l2 = leftNonSilframesSpeech.Average(x => x[1] + x[2]);
                    var r1 = rightNonSilframesSpeech.Average(x => x[3] + x[0]);
                    var r2 = rightNonSilframesSpeech.Average(x => x[1] + x[2]);
                    speechCurve[c] = new[]
                        { l1 / (l1 + l2 + float.Epsilon), r1 / (r1 + r2 + float.Epsilon) };
                }
            
            }

            // speechCurve[c] has already been set by this point, so it can hold values even where
            // the divergence is NaN.
            if (leftNonSilframes.Count < 4 || rightNonSilframes.Count < 4)
            {
                return float.NaN;
            }

            // The vector length of the first left frame fixes how many dimensions are averaged.
            var d = new float[leftNonSilframes[0].Length];
            for (int i = 0; i < d.Length; i++)
            {
                var meanX = leftNonSilframes.Average(x => x[i]);
                var meanY = rightNonSilframes.Average(y => y[i]);
                var dMean = meanX - meanY;
                // These are sample variances over n - 1, floored at 0.01 so that a constant
                // dimension does not divide by zero.
                var sigmax = Math.Max(leftNonSilframes.Sum(x => (x[i] - meanX) * (x[i] - meanX)) / (leftNonSilframes.Count - 1), 0.01f);
                var sigmay = Math.Max(rightNonSilframes.Sum(y => (y[i] - meanY) * (y[i] - meanY)) / (rightNonSilframes.Count - 1), 0.01f);
                var invsx = 1 / sigmay;
                var t1 = sigmax * invsx;
                var invsy = 1 / sigmax;
                var t2 = sigmay * invsy;

                // With variances vx and vy and mean gap m this is 0.5*(vx/vy + vy/vx - 2 +
                // m*m*(1/vx + 1/vy)); for example vx = vy = 1 and m = 2 give 0.5*(1 + 1 - 2 + 8) =
                // 4.
                d[i] = 0.5f * (t1 + t2 - 2 + dMean * (invsx + invsy) * dMean);
            }
            return d.Average();
        }

        /// <summary>
        /// sensitivity moves the score threshold from 1.7 at 0 to 0.3 at 1; the result holds sorted
        /// boundary times in seconds.
        /// </summary>
        internal List<float> Segment1(float sensitivity)
        {
            var ret = new List<float>();
            if (m_AudioAnalysis == null)
            {
                return ret;
            }
            if (klCurve == null)
            {
                CalculateKlCurve();
            }


            // The silence track passes through a PercentileBuffer whose window spans
            // round(1/FeatureStepInSec) feature frames, about one second.
            PercentileBuffer pBuf = new PercentileBuffer((int)Math.Round(1f / m_AudioAnalysis.FeatureStepInSec), false, 50);
            pBuf.AddRange(m_AudioAnalysis.Silence.ToArray());
            pBuf.EndInput();
            var sil = pBuf.AllValues;
            // Restricts the scan to the feature frames that fall within klCurve's duration.
            var maxSigInd = Math.Min(sil.Length, (int)Math.Floor(klCurve.Length * m_AudioAnalysis.StatStepInSec / m_AudioAnalysis.FeatureStepInSec));
            // Forcing the last scanned frame to non-silent closes any pause that runs to the end,
            // so it is still scored.
            sil[maxSigInd - 1] = 0;

            var prevSil = 0f;
            int prevInd = -1;

            var startEnd = new List<Tuple<int, int, float>>();


            for (int i = 0; i < maxSigInd; i++)
            {
                if (sil[i] > 0.5f && prevSil <= 0.5f) //new pause coming
                {
                    prevInd = (int)Math.Round(i * m_AudioAnalysis.FeatureStepInSec / m_AudioAnalysis.StatStepInSec);
                }
                else if (sil[i] <= 0.5f && prevSil > 0.5f) //silence has ended
                {
                    // end is the stat frame of the last silent feature frame, clamped into
                    // speechCurve.
                    var end = (int)Math.Round((i-1) * m_AudioAnalysis.FeatureStepInSec / m_AudioAnalysis.StatStepInSec);
                    end = Math.Min(end, speechCurve.Length - 1);
                    // Uses the left-side ratio where the pause starts and the right-side ratio
                    // where it ends; a missing entry counts as 0.5.
                    var meanSpeech = ((speechCurve[prevInd]==null ? 0.5f : speechCurve[prevInd][0]) + 
                                      (speechCurve[end] == null ? 0.5f : speechCurve[end][1])) / 2;
                    // Moves linearly from 1.5 s when meanSpeech is 0 to 4 s when it is 1, so 0.5
                    // gives 2.75 s.
                    var preferedDur = 1.5f * (1- meanSpeech) + meanSpeech * 4f;
                    var durCb = MatlabHelpers.NormCdf((end - prevInd + 1) * m_AudioAnalysis.StatStepInSec, preferedDur, 1.3f);

                    // Takes the largest KL value inside the pause and passes it to NormCdf with 6
                    // and 2.5.
                    var maxcurve = MatlabHelpers.NormCdf( klCurve.Skip(prevInd).Take(end - prevInd + 1).Max(), 6, 2.5f);
                    // A NaN result, as can come from the NaN border zones of klCurve, counts as
                    // the full 1.
                    maxcurve = float.IsNaN(maxcurve) ? 1f : maxcurve;

                    startEnd.Add(Tuple.Create<int, int, float>(prevInd, end, durCb + maxcurve));
                }
                prevSil = sil[i];
            }


            // Minimum spacing between kept pauses, as a count of stat frames: 8 s over
            // StatStepInSec.
            float tres = minSegBoundarySec / m_AudioAnalysis.StatStepInSec;
            // For example, sensitivity 0.5 gives 0.15 + 0.85 = 1.0.
            float threshold = 0.3f * sensitivity + (1 - sensitivity) * 1.7f;


            startEnd.RemoveAll(x => x.Item3 < threshold);
            // Sorting by descending score lets the loop below process the strongest pause first.
            startEnd = startEnd.OrderByDescending(x => x.Item3).ToList();

            for (int i = 0; i < startEnd.Count; i++)
            {
                // Drops weaker pauses whose end lies within tres of this pause's start or whose
                // start lies within tres of its end; only strictly lower scores are removed, and
                // they all sit after index i, so i stays valid while the list shrinks.
                startEnd.RemoveAll(x => (Math.Abs(x.Item2 - startEnd[i].Item1) < tres ||
                                         Math.Abs(startEnd[i].Item2 - x.Item1) < tres) && x.Item3 < startEnd[i].Item3);
            }

            startEnd = startEnd.OrderBy(x => x.Item1).ToList();

            // With no pause kept, the whole recording becomes one segment.
            if (startEnd.Count == 0)
            {
                ret.Add(0);
                ret.Add((klCurve.Length - 1) * m_AudioAnalysis.StatStepInSec);
            }
            else
            {
                // A pause that begins at frame 0 is not used as a cut; the first boundary is then
                // where it ends.
                if (startEnd[0].Item1 > 0)
                {
                    ret.Add(0);
                }
                else
                {
                    ret.Add(startEnd[0].Item2 * m_AudioAnalysis.StatStepInSec);
                    startEnd.RemoveAt(0);
                }

                // Likewise, a pause that reaches the last two stat frames supplies the final
                // boundary at its start.
                if (startEnd.Count == 0 || startEnd.Last().Item2 < klCurve.Length - 2)
                {
                    ret.Add((klCurve.Length - 1) * m_AudioAnalysis.StatStepInSec);
                }
                else
                {
                    ret.Add(startEnd.Last().Item1 * m_AudioAnalysis.StatStepInSec);
                    startEnd.RemoveAt(startEnd.Count-1);
                }

                // Each remaining pause cuts at its middle; for example frames 40 to 44 at 0.5 s
                // per frame give 21 s.
                ret.AddRange(startEnd.Select(x => (x.Item1 + x.Item2) / 2f * m_AudioAnalysis.StatStepInSec));
            }
          

            ret.Sort();
           
            return ret;
        }

        /// <summary>
        /// Builds a label per stat frame in mutualClasses, where NaN means not yet labelled, 0
        /// means silence and (k+1)/2 means dominant class k, then returns boundary times in seconds
        /// placed inside the silent runs.
        /// </summary>
        internal List<float> Segment() 
        {
            if (m_AudioAnalysis == null)
            {
                return new List<float>();
            }
            if (klCurve == null)
            {
                CalculateKlCurve();
            }

            // Local maxima of klCurve above 10 that lie at least 2 s apart become segment cuts;
            // the last frame is added so that the final stretch also ends at a peak.
            var klPeaks = MatlabHelpers.FindPeaks(klCurve, klCurveThreshold, (int)Math.Round(minPeakDistanceSec / m_AudioAnalysis.StatStepInSec));
            klPeaks.Add(klCurve.Length - 1);

            PercentileBuffer pBuf = new PercentileBuffer((int)Math.Round(1f / m_AudioAnalysis.FeatureStepInSec), false, 50);
            pBuf.AddRange(m_AudioAnalysis.Silence.ToArray());
            pBuf.EndInput();
            var sil = pBuf.AllValues;
            var maxSigInd = Math.Min(sil.Length, (int)Math.Floor(klCurve.Length * m_AudioAnalysis.StatStepInSec / m_AudioAnalysis.FeatureStepInSec));
            sil[maxSigInd - 1] = 0;

            // Every frame starts as NaN, which means not yet labelled.
            List<float> mutualClasses = new List<float>(klCurve.Length);
            MatlabHelpers.Fill(mutualClasses, klCurve.Length, float.NaN);

            // The duration settings converted to counts of stat frames.
            var pauseRemoveP = (int)Math.Round(pauseRemoveSec / m_AudioAnalysis.StatStepInSec);
            var pauseSeg = (int)Math.Round(pauseSegSec / m_AudioAnalysis.StatStepInSec);
            float prevSil = 0;
            int sindex = -1;

            var tooShortSeg = (int)Math.Round(tooShortSegSec / m_AudioAnalysis.StatStepInSec);

            var sil2keep = new List<Tuple<int, int>>();

            for (int i = 0; i < maxSigInd; i++)
            {
                if (sil[i] > 0.5f && prevSil <= 0.5f) //new pause coming
                {
                    sindex = (int)Math.Round(i * m_AudioAnalysis.FeatureStepInSec / m_AudioAnalysis.StatStepInSec);
                }
                if (sil[i] <= 0.5f && prevSil > 0.5f) //silence has ended
                {
                    var curindex = (int)Math.Round(i * m_AudioAnalysis.FeatureStepInSec / m_AudioAnalysis.StatStepInSec);

                    // Pauses shorter than pauseRemoveP that hold no KL peak are ignored and stay
                    // part of the speech around them, unless they touch either end of the scan.
                    if (curindex - sindex + 1 >= pauseRemoveP || curindex == 0 || i == maxSigInd - 1 || klPeaks.Any(x => x >= sindex && x <= curindex))
                    {
                        // Long pauses, or those with a peak inside, become cut points and are
                        // labelled silence at once; mid-length pauses are held in sil2keep and
                        // become silence only after short-run merging.
                        if (curindex - sindex + 1 > pauseSeg || curindex == 0 || i == maxSigInd - 1 || klPeaks.Any(x => x >= sindex && x <= curindex))
                        {
                            klPeaks.Add(sindex);
                            MatlabHelpers.Fill(mutualClasses, 0, sindex, curindex - sindex + 1);
                        }
                        else
                        {
                            sil2keep.Add(Tuple.Create<int,int>(sindex, curindex));
                        }
                    }
                }
                prevSil = sil[i];
            }
            klPeaks.Sort();

            // Each sorted peak closes the stretch that begins at the first unlabelled frame.
            for (int i = 0; i < klPeaks.Count; i++)
            {
                var ind1 = mutualClasses.FindIndex(float.IsNaN);
                if (ind1 == -1)
                {
                    break;
                }
                // Steps back from the frame before the peak over frames that are already labelled,
                // such as a pause just before it; if nothing unlabelled remains, the peak is
                // skipped.
                var ind2 = klPeaks[i] - 1;
                while (ind2 >= 0 && ind2 >= ind1 && !float.IsNaN(mutualClasses[ind2])) ind2--;
                if (ind2 < ind1) continue;

                // The class vectors are averaged over the stretch, each frame weighted by its
                // EnergyPerc.
                var weightedAvg = new float[m_AudioAnalysis.Classes[0].Length];
                for (int cc = 0; cc < weightedAvg.Length; cc++)
                {
                    float accum = 0;
                    float coef = 0;
                    for (int ii = ind1; ii <= ind2; ii++)
                    {
                        accum += m_AudioAnalysis.Classes[ii][cc]*m_AudioAnalysis.EnergyPerc[ii];
                        coef += m_AudioAnalysis.EnergyPerc[ii];
                    }
                    weightedAvg[cc] = accum / (coef + float.Epsilon);
                }

                // Picks the index of the largest weighted component; because OrderByDescending is
                // stable, the lowest index wins a tie.
                var pmaxw = weightedAvg.Select((x, ind) => new ValueWithIndex<float, int>(x, ind)).OrderByDescending(x => x.Value)
                    .Select(x => x.Index).First();
                // Class index k is stored as (k+1)/2, so every class label is at least 0.5 and
                // stays apart from the silence label 0.
                MatlabHelpers.Fill(mutualClasses, (pmaxw + 1) / 2f, ind1, ind2 - ind1 + 1);
            }

            //remove too short segments
            prevSil = -1;
            // Records where each run of equal labels starts; prevSil begins at -1 so frame 0
            // always starts a run, and every NaN frame gets its own entry.
            var startEnd = new List<Tuple<int, float>>();
            for (int i = 0; i < mutualClasses.Count; i++)
            {
                if (Math.Abs(mutualClasses[i] - prevSil) > 0.01f || float.IsNaN(mutualClasses[i]))
                {
                    startEnd.Add(Tuple.Create<int, float>(i, mutualClasses[i]));
                }
                prevSil = mutualClasses[i];
            }
            //silence removal (too short speech and nonspeech)
            for (int i = 0; i < startEnd.Count; i++)
            {
                // Only speech runs shorter than tooShortSeg are relabelled; for example, at 0.5 s
                // per frame tooShortSeg is 4 frames.
                if (startEnd[i].Item2 > 0.01f)
                {
                    var nextInd = i < startEnd.Count - 1 ? startEnd[i + 1].Item1 : mutualClasses.Count;
                    if (nextInd - startEnd[i].Item1 < tooShortSeg)
                    {
                        if (i > 0 && startEnd[i - 1].Item2 > 0.01f)
                        {
                            // The run takes the label recorded for the previous run if that run is
                            // speech, else the next run's label if that is speech, else silence.
                            MatlabHelpers.Fill(mutualClasses, startEnd[i-1].Item2, startEnd[i].Item1, nextInd - startEnd[i].Item1);
                        }
                        else if (i < startEnd.Count - 1 && startEnd[i + 1].Item2 > 0.01f)
                        {
                            MatlabHelpers.Fill(mutualClasses, startEnd[i + 1].Item2, startEnd[i].Item1, nextInd - startEnd[i].Item1);
                        }
                        else
                        {
                            MatlabHelpers.Fill(mutualClasses, 0, startEnd[i].Item1, nextInd - startEnd[i].Item1);
                        }
                    }
                }
           }

            // Held pauses are silenced only now, so they did not split class stretches but still
            // yield boundaries.
            foreach (var keepSil in sil2keep)
            {
                MatlabHelpers.Fill(mutualClasses, 0, keepSil.Item1, keepSil.Item2 - keepSil.Item1 + 1);
            }
          

            prevSil = -1;
            startEnd.Clear();
            for (int i = 0; i < mutualClasses.Count; i++)
            {
                if (Math.Abs(mutualClasses[i] - prevSil) > 0.01f || float.IsNaN(mutualClasses[i]))
                {
                    startEnd.Add(Tuple.Create<int, float>(i, mutualClasses[i]));
                }
                prevSil = mutualClasses[i];
            }

            // The peak loop never labels the last frame, because the highest ind2 it reaches is
            // klCurve.Length - 2, so a NaN run can sit at the end.
            var ret = new List<float>();
            if (startEnd.Count == 0)
            {
                ret.Add(0);
                ret.Add((klCurve.Length - 1) * m_AudioAnalysis.StatStepInSec);
            }
            else
            {
                int start = 0;
                // When the labels begin with silence, the first boundary is the frame before the
                // second run begins.
                if (startEnd[0].Item2 < 0.01f)
                {
                    ret.Add((startEnd[1].Item1 - 1) * m_AudioAnalysis.StatStepInSec);
                    start = 1;
                }
                else
                {
                    ret.Add(Math.Max(0, startEnd[0].Item1 - 1) * m_AudioAnalysis.StatStepInSec);
                }

                // Each silent or NaN run adds one boundary: its start if it is the last run, else
                // the middle between its start and its last frame.
                for (int i = start; i < startEnd.Count; i++)
                {
                    if (startEnd[i].Item2 < 0.01f || float.IsNaN(startEnd[i].Item2))
                    {
                        if (i == startEnd.Count - 1)
                        {
                            ret.Add(startEnd[i].Item1 * m_AudioAnalysis.StatStepInSec);
                        }
                        else
                        {
                            // For example, a silent run from 40 with the next run at 46 gives (40
                            // + 45) / 2 = 42.5 frames, which at 0.5 s per frame is 21.25 s.
                            ret.Add((startEnd[i].Item1 + startEnd[i + 1].Item1 - 1) / 2f * m_AudioAnalysis.StatStepInSec);
                        }
                    }
                }
            }
            return ret;
        }
    }
}
