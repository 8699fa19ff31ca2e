/*
 * Draws a button clipped to an ellipse, showing one of four icons picked from its hover, press and
 * enabled state. Mouse and enable handlers set or clear bits in a flag field and repaint at once;
 * OnPaint reads those bits together with the Pressed setting to choose the icon. When Pressed is
 * not Ignore, a mouse down latches it to On, and only setting the property again changes it, so
 * the down icon stays after release. A missing state icon falls back to the default icon, and with
 * no icon at all a green ellipse is filled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WaveEditor.Controls{
    /// <summary>
    /// Default is ImageDefault
    /// Down is ImageDown
    /// Mouseover is ImageOver
    /// Disabled is ImageDisabled
    /// </summary>
    internal class RoundButton : ButtonBase{

        public Icon ImageDown { get; set; }
        public Icon ImageDefault { get; set; }
        public Icon ImageOver { get; set; }
        public Icon ImageDisabled { get; set; }

        /// <summary>
        /// With Ignore the button shows as pressed only while the mouse is held; On and Off make it
        /// latch.
        /// </summary>
        public enum PressedState{
            Ignore,
            On,
            Off
        }
        [Flags]
        private enum Status : byte{
            Default = 0x01,
            Over = 0x02,
            Down = 0x04,
            Disabled = 0x08
        }

        public PressedState Pressed{
            get => m_Pressed;
            set{
                m_Pressed = value;

                // Update paints at once instead of waiting for the next paint message.
                Invalidate();
                Update();
            }
        }

        private PressedState m_Pressed;

        private Status m_Status = Status.Default;
        private readonly Brush bDefault = new SolidBrush(Color.Green);
        private Icon m_CurrentBitmap;

        public RoundButton() {
            m_Pressed = PressedState.Ignore;
        }

        protected override void Dispose(bool disposing) {
            if(disposing)
                bDefault.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnEnabledChanged(EventArgs e) {
            if(Enabled)
                m_Status &= ~Status.Disabled;
            else
                m_Status |= Status.Disabled;

            // The base repaints and raises EnabledChanged.
            base.OnEnabledChanged(e);
        }
        /// <summary>
        /// Marks every key as handled and skips the base handler, so no KeyDown event is raised.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs kevent) {
            kevent.Handled = true;
        }
        protected override void OnMouseDown(MouseEventArgs mevent) {
            m_Status |= Status.Down;

            if(m_Pressed != PressedState.Ignore)
                m_Pressed = PressedState.On;

            Invalidate();
            Update();
            // Mono's ButtonBase raises Click from its own mouse handlers.
            base.OnMouseDown(mevent);
        }
        protected override void OnMouseUp(MouseEventArgs mevent) {
            m_Status &= ~Status.Down;

            Invalidate();
            Update();
            base.OnMouseUp(mevent);
        }
        /// <summary>
        /// Unlike the down and up handlers, enter and leave skip the base, so MouseEnter and
        /// MouseLeave events are not raised.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) {
            m_Status &= ~Status.Over;

            Invalidate();
            Update();
        }
        protected override void OnMouseEnter(EventArgs e) {
            m_Status |= Status.Over;

            Invalidate();
            Update();
        }
        protected override void OnPaint(PaintEventArgs e) {
            Graphics graphics = e.Graphics;

            using var circle = new GraphicsPath();
            // DisplayRectangle bounds the ellipse, and clipping to it keeps the icon inside the
            // round shape.
            circle.AddEllipse(DisplayRectangle);

            graphics.Clear(BackColor);
            graphics.SetClip(circle);

            if((m_Status & Status.Disabled) != 0)
                m_CurrentBitmap = ImageDisabled;
            else if(m_Pressed == PressedState.On || (m_Status & Status.Down) != 0)
                m_CurrentBitmap = ImageDown;
            else if(m_Pressed != PressedState.On && (m_Status & Status.Over) != 0)
                m_CurrentBitmap = ImageOver;
            else if(m_Pressed != PressedState.On)
                m_CurrentBitmap = ImageDefault;

            if(m_CurrentBitmap == null)
                m_CurrentBitmap = ImageDefault;

            if(m_CurrentBitmap != null)
                graphics.DrawIcon(m_CurrentBitmap, 1, 1);
            else
                graphics.FillEllipse(bDefault, 0, 0, Width, Height);
        }
    }
}
