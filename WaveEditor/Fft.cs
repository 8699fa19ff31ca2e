/*
 * Computes windowed, scaled forward real FFTs of 1024-sample frames and turns them into power,
 * magnitude or raw packed spectra. Each public entry point copies a frame into the shared fin
 * buffer. ProcessFrame then windows it, runs the unrolled 1024-point kernel into fout and applies
 * scaleFactor, and the entry point converts or clones fout. InitWindow, called from the
 * constructor, fixes the window and scale once. fin and fout are reused by every call on an
 * instance, so each result handed out is a fresh array or a clone, and one instance must not
 * process two frames at the same time. A separate static 512-point kernel uses the same two-stage
 * layout with its own coefficient table.
 */
using System;
using System.Collections.Generic;

namespace WaveEditor
{
    /// <summary>
    /// The class is marked unsafe because both transform kernels walk pinned arrays through raw
    /// float pointers rather than indexed access. Instance state (fin, fout, window, scaleFactor)
    /// is shared by all frame methods, so frames on one instance must be processed one after
    /// another.
    /// </summary>
    unsafe public class Fft
    {
        /// <summary>
        /// Frame length in samples. The constructor accepts only 1024, and ProcessFrame calls the
        /// 1024-point kernel unconditionally, so every buffer size below depends on this value.
        /// </summary>
        protected int winSize;
        /// <summary>
        /// Input buffer, 1024 floats, overwritten by a copy at the start of each frame.
        /// ProcessFrame passes it to Helpers.MultiplyBy together with the window before the
        /// transform, so its contents after a frame are not guaranteed to be the caller's samples.
        /// </summary>
        protected float[] fin;
        /// <summary>
        /// Output buffer in packed real-FFT layout. Slot 0 holds the DC value, slot 1 the value of
        /// the top bin (winSize/2), and each later pair (2b, 2b+1) holds the two parts of bin b.
        /// The next frame overwrites it, which is why results are cloned before they leave the
        /// class.
        /// </summary>
        protected float[] fout;
        /// <summary>
        /// Per-sample window weights. It stays null for the Rectangular window, so any code that
        /// reads it must first check windowType, as ProcessFrame does.
        /// </summary>
        private float[] window;
        /// <summary>
        /// Multiplier applied to every output value after the transform. It is 1.0 when scaling is
        /// off, and ProcessFrame uses that exact value to skip the multiply.
        /// </summary>
        protected float scaleFactor;
        /// <summary>
        /// Selects the window formula in InitWindow and decides in ProcessFrame whether the window
        /// is applied at all.
        /// </summary>
        protected WindowEnum windowType;
        /// <summary>
        /// When true, InitWindow derives a normalising scaleFactor from the window sum. When false,
        /// scaleFactor is 1.0 and no scaling pass runs.
        /// </summary>
        protected bool doScale;

        /// <summary>
        /// Window shapes InitWindow understands. Hamming and Hann share one loop and differ only in
        /// their two coefficients; Rectangular creates no window array.
        /// </summary>
        public enum WindowEnum
        {
            Rectangular,
            Hamming,
            Hann
        };

        /// <summary>
        /// Builds the buffers and the window for a frame length that must be 1024. Defaults are a
        /// Hamming window with scaling on. The constructor throws before any buffer is allocated if
        /// n is anything else.
        /// </summary>
        public Fft(int n, WindowEnum windowType=WindowEnum.Hamming, bool doScale=true)
        {
            // Only the hard-coded 1024-point kernel exists on the instance path, and
            // CurrentFrameAsPow and the copy calls size everything from winSize. Any other length
            // would mismatch the kernel's fixed indexing.
            if (n != 1024)
            {
                throw new System.ArgumentException("Only length 1024 is supported");
            }

            this.winSize = n;
            fin = new float[n];
            fout = new float[n];
            this.windowType = windowType;
            this.doScale = doScale;
            // Must run after windowType and doScale are stored, because InitWindow reads both to
            // pick the formula and the scale.
            InitWindow();
        }

        // initialize the window
        protected void InitWindow()
        {
            // Rectangular needs no weights. Its scale is 2 divided by the frame length: 2/1024 =
            // 0.001953125. Worked case: a constant input of 1.0 transforms to fout[0] = 1024, the
            // plain sum, and scaling brings it to 2.0.
            if (windowType == WindowEnum.Rectangular)
            {
                scaleFactor = doScale ? (float)(2.0f / winSize) : 1.0f;
                return;
            }
            // A fresh array is allocated here, so calling InitWindow again replaces the weights
            // rather than mixing old and new ones.
            window = new float[winSize];
            // Reset before the loop because the field is reused as a running sum of the weights,
            // and only afterwards turned into the final multiplier.
            scaleFactor = 0.0f;
            for (int i = 0; i < winSize; i++)
            {
                if (windowType==WindowEnum.Hamming)
                {
                    // Hamming weights. The denominator winSize - 1 makes index 0 and index 1023
                    // both land on a cosine of 1, so both ends equal 0.54 - 0.46 = 0.08 and the
                    // window is symmetric.
                    window[i] = (float)(0.54 - 0.46 * Math.Cos(2 * Math.PI * i / (winSize - 1)));
                } else
                {
                    // Hann weights. With the same denominator both end samples become exactly 0
                    // and the middle rises towards 1.
                    window[i] = (float)(0.50 - 0.50 * Math.Cos(2 * Math.PI * i / (winSize - 1)));
                }
                // Accumulates the weight sum in float. The cosine terms over indices 0..1022 cover
                // one full period and cancel, leaving the final index to contribute a cosine of 1.
                scaleFactor += window[i];
            }
            // Converts the sum into the multiplier. Hamming sums to about 0.54*1024 - 0.46 =
            // 552.5, giving 2/552.5 ≈ 0.00362. Hann sums to about 0.5*1024 - 0.5 = 511.5, giving ≈
            // 0.00391. With doScale false the value is exactly 1.0.
            scaleFactor = doScale ? (float)(2.0f / scaleFactor) : 1.0f;
        }

        // do FFT on `fin` and return result in `fout`
        private void ProcessFrame()
        {
            // The guard is required: for Rectangular the window array was never allocated, so
            // passing it on would hand a null array to Helpers.MultiplyBy.
            if (windowType != WindowEnum.Rectangular)
            {
                // The window must be applied to fin before the transform, since the kernel reads
                // only fin. Moving this after the kernel call would leave the transform
                // unwindowed.
                Helpers.MultiplyBy(fin, window);
            }
            // Every one of the 1024 slots of fout is written by the kernel, so stale values from
            // the previous frame never survive into this result.
            Spiral_rfftfwd_float_1024(fin, fout);
            // An exact comparison with 1.0f. It matches only when doScale was false, because any
            // computed scale for a 1024 window is far below 1.
            if (scaleFactor != 1.0f)
            {
                // Scaling after the transform rather than before gives the same values, because
                // the transform is linear. Done here it is one pass over fout.
                Helpers.MultiplyBy(fout, scaleFactor);
            }
        }

        // convert the complex output in `fout` into a power spectrum. only valid after a call to ProcessFrame().
        private float[] CurrentFrameAsPow()
        {
            // A real 1024-point transform has 513 distinct bins, 0 through 512. Both end bins have
            // no imaginary part in the packed layout, so they come from single slots.
            float[] pow = new float[winSize / 2 + 1];
            // Bin 0 (DC) is purely real and sits alone in fout[0], so its power is just its
            // square.
            pow[0] = fout[0] * fout[0];
            // The packed layout stores the real top bin in slot 1, where a complex bin's second
            // part would otherwise be. That is why it is read from fout[1] and written to the last
            // power slot, index 512.
            pow[winSize / 2] = fout[1] * fout[1];
            // Walks the remaining pairs. k = 2 fills pow[1] from fout[2] and fout[3], and the last
            // step, k = 1022, fills pow[511] from fout[1022] and fout[1023]. The loop never
            // touches pow[0] or pow[512].
            for (int k = 2, len = fout.Length; k < len; k += 2)
            {
                // The squared magnitude of one bin, built from the two floats of its pair. No
                // square root is taken here; DoFFTReturnMag does that afterwards.
                pow[k / 2] = fout[k] * fout[k] + fout[k + 1] * fout[k + 1];
            }
            return pow;
        }




        // input:
        //   x = float list
        //   inc = increment between start of consecutive frames
        // oputput:
        //   returns a List of frames, each is a real-valued float array of size winSize/2+1
        public List<float[]> DoFFTReturnPow(List<float> x, int inc)
        {
            // The list must hold at least 1024 samples to yield any frame. With fewer, both the
            // capacity formula and the loop bound give zero frames and an empty list is returned.
            int numSamples = x.Count;
            int frameSize = winSize;
            // Pre-sizes the list to the exact frame count, floor((count - 1024 + inc) / inc).
            // Example: 3000 samples with inc 512 gives floor(2488 / 512) = 4. Math.Max keeps the
            // capacity at 0 when the count is below 1024 and the quotient would be negative.
            List<float[]> result = new List<float[]>(Math.Max(0, (int)Math.Truncate((double)(numSamples - frameSize + inc) / inc)));
            // Frame starts run while a full 1024-sample window still fits. For 3000 samples and
            // inc 512 the starts are 0, 512, 1024 and 1536. The next start, 2048, exceeds the last
            // valid start of 1976. inc must be positive, because a step of zero would never
            // advance i.
            for (int i = 0; i < numSamples - frameSize + 1; i += inc)
            {
                // List.CopyTo copies exactly 1024 values starting at i. The loop bound guarantees
                // i + 1024 ≤ count, so the copy never runs past the list's end.
                x.CopyTo(i, fin, 0, winSize);
                // The order matters: fin must be filled before ProcessFrame windows and transforms
                // it, and fout must be read before the next iteration overwrites it.
                ProcessFrame();
                // CurrentFrameAsPow returns a new array, so each list entry is independent of fout
                // and of the other frames.
                result.Add(CurrentFrameAsPow());
            }
            return result;
        }

