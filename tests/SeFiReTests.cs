/*
 * Runs the main SeFiRe form. It finds the form's WaveEditorControl, loads the test mix with the
 * EditorTests helpers, then presses btnSegment and inspects the dgrMarkers grid. The checks are
 * that higher sensitivity gives more rows, that the grid matches the editor's markers, and that
 * the chosen row survives timer ticks. The last test checks that the sensitivity and classifier
 * settings appear when the form is shown and are saved when it closes.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using SeFiRe.Properties;
using WaveEditor;
using WaveEditor.Controls;
using Xunit;
using static Tests.EditorTests;

namespace Tests
{
    public class SeFiReTests
    {
        [Fact]
        public void SegmentButtonFillsTheGridAndFollowsSensitivity()
        {
            using (var form = new SeFiRe.SeFiRe())
            {
                // The editor is the only WaveEditorControl in the first panel of splitContainer1.
                var editor = Find<SplitContainer>(form, "splitContainer1").Panel1.Controls.OfType<WaveEditorControl>().Single();
                Load(form, editor);
                var grid = Find<DataGridView>(form, "dgrMarkers");
                var sensitivity = Find<MACTrackBar>(form, "tbrSensitivity");

                // Segments once at sensitivity 0 and once at 100, so the two row counts can be
                // compared.
                sensitivity.Value = 0;
                Find<Button>(form, "btnSegment").PerformClick();
                int low = grid.Rows.Count;
                sensitivity.Value = 100;
                Find<Button>(form, "btnSegment").PerformClick();

                // Sensitivity 0 must give at least one row, and 100 strictly more.
                Assert.InRange(low, 1, grid.Rows.Count - 1);
                // Each row is bound to an AudioMarker, with the same times in the same order as
                // the editor's markers.
                Assert.Equal(editor.AudioMarkers.Select(x => x.Time), grid.Rows.Cast<DataGridViewRow>().Select(x => ((AudioMarker)x.DataBoundItem).Time));
            }
        }

        [Fact]
        public void ChosenRowStaysCurrentWhileThePositionTimerTicks()
        {
            using (var form = new SeFiRe.SeFiRe())
            {
                var editor = Find<SplitContainer>(form, "splitContainer1").Panel1.Controls.OfType<WaveEditorControl>().Single();
                Load(form, editor);
                var grid = Find<DataGridView>(form, "dgrMarkers");
                Find<MACTrackBar>(form, "tbrSensitivity").Value = 100;
                Find<Button>(form, "btnSegment").PerformClick();
                // Row 1 exists only if segmenting at sensitivity 100 gave at least two markers.
                grid.CurrentCell = grid.Rows[1].Cells[0];

                var clock = Stopwatch.StartNew();
                // Pumps messages for 300 ms so the timer ticks run, after which row 1 must still
                // be current.
                Pump(() => clock.ElapsedMilliseconds > 300);
                Assert.Equal(1, grid.CurrentRow.Index);
            }
        }

        [Fact]
        public void StartShowsTheSettingsAndClosingSavesThem()
        {
            // Keeps the stored values so that finally can put them back and save.
            var stored = new { Sensitivity = Settings.Default["SegmentationSensitivity"], Classifier = Settings.Default["ClassifierType"] };
            try
            {
                Settings.Default["SegmentationSensitivity"] = 73;
                // Stored as an int; the form must show it as the label text asserted below.
                Settings.Default["ClassifierType"] = (int)ClassifierTypeEnum.TwoClassLogistic;
                using (var form = new SeFiRe.SeFiRe())
                {
                    form.Show();
                    Assert.Equal(73, Find<MACTrackBar>(form, "tbrSensitivity").Value);
                    Assert.Equal("speech/music fast", Find<LinkLabel>(form, "lblClassifier").Text);

                    Find<MACTrackBar>(form, "tbrSensitivity").Value = 40;
                    form.Close();
                }
                // Reload reads the saved settings back, so the asserts see what closing the form
                // wrote.
                Settings.Default.Reload();
                Assert.Equal(40, Settings.Default["SegmentationSensitivity"]);
                Assert.Equal((int)ClassifierTypeEnum.TwoClassLogistic, Settings.Default["ClassifierType"]);
            }
            finally
            {
                Settings.Default["SegmentationSensitivity"] = stored.Sensitivity;
                Settings.Default["ClassifierType"] = stored.Classifier;
                // Saves after restoring, so the run leaves the stored settings as they were.
                Settings.Default.Save();
            }
        }
    }
}
