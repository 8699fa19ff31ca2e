namespace SeFiRe
{
    partial class SegmentationSettingsForm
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
            this.label1 = new System.Windows.Forms.Label();
            this.nudMinSegmentLength = new System.Windows.Forms.NumericUpDown();
            this.chkUseSegmentLengthProbability = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudMinSegmentLength)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Minimum segment length (s)";
            // 
            // nudMinSegmentLength
            // 
            this.nudMinSegmentLength.DecimalPlaces = 1;
            this.nudMinSegmentLength.Location = new System.Drawing.Point(177, 14);
            this.nudMinSegmentLength.Maximum = new decimal(new int[] {600, 0, 0, 0});
            this.nudMinSegmentLength.Minimum = new decimal(new int[] {1, 0, 0, 0});
            this.nudMinSegmentLength.Name = "nudMinSegmentLength";
            this.nudMinSegmentLength.Size = new System.Drawing.Size(75, 20);
            this.nudMinSegmentLength.TabIndex = 1;
            this.nudMinSegmentLength.Value = new decimal(new int[] {10, 0, 0, 0});
            // 
            // chkUseSegmentLengthProbability
            // 
            this.chkUseSegmentLengthProbability.AutoSize = true;
            this.chkUseSegmentLengthProbability.Location = new System.Drawing.Point(15, 46);
            this.chkUseSegmentLengthProbability.Name = "chkUseSegmentLengthProbability";
            this.chkUseSegmentLengthProbability.Size = new System.Drawing.Size(200, 17);
            this.chkUseSegmentLengthProbability.TabIndex = 2;
            this.chkUseSegmentLengthProbability.Text = "Use segment length probability";
            this.chkUseSegmentLengthProbability.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(96, 78);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(177, 78);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // SegmentationSettingsForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(264, 113);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nudMinSegmentLength);
            this.Controls.Add(this.chkUseSegmentLengthProbability);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SegmentationSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Segmentation settings";
            ((System.ComponentModel.ISupportInitialize)(this.nudMinSegmentLength)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.NumericUpDown nudMinSegmentLength;
        internal System.Windows.Forms.CheckBox chkUseSegmentLengthProbability;
        internal System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
