/*
 * Computes a 512-point DCT in place by reordering the input, running a real FFT and rotating each
 * bin with precomputed cosine and sine factors, and separately a 27-point transform built from
 * 3-point butterflies. The constructor fills the two factor tables once. Transform then reads them
 * on every call and allocates only its own scratch buffer, so one instance can be reused across
 * frames. The list overload runs Transform over copies of each frame. The 27-point method is
 * static and uses no instance state.
 */
using System;
using System.Collections.Generic;

namespace WaveEditor
{
    public class Dct
    {
        /// <summary>
        /// Holds 2·cos(kπ/(2N))·scale for k in 0..N-1, and wwI holds the matching sines; together
        /// they rotate FFT bin k into DCT coefficient k.
        /// </summary>
        private readonly float[] wwR;
        private readonly float[] wwI;

        /// <summary>
        /// Rejects every size but 512 because Transform calls a 512-point FFT routine. Worked
        /// values: k = 0 gives wwR[0] = 2·scale and wwI[0] = 0, so the first output is 2·scale
        /// times the FFT's first term, and scale sets the gain of every coefficient.
        /// </summary>
        public Dct(int winSize, float scale = 1f)
        {
            if (winSize != 512)
            {
                throw new ArgumentException("Only lenght 512 is supported");
            }
            wwR = new float[winSize];
            wwI = new float[winSize];

            for (int k = 0; k < winSize; k++)
            {
                wwR[k] = (float)(2 * Math.Cos(k * Math.PI / (2 * winSize))) * scale;
                wwI[k] = (float)(2 * Math.Sin(k * Math.PI / (2 * winSize))) * scale;
            }
        }

        /// <summary>
        /// Overwrites x with its transform. x must hold at least 512 values, since indices up to n
        /// - 1 are read and written; values past index 511 stay untouched.
        /// </summary>
        public void Transform(float[] x)
        {
            // n comes from the table length, so it is 512 here.
            var n = wwR.Length;
            float[] fft = new float[n];

            //Permute
            for (int i = 0; i < n / 2; i++)
            {
                // Even-indexed samples fill the first half in order: fft[0..255] = x[0], x[2],
                // ..., x[510].
                fft[i] = x[2 * i];
            }
            for (int i = 0; i < n / 2; i++)
            {
                // Odd-indexed samples fill the second half in reverse: i = 0 reads x[511] and i =
                // 255 reads x[1].
                fft[i + n / 2] = x[((n - 1) - 2 * i)];
            }

            //Computing of rFFT
            fft = Fft.Spiral_rfftfwd_float_512(fft);

            // Calculation of DCT
            x[0] = wwR[0] * fft[0];
            // The FFT output is read as packed values: fft[0] alone, fft[1] alone (used below for
            // x[n/2]), and (fft[2i], fft[2i+1]) as the real and imaginary parts of bin i for i
            // from 1 to n/2 - 1; idx tracks 2i.
            int idx = 2;
            for (int i = 1; i < (n / 2); ++i)
            {
                // Keeps the real part of bin i after rotating it by the factor pair at index i.
                x[(i)] = wwR[i] * fft[idx] - wwI[i] * fft[idx + 1];
                idx += 2;
            }
            // The middle coefficient uses fft[1] with no imaginary term; wwR[256] equals
            // 2·cos(π/4)·scale.
            x[(n / 2)] = wwR[(n / 2)] * fft[1];

            // Upper coefficients i = 257..511 read bin n - i by walking back through the packed
            // pairs: i = 257 starts at idx 510 (bin 255) and i = 511 ends at idx 2 (bin 1).
            idx = n - 2;
            for (int i = (n / 2) + 1; i < n; ++i)
            {
                // The plus sign pairs with reading bin n - i instead of bin i, which for a real
                // input conjugates the imaginary part.
                x[(i)] = wwR[i] * fft[idx] + wwI[i] * fft[idx + 1];
                idx -= 2;
            }
        }

        /// <summary>
        /// Transforms a batch without touching the caller's arrays: each frame is cloned, then
        /// transformed in place. The result has the same count and order as x, and an empty list
        /// gives an empty list. Every frame must be at least 512 long.
        /// </summary>
        public List<float[]> Transform(List<float[]> x)
        {
            var ret = new List<float[]>(x.Count);

            for (int i = 0; i < x.Count; i++)
            {
                var val = (float[])x[i].Clone();
                Transform(val);
                ret.Add(val);
            }

            return ret;
        }

