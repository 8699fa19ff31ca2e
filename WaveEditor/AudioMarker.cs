/*
 * Holds one time marker, a position in seconds rounded to two decimals, together with a label, IDs
 * and a type. Order and Duration are computed from the shared MarkerCollection list and count only
 * entries whose own MarkerCollection is set. Time and StartTime convert the position to and from
 * "hh:mm:ss.fff" text.
 */
using System;
using System.Collections.Generic;

namespace WaveEditor
{
    public class AudioMarker : IComparable<AudioMarker>
    {
        private float m_Position;

        public List<AudioMarker> MarkerCollection;

        public float Position
        {
            get { return m_Position; }
            // Rounding to two decimals turns 12.3456 into 12.35.
            set { m_Position = (float)Math.Round(value, 2); }
        }

        public string Label { get; set; }

        public int SongID { get; set; }
        public int AudioMarkerID { get; set; }
        public int AudioID { get; set; }

        public string ShortFileName { get; set; }

        public MarkerType Type { get; set; }

        /// <summary>
        /// The counter is static and counts downward, so the first marker created gets -1, the next
        /// -2, and so on.
        /// </summary>
        private static int m_AudioMarkerIDGenerator = -1;

        public AudioMarker()
        {
            SongID = int.MinValue;
            AudioMarkerID = m_AudioMarkerIDGenerator--;
            AudioID = int.MinValue;
            Type = MarkerType.mtNormal;
        }

        /// <summary>
        /// Returns a 1-based rank: the number of collection members positioned strictly before this
        /// marker, plus one. For positions 1.0, 2.5 and 4.0, the marker at 2.5 gets 2, and equal
        /// positions share a rank. A marker outside any collection returns 0.
        /// </summary>
        public int Order
        {
            get
            {
                if (MarkerCollection != null)
                {
                    int count = 0, order = 0;

                    while (count < MarkerCollection.Count)
                    {
                        if (MarkerCollection[count].MarkerCollection != null && MarkerCollection[count].Position < m_Position)
                            ++order;

                        ++count;
                    }

                    return (order + 1);
                }

                return 0;
            }
        }

        public bool IsWithin(float p_Time, float p_Range)
        {
            // The test is strict, so a distance exactly equal to p_Range counts as outside.
            return Math.Abs(Position - p_Time) < p_Range;
        }

        public TimeSpan StartTime
        {
            get
            {
                // This parses the Time text. A position of 75.5 becomes "00:01:15.500", which
                // parses to 1 min 15.5 s.
                return TimeSpan.Parse(Time);
            }
            set
            {
                m_Position = (float)Math.Round(value.Ticks / (double)TimeSpan.TicksPerSecond, 2);
            }
        }

        public string Time
        {
            get
            {
                TimeSpan value = new TimeSpan((long)(Position * TimeSpan.TicksPerSecond));
                // For example, a position of 3661.25 formats as "01:01:01.250".
                return string.Format("{0}:{1}:{2}.{3}",
                    value.Hours.ToString("00"),
                    value.Minutes.ToString("00"),
                    value.Seconds.ToString("00"), //pad 0's for alignment
                    Math.Round((double)(value.Ticks % TimeSpan.TicksPerSecond) / TimeSpan.TicksPerMillisecond).ToString("000") //pad 0's for alignment
                );
            }
            set
            {
                // Text that cannot be parsed throws inside the try, and the exception is
                // swallowed, so the position stays unchanged.
                try
                {
                    m_Position = (float)Math.Round(TimeSpan.Parse(value).Ticks / (double)TimeSpan.TicksPerSecond, 2);
                }
                catch { }
            }
        }

        /// <summary>
        /// Finds the first member in list order that is positioned after this marker and returns
        /// the gap to it. That member is the next marker only if the list is sorted. The result is
        /// zero when no later member exists or there is no collection.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                if (MarkerCollection != null)
                {
                    int count = 0;

                    while (count < MarkerCollection.Count)
                    {
                        if (MarkerCollection[count].MarkerCollection != null && MarkerCollection[count].Position > m_Position)
                            break;

                        ++count;
                    }

                    if (count < MarkerCollection.Count)
                    {
                        TimeSpan startTime = new TimeSpan((long)(Position * TimeSpan.TicksPerSecond));
                        TimeSpan endTime = new TimeSpan((long)(MarkerCollection[count].Position * TimeSpan.TicksPerSecond));

                        return endTime - startTime;
                    }
                }

                return new TimeSpan(0);
            }
        }

        public string ToolTipString
        {
            get
            {
                TimeSpan value = new TimeSpan((long)(Position * TimeSpan.TicksPerSecond));
                return string.Format("{0}:{1}:{2}.{3} {4}",
                    value.Hours.ToString("00"),
                    value.Minutes.ToString("00"),
                    value.Seconds.ToString("00"), //pad 0's for alignment
                    Math.Round((double)(value.Ticks % TimeSpan.TicksPerSecond) / TimeSpan.TicksPerMillisecond).ToString("000"), //pad 0's for alignment
                    Label
                );
            }
        }

        public int CompareTo(AudioMarker other)
        {
            // The comparison goes through the Time text, so positions are compared at millisecond
            // precision.
            return this.StartTime.CompareTo(other.StartTime);
        }
    }
}
