/*
 * Drives SegmentationSettingsForm and SelectClassifier through their public controls. Pressing OK
 * must write both segmentation values into Settings.Default, and choosing a list entry must change
 * ClassifierType.
 */
using System.Linq;
using SeFiRe;
using SeFiRe.Properties;
using WaveEditor;
using Xunit;

namespace Tests
{
    public class SettingsDialogTests
    {
        [Fact]
        public void SegmentationSettingsOkStoresBothValues()
        {
            try
            {
                using (var f = new SegmentationSettingsForm())
                {
                    f.Show();
                    f.nudMinSegmentLength.Value = 25.5m;
                    f.chkUseSegmentLengthProbability.Checked = false;
                    // OK stores the values in memory only; the asserts read them back before
                    // Reload discards them.
                    f.btnOK.PerformClick();
                }
                Assert.Equal(25.5f, (float) Settings.Default["MinSegmentLengthInSec"]);
                Assert.False((bool) Settings.Default["UseSegmentLengthProbability"]);
            }
            finally
            {
                // Drops the unsaved changes; nothing was written to disk.
                Settings.Default.Reload();
            }
        }

        [Fact]
        public void SelectClassifierReflectsChosenOption()
        {
            using (var f = new SelectClassifier(ClassifierTypeEnum.FourClassLogistic))
            {
                Assert.Equal(ClassifierTypeEnum.FourClassLogistic, f.ClassifierType);
                // The list index is taken from the key order of SeFiRe.classifiers, so
                // FourClassDeep's position among the keys selects it.
                f.lstClassifiers.SelectedIndex = SeFiRe.SeFiRe.classifiers.Keys.ToList().IndexOf(ClassifierTypeEnum.FourClassDeep);
                Assert.Equal(ClassifierTypeEnum.FourClassDeep, f.ClassifierType);
            }
        }
    }
}