        /// <summary>
        /// Returns a new array and leaves x unchanged; scale multiplies every output. Worked check:
        /// an input of all ones makes dcA, dcB and dcC each 9, so pn[0] = 27·scale while pn[9] and
        /// pn[18] both come out 0.
        /// </summary>
        public static float[] Spiral_dct2_float_27(float[] x, float scale)
        {
            if (x.Length != 27)
            {
                throw new ArgumentException("Input array must be of size 27.");
            }
            // Each index 0..26 of pn is written exactly once in the output block at the end.
            float[] pn = new float[x.Length];

            // The input is split into three groups of nine samples,
            // each computed with 3-point butterflies and then combined.

            // Group A: samples 4, 22, 13 / 25, 7, 10 / 1, 16, 19
            float sumA0 = x[4] + x[22];
            // Group A reads indices 1, 4, 7, ..., 25. In each triple, dc adds all three samples,
            // re subtracts half the sum of the outer pair from the middle-listed sample, and im
            // scales the outer pair's difference by 0.8660254.
            float dcA0 = x[13] + sumA0;
            float reA0 = x[13] - 0.5f * sumA0;
            float imA0 = 0.8660254f * (x[4] - x[22]);
            float sumA1 = x[25] + x[7];
            float dcA1 = x[10] + sumA1;
            float reA1 = x[10] - 0.5f * sumA1;
            float imA1 = 0.8660254f * (x[25] - x[7]);
            float sumA2 = x[1] + x[16];
            float dcA2 = x[19] + sumA2;
            float reA2 = x[19] - 0.5f * sumA2;
            float imA2 = 0.8660254f * (x[1] - x[16]);
            // The group's three dc terms go through one more 3-point step: dcA is the sum of all
            // nine samples, and reA3/imA3 carry the other two outputs to the t0 stage.
            float dcSumA = dcA1 + dcA2;
            float dcA = dcA0 + dcSumA;
            float reA3 = dcA0 - 0.5f * dcSumA;
            float imA3 = 0.8660254f * (dcA1 - dcA2);
            // The second and third triples are rotated by fixed coefficient pairs (a·re - b·im,
            // b·re + a·im) before merging with the first triple.
            float rotA1Re = 0.76604444f * reA1 - 0.64278764f * imA1;
            float rotA1Im = 0.64278764f * reA1 + 0.76604444f * imA1;
            float rotA2Re = 0.17364818f * reA2 - 0.9848077f * imA2;
            float rotA2Im = 0.9848077f * reA2 + 0.17364818f * imA2;
            float rotSumARe = rotA1Re + rotA2Re;
            float rotSumAIm = rotA1Im + rotA2Im;
            // outA1, outA2 and outA3 are the three outputs of that merge; the cross terms are
            // subtracted in one and added in the other, so outA2 and outA3 differ only in those
            // signs.
            float outA1Re = reA0 + rotSumARe;
            float outA1Im = imA0 + rotSumAIm;
            float midARe = reA0 - 0.5f * rotSumARe;
            float midAIm = imA0 - 0.5f * rotSumAIm;
            float crossAIm = 0.8660254f * (rotA1Im - rotA2Im);
            float crossARe = 0.8660254f * (rotA1Re - rotA2Re);
            float outA2Re = midARe - crossAIm;
            float outA2Im = midAIm + crossARe;
            float outA3Re = midARe + crossAIm;
            float outA3Im = midAIm - crossARe;

            // Group B: samples 23, 5, 12 / 0, 18, 17 / 24, 11, 6
            float sumB0 = x[23] + x[5];
            // Group B repeats group A's steps and constants on indices 0, 5, 6, 11, 12, 17, 18, 23
            // and 24; a change to one group's arithmetic has to be mirrored in the other two.
            float dcB0 = x[12] + sumB0;
            float reB0 = x[12] - 0.5f * sumB0;
            float imB0 = 0.8660254f * (x[23] - x[5]);
            float sumB1 = x[0] + x[18];
            float dcB1 = x[17] + sumB1;
            float reB1 = x[17] - 0.5f * sumB1;
            float imB1 = 0.8660254f * (x[0] - x[18]);
            float sumB2 = x[24] + x[11];
            float dcB2 = x[6] + sumB2;
            float reB2 = x[6] - 0.5f * sumB2;
            float imB2 = 0.8660254f * (x[24] - x[11]);
            float dcSumB = dcB1 + dcB2;
            float dcB = dcB0 + dcSumB;
            float reB3 = dcB0 - 0.5f * dcSumB;
            float imB3 = 0.8660254f * (dcB1 - dcB2);
            float rotB1Re = 0.76604444f * reB1 - 0.64278764f * imB1;
            float rotB1Im = 0.64278764f * reB1 + 0.76604444f * imB1;
            float rotB2Re = 0.17364818f * reB2 - 0.9848077f * imB2;
            float rotB2Im = 0.9848077f * reB2 + 0.17364818f * imB2;
            float rotSumBRe = rotB1Re + rotB2Re;
            float rotSumBIm = rotB1Im + rotB2Im;
            float outB1Re = reB0 + rotSumBRe;
            float outB1Im = imB0 + rotSumBIm;
            float midBRe = reB0 - 0.5f * rotSumBRe;
            float midBIm = imB0 - 0.5f * rotSumBIm;
            float crossBIm = 0.8660254f * (rotB1Im - rotB2Im);
            float crossBRe = 0.8660254f * (rotB1Re - rotB2Re);
            float outB2Re = midBRe - crossBIm;
            float outB2Im = midBIm + crossBRe;
            float outB3Re = midBRe + crossBIm;
            float outB3Im = midBIm - crossBRe;

            // Group C: samples 2, 20, 15 / 26, 9, 8 / 3, 14, 21
            float sumC0 = x[2] + x[20];
            // Group C uses the remaining indices 2, 3, 8, 9, 14, 15, 20, 21 and 26, so the three
            // groups together read each of the 27 inputs exactly once.
            float dcC0 = x[15] + sumC0;
            float reC0 = x[15] - 0.5f * sumC0;
            float imC0 = 0.8660254f * (x[2] - x[20]);
            float sumC1 = x[26] + x[9];
            float dcC1 = x[8] + sumC1;
            float reC1 = x[8] - 0.5f * sumC1;
            float imC1 = 0.8660254f * (x[26] - x[9]);
            float sumC2 = x[3] + x[14];
            float dcC2 = x[21] + sumC2;
            float reC2 = x[21] - 0.5f * sumC2;
            float imC2 = 0.8660254f * (x[3] - x[14]);
            float dcSumC = dcC1 + dcC2;
            float dcC = dcC0 + dcSumC;
            float reC3 = dcC0 - 0.5f * dcSumC;
            float imC3 = 0.8660254f * (dcC1 - dcC2);
            float rotC1Re = 0.76604444f * reC1 - 0.64278764f * imC1;
            float rotC1Im = 0.64278764f * reC1 + 0.76604444f * imC1;
            float rotC2Re = 0.17364818f * reC2 - 0.9848077f * imC2;
            float rotC2Im = 0.9848077f * reC2 + 0.17364818f * imC2;
            float rotSumCRe = rotC1Re + rotC2Re;
            float rotSumCIm = rotC1Im + rotC2Im;
            float outC1Re = reC0 + rotSumCRe;
            float outC1Im = imC0 + rotSumCIm;
            float midCRe = reC0 - 0.5f * rotSumCRe;
            float midCIm = imC0 - 0.5f * rotSumCIm;
            float crossCIm = 0.8660254f * (rotC1Im - rotC2Im);
            float crossCRe = 0.8660254f * (rotC1Re - rotC2Re);
            float outC2Re = midCRe - crossCIm;
            float outC2Im = midCIm + crossCRe;
            float outC3Re = midCRe + crossCIm;
            float outC3Im = midCIm - crossCRe;

            // Combination of the three groups
            float dcTotal = dcB + dcC;

            // In the cross-group stage, matching outputs of B and C are rotated by fixed pairs and
            // merged with A's same-numbered output by a 3-point step. t0 merges the leftover
            // reA3/imA3 terms, and t1 to t3 merge outA1 to outA3.
            float t1BRe = 0.9730449f * outB1Re - 0.23061587f * outB1Im;
            float t1BIm = 0.23061587f * outB1Re + 0.9730449f * outB1Im;
            float t1CRe = 0.89363265f * outC1Re - 0.4487992f * outC1Im;
            float t1CIm = 0.4487992f * outC1Re + 0.89363265f * outC1Im;
            float t1SumRe = t1BRe + t1CRe;
            float t1SumIm = t1BIm + t1CIm;
            float t1MidRe = outA1Re - 0.5f * t1SumRe;
            float t1MidIm = outA1Im - 0.5f * t1SumIm;
            float t1CrossIm = 0.8660254f * (t1BIm - t1CIm);
            float t1CrossRe = 0.8660254f * (t1BRe - t1CRe);

            // t3 applies its rotations with the imaginary result negated, and t3MidIm adds half
            // the sum instead of subtracting it. These signs belong together, and the writes to
            // pn[23], pn[13] and pn[5] rely on them.
            float t3BRe = 0.89363265f * outB3Re + 0.4487992f * outB3Im;
            float t3BIm = 0.4487992f * outB3Re - 0.89363265f * outB3Im;
            float t3CRe = 0.5971586f * outC3Re + 0.8021232f * outC3Im;
            float t3CIm = 0.8021232f * outC3Re - 0.5971586f * outC3Im;
            float t3SumRe = t3BRe + t3CRe;
            float t3SumIm = t3BIm + t3CIm;
            float t3MidRe = outA3Re - 0.5f * t3SumRe;
            float t3MidIm = outA3Im + 0.5f * t3SumIm;
            float t3CrossIm = 0.8660254f * (t3BIm - t3CIm);
            float t3CrossRe = 0.8660254f * (t3BRe - t3CRe);

            float t0BRe = 0.76604444f * reB3 - 0.64278764f * imB3;
            float t0BIm = 0.64278764f * reB3 + 0.76604444f * imB3;
            float t0CRe = 0.17364818f * reC3 - 0.9848077f * imC3;
            float t0CIm = 0.9848077f * reC3 + 0.17364818f * imC3;
            float t0SumRe = t0BRe + t0CRe;
            float t0SumIm = t0BIm + t0CIm;
            float t0MidRe = reA3 - 0.5f * t0SumRe;
            float t0MidIm = imA3 - 0.5f * t0SumIm;
            float t0CrossIm = 0.8660254f * (t0BIm - t0CIm);
            float t0CrossRe = 0.8660254f * (t0BRe - t0CRe);

            // t2 uses a difference in t2SumRe and a sum in t2CrossRe. As with t3, the signs in
            // pn[8], pn[19], pn[10], pn[17], pn[26] and pn[1] depend on this pairing.
            float t2BRe = 0.5971586f * outB2Re - 0.8021232f * outB2Im;
            float t2BIm = 0.8021232f * outB2Re + 0.5971586f * outB2Im;
            float t2CRe = 0.28680325f * outC2Re + 0.9579895f * outC2Im;
            float t2CIm = 0.9579895f * outC2Re - 0.28680325f * outC2Im;
            float t2SumRe = t2BRe - t2CRe;
            float t2SumIm = t2BIm + t2CIm;
            float t2MidRe = outA2Re - 0.5f * t2SumRe;
            float t2MidIm = outA2Im - 0.5f * t2SumIm;
            float t2CrossIm = 0.8660254f * (t2BIm - t2CIm);
            float t2CrossRe = 0.8660254f * (t2BRe + t2CRe);

            // Outputs land in scattered order with several negated. Each 3-point merge feeds both
            // low and high indices; for example, t1 feeds pn[2], pn[25], pn[16], pn[11], pn[20]
            // and pn[7].
            pn[0] = scale * (dcA + dcTotal);
            pn[2] = -(scale * (outA1Re + t1SumRe));
            pn[25] = scale * (outA1Im + t1SumIm);
            pn[4] = scale * (outA3Re + t3SumRe);
            pn[23] = -(scale * (t3SumIm - outA3Im));
            pn[6] = -(scale * (reA3 + t0SumRe));
            pn[21] = scale * (imA3 + t0SumIm);
            pn[8] = scale * (outA2Re + t2SumRe);
            pn[19] = -(scale * (outA2Im + t2SumIm));
            pn[10] = -(scale * (t2MidRe + t2CrossIm));
            pn[17] = -(scale * (t2MidIm - t2CrossRe));
            pn[12] = scale * (t0MidRe + t0CrossIm);
            pn[15] = scale * (t0MidIm - t0CrossRe);
            pn[14] = -(scale * (t3MidRe + t3CrossIm));
            pn[13] = scale * (t3MidIm + t3CrossRe);
            pn[16] = scale * (t1MidRe + t1CrossIm);
            pn[11] = scale * (t1MidIm - t1CrossRe);
            // The groups' dc terms merge last: pn[0] holds the full sum, and pn[18] and pn[9] hold
            // the other two outputs of that 3-point step.
            pn[18] = -(scale * (dcA - 0.5f * dcTotal));
            pn[9] = scale * (0.8660254f * (dcB - dcC));
            pn[20] = scale * (t1MidRe - t1CrossIm);
            pn[7] = -(scale * (t1MidIm + t1CrossRe));
            pn[22] = -(scale * (t3MidRe - t3CrossIm));
            pn[5] = scale * (t3CrossRe - t3MidIm);
            pn[24] = scale * (t0MidRe - t0CrossIm);
            pn[3] = -(scale * (t0MidIm + t0CrossRe));
            pn[26] = -(scale * (t2MidRe - t2CrossIm));
            pn[1] = scale * (t2MidIm + t2CrossRe);

            return pn;
        }
    }
}
