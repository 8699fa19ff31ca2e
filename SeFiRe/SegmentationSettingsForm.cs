using System;
using System.Windows.Forms;
using SeFiRe.Properties;

namespace SeFiRe
{
    /// <summary>
    /// Edits the two settings btnSegment_Click reads; only OK stores them.
    /// </summary>
    public partial class SegmentationSettingsForm : Form
    {
        public SegmentationSettingsForm()
        {
            InitializeComponent();
            // The object is unboxed as float first, because casting it straight to decimal throws.
            // A value outside 1..600 makes the Value setter throw.
            nudMinSegmentLength.Value = (decimal) (float) Settings.Default["MinSegmentLengthInSec"];
            chkUseSegmentLengthProbability.Checked = (bool) Settings.Default["UseSegmentLengthProbability"];
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The decimal is narrowed to float, and the setting stores it as float.
            Settings.Default["MinSegmentLengthInSec"] = (float) nudMinSegmentLength.Value;
            Settings.Default["UseSegmentLengthProbability"] = chkUseSegmentLengthProbability.Checked;
        }
    }
}
