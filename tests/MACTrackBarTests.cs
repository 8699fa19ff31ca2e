/*
 * Checks that MACTrackBar clamps Value between Minimum and Maximum, and which changes raise
 * ValueChanged and Scroll. A subclass calls the protected mouse and key handlers to act as the
 * user.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using WaveEditor.Controls;
using Xunit;

namespace Tests
{
    public class MACTrackBarTests
    {
        /// <summary>Exposes the protected input handlers to simulate the user.</summary>
        private class UserTrackBar : MACTrackBar
        {
            /// <summary>
            /// A left-button press at x, halfway down the control.
            /// </summary>
            public void ClickAt(int x) => OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, Height / 2, 0));
            public void Key(Keys key) => OnKeyDown(new KeyEventArgs(key));
        }

        [Fact]
        public void ValueStaysWithinRange()
        {
            var tb = new MACTrackBar { Maximum = 10, Minimum = 0, Value = 5 };
            tb.Value = 20;
            Assert.Equal(10, tb.Value);
            tb.Value = -3;
            Assert.Equal(0, tb.Value);
            tb.Value = 8;
            // As in SetHorizontalZoomRange: Maximum shrinks below Value, then Value is set.
            tb.Maximum = 4;
            // Lowering Maximum below Value pulls Value down to 4.
            Assert.Equal(4, tb.Value);
            tb.Minimum = 6;
            // Raising Minimum above Maximum lifts Maximum and Value to 6; lowering Maximum below
            // Minimum then pulls all three down to 2.
            Assert.Equal((6, 6, 6), (tb.Minimum, tb.Maximum, tb.Value));
            tb.Maximum = 2;
            Assert.Equal((2, 2, 2), (tb.Minimum, tb.Maximum, tb.Value));
        }

        [Fact]
        public void ValueChangedOnEveryChangeScrollOnlyFromUser()
        {
            var tb = new UserTrackBar { Size = new System.Drawing.Size(75, 19), Maximum = 10, Value = 5 };
            var changed = new List<decimal>();
            int scrolls = 0;
            tb.ValueChanged += (s, v) => changed.Add(v);
            tb.Scroll += (s, e) => scrolls++;

            tb.Value = 7;
            tb.Value = 7;
            tb.Maximum = 6;
            // Setting 7 twice is reported once, and shrinking Maximum to 6 reports the clamped
            // value.
            Assert.Equal(new decimal[] { 7, 6 }, changed);
            Assert.Equal(0, scrolls);

            tb.Key(Keys.Left);
            tb.Key(Keys.Up);
            tb.Key(Keys.Up);
            tb.ClickAt(0);
            tb.ClickAt(0);
            tb.ClickAt(tb.Width - 1);
            // Left goes from 6 to 5, the first Up to 6, and the second Up stays at the maximum;
            // the first click at 0 gives 0, the second changes nothing, and the click at the right
            // edge gives 6; only these four user changes raise Scroll.
            Assert.Equal(new decimal[] { 7, 6, 5, 6, 0, 6 }, changed);
            Assert.Equal(4, scrolls);
        }
    }
}
