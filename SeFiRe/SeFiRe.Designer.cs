namespace SeFiRe
{
    partial class SeFiRe
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle noCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle timeCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeFiRe));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dgrMarkers = new System.Windows.Forms.DataGridView();
            this.colNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnOpenSeg = new System.Windows.Forms.Button();
            this.btnOpen = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.lblClassifier = new System.Windows.Forms.LinkLabel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.lblSettings = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.tbrSensitivity = new WaveEditor.Controls.MACTrackBar();
            this.btnSegment = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgrMarkers)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Controls.Add(this.panel2);
            this.splitContainer1.Panel2.Controls.Add(this.panel3);
            this.splitContainer1.Size = new System.Drawing.Size(1050, 637);
            this.splitContainer1.SplitterDistance = 394;
            this.splitContainer1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dgrMarkers);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(690, 239);
            this.panel1.TabIndex = 0;
            // 
            // dgrMarkers
            // 
            this.dgrMarkers.AllowUserToAddRows = false;
            this.dgrMarkers.AllowUserToResizeRows = false;
            this.dgrMarkers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgrMarkers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colNo,
            this.colTime,
            this.colDescription});
            this.dgrMarkers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgrMarkers.Location = new System.Drawing.Point(0, 0);
            this.dgrMarkers.Name = "dgrMarkers";
            this.dgrMarkers.RowHeadersWidth = 25;
            this.dgrMarkers.Size = new System.Drawing.Size(690, 239);
            this.dgrMarkers.TabIndex = 16;
            this.dgrMarkers.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.dgrMarkers_PreviewKeyDown);
            // 
            // colNo
            // 
            noCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.colNo.DefaultCellStyle = noCellStyle;
            this.colNo.HeaderText = "No";
            this.colNo.Name = "colNo";
            this.colNo.ReadOnly = true;
            this.colNo.Width = 30;
            // 
            // colTime
            // 
            timeCellStyle.Format = "T";
            timeCellStyle.NullValue = null;
            this.colTime.DefaultCellStyle = timeCellStyle;
            this.colTime.HeaderText = "Time";
            this.colTime.Name = "colTime";
            // 
            // colDescription
            // 
            this.colDescription.HeaderText = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.Width = 300;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnClear);
            this.panel2.Controls.Add(this.btnSave);
            this.panel2.Controls.Add(this.btnOpenSeg);
            this.panel2.Controls.Add(this.btnOpen);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(690, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(180, 239);
            this.panel2.TabIndex = 1;
            // 
            // btnClear
            // 
            this.btnClear.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnClear.Location = new System.Drawing.Point(0, 90);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(180, 30);
            this.btnClear.TabIndex = 9;
            this.btnClear.Text = "Clear Segmentation";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnSave
            // 
            this.btnSave.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnSave.Location = new System.Drawing.Point(0, 60);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(180, 30);
            this.btnSave.TabIndex = 8;
            this.btnSave.Text = "Save Segmentation";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnOpenSeg
            // 
            this.btnOpenSeg.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnOpenSeg.Location = new System.Drawing.Point(0, 30);
            this.btnOpenSeg.Name = "btnOpenSeg";
            this.btnOpenSeg.Size = new System.Drawing.Size(180, 30);
            this.btnOpenSeg.TabIndex = 7;
            this.btnOpenSeg.Text = "Open Segmentation";
            this.btnOpenSeg.UseVisualStyleBackColor = true;
            this.btnOpenSeg.Click += new System.EventHandler(this.btnOpenSeg_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnOpen.Location = new System.Drawing.Point(0, 0);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(180, 30);
            this.btnOpen.TabIndex = 0;
            this.btnOpen.Text = "Open Recording";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.groupBox2);
            this.panel3.Controls.Add(this.groupBox1);
            this.panel3.Controls.Add(this.btnSegment);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel3.Location = new System.Drawing.Point(870, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(180, 239);
            this.panel3.TabIndex = 2;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.panel5);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 121);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(3, 30, 3, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(180, 53);
            this.groupBox2.TabIndex = 10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Classifier (click to select)";
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.lblClassifier);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(3, 16);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(174, 34);
            this.panel5.TabIndex = 18;
            // 
            // lblClassifier
            // 
            this.lblClassifier.AutoSize = true;
            this.lblClassifier.Location = new System.Drawing.Point(3, 10);
            this.lblClassifier.Name = "lblClassifier";
            this.lblClassifier.Size = new System.Drawing.Size(141, 13);
            this.lblClassifier.TabIndex = 1;
            this.lblClassifier.TabStop = true;
            this.lblClassifier.Text = "speech/solo/choir/instr. fast";
            this.toolTip1.SetToolTip(this.lblClassifier, "Select classifier for audio labelling");
            this.lblClassifier.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblClassifier_LinkClicked);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panel4);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 30);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(180, 91);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Segmentation";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.lblSettings);
            this.panel4.Controls.Add(this.label1);
            this.panel4.Controls.Add(this.tbrSensitivity);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(3, 16);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(174, 72);
            this.panel4.TabIndex = 17;
            // 
            // lblSettings
            // 
            this.lblSettings.AutoSize = true;
            this.lblSettings.Location = new System.Drawing.Point(10, 46);
            this.lblSettings.Name = "lblSettings";
            this.lblSettings.Size = new System.Drawing.Size(123, 13);
            this.lblSettings.TabIndex = 16;
            this.lblSettings.TabStop = true;
            this.lblSettings.Text = "Additional settings (click)";
            this.toolTip1.SetToolTip(this.lblSettings, "Define additional settings of segmentation algorithm");
            this.lblSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblSettings_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "Sensitivity";
            // 
            // tbrSensitivity
            // 
            this.tbrSensitivity.BackColor = System.Drawing.Color.Transparent;
            this.tbrSensitivity.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.tbrSensitivity.CausesValidation = false;
            this.tbrSensitivity.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbrSensitivity.ForeColor = System.Drawing.Color.FromArgb(123, 125, 123);
            this.tbrSensitivity.IndentHeight = 0;
            this.tbrSensitivity.IndentWidth = 2;
            this.tbrSensitivity.Location = new System.Drawing.Point(10, 22);
            this.tbrSensitivity.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.tbrSensitivity.Maximum = 100;
            this.tbrSensitivity.Minimum = 0;
            this.tbrSensitivity.Name = "tbrSensitivity";
            this.tbrSensitivity.Padding = new System.Windows.Forms.Padding(10, 0, 10, 10);
            this.tbrSensitivity.Size = new System.Drawing.Size(158, 14);
            this.tbrSensitivity.TabIndex = 14;
            this.tbrSensitivity.TabStop = false;
            this.tbrSensitivity.TextTickStyle = System.Windows.Forms.TickStyle.None;
            this.tbrSensitivity.TickColor = System.Drawing.Color.FromArgb(148, 146, 148);
            this.tbrSensitivity.TickHeight = 1;
            this.tbrSensitivity.TickStyle = System.Windows.Forms.TickStyle.None;
            this.toolTip1.SetToolTip(this.tbrSensitivity, "Use higher sensitivity to obtain more segment boundaries.");
            this.tbrSensitivity.TrackerColor = System.Drawing.Color.FromArgb(24, 130, 198);
            this.tbrSensitivity.TrackerSize = new System.Drawing.Size(14, 14);
            this.tbrSensitivity.TrackLineColor = System.Drawing.Color.FromArgb(90, 93, 90);
            this.tbrSensitivity.TrackLineHeight = 3;
            this.tbrSensitivity.Value = 50;
            // 
            // btnSegment
            // 
            this.btnSegment.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnSegment.Location = new System.Drawing.Point(0, 0);
            this.btnSegment.Name = "btnSegment";
            this.btnSegment.Size = new System.Drawing.Size(180, 30);
            this.btnSegment.TabIndex = 3;
            this.btnSegment.Text = "Segment Recording";
            this.btnSegment.UseVisualStyleBackColor = true;
            this.btnSegment.Click += new System.EventHandler(this.btnSegment_Click);
            // 
            // SeFiRe
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1050, 637);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "SeFiRe";
            this.Text = "SeFiRe";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SeFiRe_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SeFiRe_KeyDown);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgrMarkers)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.DataGridView dgrMarkers;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDescription;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnOpenSeg;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnSegment;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.LinkLabel lblClassifier;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.LinkLabel lblSettings;
        private System.Windows.Forms.Label label1;
        private WaveEditor.Controls.MACTrackBar tbrSensitivity;
    }
}
