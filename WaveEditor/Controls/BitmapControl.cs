/*
 * A user control that shows an off-screen bitmap. Callers draw into ImageBuffer through the
 * Graphics property, and OnPaint copies only the invalidated clip rectangle to the screen.
 * CreateBuffer and OnPaint both lock on the control, so a bitmap swap and a paint do not overlap.
 * ColumnStatus holds one byte per column of the width it was sized for.
 */
namespace WaveEditor.Controls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class BitmapControl: UserControl
    {
        private IContainer components;

        public BitmapControl()
        {
            InitializeComponent();
            // Double buffering is off because ImageBuffer already acts as the back buffer. Opaque
            // stops the background being erased, since OnPaint covers the clip area from the
            // bitmap.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.UserPaint, true);
            using (Graphics g = CreateGraphics())
            {
                this.ImageBuffer = new Bitmap(this.Width, this.Height, g);
            }
            this.ColumnStatus = new byte[this.Width];
        }

        public Bitmap ImageBuffer { get; set; }
        public byte[] ColumnStatus { get; set; }

        /// <summary>
        /// Each access creates a new Graphics over the bitmap, which the caller must dispose.
        /// </summary>
        public Graphics Graphics => this.ImageBuffer == null ? null : Graphics.FromImage(this.ImageBuffer);

        public void CreateBuffer(int width, int height)
        {
            lock (this)
            {
                if(ImageBuffer != null)
                {
                    // The old bitmap is released before its replacement is made.
                    ImageBuffer.Dispose();
                }
                using (Graphics g = CreateGraphics())
                {
                    this.ImageBuffer = new Bitmap(this.Width, this.Height, g);
                }
                // ColumnStatus is sized from the width argument, while the bitmap takes the
                // control's current size.
                ColumnStatus = new byte[width];
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (this)
            {
                e.Graphics.DrawImage(this.ImageBuffer, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The bitmap is disposed on both the disposing path and the finalizer path.
            if(this.ImageBuffer != null)
            {
                this.ImageBuffer.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "BitmapControl";
            this.ResumeLayout(false);
        }
    }
}