        /// <summary>
        /// Same framing rules and frame count as DoFFTReturnPow. The power arrays are converted to
        /// magnitudes in place rather than copied.
        /// </summary>
        public List<float[]> DoFFTReturnMag(List<float> x, int inc)
        {
            // Reuses the power path, so a magnitude is the square root of re² + im² per bin, and
            // the square of the single value for bins 0 and 512.
            List<float[]> result = DoFFTReturnPow(x, inc);
            foreach (float[] pow in result)
            {
                for (int i = 0; i < pow.Length; i++)
                {
                    // Overwrites each power value with its square root. Example: a power of 0.25
                    // becomes 0.5. Power values are sums of squares, so the argument is never
                    // negative.
                    pow[i] = (float)Math.Sqrt(pow[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Transforms one frame and returns the packed 1024-value spectrum (DC, top bin, then
        /// pairs). Array.CopyTo throws if x is longer than fin; with fewer than 1024 values only
        /// the leading part of fin is replaced.
        /// </summary>
        public float[] DoFFTReturnRaw(float[] x, bool bScale = false)
        {
            // The caller's array is copied rather than used directly, so the window applied inside
            // ProcessFrame goes to fin and not to x.
            x.CopyTo(fin,0);
            ProcessFrame();
            // Cloned because fout is reused by the next call on this instance. The caller owns the
            // returned array.
            return (float[])fout.Clone();
        }

        /// <summary>
        /// Batch form of the raw transform. Each element of x is one frame, processed
        /// independently, with the same length expectation as the single-frame overload.
        /// </summary>
        public List<float[]> DoFFTReturnRaw(List<float[]> x)
        {
            // Capacity equals the number of input frames because exactly one result is added per
            // element.
            List<float[]> result = new List<float[]>(x.Count);
            for (int i=0; i<x.Count; i++)
            {
                // Each frame overwrites fin from index 0, and an element shorter than 1024 leaves
                // the rest of fin as the previous frame's windowed data.
                x[i].CopyTo(fin, 0);
                ProcessFrame();
                // A clone per frame, so later frames cannot overwrite earlier results in the list.
                result.Add((float[])fout.Clone());
            }
            return result;
        }

        /// <summary>
        /// Static unrolled forward real transform of 512 samples, returning a new 512-float array
        /// in the same packed layout as the 1024 kernel. It splits 512 as 32 × 16: first 16 strided
        /// 32-point passes into a scratch buffer, then per-row coefficient multiplies from D254 and
        /// 16-point passes into the output. pSrc must hold at least 512 floats.
        /// </summary>
        public static float[] Spiral_rfftfwd_float_512(float[] pSrc)
        {
            // pTmp is the hand-off between the two stages. Stage one writes every one of its 512
            // slots, so it needs no clearing.
            float[] pTmp = new float[512];
            float[] pDst = new float[512];
            // fixed pins the arrays for the pointer code. Taking &pSrc[0] throws for an empty
            // array, and the pointer reads that follow are not bounds-checked, so a source shorter
            // than 512 floats must not be passed.
            fixed (float* pSrcS = &pSrc[0])
            fixed (float* pDstS = &pDst[0])
            fixed (float* pTmpS = &pTmp[0])
            fixed (float* pTwidS = &D254[0])
            {
                float* pS, pD;
                // Stage one: column k holds samples k, k+16, k+32 … k+496, which is 32 values with
                // stride 16. Each column is transformed independently.
                for (long k = 0; k <= 15; ++k)
                {
                    // Offsets in this loop are relative to column k, so pS[256] is sample k + 256.
                    pS = pSrcS + k;
                    // The first butterfly layer pairs samples half the column apart (offset 0 with
                    // 256, 128 with 384), forming sums and differences that later layers combine.
                    float t0 = pS[0] + pS[256];
                    float t1 = pS[0] - pS[256];
                    float t2 = pS[128] + pS[384];
                    float t3 = pS[128] - pS[384];
                    float t4 = pS[64] + pS[320];
                    float t5 = pS[192] + pS[448];
                    float t6 = t0 + t2;
                    float t7 = t0 - t2;
                    float t8 = t4 + t5;
                    float t9 = t4 - t5;
                    // Differences of the quarter-offset pairs are scaled by 0.70710677 before
                    // being combined, so the pair entering t12 and t13 is already weighted.
                    float t10 = 0.70710677f * (pS[64] - pS[320]);
                    float t11 = 0.70710677f * (pS[192] - pS[448]);
                    float t12 = t10 - t11;
                    float t13 = t10 + t11;
                    float t14 = t1 + t12;
                    float t15 = t3 + t13;
                    float t16 = t1 - t12;
                    float t17 = t13 - t3;
                    float t18 = pS[16] + pS[272];
                    float t19 = pS[16] - pS[272];
                    float t20 = pS[144] + pS[400];
                    float t21 = pS[144] - pS[400];
                    float t22 = pS[80] + pS[336];
                    float t23 = pS[208] + pS[464];
                    float t24 = t18 + t20;
                    float t25 = t18 - t20;
                    float t26 = t22 + t23;
                    float t27 = t22 - t23;
                    float t28 = 0.70710677f * (pS[80] - pS[336]);
                    float t29 = 0.70710677f * (pS[208] - pS[464]);
                    float t30 = t28 - t29;
                    float t31 = t28 + t29;
                    float t32 = t19 + t30;
                    float t33 = t21 + t31;
                    float t34 = t19 - t30;
                    float t35 = t31 - t21;
                    float t36 = pS[32] + pS[288];
                    float t37 = pS[32] - pS[288];
                    float t38 = pS[160] + pS[416];
                    float t39 = pS[160] - pS[416];
                    float t40 = pS[96] + pS[352];
                    float t41 = pS[224] + pS[480];
                    float t42 = t36 + t38;
                    float t43 = t40 + t41;
                    float t44 = 0.70710677f * (pS[96] - pS[352]);
                    float t45 = 0.70710677f * (pS[224] - pS[480]);
                    float t46 = t44 - t45;
                    float t47 = t44 + t45;
                    float t48 = t37 + t46;
                    float t49 = t39 + t47;
                    float t50 = t37 - t46;
                    float t51 = t47 - t39;
                    float t52 = pS[48] + pS[304];
                    float t53 = pS[48] - pS[304];
                    float t54 = pS[176] + pS[432];
                    float t55 = pS[176] - pS[432];
                    float t56 = pS[112] + pS[368];
                    float t57 = pS[240] + pS[496];
                    float t58 = t52 + t54;
                    float t59 = t52 - t54;
                    float t60 = t56 + t57;
                    float t61 = t56 - t57;
                    float t62 = 0.70710677f * (pS[112] - pS[368]);
                    float t63 = 0.70710677f * (pS[240] - pS[496]);
                    float t64 = t62 - t63;
                    float t65 = t62 + t63;
                    float t66 = t53 + t64;
                    float t67 = t55 + t65;
                    float t68 = t53 - t64;
                    float t69 = t65 - t55;
                    // t70..t75 are the final sums of the column's even-indexed partial results.
                    // They feed the four stage-one outputs that need no rotation.
                    float t70 = t6 + t8;
                    float t71 = t6 - t8;
                    float t72 = t42 + t43;
                    float t73 = t42 - t43;
                    float t74 = t24 + t26;
                    float t75 = t58 + t60;
                    // Outputs go to the scratch buffer in the same column k, at multiples of 16,
                    // so this stage leaves row r of the scratch buffer at indices 16r .. 16r+15.
                    pD = pTmpS + k;
                    // Slots 0 and 16 of the column together hold the sum of all 32 of its samples:
                    // pD[0] gathers the samples at multiples of 32 (t70 + t72), and pD[16] gathers
                    // the rest (t74 + t75).
                    pD[0] = t70 + t72;
                    pD[256] = t70 - t72;
                    pD[16] = t74 + t75;
                    pD[272] = t75 - t74;
                    float t76 = 0.70710677f * (t24 - t26);
                    float t77 = 0.70710677f * (t58 - t60);
                    float t78 = t76 - t77;
                    float t79 = t76 + t77;
                    pD[128] = t71 + t78;
                    // Several outputs are stored negated. The second stage reads these slots with
                    // exactly this sign arrangement, so changing one sign here changes the final
                    // spectrum.
                    pD[144] = -(t73 + t79);
                    pD[384] = t71 - t78;
                    pD[400] = t73 - t79;
                    // Each line pair has the form c·a − s·b and s·a + c·b, which rotates the
                    // complex value (a, b) by fixed coefficients. The coefficient pair differs for
                    // each group of partial results.
                    float t80 = 0.98078525f * t32 - 0.19509032f * t33;
                    float t81 = 0.19509032f * t32 + 0.98078525f * t33;
                    float t82 = 0.9238795f * t48 - 0.38268343f * t49;
                    float t83 = 0.38268343f * t48 + 0.9238795f * t49;
                    float t84 = 0.8314696f * t66 - 0.55557024f * t67;
                    float t85 = 0.55557024f * t66 + 0.8314696f * t67;
                    float t86 = t14 + t82;
                    float t87 = t15 + t83;
                    float t88 = t14 - t82;
                    float t89 = t83 - t15;
                    float t90 = t80 + t84;
                    float t91 = t81 + t85;
                    float t92 = t80 - t84;
                    float t93 = t85 - t81;
                    // This group writes eight outputs, at offsets 32/48, 480/496, 288/304 and
                    // 224/240. Sum and difference pairs go to mirrored positions of the column.
                    pD[32] = t86 + t90;
                    pD[48] = -(t87 + t91);
                    pD[480] = t86 - t90;
                    pD[496] = t87 - t91;
                    pD[288] = t88 + t93;
                    pD[304] = t89 - t92;
                    pD[224] = t88 - t93;
                    pD[240] = -(t89 + t92);
                    // The same rotate-then-combine pattern repeats for the next group of partials,
                    // this time with t25/t27, t59/t61 and t36..t41.
                    float t94 = 0.9238795f * t25 - 0.38268343f * t27;
                    float t95 = 0.38268343f * t25 + 0.9238795f * t27;
                    float t96 = 0.70710677f * (t36 - t38);
                    float t97 = 0.70710677f * (t40 - t41);
                    float t98 = t96 - t97;
                    float t99 = t96 + t97;
                    float t100 = 0.38268343f * t59 - 0.9238795f * t61;
                    float t101 = 0.9238795f * t59 + 0.38268343f * t61;
                    float t102 = t7 + t98;
                    float t103 = t9 + t99;
                    float t104 = t7 - t98;
                    float t105 = t99 - t9;
                    float t106 = t94 + t100;
                    float t107 = t95 + t101;
                    float t108 = t94 - t100;
                    float t109 = t101 - t95;
                    pD[64] = t102 + t106;
                    pD[80] = -(t103 + t107);
                    pD[448] = t102 - t106;
                    pD[464] = t103 - t107;
                    pD[320] = t104 + t109;
                    pD[336] = t105 - t108;
                    pD[192] = t104 - t109;
                    pD[208] = -(t105 + t108);
                    // The last rotation group. Its second line pair uses swapped operand order
                    // (t68, t69) with a negated cross term, and the additions below rely on that
                    // form.
                    float t110 = 0.8314696f * t34 - 0.55557024f * t35;
                    float t111 = 0.55557024f * t34 + 0.8314696f * t35;
                    float t112 = 0.38268343f * t50 - 0.9238795f * t51;
                    float t113 = 0.9238795f * t50 + 0.38268343f * t51;
                    float t114 = 0.19509032f * t68 + 0.98078525f * t69;
                    float t115 = 0.19509032f * t69 - 0.98078525f * t68;
                    float t116 = t16 + t112;
                    float t117 = t17 + t113;
                    float t118 = t16 - t112;
                    float t119 = t113 - t17;
                    float t120 = t110 - t114;
                    float t121 = t115 - t111;
                    float t122 = t110 + t114;
                    float t123 = t111 + t115;
                    pD[96] = t116 + t120;
                    pD[112] = t121 - t117;
                    pD[416] = t116 - t120;
                    pD[432] = t117 + t121;
                    pD[352] = t118 - t123;
                    pD[368] = t119 - t122;
                    pD[160] = t118 + t123;
                    pD[176] = -(t119 + t122);
                }

                // Stage two starts with rows 0 and 1 of the scratch buffer (indices 0..31). They
                // are transformed by this separate straight-line block rather than by the
                // coefficient loop.
                pS = pTmpS;
                pD = pDstS;

                // Indices here are absolute scratch offsets 0..31. The pairing of offsets 16 apart
                // mirrors stage one's first layer.
                float u0 = pS[0] + pS[16];
                float u1 = pS[0] - pS[16];
                float u2 = pS[8] + pS[24];
                float u3 = pS[8] - pS[24];
                float u4 = pS[4] + pS[20];
                float u5 = pS[12] + pS[28];
                float u6 = u0 + u2;
                float u7 = u0 - u2;
                float u8 = u4 + u5;
                float u9 = u4 - u5;
                float u10 = 0.70710677f * (pS[4] - pS[20]);
                float u11 = 0.70710677f * (pS[12] - pS[28]);
                float u12 = u10 - u11;
                float u13 = u10 + u11;
                float u14 = u1 + u12;
                float u15 = u3 + u13;
                float u16 = u1 - u12;
                float u17 = u13 - u3;
                float u18 = pS[1] + pS[17];
                float u19 = pS[1] - pS[17];
                float u20 = pS[9] + pS[25];
                float u21 = pS[9] - pS[25];
                float u22 = pS[5] + pS[21];
                float u23 = pS[13] + pS[29];
                float u24 = u18 + u20;
                float u25 = u18 - u20;
                float u26 = u22 + u23;
                float u27 = u22 - u23;
                float u28 = 0.70710677f * (pS[5] - pS[21]);
                float u29 = 0.70710677f * (pS[13] - pS[29]);
                float u30 = u28 - u29;
                float u31 = u28 + u29;
                float u32 = u19 + u30;
                float u33 = u21 + u31;
                float u34 = u19 - u30;
                float u35 = u31 - u21;
                float u36 = pS[2] + pS[18];
                float u37 = pS[2] - pS[18];
                float u38 = pS[10] + pS[26];
                float u39 = pS[10] - pS[26];
                float u40 = pS[6] + pS[22];
                float u41 = pS[14] + pS[30];
                float u42 = u36 + u38;
                float u43 = u40 + u41;
                float u44 = 0.70710677f * (pS[6] - pS[22]);
                float u45 = 0.70710677f * (pS[14] - pS[30]);
                float u46 = u44 - u45;
                float u47 = u44 + u45;
                float u48 = u37 + u46;
                float u49 = u39 + u47;
                float u50 = u37 - u46;
                float u51 = u47 - u39;
                float u52 = pS[3] + pS[19];
                float u53 = pS[3] - pS[19];
                float u54 = pS[11] + pS[27];
                float u55 = pS[11] - pS[27];
                float u56 = pS[7] + pS[23];
                float u57 = pS[15] + pS[31];
                float u58 = u52 + u54;
                float u59 = u52 - u54;
                float u60 = u56 + u57;
                float u61 = u56 - u57;
                float u62 = 0.70710677f * (pS[7] - pS[23]);
                float u63 = 0.70710677f * (pS[15] - pS[31]);
                float u64 = u62 - u63;
                float u65 = u62 + u63;
                float u66 = u53 + u64;
                float u67 = u55 + u65;
                float u68 = u53 - u64;
                float u69 = u65 - u55;
                float u70 = u6 + u8;
                float u71 = u6 - u8;
                float u72 = u42 + u43;
                float u73 = u42 - u43;
                float u74 = u24 + u26;
                float u75 = u58 + u60;
                float u76 = u70 + u72;
                float u77 = u74 + u75;
                // pD[0] is the sum of scratch slots 0..31, which stage one made the sum of all 512
                // input samples, so it is the DC value. pD[1] receives the difference u76 − u77
                // and is the real top bin, the same layout CurrentFrameAsPow reads.
                pD[0] = u76 + u77;
                pD[1] = u76 - u77;
                // Besides slots 0 and 1, this block fills 30 further output slots, one value per
                // complex pair position that the loop below does not cover.
                pD[256] = u70 - u72;
                pD[257] = u75 - u74;
                float u78 = 0.70710677f * (u24 - u26);
                float u79 = 0.70710677f * (u58 - u60);
                float u80 = u78 - u79;
                float u81 = u78 + u79;
                pD[128] = u71 + u80;
                pD[129] = -(u73 + u81);
                pD[384] = u71 - u80;
                pD[385] = u73 - u81;
                float u82 = 0.98078525f * u32 - 0.19509032f * u33;
                float u83 = 0.19509032f * u32 + 0.98078525f * u33;
                float u84 = 0.9238795f * u48 - 0.38268343f * u49;
                float u85 = 0.38268343f * u48 + 0.9238795f * u49;
                float u86 = 0.8314696f * u66 - 0.55557024f * u67;
                float u87 = 0.55557024f * u66 + 0.8314696f * u67;
                float u88 = u14 + u84;
                float u89 = u15 + u85;
                float u90 = u14 - u84;
                float u91 = u85 - u15;
                float u92 = u82 + u86;
                float u93 = u83 + u87;
                float u94 = u82 - u86;
                float u95 = u87 - u83;
                pD[32] = u88 + u92;
                pD[33] = -(u89 + u93);
                pD[480] = u88 - u92;
                pD[481] = u89 - u93;
                pD[288] = u90 + u95;
                pD[289] = u91 - u94;
                pD[224] = u90 - u95;
                pD[225] = -(u91 + u94);
                float u96 = 0.9238795f * u25 - 0.38268343f * u27;
                float u97 = 0.38268343f * u25 + 0.9238795f * u27;
                float u98 = 0.70710677f * (u36 - u38);
                float u99 = 0.70710677f * (u40 - u41);
                float u100 = u98 - u99;
                float u101 = u98 + u99;
                float u102 = 0.38268343f * u59 - 0.9238795f * u61;
                float u103 = 0.9238795f * u59 + 0.38268343f * u61;
                float u104 = u7 + u100;
                float u105 = u9 + u101;
                float u106 = u7 - u100;
                float u107 = u101 - u9;
                float u108 = u96 + u102;
                float u109 = u97 + u103;
                float u110 = u96 - u102;
                float u111 = u103 - u97;
                pD[64] = u104 + u108;
                pD[65] = -(u105 + u109);
                pD[448] = u104 - u108;
                pD[449] = u105 - u109;
                pD[320] = u106 + u111;
                pD[321] = u107 - u110;
                pD[192] = u106 - u111;
                pD[193] = -(u107 + u110);
                float u112 = 0.8314696f * u34 - 0.55557024f * u35;
                float u113 = 0.55557024f * u34 + 0.8314696f * u35;
                float u114 = 0.38268343f * u50 - 0.9238795f * u51;
                float u115 = 0.9238795f * u50 + 0.38268343f * u51;
                float u116 = 0.19509032f * u68 + 0.98078525f * u69;
                float u117 = 0.19509032f * u69 - 0.98078525f * u68;
                float u118 = u16 + u114;
                float u119 = u17 + u115;
                float u120 = u16 - u114;
                float u121 = u115 - u17;
                float u122 = u112 - u116;
                float u123 = u117 - u113;
                float u124 = u112 + u116;
                float u125 = u113 + u117;
                pD[96] = u118 + u122;
                pD[97] = u123 - u119;
                pD[416] = u118 - u122;
                pD[417] = u119 + u123;
                pD[352] = u120 - u125;
                pD[353] = u121 - u124;
                pD[160] = u120 + u125;
                pD[161] = -(u121 + u124);

                // Fifteen iterations, one per row of D254. Iteration i combines scratch rows 2+2i
                // and 3+2i, the 32 floats at offsets 32+32i .. 63+32i, into 16 output bins.
                for (int i = 0; i <= 14; i++)
                {
                    // pS is placed so that pS[32..47] is the row read as real parts and pS[48..63]
                    // the row read as imaginary parts.
                    pS = pTmpS + 32 * i;
                    // pW points at row i of D254: 32 floats read as 16 (real, imaginary)
                    // multipliers. Each row begins with 1 and 0, so element 0 of each row passes
                    // through unchanged.
                    float* pW = pTwidS + 32 * i;
                    // A complex multiply of (pS[32+j], pS[48+j]) by (pW[2j], pW[2j+1]) for j from
                    // 0 to 15. re and im hold the products.
                    float re0 = pW[0] * pS[32] - pW[1] * pS[48];
                    float im0 = pW[1] * pS[32] + pW[0] * pS[48];
                    float re1 = pW[2] * pS[33] - pW[3] * pS[49];
                    float im1 = pW[3] * pS[33] + pW[2] * pS[49];
                    float re2 = pW[4] * pS[34] - pW[5] * pS[50];
                    float im2 = pW[5] * pS[34] + pW[4] * pS[50];
                    float re3 = pW[6] * pS[35] - pW[7] * pS[51];
                    float im3 = pW[7] * pS[35] + pW[6] * pS[51];
                    float re4 = pW[8] * pS[36] - pW[9] * pS[52];
                    float im4 = pW[9] * pS[36] + pW[8] * pS[52];
                    float re5 = pW[10] * pS[37] - pW[11] * pS[53];
                    float im5 = pW[11] * pS[37] + pW[10] * pS[53];
                    float re6 = pW[12] * pS[38] - pW[13] * pS[54];
                    float im6 = pW[13] * pS[38] + pW[12] * pS[54];
                    float re7 = pW[14] * pS[39] - pW[15] * pS[55];
                    float im7 = pW[15] * pS[39] + pW[14] * pS[55];
                    float re8 = pW[16] * pS[40] - pW[17] * pS[56];
                    float im8 = pW[17] * pS[40] + pW[16] * pS[56];
                    float re9 = pW[18] * pS[41] - pW[19] * pS[57];
                    float im9 = pW[19] * pS[41] + pW[18] * pS[57];
                    float re10 = pW[20] * pS[42] - pW[21] * pS[58];
                    float im10 = pW[21] * pS[42] + pW[20] * pS[58];
                    float re11 = pW[22] * pS[43] - pW[23] * pS[59];
                    float im11 = pW[23] * pS[43] + pW[22] * pS[59];
                    float re12 = pW[24] * pS[44] - pW[25] * pS[60];
                    float im12 = pW[25] * pS[44] + pW[24] * pS[60];
                    float re13 = pW[26] * pS[45] - pW[27] * pS[61];
                    float im13 = pW[27] * pS[45] + pW[26] * pS[61];
                    float re14 = pW[28] * pS[46] - pW[29] * pS[62];
                    float im14 = pW[29] * pS[46] + pW[28] * pS[62];
                    float re15 = pW[30] * pS[47] - pW[31] * pS[63];
                    float im15 = pW[31] * pS[47] + pW[30] * pS[63];
                    // A 16-point butterfly network over the rotated values: elements 8 apart are
                    // combined first, then 4, 2 and 1 apart, with fixed rotations between the
                    // layers.
                    float v0 = re0 + re8;
                    float v1 = im0 + im8;
                    float v2 = re0 - re8;
                    float v3 = im0 - im8;
                    float v4 = re4 + re12;
                    float v5 = im4 + im12;
                    float v6 = re4 - re12;
                    float v7 = im4 - im12;
                    float v8 = v0 + v4;
                    float v9 = v1 + v5;
                    float v10 = v0 - v4;
                    float v11 = v1 - v5;
                    float v12 = v2 + v7;
                    float v13 = v3 - v6;
                    float v14 = v2 - v7;
                    float v15 = v3 + v6;
                    float v16 = re1 + re9;
                    float v17 = im1 + im9;
                    float v18 = re1 - re9;
                    float v19 = im1 - im9;
                    float v20 = re5 + re13;
                    float v21 = im5 + im13;
                    float v22 = re5 - re13;
                    float v23 = im5 - im13;
                    float v24 = v16 + v20;
                    float v25 = v17 + v21;
                    float v26 = 0.70710677f * (v16 - v20);
                    float v27 = 0.70710677f * (v17 - v21);
                    float v28 = v26 + v27;
                    float v29 = v27 - v26;
                    float v30 = v18 + v23;
                    float v31 = v19 - v22;
                    float v32 = v18 - v23;
                    float v33 = v19 + v22;
                    float v34 = 0.9238795f * v30 + 0.38268343f * v31;
                    float v35 = 0.9238795f * v31 - 0.38268343f * v30;
                    float v36 = 0.38268343f * v32 + 0.9238795f * v33;
                    float v37 = 0.38268343f * v33 - 0.9238795f * v32;
                    float v38 = re2 + re10;
                    float v39 = im2 + im10;
                    float v40 = re2 - re10;
                    float v41 = im2 - im10;
                    float v42 = re6 + re14;
                    float v43 = im6 + im14;
                    float v44 = re6 - re14;
                    float v45 = im6 - im14;
                    float v46 = v38 + v42;
                    float v47 = v39 + v43;
                    float v48 = v38 - v42;
                    float v49 = v39 - v43;
                    float v50 = 0.70710677f * (v40 + v45);
                    float v51 = 0.70710677f * (v41 - v44);
                    float v52 = v50 + v51;
                    float v53 = v51 - v50;
                    float v54 = 0.70710677f * (v41 + v44);
                    float v55 = 0.70710677f * (v40 - v45);
                    float v56 = v54 - v55;
                    float v57 = v55 + v54;
                    float v58 = re3 + re11;
                    float v59 = im3 + im11;
                    float v60 = re3 - re11;
                    float v61 = im3 - im11;
                    float v62 = re7 + re15;
                    float v63 = im7 + im15;
                    float v64 = re7 - re15;
                    float v65 = im7 - im15;
                    float v66 = v58 + v62;
                    float v67 = v59 + v63;
                    float v68 = 0.70710677f * (v59 - v63);
                    float v69 = 0.70710677f * (v58 - v62);
                    float v70 = v68 - v69;
                    float v71 = v69 + v68;
                    float v72 = v60 + v65;
                    float v73 = v61 - v64;
                    float v74 = v60 - v65;
                    float v75 = v61 + v64;
                    float v76 = 0.38268343f * v72 + 0.9238795f * v73;
                    float v77 = 0.38268343f * v73 - 0.9238795f * v72;
                    float v78 = 0.9238795f * v74 + 0.38268343f * v75;
                    float v79 = 0.38268343f * v74 - 0.9238795f * v75;
                    float v80 = v8 + v46;
                    float v81 = v9 + v47;
                    float v82 = v8 - v46;
                    float v83 = v9 - v47;
                    float v84 = v24 + v66;
                    float v85 = v25 + v67;
                    float v86 = v24 - v66;
                    float v87 = v25 - v67;
                    // pD walks forward and pE backward by 2i, so each combination writes one bin
                    // near the start of a band and its mirror near the end. For i = 0, pD[2] is
                    // output slot 2 and pE[510] is slot 510; for i = 14 these become slots 30 and
                    // 482.
                    pD = pDstS + 2 * i;
                    float* pE = pDstS - 2 * i;
                    pD[2] = v80 + v84;
                    pD[3] = v81 + v85;
                    // The mirrored slot receives the difference, with its second part sign-flipped
                    // (v85 − v81). The conjugate symmetry of a real input's spectrum lets one pass
                    // fill both positions.
                    pE[510] = v80 - v84;
                    pE[511] = v85 - v81;
                    pD[258] = v82 + v87;
                    pD[259] = v83 - v86;
                    pE[254] = v82 - v87;
                    pE[255] = -(v83 + v86);
                    float v88 = v12 + v52;
                    float v89 = v13 + v53;
                    float v90 = v12 - v52;
                    float v91 = v13 - v53;
                    float v92 = v34 + v76;
                    float v93 = v35 + v77;
                    float v94 = v34 - v76;
                    float v95 = v35 - v77;
                    pD[66] = v88 + v92;
                    pD[67] = v89 + v93;
                    pE[446] = v88 - v92;
                    pE[447] = v93 - v89;
                    pD[322] = v90 + v95;
                    pD[323] = v91 - v94;
                    pE[190] = v90 - v95;
                    pE[191] = -(v91 + v94);
                    float v96 = v10 + v49;
                    float v97 = v11 - v48;
                    float v98 = v10 - v49;
                    float v99 = v11 + v48;
                    float v100 = v28 + v70;
                    float v101 = v29 - v71;
                    float v102 = v28 - v70;
                    float v103 = v29 + v71;
                    pD[130] = v96 + v100;
                    pD[131] = v97 + v101;
                    pE[382] = v96 - v100;
                    pE[383] = v101 - v97;
                    pD[386] = v98 + v103;
                    pD[387] = v99 - v102;
                    pE[126] = v98 - v103;
                    pE[127] = -(v99 + v102);
                    float v104 = v14 + v56;
                    float v105 = v15 - v57;
                    float v106 = v14 - v56;
                    float v107 = v15 + v57;
                    float v108 = v36 - v78;
                    float v109 = v37 + v79;
                    float v110 = v36 + v78;
                    float v111 = v37 - v79;
                    pD[194] = v104 + v108;
                    pD[195] = v105 + v109;
                    pE[318] = v104 - v108;
                    pE[319] = v109 - v105;
                    pD[450] = v106 + v111;
                    pD[451] = v107 - v110;
                    pE[62] = v106 - v111;
                    pE[63] = -(v107 + v110);
                }
            }
            // A new array on every call, so results never share storage with another call.
            return pDst;
        }

        /// <summary>
        /// Instance path kernel: 1024-point forward real transform of pSrc into pDst in the packed
        /// layout (DC, top bin, then pairs). It splits 1024 as 64 × 16, with D255 supplying the
        /// coefficients between the stages. It returns pDst itself. Both arrays need at least 1024
        /// floats.
        /// </summary>
        public static float[] Spiral_rfftfwd_float_1024(float[] pSrc, float[] pDst)
        {
            // Scratch buffer allocated per call, so the static method shares no state between
            // calls. All of pSrc is read into it before pDst is first written, which lets pSrc and
            // pDst be the same array.
            float[] TmpBuffer2 = new float[1024];
            // Pins all four arrays for the duration of the pointer code. Empty arrays throw here,
            // and the later pointer accesses have no bounds checks.
            fixed (float* pSrcS = &pSrc[0])
            fixed (float* pDstS = &pDst[0])
            fixed (float* pTmpS = &TmpBuffer2[0])
            fixed (float* pTwidS = &D255[0])
            {
                float* pS, pD;
                // Stage one: 16 independent 64-point column transforms. Column k reads samples k,
                // k+16 … k+1008 and writes its 64 results back to scratch slots k + 16j.
                for (long k = 0; k <= 15; ++k)
                {
                    // All pS offsets below are relative to column k, so pS[512] is input sample k
                    // + 512.
                    pS = pSrcS + k;
                    // First layer: samples half the column apart (offset 0 with 512, 256 with 768,
                    // and so on) are summed and differenced. Each later group of eight lines
                    // repeats this pattern for the next column offset, 16 higher.
                    float t0 = pS[0] + pS[512];
                    float t1 = pS[0] - pS[512];
                    float t2 = pS[256] + pS[768];
                    float t3 = pS[256] - pS[768];
                    float t4 = pS[128] + pS[640];
                    float t5 = pS[384] + pS[896];
                    float t6 = t0 + t2;
                    float t7 = t0 - t2;
                    float t8 = t4 + t5;
                    float t9 = t4 - t5;
                    // Differences of the eighth-offset pairs are weighted by 0.70710677
                    // immediately, before the cross sums t12/t13 are formed.
                    float t10 = 0.70710677f * (pS[128] - pS[640]);
                    float t11 = 0.70710677f * (pS[384] - pS[896]);
                    float t12 = t10 - t11;
                    float t13 = t10 + t11;
                    float t14 = t1 + t12;
                    float t15 = t3 + t13;
                    float t16 = t1 - t12;
                    float t17 = t13 - t3;
                    float t18 = pS[16] + pS[528];
                    float t19 = pS[16] - pS[528];
                    float t20 = pS[272] + pS[784];
                    float t21 = pS[272] - pS[784];
                    float t22 = pS[144] + pS[656];
                    float t23 = pS[400] + pS[912];
                    float t24 = t18 + t20;
                    float t25 = t18 - t20;
                    float t26 = t22 + t23;
                    float t27 = t22 - t23;
                    float t28 = 0.70710677f * (pS[144] - pS[656]);
                    float t29 = 0.70710677f * (pS[400] - pS[912]);
                    float t30 = t28 - t29;
                    float t31 = t28 + t29;
                    float t32 = t19 + t30;
                    float t33 = t21 + t31;
                    float t34 = t19 - t30;
                    float t35 = t31 - t21;
                    float t36 = pS[32] + pS[544];
                    float t37 = pS[32] - pS[544];
                    float t38 = pS[288] + pS[800];
                    float t39 = pS[288] - pS[800];
                    float t40 = pS[160] + pS[672];
                    float t41 = pS[416] + pS[928];
                    float t42 = t36 + t38;
                    float t43 = t36 - t38;
                    float t44 = t40 + t41;
                    float t45 = t40 - t41;
                    float t46 = 0.70710677f * (pS[160] - pS[672]);
                    float t47 = 0.70710677f * (pS[416] - pS[928]);
                    float t48 = t46 - t47;
                    float t49 = t46 + t47;
                    float t50 = t37 + t48;
                    float t51 = t39 + t49;
                    float t52 = t37 - t48;
                    float t53 = t49 - t39;
                    float t54 = pS[48] + pS[560];
                    float t55 = pS[48] - pS[560];
                    float t56 = pS[304] + pS[816];
                    float t57 = pS[304] - pS[816];
                    float t58 = pS[176] + pS[688];
                    float t59 = pS[432] + pS[944];
                    float t60 = t54 + t56;
                    float t61 = t54 - t56;
                    float t62 = t58 + t59;
                    float t63 = t58 - t59;
                    float t64 = 0.70710677f * (pS[176] - pS[688]);
                    float t65 = 0.70710677f * (pS[432] - pS[944]);
                    float t66 = t64 - t65;
                    float t67 = t64 + t65;
                    float t68 = t55 + t66;
                    float t69 = t57 + t67;
                    float t70 = t55 - t66;
                    float t71 = t67 - t57;
                    float t72 = pS[64] + pS[576];
                    float t73 = pS[64] - pS[576];
                    float t74 = pS[320] + pS[832];
                    float t75 = pS[320] - pS[832];
                    float t76 = pS[192] + pS[704];
                    float t77 = pS[448] + pS[960];
                    float t78 = t72 + t74;
                    float t79 = t76 + t77;
                    float t80 = 0.70710677f * (pS[192] - pS[704]);
                    float t81 = 0.70710677f * (pS[448] - pS[960]);
                    float t82 = t80 - t81;
                    float t83 = t80 + t81;
                    float t84 = t73 + t82;
                    float t85 = t75 + t83;
                    float t86 = t73 - t82;
                    float t87 = t83 - t75;
                    float t88 = pS[80] + pS[592];
                    float t89 = pS[80] - pS[592];
                    float t90 = pS[336] + pS[848];
                    float t91 = pS[336] - pS[848];
                    float t92 = pS[208] + pS[720];
                    float t93 = pS[464] + pS[976];
                    float t94 = t88 + t90;
                    float t95 = t88 - t90;
                    float t96 = t92 + t93;
                    float t97 = t92 - t93;
                    float t98 = 0.70710677f * (pS[208] - pS[720]);
                    float t99 = 0.70710677f * (pS[464] - pS[976]);
                    float t100 = t98 - t99;
                    float t101 = t98 + t99;
                    float t102 = t89 + t100;
                    float t103 = t91 + t101;
                    float t104 = t89 - t100;
                    float t105 = t101 - t91;
                    float t106 = pS[96] + pS[608];
                    float t107 = pS[96] - pS[608];
                    float t108 = pS[352] + pS[864];
                    float t109 = pS[352] - pS[864];
                    float t110 = pS[224] + pS[736];
                    float t111 = pS[480] + pS[992];
                    float t112 = t106 + t108;
                    float t113 = t106 - t108;
                    float t114 = t110 + t111;
                    float t115 = t110 - t111;
                    float t116 = 0.70710677f * (pS[224] - pS[736]);
                    float t117 = 0.70710677f * (pS[480] - pS[992]);
                    float t118 = t116 - t117;
                    float t119 = t116 + t117;
                    float t120 = t107 + t118;
                    float t121 = t109 + t119;
                    float t122 = t107 - t118;
                    float t123 = t119 - t109;
                    float t124 = pS[112] + pS[624];
                    float t125 = pS[112] - pS[624];
                    float t126 = pS[368] + pS[880];
                    float t127 = pS[368] - pS[880];
                    float t128 = pS[240] + pS[752];
                    float t129 = pS[496] + pS[1008];
                    float t130 = t124 + t126;
                    float t131 = t124 - t126;
                    float t132 = t128 + t129;
                    float t133 = t128 - t129;
                    float t134 = 0.70710677f * (pS[240] - pS[752]);
                    float t135 = 0.70710677f * (pS[496] - pS[1008]);
                    float t136 = t134 - t135;
                    float t137 = t134 + t135;
                    float t138 = t125 + t136;
                    float t139 = t127 + t137;
                    float t140 = t125 - t136;
                    float t141 = t137 - t127;
                    // From here the eight partial groups are merged. t142..t161 are the sums and
                    // differences that produce the outputs needing no rotation.
                    float t142 = t6 + t8;
                    float t143 = t6 - t8;
                    float t144 = t78 + t79;
                    float t145 = t78 - t79;
                    float t146 = t24 + t26;
                    float t147 = t24 - t26;
                    float t148 = t94 + t96;
                    float t149 = t94 - t96;
                    float t150 = t42 + t44;
                    float t151 = t112 + t114;
                    float t152 = t60 + t62;
                    float t153 = t60 - t62;
                    float t154 = t130 + t132;
                    float t155 = t130 - t132;
                    float t156 = t142 + t144;
                    float t157 = t142 - t144;
                    float t158 = t150 + t151;
                    float t159 = t150 - t151;
                    float t160 = t146 + t148;
                    float t161 = t152 + t154;
                    // Writes stay in column k at multiples of 16. Across all 16 columns stage one
                    // writes every scratch slot exactly once, since the 64 offsets per column are
                    // distinct.
                    pD = pTmpS + k;
                    // Scratch slot k gathers the 32 samples at multiples of 32 from the column
                    // start (t156 + t158), and slot 16 + k the other 32 (t160 + t161). Together
                    // they hold the column's full sum, which stage two turns into the DC value.
                    pD[0] = t156 + t158;
                    pD[512] = t156 - t158;
                    pD[16] = t160 + t161;
                    pD[528] = t161 - t160;
                    float t162 = 0.70710677f * (t146 - t148);
                    float t163 = 0.70710677f * (t152 - t154);
                    float t164 = t162 - t163;
                    float t165 = t162 + t163;
                    pD[256] = t157 + t164;
                    // Outputs at these positions are stored negated. The second stage is built
                    // around this sign arrangement, so any change here must be matched there.
                    pD[272] = -(t159 + t165);
                    pD[768] = t157 - t164;
                    pD[784] = t159 - t165;
                    float t166 = 0.9238795f * t147 - 0.38268343f * t149;
                    float t167 = 0.38268343f * t147 + 0.9238795f * t149;
                    float t168 = 0.70710677f * (t42 - t44);
                    float t169 = 0.70710677f * (t112 - t114);
                    float t170 = t168 - t169;
                    float t171 = t168 + t169;
                    float t172 = 0.38268343f * t153 - 0.9238795f * t155;
                    float t173 = 0.9238795f * t153 + 0.38268343f * t155;
                    float t174 = t143 + t170;
                    float t175 = t145 + t171;
                    float t176 = t143 - t170;
                    float t177 = t171 - t145;
                    float t178 = t166 + t172;
                    float t179 = t167 + t173;
                    float t180 = t166 - t172;
                    float t181 = t173 - t167;
                    pD[128] = t174 + t178;
                    pD[144] = -(t175 + t179);
                    pD[896] = t174 - t178;
                    pD[912] = t175 - t179;
                    pD[640] = t176 + t181;
                    pD[656] = t177 - t180;
                    pD[384] = t176 - t181;
                    pD[400] = -(t177 + t180);
                    // Seven coefficient pairs rotate the partial values t32/t33 through t138/t139.
                    // Each rotation has the form c·a − s·b, s·a + c·b, with a different fixed pair
                    // per group.
                    float t182 = 0.9951847f * t32 - 0.09801714f * t33;
                    float t183 = 0.09801714f * t32 + 0.9951847f * t33;
                    float t184 = 0.98078525f * t50 - 0.19509032f * t51;
                    float t185 = 0.19509032f * t50 + 0.98078525f * t51;
                    float t186 = 0.95694035f * t68 - 0.29028466f * t69;
                    float t187 = 0.29028466f * t68 + 0.95694035f * t69;
                    float t188 = 0.9238795f * t84 - 0.38268343f * t85;
                    float t189 = 0.38268343f * t84 + 0.9238795f * t85;
                    float t190 = 0.8819213f * t102 - 0.47139674f * t103;
                    float t191 = 0.47139674f * t102 + 0.8819213f * t103;
                    float t192 = 0.8314696f * t120 - 0.55557024f * t121;
                    float t193 = 0.55557024f * t120 + 0.8314696f * t121;
                    float t194 = 0.77301043f * t138 - 0.6343933f * t139;
                    float t195 = 0.6343933f * t138 + 0.77301043f * t139;
                    // The rotated values are combined in a small butterfly: t196..t211 merge the
                    // t14/t15 branch with its rotated partners, and t212..t231 do the same for the
                    // odd groups.
                    float t196 = t14 + t188;
                    float t197 = t15 + t189;
                    float t198 = t14 - t188;
                    float t199 = t189 - t15;
                    float t200 = t184 + t192;
                    float t201 = t185 + t193;
                    float t202 = t184 - t192;
                    float t203 = t193 - t185;
                    float t204 = t196 + t200;
                    float t205 = t197 + t201;
                    float t206 = t196 - t200;
                    float t207 = t201 - t197;
                    float t208 = t198 + t203;
                    float t209 = t199 - t202;
                    float t210 = t198 - t203;
                    float t211 = t199 + t202;
                    float t212 = t182 + t190;
                    float t213 = t183 + t191;
                    float t214 = t182 - t190;
                    float t215 = t191 - t183;
                    float t216 = t186 + t194;
                    float t217 = t187 + t195;
                    float t218 = t186 - t194;
                    float t219 = t195 - t187;
                    float t220 = t212 + t216;
                    float t221 = t213 + t217;
                    float t222 = t212 - t216;
                    float t223 = t217 - t213;
                    // The two 0.70710677-weighted combinations here supply the half-way rotations
                    // that the pair writes at offsets 288/304 and 736/752 need.
                    float t224 = 0.70710677f * (t214 + t219);
                    float t225 = 0.70710677f * (t215 - t218);
                    float t226 = t224 + t225;
                    float t227 = t225 - t224;
                    float t228 = 0.70710677f * (t215 + t218);
                    float t229 = 0.70710677f * (t214 - t219);
                    float t230 = t228 - t229;
                    float t231 = t229 + t228;
                    // This group writes 16 scratch slots spread over the column. Each sum goes to
                    // one position and its difference to the mirrored position, for example 32 and
                    // 992.
                    pD[32] = t204 + t220;
                    pD[48] = -(t205 + t221);
                    pD[992] = t204 - t220;
                    pD[1008] = t205 - t221;
                    pD[288] = t208 + t226;
                    pD[304] = t209 + t227;
                    pD[736] = t208 - t226;
                    pD[752] = t227 - t209;
                    pD[544] = t206 + t223;
                    pD[560] = t207 - t222;
                    pD[480] = t206 - t223;
                    pD[496] = -(t207 + t222);
                    pD[800] = t210 + t230;
                    pD[816] = t211 - t231;
                    pD[224] = t210 - t230;
                    pD[240] = -(t211 + t231);
                    // Second rotation group for the t25/t27 … t131/t133 partials, followed by the
                    // same merge-and-write pattern, filling the slots at offsets 64..976.
                    float t232 = 0.98078525f * t25 - 0.19509032f * t27;
                    float t233 = 0.19509032f * t25 + 0.98078525f * t27;
                    float t234 = 0.9238795f * t43 - 0.38268343f * t45;
                    float t235 = 0.38268343f * t43 + 0.9238795f * t45;
                    float t236 = 0.8314696f * t61 - 0.55557024f * t63;
                    float t237 = 0.55557024f * t61 + 0.8314696f * t63;
                    float t238 = 0.70710677f * (t72 - t74);
                    float t239 = 0.70710677f * (t76 - t77);
                    float t240 = t238 - t239;
                    float t241 = t238 + t239;
                    float t242 = 0.55557024f * t95 - 0.8314696f * t97;
                    float t243 = 0.8314696f * t95 + 0.55557024f * t97;
                    float t244 = 0.38268343f * t113 - 0.9238795f * t115;
                    float t245 = 0.9238795f * t113 + 0.38268343f * t115;
                    float t246 = 0.19509032f * t131 - 0.98078525f * t133;
                    float t247 = 0.98078525f * t131 + 0.19509032f * t133;
                    float t248 = t7 + t240;
                    float t249 = t9 + t241;
                    float t250 = t7 - t240;
                    float t251 = t241 - t9;
                    float t252 = t234 + t244;
                    float t253 = t235 + t245;
                    float t254 = t234 - t244;
                    float t255 = t245 - t235;
                    float t256 = t248 + t252;
                    float t257 = t249 + t253;
                    float t258 = t248 - t252;
                    float t259 = t253 - t249;
                    float t260 = t250 + t255;
                    float t261 = t251 - t254;
                    float t262 = t250 - t255;
                    float t263 = t251 + t254;
                    float t264 = t232 + t242;
                    float t265 = t233 + t243;
                    float t266 = t232 - t242;
                    float t267 = t243 - t233;
                    float t268 = t236 + t246;
                    float t269 = t237 + t247;
                    float t270 = t236 - t246;
                    float t271 = t247 - t237;
                    float t272 = t264 + t268;
                    float t273 = t265 + t269;
                    float t274 = t264 - t268;
                    float t275 = t269 - t265;
                    float t276 = 0.70710677f * (t266 + t271);
                    float t277 = 0.70710677f * (t267 - t270);
                    float t278 = t276 + t277;
                    float t279 = t277 - t276;
                    float t280 = 0.70710677f * (t267 + t270);
                    float t281 = 0.70710677f * (t266 - t271);
                    float t282 = t280 - t281;
                    float t283 = t281 + t280;
                    pD[64] = t256 + t272;
                    pD[80] = -(t257 + t273);
                    pD[960] = t256 - t272;
                    pD[976] = t257 - t273;
                    pD[320] = t260 + t278;
                    pD[336] = t261 + t279;
                    pD[704] = t260 - t278;
                    pD[720] = t279 - t261;
                    pD[576] = t258 + t275;
                    pD[592] = t259 - t274;
                    pD[448] = t258 - t275;
                    pD[464] = -(t259 + t274);
                    pD[832] = t262 + t282;
                    pD[848] = t263 - t283;
                    pD[192] = t262 - t282;
                    pD[208] = -(t263 + t283);
                    // Final rotation group. t294/t295 and t296/t297 use swapped operands with a
                    // negated cross term, and the combinations that follow expect that form.
                    float t284 = 0.95694035f * t34 - 0.29028466f * t35;
                    float t285 = 0.29028466f * t34 + 0.95694035f * t35;
                    float t286 = 0.8314696f * t52 - 0.55557024f * t53;
                    float t287 = 0.55557024f * t52 + 0.8314696f * t53;
                    float t288 = 0.6343933f * t70 - 0.77301043f * t71;
                    float t289 = 0.77301043f * t70 + 0.6343933f * t71;
                    float t290 = 0.38268343f * t86 - 0.9238795f * t87;
                    float t291 = 0.9238795f * t86 + 0.38268343f * t87;
                    float t292 = 0.09801714f * t104 - 0.9951847f * t105;
                    float t293 = 0.9951847f * t104 + 0.09801714f * t105;
                    float t294 = 0.19509032f * t122 + 0.98078525f * t123;
                    float t295 = 0.19509032f * t123 - 0.98078525f * t122;
                    float t296 = 0.47139674f * t140 + 0.8819213f * t141;
                    float t297 = 0.47139674f * t141 - 0.8819213f * t140;
                    float t298 = t16 + t290;
                    float t299 = t17 + t291;
                    float t300 = t16 - t290;
                    float t301 = t291 - t17;
                    float t302 = t286 - t294;
                    float t303 = t295 - t287;
                    float t304 = t286 + t294;
                    float t305 = t287 + t295;
                    float t306 = t298 + t302;
                    float t307 = t303 - t299;
                    float t308 = t298 - t302;
                    float t309 = t299 + t303;
                    float t310 = t300 - t305;
                    float t311 = t301 - t304;
                    float t312 = t300 + t305;
                    float t313 = t301 + t304;
                    float t314 = t284 + t292;
                    float t315 = t285 + t293;
                    float t316 = t284 - t292;
                    float t317 = t293 - t285;
                    float t318 = t288 - t296;
                    float t319 = t297 - t289;
                    float t320 = t288 + t296;
                    float t321 = t289 + t297;
                    float t322 = t314 + t318;
                    float t323 = t319 - t315;
                    float t324 = t314 - t318;
                    float t325 = t315 + t319;
                    float t326 = 0.70710677f * (t316 - t321);
                    float t327 = 0.70710677f * (t317 - t320);
                    float t328 = t326 + t327;
                    float t329 = t327 - t326;
                    float t330 = 0.70710677f * (t317 + t320);
                    float t331 = 0.70710677f * (t316 + t321);
                    float t332 = t330 - t331;
                    float t333 = t331 + t330;
                    // The last 16 writes for this column complete its 64 scratch slots, so once
                    // the loop ends all 1024 slots hold stage-one results.
                    pD[96] = t306 + t322;
                    pD[112] = t307 + t323;
                    pD[928] = t306 - t322;
                    pD[944] = t323 - t307;
                    pD[352] = t310 + t328;
                    pD[368] = t311 + t329;
                    pD[672] = t310 - t328;
                    pD[688] = t329 - t311;
                    pD[608] = t308 - t325;
                    pD[624] = -(t309 + t324);
                    pD[416] = t308 + t325;
                    pD[432] = t309 - t324;
                    pD[864] = t312 + t332;
                    pD[880] = t313 - t333;
                    pD[160] = t312 - t332;
                    pD[176] = -(t313 + t333);
                }

                // Stage two begins with scratch rows 0 and 1 (slots 0..31). They hold the columns'
                // DC-related values and are combined by this separate straight-line block.
                pS = pTmpS;
                pD = pDstS;

                // The same 32-value network as the 512 kernel's stage two, reading absolute
                // scratch offsets 0..31 and writing output slots spaced 64 apart.
                float u0 = pS[0] + pS[16];
                float u1 = pS[0] - pS[16];
                float u2 = pS[8] + pS[24];
                float u3 = pS[8] - pS[24];
                float u4 = pS[4] + pS[20];
                float u5 = pS[12] + pS[28];
                float u6 = u0 + u2;
                float u7 = u0 - u2;
                float u8 = u4 + u5;
                float u9 = u4 - u5;
                float u10 = 0.70710677f * (pS[4] - pS[20]);
                float u11 = 0.70710677f * (pS[12] - pS[28]);
                float u12 = u10 - u11;
                float u13 = u10 + u11;
                float u14 = u1 + u12;
                float u15 = u3 + u13;
                float u16 = u1 - u12;
                float u17 = u13 - u3;
                float u18 = pS[1] + pS[17];
                float u19 = pS[1] - pS[17];
                float u20 = pS[9] + pS[25];
                float u21 = pS[9] - pS[25];
                float u22 = pS[5] + pS[21];
                float u23 = pS[13] + pS[29];
                float u24 = u18 + u20;
                float u25 = u18 - u20;
                float u26 = u22 + u23;
                float u27 = u22 - u23;
                float u28 = 0.70710677f * (pS[5] - pS[21]);
                float u29 = 0.70710677f * (pS[13] - pS[29]);
                float u30 = u28 - u29;
                float u31 = u28 + u29;
                float u32 = u19 + u30;
                float u33 = u21 + u31;
                float u34 = u19 - u30;
                float u35 = u31 - u21;
                float u36 = pS[2] + pS[18];
                float u37 = pS[2] - pS[18];
                float u38 = pS[10] + pS[26];
                float u39 = pS[10] - pS[26];
                float u40 = pS[6] + pS[22];
                float u41 = pS[14] + pS[30];
                float u42 = u36 + u38;
                float u43 = u40 + u41;
                float u44 = 0.70710677f * (pS[6] - pS[22]);
                float u45 = 0.70710677f * (pS[14] - pS[30]);
                float u46 = u44 - u45;
                float u47 = u44 + u45;
                float u48 = u37 + u46;
                float u49 = u39 + u47;
                float u50 = u37 - u46;
                float u51 = u47 - u39;
                float u52 = pS[3] + pS[19];
                float u53 = pS[3] - pS[19];
                float u54 = pS[11] + pS[27];
                float u55 = pS[11] - pS[27];
                float u56 = pS[7] + pS[23];
                float u57 = pS[15] + pS[31];
                float u58 = u52 + u54;
                float u59 = u52 - u54;
                float u60 = u56 + u57;
                float u61 = u56 - u57;
                float u62 = 0.70710677f * (pS[7] - pS[23]);
                float u63 = 0.70710677f * (pS[15] - pS[31]);
                float u64 = u62 - u63;
                float u65 = u62 + u63;
                float u66 = u53 + u64;
                float u67 = u55 + u65;
                float u68 = u53 - u64;
                float u69 = u65 - u55;
                float u70 = u6 + u8;
                float u71 = u6 - u8;
                float u72 = u42 + u43;
                float u73 = u42 - u43;
                float u74 = u24 + u26;
                float u75 = u58 + u60;
                float u76 = u70 + u72;
                float u77 = u74 + u75;
                // pD[0] sums scratch slots 0..31, and therefore all 1024 inputs. A constant input
                // of 1.0 gives 1024 here. pD[1] receives the difference u76 − u77, the real top
                // bin that CurrentFrameAsPow reads as pow[512].
                pD[0] = u76 + u77;
                pD[1] = u76 - u77;
                // Slots 512 and 513 receive bin 256. This block fills 32 output slots in total:
                // slots 0 and 1 plus one complex pair at each multiple of 64.
                pD[512] = u70 - u72;
                pD[513] = u75 - u74;
                float u78 = 0.70710677f * (u24 - u26);
                float u79 = 0.70710677f * (u58 - u60);
                float u80 = u78 - u79;
                float u81 = u78 + u79;
                pD[256] = u71 + u80;
                pD[257] = -(u73 + u81);
                pD[768] = u71 - u80;
                pD[769] = u73 - u81;
                // Rotations by three coefficient pairs, then a butterfly whose results land at
                // offsets 64, 960, 576 and 448 with their partner slots.
                float u82 = 0.98078525f * u32 - 0.19509032f * u33;
                float u83 = 0.19509032f * u32 + 0.98078525f * u33;
                float u84 = 0.9238795f * u48 - 0.38268343f * u49;
                float u85 = 0.38268343f * u48 + 0.9238795f * u49;
                float u86 = 0.8314696f * u66 - 0.55557024f * u67;
                float u87 = 0.55557024f * u66 + 0.8314696f * u67;
                float u88 = u14 + u84;
                float u89 = u15 + u85;
                float u90 = u14 - u84;
                float u91 = u85 - u15;
                float u92 = u82 + u86;
                float u93 = u83 + u87;
                float u94 = u82 - u86;
                float u95 = u87 - u83;
                pD[64] = u88 + u92;
                pD[65] = -(u89 + u93);
                pD[960] = u88 - u92;
                pD[961] = u89 - u93;
                pD[576] = u90 + u95;
                pD[577] = u91 - u94;
                pD[448] = u90 - u95;
                pD[449] = -(u91 + u94);
                // Next group: the same rotate-and-combine step for u25/u27 and u59/u61, producing
                // the pairs at offsets 128, 896, 640 and 384.
                float u96 = 0.9238795f * u25 - 0.38268343f * u27;
                float u97 = 0.38268343f * u25 + 0.9238795f * u27;
                float u98 = 0.70710677f * (u36 - u38);
                float u99 = 0.70710677f * (u40 - u41);
                float u100 = u98 - u99;
                float u101 = u98 + u99;
                float u102 = 0.38268343f * u59 - 0.9238795f * u61;
                float u103 = 0.9238795f * u59 + 0.38268343f * u61;
                float u104 = u7 + u100;
                float u105 = u9 + u101;
                float u106 = u7 - u100;
                float u107 = u101 - u9;
                float u108 = u96 + u102;
                float u109 = u97 + u103;
                float u110 = u96 - u102;
                float u111 = u103 - u97;
                pD[128] = u104 + u108;
                pD[129] = -(u105 + u109);
                pD[896] = u104 - u108;
                pD[897] = u105 - u109;
                pD[640] = u106 + u111;
                pD[641] = u107 - u110;
                pD[384] = u106 - u111;
                pD[385] = -(u107 + u110);
                // Last group of the block. It produces the pairs at offsets 192, 832, 704 and 320,
                // using the swapped-operand rotation in u116/u117.
                float u112 = 0.8314696f * u34 - 0.55557024f * u35;
                float u113 = 0.55557024f * u34 + 0.8314696f * u35;
                float u114 = 0.38268343f * u50 - 0.9238795f * u51;
                float u115 = 0.9238795f * u50 + 0.38268343f * u51;
                float u116 = 0.19509032f * u68 + 0.98078525f * u69;
                float u117 = 0.19509032f * u69 - 0.98078525f * u68;
                float u118 = u16 + u114;
                float u119 = u17 + u115;
                float u120 = u16 - u114;
                float u121 = u115 - u17;
                float u122 = u112 - u116;
                float u123 = u117 - u113;
                float u124 = u112 + u116;
                float u125 = u113 + u117;
                pD[192] = u118 + u122;
                pD[193] = u123 - u119;
                pD[832] = u118 - u122;
                pD[833] = u119 + u123;
                pD[704] = u120 - u125;
                pD[705] = u121 - u124;
                pD[320] = u120 + u125;
                pD[321] = -(u121 + u124);

                // Thirty-one iterations, matching the 31 rows of D255. Iteration i takes scratch
                // rows 2+2i and 3+2i (offsets 32+32i .. 63+32i), so the loop covers scratch slots
                // 32..1023.
                for (int i = 0; i <= 30; i++)
                {
                    // pS[32..47] is read as 16 real parts and pS[48..63] as the matching 16
                    // imaginary parts of one complex row.
                    pS = pTmpS + 32 * i;
                    // Row i of D255: 32 floats read as 16 (real, imaginary) multipliers. Each row
                    // starts with 1 and 0, so element 0 is never rotated.
                    float* pW = pTwidS + 32 * i;
                    // Complex multiply of each (real, imaginary) scratch pair by its coefficient
                    // pair. This is the only place D255 is read.
                    float re0 = pW[0] * pS[32] - pW[1] * pS[48];
                    float im0 = pW[1] * pS[32] + pW[0] * pS[48];
                    float re1 = pW[2] * pS[33] - pW[3] * pS[49];
                    float im1 = pW[3] * pS[33] + pW[2] * pS[49];
                    float re2 = pW[4] * pS[34] - pW[5] * pS[50];
                    float im2 = pW[5] * pS[34] + pW[4] * pS[50];
                    float re3 = pW[6] * pS[35] - pW[7] * pS[51];
                    float im3 = pW[7] * pS[35] + pW[6] * pS[51];
                    float re4 = pW[8] * pS[36] - pW[9] * pS[52];
                    float im4 = pW[9] * pS[36] + pW[8] * pS[52];
                    float re5 = pW[10] * pS[37] - pW[11] * pS[53];
                    float im5 = pW[11] * pS[37] + pW[10] * pS[53];
                    float re6 = pW[12] * pS[38] - pW[13] * pS[54];
                    float im6 = pW[13] * pS[38] + pW[12] * pS[54];
                    float re7 = pW[14] * pS[39] - pW[15] * pS[55];
                    float im7 = pW[15] * pS[39] + pW[14] * pS[55];
                    float re8 = pW[16] * pS[40] - pW[17] * pS[56];
                    float im8 = pW[17] * pS[40] + pW[16] * pS[56];
                    float re9 = pW[18] * pS[41] - pW[19] * pS[57];
                    float im9 = pW[19] * pS[41] + pW[18] * pS[57];
                    float re10 = pW[20] * pS[42] - pW[21] * pS[58];
                    float im10 = pW[21] * pS[42] + pW[20] * pS[58];
                    float re11 = pW[22] * pS[43] - pW[23] * pS[59];
                    float im11 = pW[23] * pS[43] + pW[22] * pS[59];
                    float re12 = pW[24] * pS[44] - pW[25] * pS[60];
                    float im12 = pW[25] * pS[44] + pW[24] * pS[60];
                    float re13 = pW[26] * pS[45] - pW[27] * pS[61];
                    float im13 = pW[27] * pS[45] + pW[26] * pS[61];
                    float re14 = pW[28] * pS[46] - pW[29] * pS[62];
                    float im14 = pW[29] * pS[46] + pW[28] * pS[62];
                    float re15 = pW[30] * pS[47] - pW[31] * pS[63];
                    float im15 = pW[31] * pS[47] + pW[30] * pS[63];
                    // 16-point butterfly over re0..re15 and im0..im15: elements 8 apart first,
                    // then 4, 2 and 1 apart, with fixed 0.70710677 and coefficient-pair rotations
                    // between layers.
                    float v0 = re0 + re8;
                    float v1 = im0 + im8;
                    float v2 = re0 - re8;
                    float v3 = im0 - im8;
                    float v4 = re4 + re12;
                    float v5 = im4 + im12;
                    float v6 = re4 - re12;
                    float v7 = im4 - im12;
                    float v8 = v0 + v4;
                    float v9 = v1 + v5;
                    float v10 = v0 - v4;
                    float v11 = v1 - v5;
                    float v12 = v2 + v7;
                    float v13 = v3 - v6;
                    float v14 = v2 - v7;
                    float v15 = v3 + v6;
                    float v16 = re1 + re9;
                    float v17 = im1 + im9;
                    float v18 = re1 - re9;
                    float v19 = im1 - im9;
                    float v20 = re5 + re13;
                    float v21 = im5 + im13;
                    float v22 = re5 - re13;
                    float v23 = im5 - im13;
                    float v24 = v16 + v20;
                    float v25 = v17 + v21;
                    float v26 = 0.70710677f * (v16 - v20);
                    float v27 = 0.70710677f * (v17 - v21);
                    float v28 = v26 + v27;
                    float v29 = v27 - v26;
                    float v30 = v18 + v23;
                    float v31 = v19 - v22;
                    float v32 = v18 - v23;
                    float v33 = v19 + v22;
                    float v34 = 0.9238795f * v30 + 0.38268343f * v31;
                    float v35 = 0.9238795f * v31 - 0.38268343f * v30;
                    float v36 = 0.38268343f * v32 + 0.9238795f * v33;
                    float v37 = 0.38268343f * v33 - 0.9238795f * v32;
                    float v38 = re2 + re10;
                    float v39 = im2 + im10;
                    float v40 = re2 - re10;
                    float v41 = im2 - im10;
                    float v42 = re6 + re14;
                    float v43 = im6 + im14;
                    float v44 = re6 - re14;
                    float v45 = im6 - im14;
                    float v46 = v38 + v42;
                    float v47 = v39 + v43;
                    float v48 = v38 - v42;
                    float v49 = v39 - v43;
                    float v50 = 0.70710677f * (v40 + v45);
                    float v51 = 0.70710677f * (v41 - v44);
                    float v52 = v50 + v51;
                    float v53 = v51 - v50;
                    float v54 = 0.70710677f * (v41 + v44);
                    float v55 = 0.70710677f * (v40 - v45);
                    float v56 = v54 - v55;
                    float v57 = v55 + v54;
                    float v58 = re3 + re11;
                    float v59 = im3 + im11;
                    float v60 = re3 - re11;
                    float v61 = im3 - im11;
                    float v62 = re7 + re15;
                    float v63 = im7 + im15;
                    float v64 = re7 - re15;
                    float v65 = im7 - im15;
                    float v66 = v58 + v62;
                    float v67 = v59 + v63;
                    float v68 = 0.70710677f * (v59 - v63);
                    float v69 = 0.70710677f * (v58 - v62);
                    float v70 = v68 - v69;
                    float v71 = v69 + v68;
                    float v72 = v60 + v65;
                    float v73 = v61 - v64;
                    float v74 = v60 - v65;
                    float v75 = v61 + v64;
                    float v76 = 0.38268343f * v72 + 0.9238795f * v73;
                    float v77 = 0.38268343f * v73 - 0.9238795f * v72;
                    float v78 = 0.9238795f * v74 + 0.38268343f * v75;
                    float v79 = 0.38268343f * v74 - 0.9238795f * v75;
                    float v80 = v8 + v46;
                    float v81 = v9 + v47;
                    float v82 = v8 - v46;
                    float v83 = v9 - v47;
                    float v84 = v24 + v66;
                    float v85 = v25 + v67;
                    float v86 = v24 - v66;
                    float v87 = v25 - v67;
                    // pD steps forward by 2i and pE backward by 2i. For i = 0 the first pair goes
                    // to slots 2 and 1022, for i = 30 to slots 62 and 962. Together with the block
                    // above, every one of the 1024 output slots is written exactly once, so pDst
                    // needs no clearing.
                    pD = pDstS + 2 * i;
                    float* pE = pDstS - 2 * i;
                    pD[2] = v80 + v84;
                    pD[3] = v81 + v85;
                    // The mirrored bin gets the difference with its second part reversed (v85 −
                    // v81). The conjugate symmetry of a real input's spectrum lets one computation
                    // fill both halves.
                    pE[1022] = v80 - v84;
                    pE[1023] = v85 - v81;
                    pD[514] = v82 + v87;
                    pD[515] = v83 - v86;
                    pE[510] = v82 - v87;
                    pE[511] = -(v83 + v86);
                    float v88 = v12 + v52;
                    float v89 = v13 + v53;
                    float v90 = v12 - v52;
                    float v91 = v13 - v53;
                    float v92 = v34 + v76;
                    float v93 = v35 + v77;
                    float v94 = v34 - v76;
                    float v95 = v35 - v77;
                    // The second band pair: bins starting at slot 130 and mirrored down from slot
                    // 894. The same sum and mirrored-difference pattern applies.
                    pD[130] = v88 + v92;
                    pD[131] = v89 + v93;
                    pE[894] = v88 - v92;
                    pE[895] = v93 - v89;
                    pD[642] = v90 + v95;
                    pD[643] = v91 - v94;
                    pE[382] = v90 - v95;
                    pE[383] = -(v91 + v94);
                    float v96 = v10 + v49;
                    float v97 = v11 - v48;
                    float v98 = v10 - v49;
                    float v99 = v11 + v48;
                    float v100 = v28 + v70;
                    float v101 = v29 - v71;
                    float v102 = v28 - v70;
                    float v103 = v29 + v71;
                    // Third band pair, slots 258 onward and 766 downward. Each iteration adds one
                    // pair to each of the eight bands.
                    pD[258] = v96 + v100;
                    pD[259] = v97 + v101;
                    pE[766] = v96 - v100;
                    pE[767] = v101 - v97;
                    pD[770] = v98 + v103;
                    pD[771] = v99 - v102;
                    pE[254] = v98 - v103;
                    pE[255] = -(v99 + v102);
                    float v104 = v14 + v56;
                    float v105 = v15 - v57;
                    float v106 = v14 - v56;
                    float v107 = v15 + v57;
                    float v108 = v36 - v78;
                    float v109 = v37 + v79;
                    float v110 = v36 + v78;
                    float v111 = v37 - v79;
                    // Final band pair, 386 upward and 638 downward. The four pD writes at 514,
                    // 642, 770 and 898 and their pE partners complete the iteration's 16 bins.
                    pD[386] = v104 + v108;
                    pD[387] = v105 + v109;
                    pE[638] = v104 - v108;
                    pE[639] = v109 - v105;
                    pD[898] = v106 + v111;
                    pD[899] = v107 - v110;
                    pE[126] = v106 - v111;
                    pE[127] = -(v107 + v110);
                }
            }
            // Returns the caller's array, the same reference ProcessFrame passes in as fout.
            return pDst;
        }

        /// <summary>
        /// Coefficient table for the 512 kernel: 15 rows of 32 floats, 480 in all. Row i is read by
        /// loop iteration i as 16 (real, imaginary) pairs, and each row begins with the pair 1, 0.
        /// </summary>
        private static float[] D254 = new float[]
        {
            1f, 0f, 0.9999247f, -0.012271538f, 0.9996988f, -0.024541229f, 0.99932235f, -0.036807224f, 0.99879545f, -0.049067676f, 0.9981181f, -0.061320737f, 0.99729043f, -0.07356457f, 0.9963126f, -0.08579731f, 0.9951847f, -0.09801714f, 0.993907f, -0.110222206f, 0.99247956f, -0.12241068f, 0.99090266f, -0.1345807f, 0.9891765f, -0.14673047f, 0.9873014f, -0.15885815f, 0.98527765f, -0.17096189f, 0.9831055f, -0.18303989f,
            1f, 0f, 0.9996988f, -0.024541229f, 0.99879545f, -0.049067676f, 0.99729043f, -0.07356457f, 0.9951847f, -0.09801714f, 0.99247956f, -0.12241068f, 0.9891765f, -0.14673047f, 0.98527765f, -0.17096189f, 0.98078525f, -0.19509032f, 0.9757021f, -0.21910124f, 0.97003126f, -0.24298018f, 0.96377605f, -0.26671275f, 0.95694035f, -0.29028466f, 0.94952816f, -0.31368175f, 0.94154406f, -0.33688986f, 0.9329928f, -0.35989505f,
            1f, 0f, 0.99932235f, -0.036807224f, 0.99729043f, -0.07356457f, 0.993907f, -0.110222206f, 0.9891765f, -0.14673047f, 0.9831055f, -0.18303989f, 0.9757021f, -0.21910124f, 0.96697646f, -0.25486565f, 0.95694035f, -0.29028466f, 0.9456073f, -0.3253103f, 0.9329928f, -0.35989505f, 0.9191139f, -0.39399204f, 0.9039893f, -0.42755508f, 0.88763964f, -0.46053872f, 0.87008697f, -0.4928982f, 0.8513552f, -0.52458966f,
            1f, 0f, 0.99879545f, -0.049067676f, 0.9951847f, -0.09801714f, 0.9891765f, -0.14673047f, 0.98078525f, -0.19509032f, 0.97003126f, -0.24298018f, 0.95694035f, -0.29028466f, 0.94154406f, -0.33688986f, 0.9238795f, -0.38268343f, 0.9039893f, -0.42755508f, 0.8819213f, -0.47139674f, 0.8577286f, -0.51410276f, 0.8314696f, -0.55557024f, 0.8032075f, -0.5956993f, 0.77301043f, -0.6343933f, 0.7409511f, -0.671559f,
            1f, 0f, 0.9981181f, -0.061320737f, 0.99247956f, -0.12241068f, 0.9831055f, -0.18303989f, 0.97003126f, -0.24298018f, 0.953306f, -0.30200595f, 0.9329928f, -0.35989505f, 0.909168f, -0.41642955f, 0.8819213f, -0.47139674f, 0.8513552f, -0.52458966f, 0.8175848f, -0.57580817f, 0.7807372f, -0.6248595f, 0.7409511f, -0.671559f, 0.69837624f, -0.71573085f, 0.65317285f, -0.7572088f, 0.60551107f, -0.7958369f,
            1f, 0f, 0.99729043f, -0.07356457f, 0.9891765f, -0.14673047f, 0.9757021f, -0.21910124f, 0.95694035f, -0.29028466f, 0.9329928f, -0.35989505f, 0.9039893f, -0.42755508f, 0.87008697f, -0.4928982f, 0.8314696f, -0.55557024f, 0.7883464f, -0.6152316f, 0.7409511f, -0.671559f, 0.68954057f, -0.7242471f, 0.6343933f, -0.77301043f, 0.57580817f, -0.8175848f, 0.51410276f, -0.8577286f, 0.44961134f, -0.8932243f,
            1f, 0f, 0.9963126f, -0.08579731f, 0.98527765f, -0.17096189f, 0.96697646f, -0.25486565f, 0.94154406f, -0.33688986f, 0.909168f, -0.41642955f, 0.87008697f, -0.4928982f, 0.8245893f, -0.5657318f, 0.77301043f, -0.6343933f, 0.71573085f, -0.69837624f, 0.65317285f, -0.7572088f, 0.58579785f, -0.81045717f, 0.51410276f, -0.8577286f, 0.43861625f, -0.8986745f, 0.35989505f, -0.9329928f, 0.2785197f, -0.9604305f,
            1f, 0f, 0.9951847f, -0.09801714f, 0.98078525f, -0.19509032f, 0.95694035f, -0.29028466f, 0.9238795f, -0.38268343f, 0.8819213f, -0.47139674f, 0.8314696f, -0.55557024f, 0.77301043f, -0.6343933f, 0.70710677f, -0.70710677f, 0.6343933f, -0.77301043f, 0.55557024f, -0.8314696f, 0.47139674f, -0.8819213f, 0.38268343f, -0.9238795f, 0.29028466f, -0.95694035f, 0.19509032f, -0.98078525f, 0.09801714f, -0.9951847f,
            1f, 0f, 0.993907f, -0.110222206f, 0.9757021f, -0.21910124f, 0.9456073f, -0.3253103f, 0.9039893f, -0.42755508f, 0.8513552f, -0.52458966f, 0.7883464f, -0.6152316f, 0.71573085f, -0.69837624f, 0.6343933f, -0.77301043f, 0.545325f, -0.8382247f, 0.44961134f, -0.8932243f, 0.34841868f, -0.937339f, 0.24298018f, -0.97003126f, 0.1345807f, -0.99090266f, 0.024541229f, -0.9996988f, -0.08579731f, -0.9963126f,
            1f, 0f, 0.99247956f, -0.12241068f, 0.97003126f, -0.24298018f, 0.9329928f, -0.35989505f, 0.8819213f, -0.47139674f, 0.8175848f, -0.57580817f, 0.7409511f, -0.671559f, 0.65317285f, -0.7572088f, 0.55557024f, -0.8314696f, 0.44961134f, -0.8932243f, 0.33688986f, -0.94154406f, 0.21910124f, -0.9757021f, 0.09801714f, -0.9951847f, -0.024541229f, -0.9996988f, -0.14673047f, -0.9891765f, -0.26671275f, -0.96377605f,
            1f, 0f, 0.99090266f, -0.1345807f, 0.96377605f, -0.26671275f, 0.9191139f, -0.39399204f, 0.8577286f, -0.51410276f, 0.7807372f, -0.6248595f, 0.68954057f, -0.7242471f, 0.58579785f, -0.81045717f, 0.47139674f, -0.8819213f, 0.34841868f, -0.937339f, 0.21910124f, -0.9757021f, 0.08579731f, -0.9963126f, -0.049067676f, -0.99879545f, -0.18303989f, -0.9831055f, -0.31368175f, -0.94952816f, -0.43861625f, -0.8986745f,
            1f, 0f, 0.9891765f, -0.14673047f, 0.95694035f, -0.29028466f, 0.9039893f, -0.42755508f, 0.8314696f, -0.55557024f, 0.7409511f, -0.671559f, 0.6343933f, -0.77301043f, 0.51410276f, -0.8577286f, 0.38268343f, -0.9238795f, 0.24298018f, -0.97003126f, 0.09801714f, -0.9951847f, -0.049067676f, -0.99879545f, -0.19509032f, -0.98078525f, -0.33688986f, -0.94154406f, -0.47139674f, -0.8819213f, -0.5956993f, -0.8032075f,
            1f, 0f, 0.9873014f, -0.15885815f, 0.94952816f, -0.31368175f, 0.88763964f, -0.46053872f, 0.8032075f, -0.5956993f, 0.69837624f, -0.71573085f, 0.57580817f, -0.8175848f, 0.43861625f, -0.8986745f, 0.29028466f, -0.95694035f, 0.1345807f, -0.99090266f, -0.024541229f, -0.9996988f, -0.18303989f, -0.9831055f, -0.33688986f, -0.94154406f, -0.48218378f, -0.8760701f, -0.6152316f, -0.7883464f, -0.7326543f, -0.680601f,
            1f, 0f, 0.98527765f, -0.17096189f, 0.94154406f, -0.33688986f, 0.87008697f, -0.4928982f, 0.77301043f, -0.6343933f, 0.65317285f, -0.7572088f, 0.51410276f, -0.8577286f, 0.35989505f, -0.9329928f, 0.19509032f, -0.98078525f, 0.024541229f, -0.9996988f, -0.14673047f, -0.9891765f, -0.31368175f, -0.94952816f, -0.47139674f, -0.8819213f, -0.6152316f, -0.7883464f, -0.7409511f, -0.671559f, -0.8448536f, -0.53499764f,
            1f, 0f, 0.9831055f, -0.18303989f, 0.9329928f, -0.35989505f, 0.8513552f, -0.52458966f, 0.7409511f, -0.671559f, 0.60551107f, -0.7958369f, 0.44961134f, -0.8932243f, 0.2785197f, -0.9604305f, 0.09801714f, -0.9951847f, -0.08579731f, -0.9963126f, -0.26671275f, -0.96377605f, -0.43861625f, -0.8986745f, -0.5956993f, -0.8032075f, -0.7326543f, -0.680601f, -0.8448536f, -0.53499764f, -0.9285061f, -0.3713172f
        };

        /// <summary>
        /// Coefficient table for the 1024 kernel: 31 rows of 32 floats, 992 in all, read row by row
        /// by the stage-two loop as 16 (real, imaginary) pairs. Each row begins with 1, 0. Adding
        /// or removing a row would misalign every later iteration.
        /// </summary>
        private static float[] D255 = new float[]
        {
            1f, 0f, 0.99998116f, -0.0061358847f, 0.9999247f, -0.012271538f, 0.9998306f, -0.01840673f, 0.9996988f, -0.024541229f, 0.9995294f, -0.030674804f, 0.99932235f, -0.036807224f, 0.99907774f, -0.04293826f, 0.99879545f, -0.049067676f, 0.99847555f, -0.055195246f, 0.9981181f, -0.061320737f, 0.99772304f, -0.06744392f, 0.99729043f, -0.07356457f, 0.9968203f, -0.07968244f, 0.9963126f, -0.08579731f, 0.9957674f, -0.091908954f,
            1f, 0f, 0.9999247f, -0.012271538f, 0.9996988f, -0.024541229f, 0.99932235f, -0.036807224f, 0.99879545f, -0.049067676f, 0.9981181f, -0.061320737f, 0.99729043f, -0.07356457f, 0.9963126f, -0.08579731f, 0.9951847f, -0.09801714f, 0.993907f, -0.110222206f, 0.99247956f, -0.12241068f, 0.99090266f, -0.1345807f, 0.9891765f, -0.14673047f, 0.9873014f, -0.15885815f, 0.98527765f, -0.17096189f, 0.9831055f, -0.18303989f,
            1f, 0f, 0.9998306f, -0.01840673f, 0.99932235f, -0.036807224f, 0.99847555f, -0.055195246f, 0.99729043f, -0.07356457f, 0.9957674f, -0.091908954f, 0.993907f, -0.110222206f, 0.99170977f, -0.1284981f, 0.9891765f, -0.14673047f, 0.9863081f, -0.16491312f, 0.9831055f, -0.18303989f, 0.9795698f, -0.20110464f, 0.9757021f, -0.21910124f, 0.9715039f, -0.2370236f, 0.96697646f, -0.25486565f, 0.9621214f, -0.27262136f,
            1f, 0f, 0.9996988f, -0.024541229f, 0.99879545f, -0.049067676f, 0.99729043f, -0.07356457f, 0.9951847f, -0.09801714f, 0.99247956f, -0.12241068f, 0.9891765f, -0.14673047f, 0.98527765f, -0.17096189f, 0.98078525f, -0.19509032f, 0.9757021f, -0.21910124f, 0.97003126f, -0.24298018f, 0.96377605f, -0.26671275f, 0.95694035f, -0.29028466f, 0.94952816f, -0.31368175f, 0.94154406f, -0.33688986f, 0.9329928f, -0.35989505f,
            1f, 0f, 0.9995294f, -0.030674804f, 0.9981181f, -0.061320737f, 0.9957674f, -0.091908954f, 0.99247956f, -0.12241068f, 0.9882576f, -0.15279719f, 0.9831055f, -0.18303989f, 0.97702813f, -0.21311031f, 0.97003126f, -0.24298018f, 0.9621214f, -0.27262136f, 0.953306f, -0.30200595f, 0.94359344f, -0.3311063f, 0.9329928f, -0.35989505f, 0.92151403f, -0.38834503f, 0.909168f, -0.41642955f, 0.89596623f, -0.44412214f,
            1f, 0f, 0.99932235f, -0.036807224f, 0.99729043f, -0.07356457f, 0.993907f, -0.110222206f, 0.9891765f, -0.14673047f, 0.9831055f, -0.18303989f, 0.9757021f, -0.21910124f, 0.96697646f, -0.25486565f, 0.95694035f, -0.29028466f, 0.9456073f, -0.3253103f, 0.9329928f, -0.35989505f, 0.9191139f, -0.39399204f, 0.9039893f, -0.42755508f, 0.88763964f, -0.46053872f, 0.87008697f, -0.4928982f, 0.8513552f, -0.52458966f,
            1f, 0f, 0.99907774f, -0.04293826f, 0.9963126f, -0.08579731f, 0.99170977f, -0.1284981f, 0.98527765f, -0.17096189f, 0.97702813f, -0.21311031f, 0.96697646f, -0.25486565f, 0.9551412f, -0.2961509f, 0.94154406f, -0.33688986f, 0.9262102f, -0.37700742f, 0.909168f, -0.41642955f, 0.89044875f, -0.45508358f, 0.87008697f, -0.4928982f, 0.84812033f, -0.52980363f, 0.8245893f, -0.5657318f, 0.79953724f, -0.60061646f,
            1f, 0f, 0.99879545f, -0.049067676f, 0.9951847f, -0.09801714f, 0.9891765f, -0.14673047f, 0.98078525f, -0.19509032f, 0.97003126f, -0.24298018f, 0.95694035f, -0.29028466f, 0.94154406f, -0.33688986f, 0.9238795f, -0.38268343f, 0.9039893f, -0.42755508f, 0.8819213f, -0.47139674f, 0.8577286f, -0.51410276f, 0.8314696f, -0.55557024f, 0.8032075f, -0.5956993f, 0.77301043f, -0.6343933f, 0.7409511f, -0.671559f,
            1f, 0f, 0.99847555f, -0.055195246f, 0.993907f, -0.110222206f, 0.9863081f, -0.16491312f, 0.9757021f, -0.21910124f, 0.9621214f, -0.27262136f, 0.9456073f, -0.3253103f, 0.9262102f, -0.37700742f, 0.9039893f, -0.42755508f, 0.8790122f, -0.47679922f, 0.8513552f, -0.52458966f, 0.8211025f, -0.57078075f, 0.7883464f, -0.6152316f, 0.7531868f, -0.6578067f, 0.71573085f, -0.69837624f, 0.6760927f, -0.7368166f,
            1f, 0f, 0.9981181f, -0.061320737f, 0.99247956f, -0.12241068f, 0.9831055f, -0.18303989f, 0.97003126f, -0.24298018f, 0.953306f, -0.30200595f, 0.9329928f, -0.35989505f, 0.909168f, -0.41642955f, 0.8819213f, -0.47139674f, 0.8513552f, -0.52458966f, 0.8175848f, -0.57580817f, 0.7807372f, -0.6248595f, 0.7409511f, -0.671559f, 0.69837624f, -0.71573085f, 0.65317285f, -0.7572088f, 0.60551107f, -0.7958369f,
            1f, 0f, 0.99772304f, -0.06744392f, 0.99090266f, -0.1345807f, 0.9795698f, -0.20110464f, 0.96377605f, -0.26671275f, 0.94359344f, -0.3311063f, 0.9191139f, -0.39399204f, 0.89044875f, -0.45508358f, 0.8577286f, -0.51410276f, 0.8211025f, -0.57078075f, 0.7807372f, -0.6248595f, 0.7368166f, -0.6760927f, 0.68954057f, -0.7242471f, 0.63912445f, -0.76910335f, 0.58579785f, -0.81045717f, 0.52980363f, -0.84812033f,
            1f, 0f, 0.99729043f, -0.07356457f, 0.9891765f, -0.14673047f, 0.9757021f, -0.21910124f, 0.95694035f, -0.29028466f, 0.9329928f, -0.35989505f, 0.9039893f, -0.42755508f, 0.87008697f, -0.4928982f, 0.8314696f, -0.55557024f, 0.7883464f, -0.6152316f, 0.7409511f, -0.671559f, 0.68954057f, -0.7242471f, 0.6343933f, -0.77301043f, 0.57580817f, -0.8175848f, 0.51410276f, -0.8577286f, 0.44961134f, -0.8932243f,
            1f, 0f, 0.9968203f, -0.07968244f, 0.9873014f, -0.15885815f, 0.9715039f, -0.2370236f, 0.94952816f, -0.31368175f, 0.92151403f, -0.38834503f, 0.88763964f, -0.46053872f, 0.84812033f, -0.52980363f, 0.8032075f, -0.5956993f, 0.7531868f, -0.6578067f, 0.69837624f, -0.71573085f, 0.63912445f, -0.76910335f, 0.57580817f, -0.8175848f, 0.50883013f, -0.86086696f, 0.43861625f, -0.8986745f, 0.36561298f, -0.93076694f,
            1f, 0f, 0.9963126f, -0.08579731f, 0.98527765f, -0.17096189f, 0.96697646f, -0.25486565f, 0.94154406f, -0.33688986f, 0.909168f, -0.41642955f, 0.87008697f, -0.4928982f, 0.8245893f, -0.5657318f, 0.77301043f, -0.6343933f, 0.71573085f, -0.69837624f, 0.65317285f, -0.7572088f, 0.58579785f, -0.81045717f, 0.51410276f, -0.8577286f, 0.43861625f, -0.8986745f, 0.35989505f, -0.9329928f, 0.2785197f, -0.9604305f,
            1f, 0f, 0.9957674f, -0.091908954f, 0.9831055f, -0.18303989f, 0.9621214f, -0.27262136f, 0.9329928f, -0.35989505f, 0.89596623f, -0.44412214f, 0.8513552f, -0.52458966f, 0.79953724f, -0.60061646f, 0.7409511f, -0.671559f, 0.6760927f, -0.7368166f, 0.60551107f, -0.7958369f, 0.52980363f, -0.84812033f, 0.44961134f, -0.8932243f, 0.36561298f, -0.93076694f, 0.2785197f, -0.9604305f, 0.18906866f, -0.9819639f,
            1f, 0f, 0.9951847f, -0.09801714f, 0.98078525f, -0.19509032f, 0.95694035f, -0.29028466f, 0.9238795f, -0.38268343f, 0.8819213f, -0.47139674f, 0.8314696f, -0.55557024f, 0.77301043f, -0.6343933f, 0.70710677f, -0.70710677f, 0.6343933f, -0.77301043f, 0.55557024f, -0.8314696f, 0.47139674f, -0.8819213f, 0.38268343f, -0.9238795f, 0.29028466f, -0.95694035f, 0.19509032f, -0.98078525f, 0.09801714f, -0.9951847f,
            1f, 0f, 0.9945646f, -0.10412163f, 0.9783174f, -0.20711137f, 0.951435f, -0.30784965f, 0.9142098f, -0.4052413f, 0.86704624f, -0.49822766f, 0.81045717f, -0.58579785f, 0.74505776f, -0.66699994f, 0.671559f, -0.7409511f, 0.5907597f, -0.8068476f, 0.50353837f, -0.86397284f, 0.41084316f, -0.91170603f, 0.31368175f, -0.94952816f, 0.21311031f, -0.97702813f, 0.110222206f, -0.993907f, 0.0061358847f, -0.99998116f,
            1f, 0f, 0.993907f, -0.110222206f, 0.9757021f, -0.21910124f, 0.9456073f, -0.3253103f, 0.9039893f, -0.42755508f, 0.8513552f, -0.52458966f, 0.7883464f, -0.6152316f, 0.71573085f, -0.69837624f, 0.6343933f, -0.77301043f, 0.545325f, -0.8382247f, 0.44961134f, -0.8932243f, 0.34841868f, -0.937339f, 0.24298018f, -0.97003126f, 0.1345807f, -0.99090266f, 0.024541229f, -0.9996988f, -0.08579731f, -0.9963126f,
            1f, 0f, 0.9932119f, -0.11631863f, 0.97293997f, -0.2310581f, 0.9394592f, -0.34266073f, 0.8932243f, -0.44961134f, 0.8348629f, -0.55045795f, 0.76516724f, -0.64383155f, 0.6850837f, -0.72846437f, 0.5956993f, -0.8032075f, 0.49822766f, -0.86704624f, 0.39399204f, -0.9191139f, 0.28440753f, -0.95870346f, 0.17096189f, -0.98527765f, 0.055195246f, -0.99847555f, -0.061320737f, -0.9981181f, -0.17700422f, -0.9842101f,
            1f, 0f, 0.99247956f, -0.12241068f, 0.97003126f, -0.24298018f, 0.9329928f, -0.35989505f, 0.8819213f, -0.47139674f, 0.8175848f, -0.57580817f, 0.7409511f, -0.671559f, 0.65317285f, -0.7572088f, 0.55557024f, -0.8314696f, 0.44961134f, -0.8932243f, 0.33688986f, -0.94154406f, 0.21910124f, -0.9757021f, 0.09801714f, -0.9951847f, -0.024541229f, -0.9996988f, -0.14673047f, -0.9891765f, -0.26671275f, -0.96377605f,
            1f, 0f, 0.99170977f, -0.1284981f, 0.96697646f, -0.25486565f, 0.9262102f, -0.37700742f, 0.87008697f, -0.4928982f, 0.79953724f, -0.60061646f, 0.71573085f, -0.69837624f, 0.6200572f, -0.78455657f, 0.51410276f, -0.8577286f, 0.3996242f, -0.9166791f, 0.2785197f, -0.9604305f, 0.15279719f, -0.9882576f, 0.024541229f, -0.9996988f, -0.10412163f, -0.9945646f, -0.2310581f, -0.97293997f, -0.35416353f, -0.9351835f,
            1f, 0f, 0.99090266f, -0.1345807f, 0.96377605f, -0.26671275f, 0.9191139f, -0.39399204f, 0.8577286f, -0.51410276f, 0.7807372f, -0.6248595f, 0.68954057f, -0.7242471f, 0.58579785f, -0.81045717f, 0.47139674f, -0.8819213f, 0.34841868f, -0.937339f, 0.21910124f, -0.9757021f, 0.08579731f, -0.9963126f, -0.049067676f, -0.99879545f, -0.18303989f, -0.9831055f, -0.31368175f, -0.94952816f, -0.43861625f, -0.8986745f,
            1f, 0f, 0.9900582f, -0.14065824f, 0.9604305f, -0.2785197f, 0.91170603f, -0.41084316f, 0.8448536f, -0.53499764f, 0.7612024f, -0.6485144f, 0.6624158f, -0.7491364f, 0.55045795f, -0.8348629f, 0.42755508f, -0.9039893f, 0.2961509f, -0.9551412f, 0.15885815f, -0.9873014f, 0.01840673f, -0.9998306f, -0.12241068f, -0.99247956f, -0.2607941f, -0.96539444f, -0.39399204f, -0.9191139f, -0.519356f, -0.854558f,
            1f, 0f, 0.9891765f, -0.14673047f, 0.95694035f, -0.29028466f, 0.9039893f, -0.42755508f, 0.8314696f, -0.55557024f, 0.7409511f, -0.671559f, 0.6343933f, -0.77301043f, 0.51410276f, -0.8577286f, 0.38268343f, -0.9238795f, 0.24298018f, -0.97003126f, 0.09801714f, -0.9951847f, -0.049067676f, -0.99879545f, -0.19509032f, -0.98078525f, -0.33688986f, -0.94154406f, -0.47139674f, -0.8819213f, -0.5956993f, -0.8032075f,
            1f, 0f, 0.9882576f, -0.15279719f, 0.953306f, -0.30200595f, 0.89596623f, -0.44412214f, 0.8175848f, -0.57580817f, 0.72000253f, -0.69397146f, 0.60551107f, -0.7958369f, 0.47679922f, -0.8790122f, 0.33688986f, -0.94154406f, 0.18906866f, -0.9819639f, 0.036807224f, -0.99932235f, -0.11631863f, -0.9932119f, -0.26671275f, -0.96377605f, -0.41084316f, -0.91170603f, -0.545325f, -0.8382247f, -0.66699994f, -0.74505776f,
            1f, 0f, 0.9873014f, -0.15885815f, 0.94952816f, -0.31368175f, 0.88763964f, -0.46053872f, 0.8032075f, -0.5956993f, 0.69837624f, -0.71573085f, 0.57580817f, -0.8175848f, 0.43861625f, -0.8986745f, 0.29028466f, -0.95694035f, 0.1345807f, -0.99090266f, -0.024541229f, -0.9996988f, -0.18303989f, -0.9831055f, -0.33688986f, -0.94154406f, -0.48218378f, -0.8760701f, -0.6152316f, -0.7883464f, -0.7326543f, -0.680601f,
            1f, 0f, 0.9863081f, -0.16491312f, 0.9456073f, -0.3253103f, 0.8790122f, -0.47679922f, 0.7883464f, -0.6152316f, 0.6760927f, -0.7368166f, 0.545325f, -0.8382247f, 0.3996242f, -0.9166791f, 0.24298018f, -0.97003126f, 0.07968244f, -0.9968203f, -0.08579731f, -0.9963126f, -0.24892761f, -0.9685221f, -0.4052413f, -0.9142098f, -0.55045795f, -0.8348629f, -0.680601f, -0.7326543f, -0.79210657f, -0.6103828f,
            1f, 0f, 0.98527765f, -0.17096189f, 0.94154406f, -0.33688986f, 0.87008697f, -0.4928982f, 0.77301043f, -0.6343933f, 0.65317285f, -0.7572088f, 0.51410276f, -0.8577286f, 0.35989505f, -0.9329928f, 0.19509032f, -0.98078525f, 0.024541229f, -0.9996988f, -0.14673047f, -0.9891765f, -0.31368175f, -0.94952816f, -0.47139674f, -0.8819213f, -0.6152316f, -0.7883464f, -0.7409511f, -0.671559f, -0.8448536f, -0.53499764f,
            1f, 0f, 0.9842101f, -0.17700422f, 0.937339f, -0.34841868f, 0.86086696f, -0.50883013f, 0.7572088f, -0.65317285f, 0.62963825f, -0.7768885f, 0.48218378f, -0.8760701f, 0.31950203f, -0.9475856f, 0.14673047f, -0.9891765f, -0.030674804f, -0.9995294f, -0.20711137f, -0.9783174f, -0.37700742f, -0.9262102f, -0.53499764f, -0.8448536f, -0.6760927f, -0.7368166f, -0.7958369f, -0.60551107f, -0.89044875f, -0.45508358f,
            1f, 0f, 0.9831055f, -0.18303989f, 0.9329928f, -0.35989505f, 0.8513552f, -0.52458966f, 0.7409511f, -0.671559f, 0.60551107f, -0.7958369f, 0.44961134f, -0.8932243f, 0.2785197f, -0.9604305f, 0.09801714f, -0.9951847f, -0.08579731f, -0.9963126f, -0.26671275f, -0.96377605f, -0.43861625f, -0.8986745f, -0.5956993f, -0.8032075f, -0.7326543f, -0.680601f, -0.8448536f, -0.53499764f, -0.9285061f, -0.3713172f,
            1f, 0f, 0.9819639f, -0.18906866f, 0.9285061f, -0.3713172f, 0.841555f, -0.54017144f, 0.7242471f, -0.68954057f, 0.58081394f, -0.8140363f, 0.41642955f, -0.909168f, 0.2370236f, -0.9715039f, 0.049067676f, -0.99879545f, -0.14065824f, -0.9900582f, -0.3253103f, -0.9456073f, -0.49822766f, -0.86704624f, -0.65317285f, -0.7572088f, -0.78455657f, -0.6200572f, -0.88763964f, -0.46053872f, -0.95870346f, -0.28440753f
        };
    }
}
