/*
 * Draws a horizontal time ruler into a supplied Graphics. SetNewTimeScale picks the interval from
 * a fixed list whose major ticks fall closest to 100 pixels apart, then draws the whole width. It
 * must run before MoveTimeScale, because it sets the interval and the pixels per interval.
 * MoveTimeScale shifts start and end by the same amount and redraws only a given pixel span,
 * returning the region it cleared. Each interval gets one labelled major tick and numberOfHashes -
 * 1 short minor ticks.
 */
namespace WaveEditor
{
    using System;
    using System.Drawing;
    using System.Linq;

    public class TimeLineH
    {
        private float m_CurrentTiming;
        private float m_OneSpanInPixels;

        public TimeSpan CurrentStartTime { get; private set; }
        public TimeSpan CurrentEndTime { get; private set; }
        public int Height { get; set; }

        private int Width { get; set; }

        private Pen penLine = new Pen(Color.Black);
        private Font fnt = new Font("Arial", 7);
        private Brush brFont = new SolidBrush(Color.Black);

        Color m_TimeLineColor = Color.FromArgb(236, 233, 216);

        /// <summary>
        /// The candidate major-tick intervals in seconds, from 30 minutes down to 10 ms.
        /// </summary>
        private readonly float[] timings = new float[] { 1800, 1200, 600, 300, 120, 60, 30, 20, 10, 5, 2, 1, 0.5f, 0.2f, 0.1f, 0.05f, 0.02f, 0.01f };

        public TimeLineH()
        {
            this.Height = 15;
        }

        /// <summary>
        /// Sets the new time borders.
        /// </summary>
        /// <param name="g"> Graphics </param>
        public void SetNewTimeScale(Graphics g, TimeSpan p_StartTime, TimeSpan p_EndTime, int p_Width)
        {
            this.CurrentStartTime = p_StartTime;
            this.CurrentEndTime = p_EndTime;
            TimeSpan diff = this.CurrentEndTime - this.CurrentStartTime;
            this.Width = p_Width;

            // find best frequency
            ValueWithDistance<float, float> best = timings.Select(timing =>
            {
                // The distance is how far the pixels per interval are from 100. For example, with
                // 1000 px over 60 s, an interval of 5 gives 83.3 px (distance 16.7), 10 gives
                // 166.7 and 2 gives 33.3, so 5 wins.
                return new ValueWithDistance<float, float>(timing, Math.Abs((float)this.Width / ((float)diff.TotalSeconds / timing) - 100));
            }).OrderBy(y => y.Distance).First();
            this.m_CurrentTiming = best.Value;
            // Pixels between major ticks, which is 83.3 in the example above.
            this.m_OneSpanInPixels = (float)this.Width / ((float)diff.TotalSeconds / this.m_CurrentTiming);

            this.DrawRuler(g, 0, this.Width);

        }

        public Rectangle MoveTimeScale(Graphics g, TimeSpan p_StartTime, int p_StartFromPixel, int p_Width)
        {
            // Moving both ends by the same shift keeps the visible span and scale unchanged.
            this.CurrentEndTime += p_StartTime - this.CurrentStartTime;
            this.CurrentStartTime = p_StartTime;

            return DrawRuler(g, p_StartFromPixel, p_Width);
        }

        private Rectangle DrawRuler(Graphics g, int p_StartFromPixel, int p_Width)
        {
            float curTime = (float)this.CurrentStartTime.TotalSeconds;
            // Pixel offset of the first major tick at or after the start time. For example, a
            // start of 12.3 s with 5 s ticks gives 15 - 12.3 = 2.7 s, which is 45 px.
            float startPos = (float)(Math.Ceiling(curTime / this.m_CurrentTiming) * this.m_CurrentTiming - curTime) * this.m_OneSpanInPixels / this.m_CurrentTiming;  // what's the next biggest gap in pixels

            // Whole intervals to step from startPos to the last major tick at or before
            // p_StartFromPixel. For example, startPos 45, start pixel 300 and span 83.3 give -3, a
            // tick at 295.
            int restFromPixel = (int)(Math.Ceiling(((double)startPos - p_StartFromPixel) / this.m_OneSpanInPixels));
            // The time label of that first drawn major tick, rounded up to a whole interval.
            TimeSpan curTimeFromDrawingStart = new TimeSpan((long)(Math.Ceiling((curTime - restFromPixel * this.m_CurrentTiming) / this.m_CurrentTiming) * this.m_CurrentTiming * TimeSpan.TicksPerSecond));

            // Clears from that tick to the end of the requested span, plus one pixel, in the ruler
            // colour.
            Rectangle updateRegion = new Rectangle((int)(startPos - restFromPixel * this.m_OneSpanInPixels), 0, (int)(p_Width + p_StartFromPixel - startPos + restFromPixel * this.m_OneSpanInPixels) + 1, this.Height);
            g.SetClip(updateRegion);
            g.Clear(m_TimeLineColor);
            
            int workCounter = 0;
            int counter = 0;

            // Counts minor ticks from the chosen major tick.
            int hashCounter = -restFromPixel * 10;
            // Nothing is drawn if startPos is NaN; otherwise the loop ends at the ruler width.
            while (!float.IsNaN(startPos))
            {
                float pos = (float)hashCounter++ * this.m_OneSpanInPixels / (numberOfHashes) + startPos;
                if (pos >= this.Width)
                {
                    break;
                }
                if (pos < p_Width + p_StartFromPixel)
                {
                    // Every numberOfHashes-th tick is a full-height line with a label; the others
                    // span the lower quarter.
                    if (workCounter % numberOfHashes == 0)
                    {
                        g.DrawLine(this.penLine, pos, 0, pos, this.Height);
                        g.DrawString(this.GetTimeString(curTimeFromDrawingStart.Add(new TimeSpan((long)(this.m_CurrentTiming * counter++ * TimeSpan.TicksPerSecond)))), this.fnt, this.brFont, pos + 5, 1);
                    }
                    else
                    {
                        g.DrawLine(this.penLine, pos, this.Height * 0.75f, pos, this.Height);
                    }
                }
                else if (workCounter % numberOfHashes == 0)
                {
                    counter++;
                }
                workCounter++;
            }

            return updateRegion;
        }

        /// <summary>
        /// Ten ticks per interval: one major and nine minor.
        /// </summary>
        int numberOfHashes = 10;
        /// <summary>
        /// Builds labels such as "1h0m30s" or "1m30s500ms". Minutes and seconds are shown as zero
        /// only when a larger unit precedes them and a smaller one is non-zero, and a zero time
        /// gives no text.
        /// </summary>
        private string GetTimeString(TimeSpan p_Time)
        {
            var sb = new System.Text.StringBuilder(32);
            if (p_Time.Hours > 0)
            {
                sb.AppendFormat("{0}h", p_Time.Hours);
            }

            if ((sb.Length > 0 && (p_Time.Seconds > 0 || p_Time.Milliseconds > 0)) || p_Time.Minutes > 0)
            {
                sb.AppendFormat("{0}m", p_Time.Minutes);
            }

            if ((sb.Length > 0 && p_Time.Milliseconds > 0) || p_Time.Seconds != 0)
            {
                sb.AppendFormat("{0}s", p_Time.Seconds);
            }

            if (p_Time.Milliseconds != 0)
            {
                // Milliseconds are padded to three digits, so 50 ms shows as "050ms".
                sb.AppendFormat("{0}ms", p_Time.Milliseconds.ToString("000"));
            }

            return sb.ToString();
        }

    }
}
