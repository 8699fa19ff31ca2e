namespace WaveEditor
{
    using System.Windows.Forms;
    using WaveEditor.Controls;

    partial class WaveEditorControl : UserControl
    {

        private System.Windows.Forms.HScrollBar scrHorizontal;
        private System.Windows.Forms.VScrollBar scrVertical;
        private System.Windows.Forms.Panel pnlWave;
        private System.Windows.Forms.Timer tmPosition;
        private BitmapControl pbxWave;
        private Panel pnlScrollV;
        private RoundButton btnPlay;
        private RoundButton btnStop;
        private RoundButton btnPrevMarker;
        private RoundButton btnNextMarker;
        private Panel pnlScrollH;
        private MACTrackBar tbrZoomH;
        private MACTrackBar tbrZoomV;
        private ContextMenuStrip mnuMarker;
        private ToolStripMenuItem miDropMarker;
        private ToolStripMenuItem miDeleteMarker;
        private FlowLayoutPanel pnlLegend;
        private Panel panel1;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lblCursorTime;
        private Panel panel2;
        private CheckBox chkDisableLabeling;
        private ToolTip toolTip1;
        private Panel panel3;
        private Label label1;
        private MACTrackBar tbrSampleRate;
        private Label label2;
        private FlowLayoutPanel pnlAddLegend;

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaveEditorControl));
            this.scrHorizontal = new System.Windows.Forms.HScrollBar();
            this.scrVertical = new System.Windows.Forms.VScrollBar();
            this.pnlWave = new System.Windows.Forms.Panel();
            this.pbxWave = new WaveEditor.Controls.BitmapControl();
            this.pnlScrollV = new System.Windows.Forms.Panel();
            this.tbrZoomV = new WaveEditor.Controls.MACTrackBar();
            this.pnlScrollH = new System.Windows.Forms.Panel();
            this.tbrZoomH = new WaveEditor.Controls.MACTrackBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tmPosition = new System.Windows.Forms.Timer(this.components);
            this.mnuMarker = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miDropMarker = new System.Windows.Forms.ToolStripMenuItem();
            this.miDeleteMarker = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlLegend = new System.Windows.Forms.FlowLayoutPanel();
            this.chkDisableLabeling = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.tbrSampleRate = new WaveEditor.Controls.MACTrackBar();
            this.pnlAddLegend = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lblCursorTime = new System.Windows.Forms.Label();
            this.btnPlay = new WaveEditor.Controls.RoundButton();
            this.btnStop = new WaveEditor.Controls.RoundButton();
            this.btnPrevMarker = new WaveEditor.Controls.RoundButton();
            this.btnNextMarker = new WaveEditor.Controls.RoundButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pnlWave.SuspendLayout();
            this.pnlScrollV.SuspendLayout();
            this.pnlScrollH.SuspendLayout();
            this.mnuMarker.SuspendLayout();
            this.pnlLegend.SuspendLayout();
            this.panel3.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // scrHorizontal
            // 
            this.scrHorizontal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scrHorizontal.LargeChange = 128;
            this.scrHorizontal.Location = new System.Drawing.Point(0, 0);
            this.scrHorizontal.Maximum = 1024;
            this.scrHorizontal.Name = "scrHorizontal";
            this.scrHorizontal.Size = new System.Drawing.Size(896, 19);
            this.scrHorizontal.SmallChange = 16;
            this.scrHorizontal.TabIndex = 1;
            // 
            // scrVertical
            // 
            this.scrVertical.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scrVertical.LargeChange = 257;
            this.scrVertical.Location = new System.Drawing.Point(0, 0);
            this.scrVertical.Maximum = 128;
            this.scrVertical.Minimum = -128;
            this.scrVertical.Name = "scrVertical";
            this.scrVertical.Size = new System.Drawing.Size(19, 313);
            this.scrVertical.SmallChange = 64;
            this.scrVertical.TabIndex = 2;
            // 
            // pnlWave
            // 
            this.pnlWave.Controls.Add(this.pbxWave);
            this.pnlWave.Controls.Add(this.pnlScrollV);
            this.pnlWave.Controls.Add(this.pnlScrollH);
            this.pnlWave.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWave.Location = new System.Drawing.Point(0, 0);
            this.pnlWave.Name = "pnlWave";
            this.pnlWave.Size = new System.Drawing.Size(990, 407);
            this.pnlWave.TabIndex = 4;
            // 
            // pbxWave
            // 
            this.pbxWave.ColumnStatus = new byte[150];
            this.pbxWave.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.pbxWave.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbxWave.ImageBuffer = ((System.Drawing.Bitmap)(resources.GetObject("pbxWave.ImageBuffer")));
            this.pbxWave.Location = new System.Drawing.Point(0, 0);
            this.pbxWave.Name = "pbxWave";
            this.pbxWave.Size = new System.Drawing.Size(971, 388);
            this.pbxWave.TabIndex = 7;
            this.pbxWave.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pbxWave_MouseClick);
            this.pbxWave.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbxWave_MouseDown);
            this.pbxWave.MouseLeave += new System.EventHandler(this.pbxWave_MouseLeave);
            this.pbxWave.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbxWave_MouseMove);
            this.pbxWave.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbxWave_MouseUp);
            this.pbxWave.Resize += new System.EventHandler(this.pbxWave_Resize);
            // 
            // pnlScrollV
            // 
            this.pnlScrollV.Controls.Add(this.scrVertical);
            this.pnlScrollV.Controls.Add(this.tbrZoomV);
            this.pnlScrollV.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlScrollV.Location = new System.Drawing.Point(971, 0);
            this.pnlScrollV.Name = "pnlScrollV";
            this.pnlScrollV.Size = new System.Drawing.Size(19, 388);
            this.pnlScrollV.TabIndex = 10;
            // 
            // tbrZoomV
            // 
            this.tbrZoomV.BackColor = System.Drawing.Color.Transparent;
            this.tbrZoomV.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.tbrZoomV.CausesValidation = false;
            this.tbrZoomV.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tbrZoomV.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.tbrZoomV.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(125)))), ((int)(((byte)(123)))));
            this.tbrZoomV.IndentHeight = 0;
            this.tbrZoomV.IndentWidth = 0;
            this.tbrZoomV.Location = new System.Drawing.Point(0, 313);
            this.tbrZoomV.Maximum = 8;
            this.tbrZoomV.Minimum = 0;
            this.tbrZoomV.Name = "tbrZoomV";
            this.tbrZoomV.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.tbrZoomV.Size = new System.Drawing.Size(19, 75);
            this.tbrZoomV.TabIndex = 14;
            this.tbrZoomV.TabStop = false;
            this.tbrZoomV.TextTickStyle = System.Windows.Forms.TickStyle.None;
            this.tbrZoomV.TickColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(146)))), ((int)(((byte)(148)))));
            this.tbrZoomV.TickHeight = 1;
            this.tbrZoomV.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.tbrZoomV.TrackerColor = System.Drawing.Color.FromArgb(((int)(((byte)(24)))), ((int)(((byte)(130)))), ((int)(((byte)(198)))));
            this.tbrZoomV.TrackerSize = new System.Drawing.Size(14, 14);
            this.tbrZoomV.TrackLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(93)))), ((int)(((byte)(90)))));
            this.tbrZoomV.TrackLineHeight = 3;
            this.tbrZoomV.Value = 0;
            this.tbrZoomV.ValueChanged += new WaveEditor.Controls.ValueChangedHandler(this.tbrZoomV_ValueChanged);
            // 
            // pnlScrollH
            // 
            this.pnlScrollH.Controls.Add(this.scrHorizontal);
            this.pnlScrollH.Controls.Add(this.tbrZoomH);
            this.pnlScrollH.Controls.Add(this.panel1);
            this.pnlScrollH.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlScrollH.Location = new System.Drawing.Point(0, 388);
            this.pnlScrollH.Name = "pnlScrollH";
            this.pnlScrollH.Size = new System.Drawing.Size(990, 19);
            this.pnlScrollH.TabIndex = 8;
            // 
            // tbrZoomH
            // 
            this.tbrZoomH.BackColor = System.Drawing.Color.Transparent;
            this.tbrZoomH.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.tbrZoomH.CausesValidation = false;
            this.tbrZoomH.Dock = System.Windows.Forms.DockStyle.Right;
            this.tbrZoomH.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.tbrZoomH.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(125)))), ((int)(((byte)(123)))));
            this.tbrZoomH.IndentHeight = 0;
            this.tbrZoomH.IndentWidth = 2;
            this.tbrZoomH.Location = new System.Drawing.Point(896, 0);
            this.tbrZoomH.Maximum = 10;
            this.tbrZoomH.Minimum = 0;
            this.tbrZoomH.Name = "tbrZoomH";
            this.tbrZoomH.Size = new System.Drawing.Size(75, 19);
            this.tbrZoomH.TabIndex = 13;
            this.tbrZoomH.TabStop = false;
            this.tbrZoomH.TextTickStyle = System.Windows.Forms.TickStyle.None;
            this.tbrZoomH.TickColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(146)))), ((int)(((byte)(148)))));
            this.tbrZoomH.TickHeight = 1;
            this.tbrZoomH.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.tbrZoomH.TrackerColor = System.Drawing.Color.FromArgb(((int)(((byte)(24)))), ((int)(((byte)(130)))), ((int)(((byte)(198)))));
            this.tbrZoomH.TrackerSize = new System.Drawing.Size(14, 14);
            this.tbrZoomH.TrackLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(93)))), ((int)(((byte)(90)))));
            this.tbrZoomH.TrackLineHeight = 3;
            this.tbrZoomH.Value = 10;
            this.tbrZoomH.Scroll += new System.EventHandler(this.tbrZoomH_Scroll);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(971, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(19, 19);
            this.panel1.TabIndex = 14;
            // 
            // tmPosition
            // 
            this.tmPosition.Tick += new System.EventHandler(this.tmPosition_Tick);
            // 
            // mnuMarker
            // 
            this.mnuMarker.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miDropMarker,
            this.miDeleteMarker});
            this.mnuMarker.Name = "mnuMarker";
            this.mnuMarker.Size = new System.Drawing.Size(167, 48);
            this.mnuMarker.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mnuMarker_ItemClicked);
            // 
            // miDropMarker
            // 
            this.miDropMarker.Name = "miDropMarker";
            this.miDropMarker.Size = new System.Drawing.Size(166, 22);
            this.miDropMarker.Text = "Add segment";
            // 
            // miDeleteMarker
            // 
            this.miDeleteMarker.Name = "miDeleteMarker";
            this.miDeleteMarker.Size = new System.Drawing.Size(166, 22);
            this.miDeleteMarker.Text = "Remove segment";
            // 
            // pnlLegend
            // 
            this.pnlLegend.Controls.Add(this.chkDisableLabeling);
            this.pnlLegend.Controls.Add(this.label2);
            this.pnlLegend.Controls.Add(this.panel3);
            this.pnlLegend.Controls.Add(this.pnlAddLegend);
            this.pnlLegend.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLegend.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.pnlLegend.Location = new System.Drawing.Point(0, 0);
            this.pnlLegend.Name = "pnlLegend";
            this.pnlLegend.Size = new System.Drawing.Size(645, 43);
            this.pnlLegend.TabIndex = 13;
            this.pnlLegend.WrapContents = false;
            // 
            // chkDisableLabeling
            // 
            this.chkDisableLabeling.AutoSize = true;
            this.chkDisableLabeling.Dock = System.Windows.Forms.DockStyle.Left;
            this.chkDisableLabeling.Location = new System.Drawing.Point(15, 1);
            this.chkDisableLabeling.Margin = new System.Windows.Forms.Padding(15, 1, 0, 0);
            this.chkDisableLabeling.Name = "chkDisableLabeling";
            this.chkDisableLabeling.Size = new System.Drawing.Size(86, 42);
            this.chkDisableLabeling.TabIndex = 2;
            this.chkDisableLabeling.Tag = "SaveMe";
            this.chkDisableLabeling.Text = "Disable color";
            this.chkDisableLabeling.UseVisualStyleBackColor = true;
            this.chkDisableLabeling.CheckedChanged += new System.EventHandler(this.chkDisableLabeling_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Left;
            this.label2.Location = new System.Drawing.Point(116, 0);
            this.label2.Margin = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 43);
            this.label2.TabIndex = 16;
            this.label2.Text = "Playback speed:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.tbrSampleRate);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(201, 0);
            this.panel3.Margin = new System.Windows.Forms.Padding(0);
            this.panel3.MinimumSize = new System.Drawing.Size(80, 43);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(98, 43);
            this.panel3.TabIndex = 15;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(1, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "0,5      1        2";
            // 
            // tbrSampleRate
            // 
            this.tbrSampleRate.BackColor = System.Drawing.Color.Transparent;
            this.tbrSampleRate.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.tbrSampleRate.CausesValidation = false;
            this.tbrSampleRate.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.tbrSampleRate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(125)))), ((int)(((byte)(123)))));
            this.tbrSampleRate.IndentHeight = 0;
            this.tbrSampleRate.IndentWidth = 2;
            this.tbrSampleRate.Location = new System.Drawing.Point(4, 16);
            this.tbrSampleRate.Maximum = 2;
            this.tbrSampleRate.Minimum = 0;
            this.tbrSampleRate.Name = "tbrSampleRate";
            this.tbrSampleRate.Size = new System.Drawing.Size(75, 18);
            this.tbrSampleRate.TabIndex = 14;
            this.tbrSampleRate.TabStop = false;
            this.tbrSampleRate.TextTickStyle = System.Windows.Forms.TickStyle.None;
            this.tbrSampleRate.TickColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(146)))), ((int)(((byte)(148)))));
            this.tbrSampleRate.TickHeight = 1;
            this.tbrSampleRate.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.tbrSampleRate.TrackerColor = System.Drawing.Color.FromArgb(((int)(((byte)(24)))), ((int)(((byte)(130)))), ((int)(((byte)(198)))));
            this.tbrSampleRate.TrackerSize = new System.Drawing.Size(14, 14);
            this.tbrSampleRate.TrackLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(93)))), ((int)(((byte)(90)))));
            this.tbrSampleRate.TrackLineHeight = 3;
            this.tbrSampleRate.Value = 1;
            this.tbrSampleRate.ValueChanged += new WaveEditor.Controls.ValueChangedHandler(this.tbrSampleRate_ValueChanged);
            // 
            // pnlAddLegend
            // 
            this.pnlAddLegend.AutoSize = true;
            this.pnlAddLegend.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlAddLegend.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAddLegend.Location = new System.Drawing.Point(314, 0);
            this.pnlAddLegend.Margin = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.pnlAddLegend.MinimumSize = new System.Drawing.Size(50, 43);
            this.pnlAddLegend.Name = "pnlAddLegend";
            this.pnlAddLegend.Size = new System.Drawing.Size(50, 43);
            this.pnlAddLegend.TabIndex = 17;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.lblCursorTime);
            this.flowLayoutPanel1.Controls.Add(this.btnPlay);
            this.flowLayoutPanel1.Controls.Add(this.btnStop);
            this.flowLayoutPanel1.Controls.Add(this.btnPrevMarker);
            this.flowLayoutPanel1.Controls.Add(this.btnNextMarker);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(645, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(345, 43);
            this.flowLayoutPanel1.TabIndex = 14;
            // 
            // lblCursorTime
            // 
            this.lblCursorTime.AutoSize = true;
            this.lblCursorTime.Font = new System.Drawing.Font("Courier New", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblCursorTime.Location = new System.Drawing.Point(3, 11);
            this.lblCursorTime.Margin = new System.Windows.Forms.Padding(3, 11, 10, 0);
            this.lblCursorTime.Name = "lblCursorTime";
            this.lblCursorTime.Size = new System.Drawing.Size(153, 23);
            this.lblCursorTime.TabIndex = 2;
            this.lblCursorTime.Text = "0:00:00.000";
            // 
            // btnPlay
            // 
            this.btnPlay.FlatAppearance.BorderSize = 0;
            this.btnPlay.ImageDefault = ((System.Drawing.Icon)(resources.GetObject("btnPlay.ImageDefault")));
            this.btnPlay.ImageDisabled = ((System.Drawing.Icon)(resources.GetObject("btnPlay.ImageDisabled")));
            this.btnPlay.ImageDown = ((System.Drawing.Icon)(resources.GetObject("btnPlay.ImageDown")));
            this.btnPlay.ImageOver = ((System.Drawing.Icon)(resources.GetObject("btnPlay.ImageOver")));
            this.btnPlay.Location = new System.Drawing.Point(169, 3);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Pressed = WaveEditor.Controls.RoundButton.PressedState.Off;
            this.btnPlay.Size = new System.Drawing.Size(33, 33);
            this.btnPlay.TabIndex = 9;
            this.toolTip1.SetToolTip(this.btnPlay, "Play");
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // btnStop
            // 
            this.btnStop.FlatAppearance.BorderSize = 0;
            this.btnStop.ImageDefault = ((System.Drawing.Icon)(resources.GetObject("btnStop.ImageDefault")));
            this.btnStop.ImageDisabled = ((System.Drawing.Icon)(resources.GetObject("btnStop.ImageDisabled")));
            this.btnStop.ImageDown = ((System.Drawing.Icon)(resources.GetObject("btnStop.ImageDown")));
            this.btnStop.ImageOver = ((System.Drawing.Icon)(resources.GetObject("btnStop.ImageOver")));
            this.btnStop.Location = new System.Drawing.Point(208, 3);
            this.btnStop.Name = "btnStop";
            this.btnStop.Pressed = WaveEditor.Controls.RoundButton.PressedState.Ignore;
            this.btnStop.Size = new System.Drawing.Size(33, 33);
            this.btnStop.TabIndex = 10;
            this.btnStop.TabStop = false;
            this.toolTip1.SetToolTip(this.btnStop, "Stop");
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnPrevMarker
            // 
            this.btnPrevMarker.FlatAppearance.BorderSize = 0;
            this.btnPrevMarker.ImageDefault = ((System.Drawing.Icon)(resources.GetObject("btnPrevMarker.ImageDefault")));
            this.btnPrevMarker.ImageDisabled = ((System.Drawing.Icon)(resources.GetObject("btnPrevMarker.ImageDisabled")));
            this.btnPrevMarker.ImageDown = ((System.Drawing.Icon)(resources.GetObject("btnPrevMarker.ImageDown")));
            this.btnPrevMarker.ImageOver = ((System.Drawing.Icon)(resources.GetObject("btnPrevMarker.ImageOver")));
            this.btnPrevMarker.Location = new System.Drawing.Point(247, 3);
            this.btnPrevMarker.Name = "btnPrevMarker";
            this.btnPrevMarker.Pressed = WaveEditor.Controls.RoundButton.PressedState.Ignore;
            this.btnPrevMarker.Size = new System.Drawing.Size(33, 33);
            this.btnPrevMarker.TabIndex = 11;
            this.toolTip1.SetToolTip(this.btnPrevMarker, "Previous Marker");
            this.btnPrevMarker.UseVisualStyleBackColor = true;
            this.btnPrevMarker.Click += new System.EventHandler(this.btnPrevMarker_Click);
            // 
            // btnNextMarker
            // 
            this.btnNextMarker.FlatAppearance.BorderSize = 0;
            this.btnNextMarker.ImageDefault = ((System.Drawing.Icon)(resources.GetObject("btnNextMarker.ImageDefault")));
            this.btnNextMarker.ImageDisabled = ((System.Drawing.Icon)(resources.GetObject("btnNextMarker.ImageDisabled")));
            this.btnNextMarker.ImageDown = ((System.Drawing.Icon)(resources.GetObject("btnNextMarker.ImageDown")));
            this.btnNextMarker.ImageOver = ((System.Drawing.Icon)(resources.GetObject("btnNextMarker.ImageOver")));
            this.btnNextMarker.Location = new System.Drawing.Point(286, 3);
            this.btnNextMarker.Name = "btnNextMarker";
            this.btnNextMarker.Pressed = WaveEditor.Controls.RoundButton.PressedState.Ignore;
            this.btnNextMarker.Size = new System.Drawing.Size(33, 33);
            this.btnNextMarker.TabIndex = 12;
            this.toolTip1.SetToolTip(this.btnNextMarker, "Next Marker");
            this.btnNextMarker.UseVisualStyleBackColor = true;
            this.btnNextMarker.Click += new System.EventHandler(this.btnNextMarker_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.pnlLegend);
            this.panel2.Controls.Add(this.flowLayoutPanel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 407);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(990, 43);
            this.panel2.TabIndex = 15;
            // 
            // WaveEditorControl
            // 
            this.Controls.Add(this.pnlWave);
            this.Controls.Add(this.panel2);
            this.MinimumSize = new System.Drawing.Size(100, 150);
            this.Name = "WaveEditorControl";
            this.Size = new System.Drawing.Size(990, 450);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.WaveEditor_KeyDown);
            this.pnlWave.ResumeLayout(false);
            this.pnlScrollV.ResumeLayout(false);
            this.pnlScrollH.ResumeLayout(false);
            this.mnuMarker.ResumeLayout(false);
            this.pnlLegend.ResumeLayout(false);
            this.pnlLegend.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
