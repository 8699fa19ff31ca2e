namespace WaveEditor
{
    using NAudio.Wave;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using WaveEditor.Controls;
    using WaveEditor.Properties;

    public partial class WaveEditorControl : UserControl
    {
        /// <summary>
        /// Null while no recording is loaded or after a failed load; the drawing and conversion
        /// methods check it and fall back to the placeholder image or to zero.
        /// </summary>
        private AudioAnalysis m_AudioAnalysis;                          // Holds the current raw Gpk Information
        private readonly NAudioAudioPlayer m_Player = new NAudioAudioPlayer();     // Simple player class
        private readonly CursorManager m_Cursors = new CursorManager(); // Holds the Positions of the various Cursors
        /// <summary>
        /// One color per class-distribution step, computed once per load in the background worker;
        /// CalcGpkAndColor copies from it when a display column spans only one step.
        /// </summary>
        private Color[] m_ClassOrigColors;                              // The original color for every gpk-unit
        /// <summary>
        /// Set to the largest Gpk value plus 10, so with no vertical zoom the tallest column
        /// reaches max/(max+10) of the half height rather than all of it.
        /// </summary>
        private float m_MaxGpkOrigValue;                                // Maximum of original gpk values, needed for scaling
        /// <summary>
        /// Gpk values at the current horizontal zoom, one per pixel column; while it is null
        /// FillBitmap draws the placeholder image instead of a waveform.
        /// </summary>
        private byte[] m_GpkCurrent;                                    // current, possibly decimated and normalized (?) Gpk Data

        // We need current Color information for gpk-output
        private Color[] m_GpkCurrentColors = null;

        // Piecewise linear color maps per channel: key is the lower bound, value is { slope, offset }
        private static readonly List<SortedList<float, float[]>> RgbJet = new List<SortedList<float, float[]>>()
        {
            new SortedList<float, float[]>()
            {
                { 0f, new float[] { 0f, 0f } },
                { 0.375f, new float[] { 4f, -1.5f } },
                { 0.625f, new float[] { 0f, 1f } },
                { 0.875f, new float[] { -4f, 4.5f } }
            },
            new SortedList<float, float[]>()
            {
                { 0f, new float[] { 0f, 0f } },
                { 0.125f, new float[] { 4f, -0.5f } },
                { 0.375f, new float[] { 0f, 1f } },
                { 0.625f, new float[] { -4f, 3.5f } },
                { 0.875f, new float[] { 0f, 0f } }
            },
            new SortedList<float, float[]>()
            {
                { 0f, new float[] { 4f, 0.5f } },
                { 0.125f, new float[] { 0f, 1f } },
                { 0.375f, new float[] { -4f, 2.5f } },
                { 0.625f, new float[] { 0f, 0f } }
            }
        };

        /// <summary>
        /// Map used for two classes. Traced through CalcColor, x = 1 ends in the last segment of
        /// each channel: red 0*1+1 = 1, green -1.2+1.2 = 0, blue about 0, so pure red. x = 0 stays
        /// in the first segments: red 0, green 0, blue 1, so pure blue.
        /// </summary>
        private static readonly List<SortedList<float, float[]>> RgbBlueRed = new List<SortedList<float, float[]>>()
        {
            new SortedList<float, float[]>()
            {
                { 0f, new float[] { 1.8000001f, 0f } },
                { 0.33333334f, new float[] { 1.2f, 0.2f } },
                { 0.6666667f, new float[] { 0f, 1f } }
            },
            new SortedList<float, float[]>()
            {
                { 0f, new float[] { 1.2f, 0f } },
                { 0.33333334f, new float[] { 0f, 0.4f } },
                { 0.6666667f, new float[] { -1.2f, 1.2f } }
            },
            new SortedList<float, float[]>()
            {
                { 0f, new float[] { 0f, 1f } },
                { 0.33333334f, new float[] { -1.2f, 1.4f } },
                { 0.6666667f, new float[] { -1.8000001f, 1.8f } }
            }
        };

        // Color mapping information. Colormapping depends on the number of classes and can be set here
        private readonly Dictionary<int, List<SortedList<float, float[]>>> m_ColorDict =
            new Dictionary<int, List<SortedList<float, float[]>>>() {
                    { 5, RgbJet },
                    { 4, RgbJet },
                    { 2, RgbBlueRed }
            };

        /// <summary>
        /// Position of each class on the 0 to 1 color scale, keyed by class count like m_ColorDict.
        /// CalcColor averages these positions weighted by the class distribution, and FillLegend
        /// lists the classes in order of them. Class counts other than 5, 4 and 2 have no entry
        /// here.
        /// </summary>
        private readonly Dictionary<int, float[]> m_ClassColorMapping =
            new Dictionary<int, float[]>() {
                    { 5, new float[] { 0.35f, 0.55f, 1, 0.75f, 0f } },
                    { 4, new float[] { 0.35f, 0.55f, 0.9f, 0f } },
                    { 2, new float[] { 1, 0f } }
            };


        // We need a border-pen
        private readonly Pen penWaveBorder = new Pen(Color.FromArgb(0, 0, 62));
        // We need something for the top of the Bitmap
        private readonly TimeLineH tlHorizontal = new TimeLineH();

        // We need a tooltip for the markers
        private readonly ToolTip m_ToolTip = new ToolTip() { AutoPopDelay = 3000, ReshowDelay = 0 };

        // Background of the waveform
        private Brush m_BackgroundBrush;

        // XOR masks for painting the cursors
        private const uint m_CursorMask = 0xBFFFBF;
        /// <summary>
        /// PaintCursor uses the uint masks on 32- and 24-bit buffers and the ushort masks on 16-bit
        /// ones, XORing them into the pixel bytes, so painting the same column again with the same
        /// mask restores it.
        /// </summary>
        private const uint m_MarkerMask = 0xFFBF;
        private const uint m_MarkerMoveMask = 0x808080;
        private const ushort m_CursorMaskShort = 0x5FF7;
        private const ushort m_MarkerMaskShort = 0x3F7;
        private const ushort m_MarkerMoveMaskShort = 0x4210;

        /// <summary>
        /// Height in pixels of the timeline strip at the top of the buffer; marker heads are drawn
        /// inside it, while waveform painting and cursor columns start below it.
        /// </summary>
        private const int m_TimeLineHeight = 15;

        /// <summary>
        /// Cached size of pbxWave, refreshed in pbxWave_Resize; the buffer itself is created one
        /// pixel wider than m_Width.
        /// </summary>
        private int m_Width;
        private int m_Height;

        /// <summary>
        /// Number of Gpk values merged into one pixel column, a power of two set by
        /// SetHorizontalZoom; every pixel and time conversion scales with it.
        /// </summary>
        private int m_ZoomH = 1;
        /// <summary>
        /// Vertical amplification, 2 raised to the tbrZoomV value, so 1 to 256 over its range of 0
        /// to 8.
        /// </summary>
        private int m_ZoomV = 1;

        /// <summary>
        /// Position in seconds seen by the previous timer tick; the initial -1 makes the first tick
        /// with markers count as a move. m_CurrentMarkerOnTick is the marker last reported through
        /// MovedToNewMarkerEvent.
        /// </summary>
        private float m_CurrentPositionOnTick = -1f;
        private AudioMarker m_CurrentMarkerOnTick;

        /// <summary>
        /// Head image per marker type, shared by all instances and refilled by each constructor;
        /// the image widths also set the hit tolerances used to pick a marker.
        /// </summary>
        private static readonly Dictionary<MarkerType, Bitmap> MarkerHeads = new Dictionary<MarkerType, Bitmap>();

        /// <summary>
        /// X coordinate of the last right-click in the timeline, kept so the context-menu choice
        /// acts where the menu was opened.
        /// </summary>
        private int m_MouseRightClickCoords;
        /// <summary>
        /// Placeholder image FillBitmap shows while no Gpk data exists; EnableControls and
        /// DisableControls choose which one.
        /// </summary>
        private Bitmap m_ImageToLoad;

        /// <summary>
        /// For displaying purposes only, we might want to hide the original data recording later
        /// </summary>
        public int? NumClasses
        {
            // Null when no analysis is loaded or it has no class names.
            get { return m_AudioAnalysis?.ClassNames?.Count; }
        }

        // The file We Are Working on
        public string FileName { get; set; }

        // No actual song. So we decided to use a negative number instead...
        private int m_AudioId = int.MinValue;
        /// <summary>
        /// Copied into the AudioID of every marker AddMarker creates.
        /// </summary>
        public int AudioID { get { return m_AudioId; } }

        // List of all Audio Markers
        public List<AudioMarker> AudioMarkers { get; } = new List<AudioMarker>();


        // We need a Backgroundworker, because otherwise our Program hangs for long times, while reading files,
        // and manipulating them.
        private readonly BackgroundWorker m_Background = new BackgroundWorker();

        /// <summary>
        /// Time the current playback started from, used by Play to jump back while playing without
        /// a blink cursor; reset to -1 by Stop.
        /// </summary>
        private float m_PlayStartedOn = -1f;
        /// <summary>
        /// Target of the last previous-marker jump during playback, used by PreviousMarker to skip
        /// further back on a quick second press; -1 means no jump is remembered.
        /// </summary>
        private float m_LastPrevMarker = -1f;

        /// <summary>
        /// Drag state shared by the mouse down, move and up handlers and by the timer's
        /// DrawMoveCursor.
        /// </summary>
        private readonly MarkerDragging m_DraggingMarker = new MarkerDragging();

        #region Eventhandler and delegates
        /// <summary>
        /// Raised with the exception whenever the load or an input handler fails, since the
        /// handlers catch everything instead of letting it propagate.
        /// </summary>
        public event ErrorEventHandler WaveEditorError;

        public delegate void LoadAudioEventHandler(ClassifierTypeEnum ct);
        /// <summary>
        /// Raised after a successful load with the classifier type of the new analysis.
        /// </summary>
        public event LoadAudioEventHandler LoadAudioCompleted;

        public delegate void MarkerChangedEventHandler(AudioMarker m, MarkerChangeType c);
        /// <summary>
        /// Raised after a marker is added, moved or deleted through the control's own input, with
        /// the kind of change.
        /// </summary>
        public event MarkerChangedEventHandler MarkerChangedEvent;

        public delegate void CursorToMarkerEventHander(AudioMarker m);
        /// <summary>
        /// Raised when a navigation or the start of a drag lands on a specific marker; not raised
        /// when a jump finds no marker.
        /// </summary>
        public event CursorToMarkerEventHander CursorToMarkerEvent;

        public delegate void MovedToNewMarkerEventHandler(AudioMarker m);
        /// <summary>
        /// Raised by the timer when the latest marker at or before the play or cursor position
        /// changes, with null before the first marker.
        /// </summary>
        public event MovedToNewMarkerEventHandler MovedToNewMarkerEvent;
        #endregion

        #region Constructor, disposer, enable- and disable Controls
        public WaveEditorControl()
        {
            InitializeComponent();

            // The vertical scrollbar starts with an empty range; tbrZoomV_ValueChanged later
            // widens it to plus and minus ten per zoom step.
            scrVertical.Maximum = 0;
            scrVertical.Minimum = 0;
            scrVertical.Value = 0;
            scrVertical.LargeChange = 5;
            scrVertical.SmallChange = 1;
            scrVertical.Scroll += new ScrollEventHandler(scrVertical_Scroll);

            // The horizontal range stays empty until SetHorizontalZoom sizes it to the decimated
            // data.
            scrHorizontal.Maximum = 0;
            scrHorizontal.Minimum = 0;
            scrHorizontal.Value = 0;
            scrHorizontal.Scroll += new ScrollEventHandler(scrHorizontal_Scroll);

            tlHorizontal.Height = m_TimeLineHeight;

            MarkerHeads[MarkerType.mtNormal] = Resources.markerHead;
            MarkerHeads[MarkerType.mtMoving] = Resources.markerHeadMove;

            m_Width = pbxWave.Width;
            m_Height = pbxWave.Height;
            // Vertical gradient spanning the full box height; pbxWave_Resize recreates it so it
            // keeps spanning the new height.
            m_BackgroundBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, m_Height),
                Color.FromArgb(135, 143, 163), Color.White);
            // One column wider than the box, matching the extra column FillBitmap paints through
            // its width++.
            pbxWave.CreateBuffer(m_Width + 1, m_Height);

            // Wheel events are taken on the whole control, not only on the wave box.
            this.MouseWheel += new MouseEventHandler(pbxWave_MouseWheel);
            this.m_Background.DoWork += new DoWorkEventHandler(this.m_Background_DoWork);
            this.m_Background.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.m_Background_RunWorkerCompleted);
        }

        protected override void Dispose(bool disposing)
        {
            // Player and brush are released on both dispose paths, the designer components only
            // when disposing.
            m_Player?.DisposeAudioPlayer();
            m_BackgroundBrush?.Dispose();

            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Enables playback, navigation, zoom and scroll controls once a recording has loaded.
        /// </summary>
        private void EnableControls()
        {
            // openrecording becomes the placeholder FillBitmap shows if the data is cleared later.
            m_ImageToLoad = Resources.openrecording;

            pbxWave.Enabled = true;
            btnNextMarker.Enabled = true;
            btnPlay.Enabled = true;
            btnStop.Enabled = true;
            btnPrevMarker.Enabled = true;
            tbrZoomH.Enabled = true;
            tbrZoomV.Enabled = true;
            scrHorizontal.Enabled = true;
            scrVertical.Enabled = true;
        }

        private void DisableControls(Bitmap setImage = null)
        {
            // loadrecording is shown while a load runs; the error paths pass openrecording
            // instead.
            m_ImageToLoad = setImage ?? Resources.loadrecording;

            pbxWave.Enabled = false;
            btnNextMarker.Enabled = false;
            btnPlay.Enabled = false;
            btnStop.Enabled = false;
            btnPrevMarker.Enabled = false;
            tbrZoomH.Enabled = false;
            tbrZoomV.Enabled = false;
            scrHorizontal.Enabled = false;
            scrVertical.Enabled = false;
        }
        #endregion


        /// <summary>
        /// Finishes a background load. On success the order matters: controls enabled and player
        /// opened, then SetHorizontalZoomRange builds m_GpkCurrent and sizes the scrollbar before
        /// FillBitmap paints it and FillLegend reads the class names. On any failure the analysis
        /// is dropped, the controls are disabled and the error is reported.
        /// </summary>
        void m_Background_RunWorkerCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (!e.Cancelled && e.Error == null)
                {
                    // Fill all the bitmap stuff
                    this.EnableControls();
                    // The player calls m_Audio_Ending when the file ends, which stops playback.
                    m_Player.InitAudioPlayer(FileName, new EventHandler<EventArgs>(m_Audio_Ending));

                    SetHorizontalZoomRange();
                    FillBitmap();
                    FillLegend();

                    // and the cursor
                    SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Show, 0);

                    // From here the timer drives cursor blinking, the play cursor and the time
                    // label every 15 ms.
                    tmPosition.Interval = 15;
                    tmPosition.Enabled = true;

                    // Listeners learn which classifier produced the loaded analysis.
                    LoadAudioCompleted?.Invoke(m_AudioAnalysis.ClassifierType);
                }
                else if (e.Error != null)
                {
                    // Clearing both makes SetHorizontalZoomRange and FillLegend return early and
                    // makes FillBitmap draw the placeholder.
                    m_GpkCurrent = null;
                    m_AudioAnalysis = null;

                    // In case of error grey out all controls
                    this.DisableControls(Resources.openrecording);

                    // Well, release the memory
                    SetHorizontalZoomRange();
                    FillBitmap();
                    FillLegend();

                    // Raise a WaveEditorError Event with the exception included, if there is one
                    if (WaveEditorError != null)
                    {
                        // Invoke runs the handler on the UI thread with the exception the worker
                        // threw.
                        this.Invoke(WaveEditorError, this, new ErrorEventArgs(e.Error));
                    }
                }
            }
            catch (Exception ex)
            {
                // Same reset as the error branch, for exceptions thrown while building the view
                // here.
                m_GpkCurrent = null;
                m_AudioAnalysis = null;

                // In case of error grey out all controls
                this.DisableControls(Resources.openrecording);

                // Well, release the memory
                SetHorizontalZoomRange();
                FillBitmap();
                FillLegend();

                // Raise a WaveEditorError Event with the exception included
                if (WaveEditorError != null)
                {
                    this.Invoke(WaveEditorError, this, new ErrorEventArgs(ex));
                }
            }
            finally
            {
                // Set Mouse back to normal, independent of errors
                this.Invoke((MethodInvoker)(() =>
                {
                    this.Cursor = Cursors.Default;
                }));

                // Make the control think, it is smarter then me...
                pbxWave.Invalidate();
                pbxWave.Update();
                // Invalidates the control together with its children and repaints them at once
                // instead of waiting for the message queue.
                this.Invalidate(true);
                this.Update();
            }
        }

        /// <summary>
        /// Rebuilds the class legend: one color square and one name per class, ordered by the
        /// class's position on the color scale. Each square's color is CalcColor of a one-hot
        /// distribution, so it matches a column made entirely of that class. For 4 classes with
        /// positions 0.35, 0.55, 0.9 and 0, the order is class 3, 0, 1, 2.
        /// </summary>
        private void FillLegend()
        {
            if (m_AudioAnalysis == null)
                return;

            // first create Label-Array for Updating of the Color-Boxes
            float[] a = new float[m_AudioAnalysis.ClassNames.Count];

            // Then the dynamic labels in the legend
            pnlAddLegend.Controls.Clear();
            // Pairs each color position with its class index and sorts by position; the lookup
            // throws when the class count has no entry in m_ClassColorMapping.
            foreach (var p in m_ClassColorMapping[m_AudioAnalysis.ClassNames.Count].Select((x, i) => new { a = x, idx = i }).OrderBy(x => x.a))
            {
                Label l = new Label()
                {
                    Text = m_AudioAnalysis.ClassNames[p.idx],
                    Margin = new Padding(0, 16, 10, 0),
                    AutoSize = true
                };

                Panel cpnl = new Panel()
                {
                    Size = new Size(10, 10),
                    BorderStyle = BorderStyle.FixedSingle
                };

                // One array is reused for all classes: zeroed, then only this class set to 1.
                Array.Clear(a, 0, a.Length);
                a[p.idx] = 1;
                cpnl.BackColor = CalcColor(a);
                cpnl.Margin = new Padding(0, 18, 2, 0);

                pnlAddLegend.Controls.Add(cpnl);
                pnlAddLegend.Controls.Add(l);
            }
        }


        #region Background Work stuff

        /// <summary>
        /// Runs on the worker thread. The argument is the tuple built in LoadAudio: file name,
        /// classifier type and the ignore-load flag. An exception here reaches
        /// m_Background_RunWorkerCompleted as e.Error, and the finally block restores the mouse
        /// cursor either way.
        /// </summary>
        void m_Background_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The cursor is a control property, so it is set on the UI thread through Invoke.
                this.Invoke((MethodInvoker)(() =>
                {
                    this.Cursor = Cursors.WaitCursor;
                }));

                var p = e.Argument as Tuple<string, ClassifierTypeEnum, bool>;
                // Create AudioAnalysis-Instance in a Background Process
                m_AudioAnalysis = AudioAnalysis.Create(FileName, p.Item2, p.Item3);

                // Max throws on an empty Gpk sequence, which then reaches the completion handler
                // as an error.
                m_MaxGpkOrigValue = m_AudioAnalysis.Gpk.Max() + 10;    // To get the gaps in a recording a little more prominent

                // One color per class-distribution step, so CalcGpkAndColor can copy colors at
                // every zoom instead of recomputing them.
                m_ClassOrigColors = new Color[m_AudioAnalysis.Classes.Count];
                for (int i = 0; i < m_AudioAnalysis.Classes.Count; i++)
                {
                    m_ClassOrigColors[i] = CalcColor(m_AudioAnalysis.Classes[i]);
                }

            }
            finally
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.Cursor = Cursors.Default;
                }));
            }
        }
        #endregion


        #region Scrollbar Events
        /// <summary>
        /// Vertical scrolling moves the whole waveform, so every column is repainted; ColumnStatus
        /// is cleared first because the repaint wipes the inverted marker lines and they have to be
        /// drawn again.
        /// </summary>
        private void scrVertical_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                Array.Clear(pbxWave.ColumnStatus, 0, pbxWave.ColumnStatus.Length);
                FillBitmap();

                pbxWave.Invalidate();
                pbxWave.Update();
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Delegates to ChangeScrollH, which reuses the already painted part of the buffer.
        /// </summary>
        private void scrHorizontal_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                ChangeScrollH(e.OldValue, e.NewValue);

                pbxWave.Invalidate();
                pbxWave.Update();
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Scrolls so the given time sits in the middle of the view, clamped to the scrollbar
        /// range. Returns the full box rectangle when it scrolled and an empty one when the value
        /// already matched, for callers to union into their invalidation region.
        /// </summary>
        private Rectangle SetScrollHPosition(float newCenterPosition)
        {
            // With m_Width 971 and the target at absolute pixel 2000, the new value is 2000 - 485
            // = 1515 before clamping.
            int newPos = Math.Max(scrHorizontal.Minimum, Math.Min(scrHorizontal.Maximum, TimeToAbsolutePixelInt(newCenterPosition) - m_Width / 2));

            if (newPos == scrHorizontal.Value)
                return new Rectangle();

            // first the ScrollbarStuff
            int oldPos = scrHorizontal.Value;
            ChangeScrollH(oldPos, newPos);

            scrHorizontal.Value = newPos;

            return new Rectangle(0, 0, m_Width, m_Height);
        }

        /// <summary>
        /// Scrolls the painted buffer from scroll value p_Old to p_New. When the shift is narrower
        /// than the view, the image, the ColumnStatus bits and the cursor positions are moved by
        /// the difference and only the exposed strip is repainted; otherwise all status is dropped
        /// and the full width is repainted. The timeline is redrawn for the strip, and marker heads
        /// left of it are redrawn if the timeline repainted more.
        /// </summary>
        private void ChangeScrollH(int p_Old, int p_New)
        {
            if (p_New == p_Old)
                return;

            int delta = p_New - p_Old;
            int sx = 0;
            int width = m_Width + 1;
            int startregion = p_New;

            // Scrolling right by 50 with m_Width 971 repaints 51 columns from x = 920, with data
            // from absolute index p_Old + 970, which equals p_New + 920, the column now shown at x
            // = 920.
            if (Math.Abs(delta) < m_Width)
            {
                if (delta > 0)
                {
                    startregion = p_Old + m_Width - 1;
                    width = delta + 1;
                    sx = m_Width - delta - 1;

                    // Move Bitmap to the Left...
                    Helpers.MoveImageHorizontally(pbxWave.ImageBuffer, delta);

                    // Move ColStatus to the Left...
                    Array.Copy(pbxWave.ColumnStatus, delta, pbxWave.ColumnStatus, 0, pbxWave.ColumnStatus.Length - delta);

                    // Move Cursors
                    m_Cursors.Scroll(-delta, pbxWave.Width);

                    // Clear the Rest
                    Array.Clear(pbxWave.ColumnStatus, pbxWave.ColumnStatus.Length - delta, delta);

                }
                else
                {
                    // Scrolling left exposes columns from x = 0, whose data start at the new
                    // scroll value.
                    startregion = p_New;
                    width = -delta + 1;
                    sx = 0;
                    // Move Bitmap to the Right...
                    Helpers.MoveImageHorizontally(pbxWave.ImageBuffer, delta);

                    // Move ColStatus to the Right
                    Array.Copy(pbxWave.ColumnStatus, 0, pbxWave.ColumnStatus, -delta, pbxWave.ColumnStatus.Length + delta);

                    // Move Cursors
                    m_Cursors.Scroll(-delta, pbxWave.Width);

                    // Clear the rest
                    Array.Clear(pbxWave.ColumnStatus, 0, -delta);

                }
            }
            else
            {
                // Clear ColStatus
                Array.Clear(pbxWave.ColumnStatus, 0, pbxWave.ColumnStatus.Length);

                // Move Cursors
                m_Cursors.Scroll(-delta, pbxWave.Width);
            }

            // Redraw changed parts
            // First the TimeLine
            var region1 = tlHorizontal.MoveTimeScale(pbxWave.Graphics, AbsolutePixelToTime(p_New), sx, width);

            // If the Timeline updated with an older timestamp, update the left part of the waveform
            if (region1.Left < sx)
            {
                // Head-only redraw of the marker heads in the part of the timeline repainted left
                // of the strip.
                DrawMarkers(region1.Left, sx - region1.Left, p_New, true);
            }

            // Paints below the timeline, with startregion as the data index of column sx and the
            // current vertical scroll offset.
            FillBitmap(sx, m_TimeLineHeight, width, m_Height - m_TimeLineHeight, startregion, scrVertical.Value, p_New);
        }
        #endregion


        #region Draw waveform/cursors functions

        /// <summary>
        /// Repaints the full visible width at the current scroll values.
        /// </summary>
        private void FillBitmap()
        {
            FillBitmap(0, m_TimeLineHeight, m_Width, m_Height - m_TimeLineHeight,
                       scrHorizontal.Value, scrVertical.Value, scrHorizontal.Value);
        }


        /// <summary>
        /// Paints waveform columns xpos to xpos + width, inclusive because width is incremented,
        /// using Gpk data from index hPos, then draws the marker lines and heads in that strip.
        /// hValue is the scroll value used to place markers, which ChangeScrollH passes separately
        /// from hPos. Returns the region to invalidate, or an empty region if drawing throws.
        /// </summary>
        private Region FillBitmap(int xpos, int ypos, int width, int height, int hPos, int vPos, int hValue)
        {
            // Without data, a placeholder image is scaled to cover the whole box, cropping the
            // excess evenly on both sides. A 971x388 box (ratio about 2.5) and an 800x600 image
            // (ratio about 1.33) take a source height of 800/2.5 = 320, cutting 140 rows top and
            // bottom.
            if (m_GpkCurrent == null)
            {
                var img = m_ImageToLoad ?? Resources.openrecording;
                // The added 0.01 keeps a zero height from dividing by zero.
                var controlRatio = (float)m_Width / (m_Height + 0.01f);
                var imageRatio = (float)img.Width / (img.Height + 0.01f);
                if (controlRatio >= imageRatio)
                {
                    float sourceHeight = (float)img.Width / controlRatio;
                    float croppedRows = (float)img.Height - sourceHeight;
                    pbxWave.Graphics.DrawImage(img,
                        RectangleF.FromLTRB(0, 0, m_Width, m_Height),
                        RectangleF.FromLTRB(0, croppedRows / 2, img.Width, img.Height - croppedRows / 2),
                        GraphicsUnit.Pixel);
                }
                else
                {
                    float sourceWidth = (float)img.Height * controlRatio;
                    float croppedColumns = (float)img.Width - sourceWidth;
                    pbxWave.Graphics.DrawImage(img,
                        RectangleF.FromLTRB(0, 0, m_Width, m_Height),
                        RectangleF.FromLTRB(croppedColumns / 2, 0, img.Width - croppedColumns / 2, img.Height),
                        GraphicsUnit.Pixel);
                }

                return new Region(Rectangle.FromLTRB(0, 0, m_Width, m_Height));
            }

            try
            {
                width++;
                Graphics myGr = pbxWave.Graphics;
                byte[] myVal = m_GpkCurrent;
                float HeightHalf = height / 2f;
                Rectangle rectFG = new Rectangle(xpos, ypos, width, height);
                myGr.SetClip(new Rectangle(xpos + 1, ypos, width - 1, height));
                myGr.FillRectangle(m_BackgroundBrush, rectFG);

                // Vertical scroll offset: vPos as a share of the scrollbar maximum, times half the
                // height and the zoom. With zoom 8, range -30 to 30 and vPos 15, the centre line
                // moves by about 4 half-heights.
                float ypos1 = (vPos / (scrVertical.Maximum + 0.01f)) * HeightHalf * m_ZoomV;

                PointF[] points1 = new PointF[width];
                PointF[] points2 = new PointF[width];

                using (var p = new Pen(Color.Black))
                {
                    for (int i = 0; i < width; i++)
                    {
                        // Columns past the end of the data get a flat point at the centre line and
                        // no colored stroke.
                        if ((i + hPos) >= myVal.Length)
                        {
                            points1[i] = new PointF(xpos + i, ypos + HeightHalf - ypos1);
                            points2[i] = new PointF(xpos + i, ypos + HeightHalf - ypos1);
                            continue;
                        }
                        // Each column is a vertical line symmetric around the centre line, with
                        // half-length value / m_MaxGpkOrigValue * HeightHalf * m_ZoomV.
                        float ypos2 = ((float)myVal[i + hPos]) / m_MaxGpkOrigValue * HeightHalf * m_ZoomV;
                        points1[i] = new PointF(xpos + i, ypos + HeightHalf + ypos2 - ypos1);
                        points2[i] = new PointF(xpos + i, ypos + HeightHalf - ypos2 - ypos1);
                        // Per-column class color, or plain blue when coloring is disabled by the
                        // checkbox.
                        p.Color = chkDisableLabeling.Checked ?
                            Color.Blue :
                            m_GpkCurrentColors[i + hPos];
                        myGr.DrawLine(p, points1[i], points2[i]);
                    }

                    // The outline runs through the upper and lower ends of all columns, including
                    // the flat tail.
                    myGr.DrawLines(penWaveBorder, points1);
                    myGr.DrawLines(penWaveBorder, points2);
                }
                Region ret = new Region(rectFG);
                // Marker lines are drawn after the waveform because the repaint erased them;
                // DrawMarkers clears their status bits first so SetAndDrawCursor draws them
                // instead of treating them as already drawn.
                ret.Union(DrawMarkers(xpos, width, hValue, false));
                // Tells the cursor manager which columns were just repainted.
                m_Cursors.NeedRedrawing(xpos, width);

                return ret;
            }
            catch
            {
                return new Region();
            }
        }

        /// <summary>
        /// Draws every marker whose pixel position, relative to hValue, lies within the strip
        /// widened by 5 pixels on each side, so heads overlapping the strip edges are redrawn too.
        /// In full mode it also clears the marker bit of columns inside both the strip and the
        /// current clip, since those columns were just repainted.
        /// </summary>
        private Region DrawMarkers(int xpos, int width, int hValue, bool headOnly)
        {
            Region ret = new Region(new Rectangle());
            foreach (AudioMarker m in AudioMarkers)
            {
                int pos = TimeToAbsolutePixelInt(m.Position) - hValue;
                if (pos >= (xpos - 5) && pos < (xpos + width + 5))
                {
                    if (!headOnly)
                    {
                        RectangleF clipReg = pbxWave.Graphics.Clip.GetBounds(pbxWave.Graphics);
                        if (pos >= clipReg.Left && pos < clipReg.Right && pos >= 0 && pos < pbxWave.ColumnStatus.Length && pos >= xpos && pos < xpos + width)
                        {
                            // 0x5 keeps bits 0 and 2 and clears bit 1, the marker-line bit, so the
                            // following Show inverts the column again.
                            pbxWave.ColumnStatus[pos] &= 0x5; // Eventually remove "Waveform"
                        }
                    }
                    ret.Union(DrawMarker(m, RelativePixelToTimeInSec(pos), headOnly));
                }
            }
            return ret;
        }

        /// <summary>
        /// Draws the marker line unless only the head is wanted, then the head; markers of type
        /// mtMoving use the MarkerMove mask and bit.
        /// </summary>
        private Region DrawMarker(AudioMarker p_AudioMarker, float posInSec, bool p_HeadOnly)
        {
            Region ret = new Region(new Rectangle());
            if (!p_HeadOnly)
                ret.Union(SetAndDrawCursor(p_AudioMarker.Type == MarkerType.mtNormal ? CursorTypeEnum.Marker : CursorTypeEnum.MarkerMove, CursorActionEnum.Show, posInSec));
            ret.Union(DrawMarkerHead(p_AudioMarker, posInSec));
            return ret;
        }

        /// <summary>
        /// Draws the head image centred on the marker's pixel at the bottom of the timeline strip
        /// with a 2-pixel margin; markers outside the view give an empty rectangle. The graphics
        /// clip is left set to the head rectangle.
        /// </summary>
        private Rectangle DrawMarkerHead(AudioMarker marker, float posInSec)
        {
            int pos = TimeToRelativePixelInt(posInSec);
            if (pos < 0 || pos >= m_Width)
                return new Rectangle();
            var markerHead = MarkerHeads[marker.Type];
            var rect = new Rectangle(pos - markerHead.Width / 2 - 2, m_TimeLineHeight - markerHead.Height - 2, markerHead.Width + 2, markerHead.Height + 2);
            pbxWave.Graphics.SetClip(rect);
            pbxWave.Graphics.DrawImageUnscaled(markerHead, rect.Left, rect.Top);
            return rect;
        }

        /// <summary>
        /// Brings a marker's drawing in line with the marker list: its line is shown if the marker
        /// is in AudioMarkers and hidden otherwise, so callers remove a marker before calling this
        /// to erase it. The timeline is then repainted over two head widths around the marker,
        /// wiping the old head, and the heads still in that strip are drawn again.
        /// </summary>
        private Region RedrawMarker(AudioMarker audioMarker)
        {
            int pos = TimeToRelativePixelInt(audioMarker.Position);
            Region ret;
            if (audioMarker.Type == MarkerType.mtNormal)
            {
                ret = SetAndDrawCursor(CursorTypeEnum.Marker, (AudioMarkers.Contains(audioMarker) ? CursorActionEnum.Show : CursorActionEnum.Hide), audioMarker.Position);
            }
            else
            {
                ret = SetAndDrawCursor(CursorTypeEnum.MarkerMove, (AudioMarkers.Contains(audioMarker) ? CursorActionEnum.Show : CursorActionEnum.Hide), audioMarker.Position);
            }

            var updPart = new Rectangle(
                                pos - MarkerHeads[audioMarker.Type].Width,
                                0,
                                2 * MarkerHeads[audioMarker.Type].Width,
                                m_TimeLineHeight - MarkerHeads[audioMarker.Type].Height);
            var region1 = tlHorizontal.MoveTimeScale(pbxWave.Graphics, tlHorizontal.CurrentStartTime, updPart.X, updPart.Width);
            ret.Union(region1);

            // If the Timeline updated with an older timestamp, update the left part of the waveform
            if (region1.Left < updPart.X)
            {
                // Widens the head redraw to cover whatever the timeline repainted further left.
                updPart.Width += (updPart.X - region1.Left);
                updPart.X = region1.Left;
            }
            ret.Union(DrawMarkers(updPart.X, updPart.Width, scrHorizontal.Value, true));

            return ret;
        }

        /// <summary>
        /// Sets new Position for cursor, status of it and draws it if showed
        /// </summary>
        /// <param name="cursor">Type of Cursor</param>
        /// <param name="action">What shall Cursor Do?</param>
        /// <param name="newPosition">Position of Cursor</param>
        private Region SetAndDrawCursor(CursorTypeEnum cursor, CursorActionEnum action, float newPosition)
        {
            // Returns the one-pixel columns that changed, for the caller to invalidate. Blink and
            // audio cursors keep position and visibility in m_Cursors; marker lines keep theirs in
            // ColumnStatus bits 1 and 2. Because painting is XOR, each branch paints only when the
            // wanted state differs from the recorded one and then updates the record.
            Region ret = new Region();

            bool deleteOldPos = false;
            bool drawNewPos = false;

            int bufferWidth = pbxWave.ImageBuffer.Width;
            // Pixel relative to the current scroll value; it may fall outside the buffer, in which
            // case PaintCursor does nothing.
            int xpos = TimeToRelativePixelInt(newPosition);

            switch (cursor)
            {
                case CursorTypeEnum.BlinkCursor:
                case CursorTypeEnum.AudioCursor:
                    {
                        int oldpos;
                        // Is there something to do at all?
                        lock (this)
                        {
                            oldpos = m_Cursors.GetPosition(cursor);
                            bool oldvis = m_Cursors.IsVisible(cursor);

                            switch (action)
                            {
                                // Clear and Hide both erase a visible cursor; Hide records the new
                                // position as invisible, Clear drops the position entirely.
                                case CursorActionEnum.Clear:
                                    if (oldvis)
                                    {
                                        PaintCursor(oldpos, m_CursorMask, m_CursorMaskShort);
                                        deleteOldPos = true;
                                    }
                                    m_Cursors.Clear(cursor);
                                    break;
                                case CursorActionEnum.Hide:
                                    if (oldvis)
                                    {
                                        PaintCursor(oldpos, m_CursorMask, m_CursorMaskShort);
                                        deleteOldPos = true;
                                    }
                                    m_Cursors.Activate(cursor, newPosition, xpos, bufferWidth, false);
                                    break;
                                case CursorActionEnum.Show:
                                    // Show at the same pixel while already visible changes
                                    // nothing; moving erases the old column before inverting the
                                    // new one.
                                    if (oldvis && oldpos != xpos)
                                    {
                                        PaintCursor(oldpos, m_CursorMask, m_CursorMaskShort);
                                        deleteOldPos = true;
                                    }
                                    if (!oldvis || oldpos != xpos)
                                    {
                                        PaintCursor(xpos, m_CursorMask, m_CursorMaskShort);
                                        drawNewPos = true;
                                    }
                                    m_Cursors.Activate(cursor, newPosition, xpos, bufferWidth, true);
                                    break;
                            }
                        }

                        if (deleteOldPos)
                        {
                            ret.Union(new Rectangle(oldpos, m_TimeLineHeight, 1, pbxWave.ImageBuffer.Height - m_TimeLineHeight));
                        }
                        if (drawNewPos)
                        {
                            ret.Union(new Rectangle(xpos, m_TimeLineHeight, 1, pbxWave.ImageBuffer.Height - m_TimeLineHeight));
                        }
                        break;
                    }
                case CursorTypeEnum.Marker:
                    lock (this)
                    {
                        // A marker outside the buffer has no column to toggle.
                        if (xpos < 0 || xpos >= bufferWidth)
                        {
                            break;
                        }

                        // Bit 1 set means this column currently holds an inverted marker line; the
                        // column is painted only when Show finds the bit off or Hide or Clear
                        // finds it on, and the bit is then flipped.
                        bool drawn = ((pbxWave.ColumnStatus[xpos] >> 1) & 0x1) == 1; // Waveform-Bit
                        if ((action == CursorActionEnum.Show && !drawn) ||
                            ((action == CursorActionEnum.Clear || action == CursorActionEnum.Hide) && drawn))
                        {
                            PaintCursor(xpos, m_MarkerMask, m_MarkerMaskShort);
                            pbxWave.ColumnStatus[xpos] = (byte)(pbxWave.ColumnStatus[xpos] ^ 0x2); // Toggle Waveform bit
                            drawNewPos = true;
                        }
                    }

                    if (drawNewPos)
                    {
                        ret.Union(new Rectangle(xpos, m_TimeLineHeight, 1, pbxWave.ImageBuffer.Height - m_TimeLineHeight));
                    }

                    break;
                case CursorTypeEnum.MarkerMove:
                    lock (this)
                    {
                        if (xpos < 0 || xpos >= bufferWidth)
                        {
                            break;
                        }

                        // Same scheme with bit 2, for the line of a marker being dragged.
                        bool drawn = ((pbxWave.ColumnStatus[xpos] >> 2) & 0x1) == 1; // Waveform-Bit
                        if ((action == CursorActionEnum.Show && !drawn) ||
                            ((action == CursorActionEnum.Clear || action == CursorActionEnum.Hide) && drawn))
                        {
                            PaintCursor(xpos, m_MarkerMoveMask, m_MarkerMoveMaskShort);
                            pbxWave.ColumnStatus[xpos] = (byte)(pbxWave.ColumnStatus[xpos] ^ 0x4); // Toggle Waveform bit
                            drawNewPos = true;
                        }

                        if (drawNewPos)
                        {
                            ret.Union(new Rectangle(xpos, m_TimeLineHeight, 1, pbxWave.ImageBuffer.Height - m_TimeLineHeight));
                        }
                    }
                    break;
            }
            return ret;
        }


        /// <summary>
        /// Paints a cursor (meaning inverting the cursor pixels).
        /// </summary>
        /// <param name="pos">X-Position of cursor</param>
        private unsafe void PaintCursor(int pos, uint longmask, ushort shortmask)
        {
            // Inverts one column of the buffer below the timeline by XORing the mask bytes into
            // each pixel; positions outside the buffer are ignored. The byte handling follows the
            // pixel size: four-byte pixels take all four uint mask bytes, three-byte pixels the
            // upper three, two-byte pixels the ushort mask.
            lock (pbxWave)
            {
                Bitmap bm = pbxWave.ImageBuffer;
                if (pos < 0 || pos >= bm.Width)
                {
                    return;
                }
                BitmapData bmd = null;
                try
                {
                    // Locks a column one pixel wide from the bottom of the timeline strip to the
                    // bottom of the buffer.
                    bmd = bm.LockBits(new Rectangle(pos, m_TimeLineHeight, Math.Min(1, bm.Width - pos), bm.Height - m_TimeLineHeight),
                        ImageLockMode.ReadWrite, bm.PixelFormat);
                    int PixelSize = Image.GetPixelFormatSize(bm.PixelFormat) / 8;

                    byte* B = (byte*)(void*)bmd.Scan0;
                    if (B == null)
                    {
                        return;
                    }
                    if (PixelSize == 4)
                    {
                        for (int i = 0; i < bmd.Height; i++)
                        {
                            B[3] = (byte)(B[3] ^ (byte)(longmask >> 24));
                            B[2] = (byte)(B[2] ^ (byte)((longmask >> 16) & 0xff));
                            B[1] = (byte)(B[1] ^ (byte)((longmask >> 8) & 0xff));
                            B[0] = (byte)(B[0] ^ (byte)(longmask & 0xff));
                            // Stride steps to the same column in the next row.
                            B += bmd.Stride;
                        }
                    }
                    else if (PixelSize == 3)
                    {
                        for (int i = 0; i < bmd.Height; i++)
                        {
                            B[2] = (byte)(B[2] ^ (byte)(longmask >> 24));
                            B[1] = (byte)(B[1] ^ (byte)((longmask >> 16) & 0xff));
                            B[0] = (byte)(B[0] ^ (byte)((longmask >> 8) & 0xff));
                            B += bmd.Stride;
                        }
                    }
                    else if (PixelSize == 2)
                    {
                        for (int i = 0; i < bmd.Height; i++)
                        {
                            B[1] = (byte)(B[1] ^ (byte)((shortmask >> 8) & 0xff));
                            B[0] = (byte)(B[0] ^ (byte)(shortmask & 0xff));
                            B += bmd.Stride;
                        }
                    }
                }
                finally
                {
                    if (bmd != null)
                    {
                        // Unlocking in finally keeps an exception from leaving the bitmap locked.
                        bm.UnlockBits(bmd);
                    }
                }
            }
        }
        #endregion


        #region How to handle Horizontal Zoom

        private void tbrZoomH_Scroll(object sender, EventArgs e)
        {
            try
            {
                this.ChangeZoomH();
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// xCoord is the mouse x when zooming by wheel; without it the zoom keeps the audio or
        /// blink cursor at its pixel.
        /// </summary>
        private void ChangeZoomH(int? xCoord = null)
        {
            SetHorizontalZoom(false, xCoord);
            FillBitmap();

            pbxWave.Invalidate();
            pbxWave.Update();
        }

        /// <summary>
        /// Applies tbrZoomH. The zoom factor is 2 to the power (Maximum - Value), so the slider's
        /// top value shows every Gpk value. It rebuilds the decimated data and colors, resizes the
        /// scrollbar and picks a scroll value that keeps an anchor time at the same pixel: the time
        /// under xCoord, else the audio cursor if present, else the blink cursor. With
        /// bLeaveScrollBar the old value is only rescaled and the marker bits are left as they are.
        /// </summary>
        private void SetHorizontalZoom(bool bLeaveScrollBar, int? xCoord = null)
        {
            if (m_AudioAnalysis == null)
                return;

            float posInSec = -1;
            if (xCoord.HasValue)
            {
                posInSec = RelativePixelToTimeInSec(xCoord.Value);
            }
            else
            {
                posInSec = m_Cursors.HasPosition(CursorTypeEnum.AudioCursor)
                    ? m_Cursors.GetPositionInSec(CursorTypeEnum.AudioCursor)
                    : m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);
                xCoord =
                    m_Cursors.HasPosition(CursorTypeEnum.AudioCursor)
                    ? m_Cursors.GetPosition(CursorTypeEnum.AudioCursor)
                    : m_Cursors.GetPosition(CursorTypeEnum.BlinkCursor);
            }

            // Maximum 8 and Value 1 give 2^7 = 128 Gpk values per column.
            int newZoom = (int)Math.Pow(2, tbrZoomH.Maximum - tbrZoomH.Value);
            CalcGpkAndColor(newZoom);
            int oldZoom = m_ZoomH;

            m_ZoomH = newZoom;

            scrHorizontal.Minimum = 0;
            // At the last scroll position the data end at four fifths of the view width, leaving
            // the final fifth empty.
            scrHorizontal.Maximum = Math.Max(0, m_GpkCurrent.Length - m_Width * 4 / 5);

            if (bLeaveScrollBar || posInSec == -1)
            {
                // Scroll value 400 with old zoom 4 and new zoom 2 becomes 800, the same data
                // position at the finer scale.
                scrHorizontal.Value = scrHorizontal.Value * oldZoom / m_ZoomH;
            }
            else
            {
                // An anchor time at absolute pixel 750 under x = 200 gives scroll value 550, then
                // clamped to the range.
                int val = (int)Math.Round(TimeToAbsolutePixel(posInSec) - xCoord.Value);
                if (val < 0)
                {
                    val = 0;
                }
                else if (val > scrHorizontal.Maximum)
                {
                    val = scrHorizontal.Maximum;
                }
                scrHorizontal.Value = val;
            }

            // The timeline gets the times of the first and the last visible column.
            tlHorizontal.SetNewTimeScale(pbxWave.Graphics, RelativePixelToTime(0), RelativePixelToTime(m_Width - 1), m_Width);
            if (!bLeaveScrollBar)
            {
                for (int i = 0; i < pbxWave.ColumnStatus.Length; i++)
                {
                    // Subtraction binds before &, so the mask is 0xFD, clearing the marker-line
                    // bit in every column because the full repaint that follows removes those
                    // lines.
                    pbxWave.ColumnStatus[i] = (byte)(pbxWave.ColumnStatus[i] & 0xff - 0x02);
                }
            }
        }

        /// <summary>
        /// Builds m_GpkCurrent with p_Group Gpk values merged per column by
        /// Helpers.DecimateVectorByte, ceil(length / p_Group) entries long, so 1000 values at 64
        /// give 16 columns. Each column then gets a color from the class distributions its Gpk
        /// range covers.
        /// </summary>
        private void CalcGpkAndColor(int p_Group)
        {
            if (m_AudioAnalysis == null)
                return;
            // Norming isnt't really neccsessary and does weird things
            // So just decimate
            if (p_Group == 1)
                m_GpkCurrent = m_AudioAnalysis.Gpk.ToArray();
            else
            {
                byte[] Gpk = m_AudioAnalysis.Gpk.ToArray();
                m_GpkCurrent = new byte[(int)Math.Ceiling((double)Gpk.Length / p_Group)];
                Helpers.DecimateVectorByte(Gpk, p_Group, m_GpkCurrent);
            }

            m_GpkCurrentColors = new Color[m_GpkCurrent.Length];
            for (int i = 0; i < m_GpkCurrent.Length; i++)
            {
                // Class steps at the start and end of the column's Gpk range: Gpk position minus
                // half a class window, divided by the class step, rounded and clamped to the valid
                // indices. With ClassSize 20, ClassStep 10 and p_Group 64, column 1 gets 54/10
                // rounded = 5 and 118/10 rounded = 12.
                int[] idx =
                {
                        // Map new Index to index for Class-Distribution
                        Math.Max(0, Math.Min(
                            (int)Math.Round((i * p_Group - m_AudioAnalysis.ClassSizeInGpkUnits / 2f) / m_AudioAnalysis.ClassStepInGpkUnits),
                            m_AudioAnalysis.Classes.Count - 1)),
                        Math.Max(0, Math.Min(
                            (int)Math.Round((((i + 1) * p_Group) - m_AudioAnalysis.ClassSizeInGpkUnits / 2f) / m_AudioAnalysis.ClassStepInGpkUnits),
                            m_AudioAnalysis.Classes.Count - 1))
                    };
                // When the range spans at most one step, the precomputed class color is reused.
                if (idx[0] >= idx[1] - 1)
                {
                    // Identical, so just push Color onto the Pile
                    m_GpkCurrentColors[i] = m_ClassOrigColors[idx[0]];
                }
                else
                {
                    // Otherwise the distributions from idx[0] up to but not including idx[1] are
                    // summed; CalcColor divides by the total, so the sum needs no normalizing.
                    // Clone keeps the analysis data itself unchanged.
                    float[] org = (float[])m_AudioAnalysis.Classes[idx[0]].Clone();
                    for (int j = idx[0] + 1; j < idx[1]; j++)
                    {
                        for (int k = 0; k < org.Length; k++)
                        {
                            org[k] += m_AudioAnalysis.Classes[j][k];
                        }
                    }
                    m_GpkCurrentColors[i] = CalcColor(org);
                }
            }
        }

        /// <summary>
        /// Sets the zoom slider so its lowest step fits the whole recording: maxZoom =
        /// ceil(log2(Gpk count / m_Width)), at least 0, with the slider running 0 to maxZoom + 1
        /// and starting at 1, which is zoom 2^maxZoom. 100000 values at width 971 give a ratio of
        /// about 103, maxZoom 7, zoom 128 and 782 columns, which fit the view.
        /// </summary>
        private void SetHorizontalZoomRange()
        {
            if (m_AudioAnalysis == null)
                return;
            int maxZoom = (int)Math.Max(Math.Ceiling(Math.Log((double)m_AudioAnalysis.Gpk.Count / m_Width) / Math.Log(2)), 0);
            tbrZoomH.Minimum = 0;
            tbrZoomH.Maximum = maxZoom + 1;
            tbrZoomH.Value = 1;

            SetHorizontalZoom(false);
        }
        #endregion


        #region How to handle vertical zoom

        /// <summary>
        /// Vertical zoom doubles per step, and the vertical scroll range grows to plus and minus
        /// ten per step, so step 3 gives zoom 8 and range -30 to 30. The whole waveform is
        /// repainted, so all column status is cleared first.
        /// </summary>
        private void tbrZoomV_ValueChanged(object sender, decimal value)
        {
            try
            {
                m_ZoomV = (int)Math.Pow(2, tbrZoomV.Value);

                this.scrVertical.Maximum = tbrZoomV.Value * 10;
                this.scrVertical.Minimum = -tbrZoomV.Value * 10;

                Array.Clear(pbxWave.ColumnStatus, 0, pbxWave.ColumnStatus.Length);
                FillBitmap();

                pbxWave.Invalidate();
                pbxWave.Update();
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }
        #endregion


        #region Draw Time and update Cursor
        /// <summary>
        /// Each tick redraws the play cursor, the blink cursor, the time label and the drag line
        /// and invalidates only their union. It then takes the current position, the play position
        /// while playing and otherwise the blink cursor or 0, for the marker check below.
        /// </summary>
        private void tmPosition_Tick(object sender, EventArgs e)
        {
            try
            {
                Region r = DrawAudioCursor();
                r.Union(DrawBlinkCursor());
                r.Union(DrawTime());
                r.Union(DrawMoveCursor());
                pbxWave.Invalidate(r);
                pbxWave.Update();

                float fCurPos;
                if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
                    fCurPos = !m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor)
                            ? 0
                            : m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);
                else
                    fCurPos = (float)m_Player.CurrentTotalSeconds;

                // The marker event fires only when the position moved and the marker at or before
                // it changed. Before the first marker it fires with null.
                if (m_CurrentPositionOnTick != fCurPos
                    && AudioMarkers != null
                    && AudioMarkers.Count > 0)
                {
                    var m = AudioMarkers
                        .FindAll(x => x.Position <= fCurPos)
                        .OrderByDescending(x => x.Position)
                        .FirstOrDefault();

                    if (m != m_CurrentMarkerOnTick)
                    {
                        MovedToNewMarkerEvent?.Invoke(m);
                        m_CurrentMarkerOnTick = m;
                    }
                }

                m_CurrentPositionOnTick = fCurPos;
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Formats the position as hours, minutes, seconds and milliseconds by turning seconds into
        /// DateTime ticks (seconds times 10,000,000); 3725.5 s prints 1:02:05.500. The hour comes
        /// from DateTime.Hour, so it restarts at 0 after 24 hours.
        /// </summary>
        private Rectangle DrawTime()
        {
            double pos;
            if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
            {
                pos = !m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor)
                          ? 0
                          : m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);
            }
            else
            {
                pos = m_Player.CurrentTotalSeconds;
            }

            DateTime dt = new DateTime(Convert.ToInt64(pos * 1000 * 1000 * 10));
            this.lblCursorTime.Text = string.Format("{0:0}:{1:00}:{2:00}.{3:000}", dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
            // The label bounds are returned so the tick includes them in its region.
            return new Rectangle(this.lblCursorTime.Left, this.lblCursorTime.Top, this.lblCursorTime.Width, this.lblCursorTime.Height);
        }

        /// <summary>
        /// Acts only while playing. When the play position is left of the view or at or past its
        /// middle, the view scrolls so the position sits in the middle, clamped to the scrollbar
        /// range. With width 971, scroll value 1000 and the cursor at absolute pixel 1500 (past
        /// 1485), the new value is 1015.
        /// </summary>
        private Region DrawAudioCursor()
        {
            Region ret = new Region();

            // draw audio cursor
            if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
                return ret;

            float curPlayPos = (float)m_Player.CurrentTotalSeconds;
            int xpos = TimeToAbsolutePixelInt(curPlayPos);

            // Scroll window
            if (xpos < scrHorizontal.Value
                || xpos >= m_Width / 2 + scrHorizontal.Value)
            {
                int newPos = Math.Max(scrHorizontal.Minimum, Math.Min(scrHorizontal.Maximum, xpos - m_Width / 2));
                // The buffer is shifted first, then the scrollbar takes the new value.
                ChangeScrollH(scrHorizontal.Value, newPos);
                scrHorizontal.Value = newPos;

                ret.Union(new Rectangle(0, 0, m_Width, m_Height));
            }

            ret.Union(SetAndDrawCursor(CursorTypeEnum.AudioCursor, CursorActionEnum.Show, curPlayPos));

            return ret;
        }

        /// <summary>
        /// Shows the cursor for the first 500 ms after the cursor manager's BlinkChangeTime and
        /// hides it for the next 500, comparing only millisecond fields; a difference below -500 is
        /// taken as a wrap past a second boundary. Change time 800 and current 100 give -700,
        /// corrected to 300, so the cursor shows.
        /// </summary>
        private Region DrawBlinkCursor()
        {
            var delta = DateTime.Now.Millisecond - m_Cursors.BlinkChangeTime;
            if (delta < -500)
                delta += 1000;
            CursorActionEnum action = (delta >= 0 && delta < 500 ? CursorActionEnum.Show : CursorActionEnum.Hide);
            return SetAndDrawCursor(CursorTypeEnum.BlinkCursor, action, m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor));
        }

        /// <summary>
        /// Draws the drag line at the dragged position; Show at a column already inverted does
        /// nothing.
        /// </summary>
        private Region DrawMoveCursor()
        {
            if (!m_DraggingMarker.IsDragging)
                return new Region();

            return SetAndDrawCursor(CursorTypeEnum.MarkerMove, CursorActionEnum.Show, m_DraggingMarker.CurrentPosition);
        }
        #endregion


        #region How to translate between pixel coords and time

        /// <summary>
        /// Converts an absolute pixel column, counted from the start of the data, to time: pixel *
        /// GpkSizeInSamples * zoom / SampleRate. 441 samples per Gpk value at 44100 Hz and zoom 4
        /// give 0.04 s per pixel, so pixel 250 is 10 s.
        /// </summary>
        private TimeSpan AbsolutePixelToTime(float p_Pixel)
        {
            if (m_AudioAnalysis == null)
                return new TimeSpan(0);
            return new TimeSpan((long)((p_Pixel) * m_AudioAnalysis.GpkSizeInSamples * m_ZoomH / m_AudioAnalysis.SampleRate * TimeSpan.TicksPerSecond));
        }

        private TimeSpan RelativePixelToTime(float p_Pixel)
        {
            if (m_AudioAnalysis == null)
                return new TimeSpan(0);
            return new TimeSpan((long)(RelativePixelToTimeInSec(p_Pixel) * TimeSpan.TicksPerSecond));
        }

        /// <summary>
        /// Relative pixels count from the left edge of the view, so the scroll value is added
        /// first.
        /// </summary>
        private float RelativePixelToTimeInSec(float p_Pixel)
        {
            if (m_AudioAnalysis == null)
                return 0;
            return (p_Pixel + scrHorizontal.Value) * m_AudioAnalysis.GpkSizeInSamples * m_ZoomH / m_AudioAnalysis.SampleRate;
        }

        /// <summary>
        /// Inverse of RelativePixelToTimeInSec, rounded to a whole column; the result may be
        /// negative or beyond the view.
        /// </summary>
        private int TimeToRelativePixelInt(float p_TimeInSeconds)
        {
            if (m_AudioAnalysis == null)
                return 0;
            return TimeToAbsolutePixelInt(p_TimeInSeconds) - scrHorizontal.Value;
        }

        private float TimeToAbsolutePixel(float p_TimeInSeconds)
        {
            if (m_AudioAnalysis == null)
                return 0;
            // At 0.04 s per pixel, 10 s maps to pixel 250.
            return p_TimeInSeconds / (m_AudioAnalysis.GpkSizeInSamples * m_ZoomH) * m_AudioAnalysis.SampleRate;
        }

        private int TimeToAbsolutePixelInt(float p_TimeInSeconds)
        {
            if (m_AudioAnalysis == null)
                return 0;
            return (int)Math.Round(TimeToAbsolutePixel(p_TimeInSeconds));
        }
        #endregion


        /// <summary>
        /// Hit test that passes half the head width, converted to seconds at the current zoom, as
        /// the tolerance to AudioMarker.IsWithin.
        /// </summary>
        private bool IsMarkerCloseEnough(AudioMarker p_AudioMarker, float p_Time)
        {
            return p_AudioMarker.IsWithin(p_Time, (float)AbsolutePixelToTime(MarkerHeads[p_AudioMarker.Type].Width / 2f).TotalSeconds);
        }

        /// <summary>
        /// This is a map from the current classes to a 3 dimensional color space.
        /// Colors are taken as linear combination of the classes. 
        /// Saturation is determined by the share of classification, value remains more or less constant.
        /// Hue is determined by the actual class
        /// </summary>
        /// <param name="classDistribution">Array with Distribution of Classes</param>
        /// <returns></returns>
        private Color CalcColor(float[] classDistribution)
        {
            try
            {
                // x is the distribution-weighted mean of the class color positions and so lies
                // between 0 and 1; dividing by the total lets summed distributions pass unscaled.
                // Each channel is then slope * x + offset from the last segment whose key is below
                // x. The class count picks both tables; a count without an entry or a channel
                // outside 0 to 255 throws and ends in the catch as black.
                float x = 0;
                float y = 0;

                for (int i = 0; i < classDistribution.Length; i++)
                {
                    x += classDistribution[i] * m_ClassColorMapping[classDistribution.Length][i];
                    y += classDistribution[i];
                }
                x /= y;

                float[] retval = new float[3];

                var dict = m_ColorDict[classDistribution.Length];

                for (int i = 0; i < retval.Length; i++)
                {
                    float[] curr = dict[i].Values[0];
                    int j = 1;
                    // The first key is 0, so the search starts at segment 1; a value exactly on a
                    // key stays in the lower segment because of the strict comparison.
                    while (j < dict[i].Count && dict[i].Keys[j] < x)
                    {
                        curr = dict[i].Values[j++];
                    }

                    retval[i] = x * curr[0] + curr[1];
                }
                // In the jet table, x = 0 gives (0, 0, 128) and x = 1 gives (128, 0, 0).
                return Color.FromArgb(
                    (int)Math.Round(255 * retval[0]),
                    (int)Math.Round(255 * retval[1]),
                    (int)Math.Round(255 * retval[2]));
            }
            catch
            {
                return Color.Black;
            }
        }


        /// <summary>
        /// Three cases. Stopped without a blink cursor, playback resumes from the player's current
        /// position. Playing without a blink cursor, it jumps back to where this playback started.
        /// With a blink cursor, the cursor is cleared and playback seeks to it, starting if needed,
        /// and that becomes the start point. The audio cursor is then shown at the start point.
        /// </summary>
        public void Play()
        {
            Region r = new Region();

            if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing
                && !m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor))
            {
                m_PlayStartedOn = (float)m_Player.CurrentTotalSeconds;
                m_Player.Play();
            }
            else if (!m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor)
                && m_Player.AudioPlaybackState == AudioPlaybackStateEnum.Playing)
            {
                m_Player.SetPosition(m_PlayStartedOn);
            }
            else
            {
                // remove cursor
                float f = m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);
                // Clearing the blink cursor lets a later Stop place a new one where playback
                // paused.
                r.Union(SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Clear, -1));

                m_Player.SetPosition(f);
                m_PlayStartedOn = f;
                if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
                {
                    m_Player.Play();
                }
            }

            r.Union(SetAndDrawCursor(CursorTypeEnum.AudioCursor, CursorActionEnum.Show, m_PlayStartedOn));
            pbxWave.Invalidate(r);

            m_LastPrevMarker = -1;
            btnPlay.Pressed = RoundButton.PressedState.On;
        }

        /// <summary>
        /// Calls the player's Pause and erases the audio cursor; when no blink cursor exists, a
        /// blink cursor is set at the player's current position. Play reads that position again
        /// when it resumes without a blink cursor.
        /// </summary>
        public void Stop()
        {
            m_Player.Pause();

            Region r = new Region();

            // redray audio cursor
            r.Union(SetAndDrawCursor(CursorTypeEnum.AudioCursor, CursorActionEnum.Clear, -1));

            if (!m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor))
            {
                r.Union(SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Show, (float)m_Player.CurrentTotalSeconds));
            }

            m_PlayStartedOn = -1;
            m_LastPrevMarker = -1;
            btnPlay.Pressed = RoundButton.PressedState.Off;

            pbxWave.Invalidate(r);
        }

        private void btnPlay_Click(object sender, EventArgs e)
        {
            try
            {
                if (btnPlay.Enabled)
                    Play();
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            try
            {
                if (btnStop.Enabled)
                    Stop();
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        private void btnNextMarker_Click(object sender, EventArgs e)
        {
            try
            {
                if (btnNextMarker.Enabled)
                    this.NextMarker();
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Finds the first marker strictly after the current position (the blink cursor or 0 when
        /// stopped, the play position when playing) and goes there, or to the end of the recording
        /// if none. When stopped the view is centred and the blink cursor moved; while playing only
        /// the player seeks.
        /// </summary>
        public void NextMarker()
        {
            // Get Next Marker 
            Region r = new Region();
            AudioMarker m;
            if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
            {
                float fCurPos = !m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor)
                                    ? 0
                                    : m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);

                m = AudioMarkers.FindAll(x => x.Position > fCurPos)
                    .OrderBy(x => x.Position).FirstOrDefault();

                float newPos = m == null ? (float)m_Player.TotalTotalSeconds : m.Position;

                r.Union(SetScrollHPosition(newPos));
                r.Union(SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Show, newPos));

                pbxWave.Invalidate(r);
            }
            else
            {
                float fCurPos = (float)m_Player.CurrentTotalSeconds;

                m = AudioMarkers.FindAll(x => x.Position > fCurPos)
                    .OrderBy(x => x.Position).FirstOrDefault();

                float newPos = m == null ? (float)m_Player.TotalTotalSeconds : m.Position;

                m_Player.SetPosition(newPos);
            }

            m_LastPrevMarker = -1;

            if (CursorToMarkerEvent != null && m != null)
            {
                CursorToMarkerEvent(m);
            }
        }

        private void btnPrevMarker_Click(object sender, EventArgs e)
        {
            try
            {
                if (btnPrevMarker.Enabled)
                    this.PreviousMarker();
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Mirrors NextMarker with markers strictly before the position, falling back to 0.
        /// </summary>
        public void PreviousMarker()
        {
            Region r = new Region();
            AudioMarker m;
            if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
            {
                float fCurPos = !m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor)
                                    ? 0
                                    : m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);

                m = AudioMarkers.FindAll(x => x.Position < fCurPos)
                    .OrderByDescending(x => x.Position).FirstOrDefault();

                float newPos = m == null ? 0 : m.Position;

                r.Union(SetScrollHPosition(newPos));
                r.Union(SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Show, newPos));

                pbxWave.Invalidate(r);

                m_LastPrevMarker = -1;
            }
            else
            {
                float fCurPos = (float)m_Player.CurrentTotalSeconds;

                m = AudioMarkers.FindAll(x => x.Position < fCurPos)
                    .OrderByDescending(x => x.Position).FirstOrDefault();

                float newPos = m == null ? 0 : m.Position;

                // While playing, the position has already moved past the marker just jumped to, so
                // a second press within a second would find it again; the search then looks before
                // the position minus one second. Markers at 10 and 20 s, a jump to 20 and a second
                // press at 20.3 s lead to 10.
                if (newPos == m_LastPrevMarker && fCurPos - newPos < 1)
                {
                    m = AudioMarkers.FindAll(x => x.Position < fCurPos - 1)
                        .OrderByDescending(x => x.Position).FirstOrDefault();

                    newPos = m == null ? 0 : m.Position;
                }

                m_LastPrevMarker = newPos;

                m_Player.SetPosition(newPos);
            }

            if (CursorToMarkerEvent != null && m != null)
            {
                CursorToMarkerEvent(m);
            }
        }

        /// <summary>
        /// Moves the blink cursor by the time width of one pixel at the current zoom, clamped to 0
        /// and the total length, and only while stopped; at 0.04 s per pixel, 10 s moves to 10.04
        /// s.
        /// </summary>
        public void NudgeCursor(bool bRight)
        {
            if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
            {
                float curPos = !m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor)
                                    ? 0
                                    : m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);
                int u = TimeToRelativePixelInt(curPos);
                float x = curPos + (bRight ? 1 : -1) * (RelativePixelToTimeInSec(u + 1) - RelativePixelToTimeInSec(u));
                x = Math.Min(Math.Max(x, 0), (float)m_Player.TotalTotalSeconds);
                pbxWave.Invalidate(SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Show, x));
            }
        }

        /// <summary>
        /// Only while stopped: centres the view on the start or the end and puts the blink cursor
        /// there.
        /// </summary>
        public void BeginningEnd(bool bBeginning)
        {
            if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
            {
                float fPos = bBeginning ? 0 : (float)m_Player.TotalTotalSeconds;

                Region r = new Region();

                r.Union(SetScrollHPosition(fPos));
                r.Union(SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Show, fPos));

                pbxWave.Invalidate(r);

                m_LastPrevMarker = -1;
            }
        }

        /// <summary>
        /// The player calls this when the audio ends, possibly off the UI thread, so Stop is
        /// marshalled through Invoke when needed.
        /// </summary>
        private void m_Audio_Ending(object sender, EventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke((MethodInvoker)(() => Stop()));
                }
                else
                {
                    Stop();
                }
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Adds a marker at a given pixel (context menu), else at the play position while playing,
        /// else at the blink cursor, and reports it as added.
        /// </summary>
        private void DropMarker(int? p_RelativePosition)
        {
            float pos;
            if (p_RelativePosition != null)
            {
                pos = RelativePixelToTimeInSec(p_RelativePosition.Value);
            }
            else if (m_Player.AudioPlaybackState == AudioPlaybackStateEnum.Playing)
            {
                pos = (float)m_Player.CurrentTotalSeconds;
            }
            else
            {
                pos = m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);
            }

            // A position of -1 ends the method without adding a marker.
            if (pos == -1)
                return;

            AudioMarker m = AddMarker(pos, null);

            if (MarkerChangedEvent != null)
            {
                MarkerChangedEvent(m, MarkerChangeType.mcAdded);
            }
        }

        /// <summary>
        /// Context-menu removal: the marker nearest the clicked time is removed only if it is
        /// within the head-width hit tolerance and its SongID is int.MinValue. It leaves the list
        /// before RedrawMarker runs, so the redraw hides its line.
        /// </summary>
        private void DeleteMarker(int p_RelativePosition)
        {
            if (AudioMarkers.Count == 0)
                return;

            float fPos = RelativePixelToTimeInSec(p_RelativePosition);
            AudioMarker closest = AudioMarkers.OrderBy(x => Math.Abs(x.Position - fPos)).First();

            if (IsMarkerCloseEnough(closest, fPos) && closest.SongID == int.MinValue)
            {
                AudioMarkers.Remove(closest);

                if (MarkerChangedEvent != null)
                {
                    MarkerChangedEvent(closest, MarkerChangeType.mcDeleted);
                }
                pbxWave.Invalidate(RedrawMarker(closest));
                pbxWave.Update();
            }
        }

        /// <summary>
        /// Places a marker at the rounded position, either a new one tied to this recording or
        /// p_OrigAudioMarker moved there, draws its line and head, and inserts it so AudioMarkers
        /// stays sorted by position.
        /// </summary>
        private AudioMarker AddMarker(float p_Position, AudioMarker p_OrigAudioMarker)
        {
            float fRoundPos = RoundPosition(p_Position);

            AudioMarker m;
            if (p_OrigAudioMarker == null)
            {
                m = new AudioMarker()
                {
                    AudioID = m_AudioId,
                    ShortFileName = Path.GetFileNameWithoutExtension(FileName),
                    Type = MarkerType.mtNormal,
                    Position = fRoundPos,
                    MarkerCollection = AudioMarkers,
                };
            }
            else
            {
                m = p_OrigAudioMarker;
                m.Position = fRoundPos;
            }
            Region rg = DrawMarker(m, fRoundPos, false);

            // Then erste Element, dessen Position größer ist (Marker werden der Reihe nach gespeichert)
            int i;
            // Stops at the first marker at or after the new position, so an equal position is
            // inserted before the existing one.
            for (i = 0; i < AudioMarkers.Count() && AudioMarkers[i].Position < m.Position; i++)
            { }

            AudioMarkers.Insert(i, m);

            pbxWave.Invalidate(rg);
            pbxWave.Update();

            return m;
        }

        /// <summary>
        /// Replaces a time with the coarsest round value that still maps to the same pixel, trying
        /// denominators 1, 2, 4, 8, 10, 20, 50, 100, 200, 400 and 800 (at 8 and 20 the value jumps
        /// to 5 and 25 before doubling), rounding up first and then down, each kept to two
        /// decimals. 7.41 s at 0.1 s per pixel (column 74) fails for 1, 2 and 4 and becomes 7.38
        /// from 59/8 = 7.375. If nothing matches, the last rounded-down value is returned.
        /// </summary>
        private float RoundPosition(float position)
        {
            int sourcePos = TimeToRelativePixelInt(position);
            float retVal = position;

            for (int decadeRound = 1; decadeRound <= 1000; decadeRound *= 2)
            {
                retVal = (float)Math.Round(Math.Ceiling(position * decadeRound) / decadeRound, 2);

                if (TimeToRelativePixelInt(retVal) == sourcePos)
                    break;

                retVal = (float)Math.Round(Math.Floor(position * decadeRound) / decadeRound, 2);

                if (TimeToRelativePixelInt(retVal) == sourcePos)
                    break;

                if (decadeRound == 8)
                {
                    decadeRound = 5;
                }
                else if (decadeRound == 20)
                {
                    decadeRound = 25;
                }
            }

            return retVal;
        }


        /// <summary>
        /// Left click moves the blink cursor to the rounded time under the mouse; right click in
        /// the timeline strip opens the marker menu and stores the x position for it.
        /// </summary>
        private void pbxWave_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    float curPos = RelativePixelToTimeInSec(e.X);
                    curPos = RoundPosition(curPos);

                    pbxWave.Invalidate(SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Show, curPos));
                }
                else if (e.Button == MouseButtons.Right && e.Y < m_TimeLineHeight)
                {
                    m_MouseRightClickCoords = e.X;
                    mnuMarker.Show(pbxWave, e.X, e.Y);
                }
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }


        /// <summary>
        /// Catches these keys before the base class handles them, for example as focus navigation,
        /// and sends them to WaveEditor_KeyDown; returning true marks them as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Left || keyData == Keys.Right
            || keyData == (Keys.Control | Keys.Right)
            || keyData == (Keys.Control | Keys.Left)
            || keyData == (Keys.Shift | Keys.Right)
            || keyData == (Keys.Shift | Keys.Left)
            || keyData == Keys.F9
            || keyData == Keys.Space
            || keyData == Keys.Insert
            || keyData == Keys.Delete
            || keyData == Keys.Home
            || keyData == Keys.End)
            {
                WaveEditor_KeyDown(this, new KeyEventArgs(keyData));
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        /// <summary>
        /// Ignored while btnPlay is disabled, that is while no recording is ready. Space and F9
        /// toggle playback, Insert adds a marker, Delete removes the one near the blink cursor,
        /// Home and End jump to the ends, and the arrows nudge the cursor, jump between markers
        /// with Control or move the nearby marker with Shift. The modifier comes from ModifierKeys,
        /// read live, not from the event arguments.
        /// </summary>
        public void WaveEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (!btnPlay.Enabled)
                return;

            try
            {
                if (e.KeyCode == Keys.Space || e.KeyCode == Keys.F9)
                {
                    if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
                    {
                        Play();
                    }
                    else
                    {
                        Stop();
                    }
                }
                else if (e.KeyCode == Keys.Insert)
                {
                    this.DropMarker(null);
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    DeleteMarker();
                }
                else if (e.KeyCode == Keys.Right)
                {
                    if (ModifierKeys == Keys.Control)
                    {
                        this.NextMarker();
                    }
                    else if (ModifierKeys == Keys.Shift)
                    {
                        MoveMarker(true);
                    }
                    else
                    {
                        this.NudgeCursor(true);
                    }
                }
                else if (e.KeyCode == Keys.Left)
                {
                    if (ModifierKeys == Keys.Control)
                    {
                        this.PreviousMarker();
                    }
                    else if (ModifierKeys == Keys.Shift)
                    {
                        MoveMarker(false);
                    }
                    else
                    {
                        this.NudgeCursor(false);
                    }
                }
                else if (e.KeyCode == Keys.Home)
                {
                    this.BeginningEnd(true);
                }
                else if (e.KeyCode == Keys.End)
                {
                    this.BeginningEnd(false);
                }
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Keyboard removal, only while stopped: the marker within a third of a head width of the
        /// blink cursor is removed, its line and head erased, and the removal reported.
        /// </summary>
        private void DeleteMarker()
        {
            if (m_Player.AudioPlaybackState == AudioPlaybackStateEnum.Playing)
                return;

            // get real pos
            float fPos = !m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor)
                                    ? 0
                                    : m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);
            int relPos = TimeToRelativePixelInt(fPos);
            AudioMarker m = GetClosestMarkerToCursor(relPos);
            if (m != null)
            {
                Region r = new Region();
                AudioMarkers.Remove(m);
                r.Union(RedrawMarker(m));
                pbxWave.Invalidate(r);

                if (MarkerChangedEvent != null)
                {
                    MarkerChangedEvent(m, MarkerChangeType.mcDeleted);
                }
            }
        }

        /// <summary>
        /// Only while stopped: the marker near the blink cursor is set one pixel's worth of time
        /// from the cursor position, clamped to the recording, and the blink cursor follows it. It
        /// is taken out of the list and redrawn, which erases it, then appended with Add and
        /// redrawn, which draws it at the new place.
        /// </summary>
        private void MoveMarker(bool bRight)
        {
            if (m_Player.AudioPlaybackState == AudioPlaybackStateEnum.Playing)
                return;

            // get real pos
            float fPos = !m_Cursors.HasPosition(CursorTypeEnum.BlinkCursor)
                                    ? 0
                                    : m_Cursors.GetPositionInSec(CursorTypeEnum.BlinkCursor);
            int relPos = TimeToRelativePixelInt(fPos);
            AudioMarker m = GetClosestMarkerToCursor(relPos);
            if (m != null)
            {
                Region r = new Region();
                AudioMarkers.Remove(m);
                r.Union(RedrawMarker(m));

                float x = fPos + (bRight ? 1 : -1) * (RelativePixelToTimeInSec(relPos + 1) - RelativePixelToTimeInSec(relPos));
                m.Position = Math.Min(Math.Max(x, 0), (float)m_Player.TotalTotalSeconds);
                AudioMarkers.Add(m);

                r.Union(RedrawMarker(m));
                r.Union(SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Show, m.Position));
                pbxWave.Invalidate(r);

                if (MarkerChangedEvent != null)
                {
                    MarkerChangedEvent(m, MarkerChangeType.mcMoved);
                }
            }
        }

        /// <summary>
        /// Each wheel notch is 120 units of Delta. With Control it changes the zoom slider by one
        /// step per notch around the mouse x, a positive Delta raising the value and so lowering
        /// the zoom factor; without Control it scrolls SmallChange pixels per notch. Values are
        /// clamped to the slider and scrollbar ranges, and nothing is redrawn when they stay the
        /// same.
        /// </summary>
        private void pbxWave_MouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                int newVal = e.Delta / 120;
                if (ModifierKeys == Keys.Control)
                {
                    newVal += tbrZoomH.Value;
                    newVal = Math.Min(Math.Max(newVal, tbrZoomH.Minimum), tbrZoomH.Maximum);
                    if (newVal != tbrZoomH.Value)
                    {
                        tbrZoomH.Value = newVal;
                        this.ChangeZoomH(e.X);
                    }
                }
                else
                {
                    newVal = newVal * scrHorizontal.SmallChange + scrHorizontal.Value;
                    newVal = Math.Min(Math.Max(newVal, scrHorizontal.Minimum), scrHorizontal.Maximum);
                    if (newVal != scrHorizontal.Value)
                    {
                        ChangeScrollH(scrHorizontal.Value, newVal);
                        scrHorizontal.Value = newVal;

                        pbxWave.Invalidate();
                        pbxWave.Update();
                    }
                }
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Both menu items act at the x position stored when the menu was opened.
        /// </summary>
        private void mnuMarker_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                if (e.ClickedItem == miDropMarker)
                {
                    DropMarker(m_MouseRightClickCoords);
                }
                else if (e.ClickedItem == miDeleteMarker)
                {
                    DeleteMarker(m_MouseRightClickCoords);
                }
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// Returns the marker nearest the time at coordX if it is closer than a third of a head
        /// width in time, else null; also null with no markers or a negative coordinate. This is
        /// tighter than the half width used by IsMarkerCloseEnough.
        /// </summary>
        private AudioMarker GetClosestMarkerToCursor(int coordX)
        {
            if (AudioMarkers.Count > 0 && coordX >= 0)
            {
                float fPos = RelativePixelToTimeInSec(coordX);

                float tol = (float)AbsolutePixelToTime(MarkerHeads[MarkerType.mtNormal].Width / 3f).TotalSeconds;
                AudioMarker closest = AudioMarkers.OrderBy(x => Math.Abs(x.Position - fPos)).First();
                if (Math.Abs(closest.Position - fPos) < tol)
                {
                    return closest;
                }
            }
            return null;
        }


        /// <summary>
        /// During a drag, the drag line is erased at the old position and drawn at the new one.
        /// Otherwise the mouse cursor and tooltip follow what is under the mouse: a hand with the
        /// marker's tooltip near a marker in the timeline, the default arrow elsewhere in the
        /// timeline, and a text cursor over the waveform.
        /// </summary>
        private void pbxWave_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {

                if (m_DraggingMarker.IsDragging)
                {
                    Region r = SetAndDrawCursor(CursorTypeEnum.MarkerMove, CursorActionEnum.Hide,
                                m_DraggingMarker.CurrentPosition);
                    m_DraggingMarker.CurrentPosition = RelativePixelToTimeInSec(e.X);

                    r.Union(SetAndDrawCursor(CursorTypeEnum.MarkerMove, CursorActionEnum.Show,
                        m_DraggingMarker.CurrentPosition));

                    pbxWave.Invalidate(r);
                    pbxWave.Update();
                }
                else
                {
                   // If mouse is in timeline show tooltips for markers
                    if (e.Y < m_TimeLineHeight)
                    {
                        AudioMarker m = GetClosestMarkerToCursor(e.X);
                        if (m != null)
                        {
                            if (m_ToolTip.GetToolTip(pbxWave) != m.ToolTipString)
                                m_ToolTip.SetToolTip(pbxWave, m.ToolTipString);

                            if (pbxWave.Cursor != Cursors.Hand)
                                pbxWave.Cursor = Cursors.Hand;
                        }
                        else
                        {
                            if (pbxWave.Cursor != Cursors.Default)
                                pbxWave.Cursor = Cursors.Default;
                        }
                    }
                    else
                    {
                        if (pbxWave.Cursor != Cursors.IBeam)
                            pbxWave.Cursor = Cursors.IBeam;
                    }

                }
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        /// <summary>
        /// A left press in the timeline near a marker starts a drag: the marker becomes mtMoving,
        /// its normal line is hidden, and RedrawMarker draws the moving line and head while the
        /// marker is still in the list.
        /// </summary>
        private void pbxWave_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (AudioMarkers.Count > 0 && e.Button == MouseButtons.Left &&
                    e.Y < m_TimeLineHeight)
                {
                    float t = RelativePixelToTimeInSec(e.X);
                    t = RoundPosition(t);
                    AudioMarker m = AudioMarkers.OrderBy(x => Math.Abs(x.Position - t)).First();
                    if (IsMarkerCloseEnough(m, t))
                    {
                        m_DraggingMarker.IsDragging = true;
                        m_DraggingMarker.AudioMarkerDragged = m;

                        m.Type = MarkerType.mtMoving;
                        m_DraggingMarker.CurrentPosition = m.Position;

                        Region r = SetAndDrawCursor(CursorTypeEnum.Marker, CursorActionEnum.Hide, m.Position);
                        r.Union(RedrawMarker(m));
                        pbxWave.Invalidate(r);
                        pbxWave.Update();

                        CursorToMarkerEvent?.Invoke(m);
                    }
                }
            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        private void pbxWave_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Ends a drag. The marker is taken out of the list and its drag line and moving line are
        /// erased. If released inside the box, or if its SongID is not int.MinValue, it becomes a
        /// normal marker again, is inserted at the drag position and reported as moved; otherwise
        /// it stays removed and is reported as deleted. IsDragging is cleared in finally so a
        /// failure cannot leave a drag running.
        /// </summary>
        private void pbxWave_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (m_DraggingMarker.IsDragging)
                {
                    AudioMarkers.Remove(m_DraggingMarker.AudioMarkerDragged);

                    Region r = SetAndDrawCursor(CursorTypeEnum.MarkerMove, CursorActionEnum.Hide,
                        m_DraggingMarker.CurrentPosition);
                    r.Union(RedrawMarker(m_DraggingMarker.AudioMarkerDragged));
                    pbxWave.Invalidate(r);


                    if (pbxWave.ClientRectangle.Contains(e.X, e.Y)
                        || m_DraggingMarker.AudioMarkerDragged.SongID != int.MinValue)
                    {
                        m_DraggingMarker.AudioMarkerDragged.Type = MarkerType.mtNormal;

                        AddMarker(m_DraggingMarker.CurrentPosition, m_DraggingMarker.AudioMarkerDragged);

                        if (MarkerChangedEvent != null)
                        {
                            MarkerChangedEvent(m_DraggingMarker.AudioMarkerDragged, MarkerChangeType.mcMoved);
                        }

                    }
                    else
                    {
                        if (MarkerChangedEvent != null)
                        {
                            MarkerChangedEvent(m_DraggingMarker.AudioMarkerDragged, MarkerChangeType.mcDeleted);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                WaveEditorError?.Invoke(this, new ErrorEventArgs(ex));
            }
            finally
            {
                m_DraggingMarker.IsDragging = false;
            }
        }

        /// <summary>
        /// Rebuilds the gradient and the buffer for the new size and repaints everything;
        /// SetHorizontalZoom(true) resizes the scrollbar range and keeps the scroll value, rescaled
        /// by an unchanged zoom. Errors during resizing are swallowed.
        /// </summary>
        private void pbxWave_Resize(object sender, EventArgs e)
        {
            try
            {
                m_Width = pbxWave.Width;
                m_Height = pbxWave.Height;
                m_BackgroundBrush.Dispose();
                m_BackgroundBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, m_Height),
                    Color.FromArgb(135, 143, 163), Color.White);
                pbxWave.CreateBuffer(m_Width + 1, m_Height);
                SetHorizontalZoom(true);
                FillBitmap();

                pbxWave.Invalidate();
                pbxWave.Update();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Starts loading a recording: checks that the file exists, takes over the given markers
        /// and links them to this list and file name, disables the controls, drops the old analysis
        /// so the placeholder is painted, and runs the analysis on the background worker. The view
        /// is filled in m_Background_RunWorkerCompleted; RunWorkerAsync throws if a previous load
        /// is still running.
        /// </summary>
        public void LoadAudio(string fileName, int audioId, ClassifierTypeEnum ct = ClassifierTypeEnum.FourClassDeep, bool bIgnoreLoad = false, List<AudioMarker> markers = null)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception("File " + fileName + " cannot be found.");
            }

            FileName = fileName;
            m_AudioId = audioId;

            AudioMarkers.Clear();
            if (markers != null)
                AudioMarkers.AddRange(markers);

            foreach (var m in AudioMarkers)
            {
                m.MarkerCollection = AudioMarkers;
                m.ShortFileName = Path.GetFileNameWithoutExtension(FileName);
            }

            Text = Path.GetFileNameWithoutExtension(FileName);

            this.DisableControls();

            // Releasing all memory might cause an unneccessary heavy load
            m_AudioAnalysis = null;
            m_GpkCurrent = null;

            FillBitmap();
            pbxWave.Invalidate();
            pbxWave.Update();

            // Make the control think, it is smarter then me...
            this.Invalidate(true);
            this.Update();

            m_Background.RunWorkerAsync(Tuple.Create<string, ClassifierTypeEnum, bool>(fileName, ct, bIgnoreLoad));
        }

        /// <summary>
        /// Stopped: centres the view and moves the blink cursor to the marker. Playing: seeks only
        /// when p_SetAlsoWhilePlaying is set.
        /// </summary>
        public void SetCursorToMarker(AudioMarker p_Marker, bool p_SetAlsoWhilePlaying)
        {
            if (m_Player.AudioPlaybackState != AudioPlaybackStateEnum.Playing)
            {
                Region r = new Region();
                r.Union(SetScrollHPosition(p_Marker.Position));
                r.Union(SetAndDrawCursor(CursorTypeEnum.BlinkCursor, CursorActionEnum.Show, p_Marker.Position));
                pbxWave.Invalidate(r);
            }
            else if (p_SetAlsoWhilePlaying)
            {
                m_Player.SetPosition(p_Marker.Position);
            }

            m_LastPrevMarker = -1;
        }

        /// <summary>
        /// Optionally replaces the marker list, then rebuilds all marker drawing from scratch: the
        /// timeline across the view, all column bits cleared, the heads drawn, and the waveform
        /// repainted, which draws every marker line again.
        /// </summary>
        public void UpdateMarkers(IEnumerable<AudioMarker> markers = null)
        {
            if (markers != null)
            {
                this.AudioMarkers.Clear();
                this.AudioMarkers.AddRange(markers);

                foreach (var m in AudioMarkers)
                {
                    m.MarkerCollection = AudioMarkers;
                }
            }

            tlHorizontal.MoveTimeScale(pbxWave.Graphics, tlHorizontal.CurrentStartTime, 0, m_Width);
            Array.Clear(pbxWave.ColumnStatus, 0, pbxWave.ColumnStatus.Length);
            DrawMarkers(0, m_Width, scrHorizontal.Value, true);
            FillBitmap();
            pbxWave.Invalidate();
        }

        /// <summary>
        /// Segments a recording by the Frequency COntours algorithm
        /// </summary>
        /// <param name="sensitivity">Sensitivity of Segmentation algorithm. Higher values will get more segments.</param>
        /// <param name="minSegLenInSec">Minimum Length of segment</param>
        /// <param name="useLengthDistribution">Shall the algorithm use a-priori knowledge to improve the results?</param>
        public void SegmentRecording(float sensitivity, float minSegLenInSec, bool useLengthDistribution)
        {
            // Replaces all markers with the times returned by Segmentation2018, each rounded and
            // inserted in order by AddMarker, without raising MarkerChangedEvent;
            // UpdateMarkers(null) then repaints the whole view.
            if (m_AudioAnalysis == null)
                return;
            Segmentation2018 seg = new Segmentation2018(m_AudioAnalysis, sensitivity, minSegLenInSec, useLengthDistribution);
            var retVal = seg.Segment();

            this.AudioMarkers.Clear();
            foreach (var t in retVal)
            {
                this.AddMarker(t, null);
            }

            UpdateMarkers(null);
        }

        /// <summary>
        /// Reuses the vertical-zoom handler for a full repaint, during which FillBitmap reads the
        /// checkbox for each column.
        /// </summary>
        private void chkDisableLabeling_CheckedChanged(object sender, EventArgs e)
        {
            this.tbrZoomV_ValueChanged(sender, this.tbrZoomV.Value);
        }

        /// <summary>
        /// Slider values 0, 1 and 2 pass 2, 1 and 0.5 to ChangeSampleRate; any other value changes
        /// nothing.
        /// </summary>
        private void tbrSampleRate_ValueChanged(object sender, decimal value)
        {
            switch (tbrSampleRate.Value)
            {
                case 0:
                    m_Player.ChangeSampleRate(2f);
                    break;
                case 1:
                    m_Player.ChangeSampleRate(1f);
                    break;
                case 2:
                    m_Player.ChangeSampleRate(.5f);
                    break;
            }
        }

        /// <summary>
        /// Drag state: whether a drag is running, the marker being dragged, and its current
        /// position in seconds, which is where the moving line is drawn and where the marker lands
        /// on release.
        /// </summary>
        private class MarkerDragging
        {
            public bool IsDragging { get; set; }

            public AudioMarker AudioMarkerDragged { get; set; }

            public float CurrentPosition { get; set; }
        }
    }
}
