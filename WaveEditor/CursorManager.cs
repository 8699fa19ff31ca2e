/*
 * Tracks two cursors, audio and blink, each with a time in seconds and a pixel column, where -1
 * means unset. A column is reset to -1 when it scrolls out of range or when a redraw covers it,
 * while its time is kept. HasPosition can therefore stay true while IsVisible turns false, until
 * Activate supplies a new column. Callers choose a cursor by CursorTypeEnum, and Scroll and
 * NeedRedrawing act on both cursors at once.
 */
namespace WaveEditor
{
    using System;

    internal class CursorManager
    {
        /// <summary>
        /// One cursor state, using -1 as the unset marker for both the time and the column.
        /// </summary>
        private class CursorPosition
        {
            public float PositionInSec { get; private set; } = -1;
            public int Position { get; private set; } = -1;
            public bool OnOff { get; set; }
            public bool IsVisible
            {
                get
                {
                    // Shown only when both time and column are set and OnOff is true.
                    return this.PositionInSec != -1 && this.Position != -1 && this.OnOff;
                }
            }

            public bool HasPosition
            {
                get
                {
                    return this.PositionInSec != -1;
                }
            }

            public void Clear()
            {
                this.Position = -1;
                this.PositionInSec = -1;
                this.OnOff = false;
            }

            /// <summary>
            /// Shifts the column by diff pixels, dropping it once it leaves the range from 0 to
            /// maxValue - 1. For example, column 10 with diff -15 gives -5, which becomes -1.
            /// </summary>
            public void Scroll(int diff, int maxValue)
            {
                if (this.Position == -1)
                {
                    return;
                }
                this.Position += diff;
                if (this.Position < 0 || this.Position >= maxValue)
                {
                    this.Position = -1;
                }
            }

            public void Activate(float posInSec, int pos, int maxValue, bool onoff = true)
            {
                this.PositionInSec = posInSec;
                // An out-of-range column is stored as -1, but the time is still recorded.
                if(pos >= 0 && pos < maxValue)
                {
                    this.Position = pos;
                }
                else
                {
                    this.Position = -1;
                }
                this.OnOff = onoff;
            }

            /// <summary>
            /// Clears a column that lies inside the redrawn span. For example, xpos 100 and width
            /// 50 clears columns 100 to 149, but not 150.
            /// </summary>
            public void NeedRedrawing(int xpos, int width)
            {
                if (this.Position >= xpos && this.Position < xpos + width)
                {
                    this.Position = -1;
                }
            }
        }

        private readonly CursorPosition audioCursor = new CursorPosition();
        private readonly CursorPosition blinkCursor = new CursorPosition();
        public int BlinkChangeTime { get; private set; }

        /// <summary>
        /// Maps the enum to a cursor and throws for any other value.
        /// </summary>
        CursorPosition this[CursorTypeEnum cursorType]
        {
            get
            {
                switch(cursorType)
                {
                    case CursorTypeEnum.BlinkCursor:
                        return blinkCursor;
                    case CursorTypeEnum.AudioCursor:
                        return audioCursor;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(cursorType));
                }
            }
        }

        public void Scroll(int diff, int maxWidth)
        {
            audioCursor.Scroll(diff, maxWidth);
            blinkCursor.Scroll(diff, maxWidth);
        }

        public int GetPosition(CursorTypeEnum cursorType)
        {
            return this[cursorType].Position;
        }

        public float GetPositionInSec(CursorTypeEnum cursorType)
        {
            return this[cursorType].PositionInSec;
        }

        public bool HasPosition(CursorTypeEnum cursorType)
        {
            return this[cursorType].HasPosition;
        }

        public void Activate(CursorTypeEnum cursorType, float posInSec, int pos, int maxValue, bool onoff = true)
        {
            // The change time is taken only when the blink cursor moves to a different time, not
            // when it is merely toggled.
            if (cursorType == CursorTypeEnum.BlinkCursor && posInSec != blinkCursor.PositionInSec)
            {
                // Millisecond is the 0 to 999 part of the current clock second, so this value
                // wraps every second.
                BlinkChangeTime = DateTime.Now.Millisecond;
            }
            this[cursorType].Activate(posInSec, pos, maxValue, onoff);
        }

        public bool IsVisible(CursorTypeEnum cursorType)
        {
            return this[cursorType].IsVisible;
        }

        internal void Clear(CursorTypeEnum cursorType)
        {
            this[cursorType].Clear();
        }

        public void NeedRedrawing(int xpos, int width)
        {
            audioCursor.NeedRedrawing(xpos, width);
            blinkCursor.NeedRedrawing(xpos, width);
        }
    }
}
