using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEditor
{
    /// <summary>
    /// Sliding-window percentile. valueBuffer is kept sorted for the lookup, and the indexBuffer
    /// ring tells which value leaves the window.
    /// </summary>
    public class PercentileBuffer
    {
        private readonly int winSize, percentile, percentileIndex, percentileIndex2;
        private readonly float percentileRemainder;

        private readonly float[] indexBuffer;

        private int index;
        private readonly List<float> valueBuffer;

        private readonly bool bFillWithFirstValue;

        private readonly List<float> resultBuffer;

        public PercentileBuffer(int size, bool bFillWithFirst, int percentile = 50)
        {
            winSize = size;
            this.percentile = percentile;

            // Example: size 5 at 50 gives 2.5, so indices 2 and 3 with remainder -0.5, which takes
            // element 2. Size 4 gives 2.0, so indices 1 and 2 with remainder 0, which averages
            // them half and half.
            float floatIndex = winSize * percentile / 100f;

            percentileIndex = (int) Math.Ceiling(floatIndex) - 1;
            percentileIndex2 = Math.Min(percentileIndex + 1, winSize - 1);
            percentileRemainder = floatIndex - (percentileIndex + 1);

            bFillWithFirstValue = bFillWithFirst;

            index = 0;
            indexBuffer = new float[winSize];
            valueBuffer = new List<float>(winSize + 1);
            resultBuffer = new List<float>(winSize * 2);
        }

        public void AddRange(IEnumerable<float> vals)
        {
            foreach (float v in vals)
            {
                Add(v);
            }
        }

        public void Add(float x)
        {
            if (valueBuffer.Count == 0)
            {
                InitBuffers(x);
                // The prefill values are all equal, so x goes before them when it is smaller.
                valueBuffer.Insert(x < valueBuffer[0] ? 0 : valueBuffer.Count, x);
            }
            else
            {
               
                int position = valueBuffer.BinarySearch(x);
                if (position < 0)
                {
                    position = ~position;
                }

                // Inserting at the search position keeps valueBuffer sorted, and duplicates are
                // allowed.
                valueBuffer.Insert(position, x);
            }

            var removeValue = indexBuffer[index];
            indexBuffer[index] = x;
            index = (index + 1) % winSize;

            // Output starts once the sorted list exceeds the window size. Any equal copy of the
            // leaving value can be removed.
            if (valueBuffer.Count > winSize)
            {
                int xIndex = valueBuffer.BinarySearch(removeValue);
                valueBuffer.RemoveAt(xIndex);

                // An exact -0.5 remainder means the percentile falls on a single element.
                if (percentileRemainder == -0.5)
                {
                    // we are in the center
                    resultBuffer.Add(valueBuffer[percentileIndex]);
                }
                else
                {
                    resultBuffer.Add(valueBuffer[percentileIndex2] * (0.5f + percentileRemainder) + valueBuffer[percentileIndex] * (0.5f - percentileRemainder));
                }
            }
        }

        public void EndInput()
        {
            // Together with the prefill in InitBuffers, this yields one output per input. For
            // example, size 5 prefills 3 values and the first output comes on the third input, so
            // 2 outputs lag and 2 padded values make them up. With bFillWithFirstValue they repeat
            // the last input, the newest entry of the ring.
            int samplesToAdd = (int)Math.Floor((winSize - 1) / 2.0);

            for (int i = 0; i < samplesToAdd; i++)
            {
                Add(bFillWithFirstValue ? indexBuffer[(index + winSize - 1) % winSize] : 0f);
            }
        }

        public float CurrentMedian
        {
            get
            {
                // NaN until the first output exists.
                return resultBuffer.Count > 0 ? resultBuffer.Last() : float.NaN;
            }
        }

        public int Count
        {
            get { return resultBuffer.Count; }
        }

        public float[] AllValues { get {return resultBuffer.ToArray(); } }

        private void InitBuffers(float x)
        {
            if (!bFillWithFirstValue)
            {
                x = 0f;
            }

            // Prefilling floor(size/2)+1 values centres the window on the current input.
            int nSamples = (int)Math.Floor(winSize / 2.0) + 1;

            for (int i = 0; i < nSamples; i++)
            {
                valueBuffer.Add(x);
                indexBuffer[index++] = x;
            }
            // Size 2 or less fills the whole ring, so the next write wraps to 0.
            index %= winSize;
        }

        public void RemoveRange(int ix, int len)
        {
            resultBuffer.RemoveRange(ix, len);
        }

        public float this[int i] => resultBuffer[i];
    }
}
