/*
 * Hosts a waveform editor in the upper split panel and binds its AudioMarkers list, through a
 * BindingSource, to the marker grid below, so markers can be edited in either place. Editor events
 * (load completed, error, marker changed, cursor moved to a marker) refresh the binding and the
 * grid selection. Grid edits and row moves flow back as sort and UpdateMarkers calls or as cursor
 * moves in the editor. bIgnorePositionChanged is raised while the code itself moves the binding
 * position, so that move is not sent back to the editor. Actions are disabled before LoadAudio and
 * re-enabled only by the editor's completion or error event; classifier and sensitivity are kept
 * in Settings and saved on closing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using SeFiRe.Properties;
using WaveEditor;

namespace SeFiRe
{
    public partial class SeFiRe : Form
    {
        /// <summary>
        /// Created in code rather than in the designer and docked to fill Panel1 of the split
        /// container; every marker operation on the form goes through it.
        /// </summary>
        private readonly WaveEditorControl wavEditor;
        /// <summary>
        /// True while the form sets bsMarkers.Position itself, so BsMarkersPositionChanged does not
        /// send the cursor back to the editor.
        /// </summary>
        private bool bIgnorePositionChanged;
        /// <summary>
        /// Starts at -1 so the first real position (0 or more) differs from it and counts as a
        /// move.
        /// </summary>
        private int lastMarkerPosition = -1;
        /// <summary>
        /// Passed to the next LoadAudio call, shown in lblClassifier and written to Settings on
        /// closing; a completed load overwrites it with the classifier the editor reports.
        /// </summary>
        private ClassifierTypeEnum selectedClassifier;

        public SeFiRe()
        {
            InitializeComponent();
            wavEditor = new WaveEditorControl { Dock = DockStyle.Fill };
            wavEditor.WaveEditorError += WavEditorOnWaveEditorError;
            wavEditor.LoadAudioCompleted += WavEditorOnLoadAudioCompleted;
            wavEditor.MarkerChangedEvent += MarkerChangedEvent;
            wavEditor.CursorToMarkerEvent += WavEditorCursorToMarkerEvent;
            wavEditor.MovedToNewMarkerEvent += WavEditor_MovedToNewMarkerEvent;
            splitContainer1.Panel1.Controls.Add(wavEditor);
            // The binding wraps the editor's own marker list, so sorting or clearing that list
            // reaches the grid only after ResetBindings.
            bsMarkers.DataSource = wavEditor.AudioMarkers;
            bsMarkers.PositionChanged += BsMarkersPositionChanged;
            bsMarkers.ListChanged += BsMarkersOnListChanged;
            try
            {
                // A missing key or a value of the wrong type throws on the cast, and the fast
                // four-class classifier is used instead; the value is then written back so the key
                // always holds an int.
                selectedClassifier = (ClassifierTypeEnum) (int) Settings.Default["ClassifierType"];
            }
            catch
            {
                selectedClassifier = ClassifierTypeEnum.FourClassLogistic;
            }
            Settings.Default["ClassifierType"] = (int) selectedClassifier;
            try
            {
                // Falls back to 50, the designer's value, when the setting cannot be read as an
                // int.
                tbrSensitivity.Value = (int) Settings.Default["SegmentationSensitivity"];
            }
            catch
            {
                tbrSensitivity.Value = 50;
            }
            lblClassifier.Text = classifiers[selectedClassifier];
            // Maps the designer's three columns to the AudioMarker properties Order, StartTime and
            // Label.
            colNo.DataPropertyName = "Order";
            colTime.DataPropertyName = "StartTime";
            colDescription.DataPropertyName = "Label";
            dgrMarkers.DataError += DgrMarkersOnDataError;
            // Mono's BindingSource raises no ItemChanged when the grid edits a marker, so the edit
            // is passed on once the grid is done with it.
            dgrMarkers.CellValueChanged += (s, e) => BeginInvoke((MethodInvoker)(() =>
                BsMarkersOnListChanged(s, new ListChangedEventArgs(ListChangedType.ItemChanged, e.RowIndex))));
            // Set before DataSource so binding adds no extra columns for the marker's other
            // properties.
            dgrMarkers.AutoGenerateColumns = false;
            dgrMarkers.DataSource = bsMarkers;
        }

        private readonly BindingSource bsMarkers = new BindingSource();
        /// <summary>
        /// Display text for each classifier, used for lblClassifier; it has entries for exactly the
        /// four classifiers listed.
        /// </summary>
        internal static readonly Dictionary<ClassifierTypeEnum, string> classifiers = new Dictionary<ClassifierTypeEnum, string>
        {
            {ClassifierTypeEnum.FourClassLogistic, "speech/solo/choir/instr. fast"},
            {ClassifierTypeEnum.FourClassDeep, "speech/solo/choir/instr. deep"},
            {ClassifierTypeEnum.FiveClassLogistic, "speech/solo/choir/instr./bell fast"},
            {ClassifierTypeEnum.TwoClassLogistic, "speech/music fast"}
        };

        /// <summary>
        /// Selects the marker's row in the grid without moving the editor's cursor again. The flag
        /// is saved and restored rather than cleared, so a caller that had already raised it keeps
        /// its suppression.
        /// </summary>
        private void WavEditor_MovedToNewMarkerEvent(AudioMarker m)
        {
            bool saved = bIgnorePositionChanged;
            try
            {
                bIgnorePositionChanged = true; 
                var bs = dgrMarkers.DataSource as BindingSource;
                bs.Position = bs.IndexOf(m);
            }
            catch
            {
            }
            finally
            {
                bIgnorePositionChanged = saved;
            }
        }

        /// <summary>
        /// The editor reports the classifier it loaded with, and the form adopts it so the label
        /// and the next load agree with the editor.
        /// </summary>
        private void WavEditorOnLoadAudioCompleted(ClassifierTypeEnum ct)
        {
            try
            {
                selectedClassifier = ct;
                lblClassifier.Text = classifiers[ct];
                EnableActions();
                bsMarkers.ResetBindings(false);
                Text = @"SeFiRe - " + wavEditor.FileName;
                Cursor.Current = Cursors.Default;
                wavEditor.Focus();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Handling this event keeps the grid from showing its default error dialog for a value it
        /// cannot convert; Cancel aborts the failed operation.
        /// </summary>
        private void DgrMarkersOnDataError(object sender, DataGridViewDataErrorEventArgs dataGridViewDataErrorEventArgs)
        {
            dataGridViewDataErrorEventArgs.Cancel = true;
        }

        /// <summary>
        /// Also ends a failed load: actions disabled before LoadAudio are re-enabled here, and the
        /// grid is re-read.
        /// </summary>
        private void WavEditorOnWaveEditorError(object sender, ErrorEventArgs errorEventArgs)
        {
            MessageBox.Show(this, $@"Error occurred: {errorEventArgs.GetException().Message}", @"Error", MessageBoxButtons.OK);
            EnableActions();
            bsMarkers.ResetBindings(false);
            Cursor.Current = Cursors.Default;
            wavEditor.Focus();
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            try
            {
                var ofd = new OpenFileDialog
                {
                    Filter = @"mp3/wav files (*.mp3;*.wav)|*.mp3;*.wav",
                    RestoreDirectory = true
                };
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Disabled first; they come back only through WavEditorOnLoadAudioCompleted or
                    // WavEditorOnWaveEditorError.
                    DisableActions();
                    wavEditor.LoadAudio(ofd.FileName, -1, selectedClassifier, false, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
            wavEditor.Focus();
        }

        /// <summary>
        /// Must switch off the same seven controls that EnableActions switches on.
        /// </summary>
        private void DisableActions()
        {
            btnClear.Enabled = false;
            btnOpen.Enabled = false;
            btnOpenSeg.Enabled = false;
            btnSave.Enabled = false;
            btnSegment.Enabled = false;
            lblClassifier.Enabled = false;
            dgrMarkers.Enabled = false;
        }

        private void EnableActions()
        {
            btnClear.Enabled = true;
            btnOpen.Enabled = true;
            btnOpenSeg.Enabled = true;
            btnSave.Enabled = true;
            btnSegment.Enabled = true;
            lblClassifier.Enabled = true;
            dgrMarkers.Enabled = true;
        }

        /// <summary>
        /// Selection is cleared first so no row stays selected while the sort reorders the rows;
        /// the list is sorted before the rebinding, so the grid and editor show markers in time
        /// order.
        /// </summary>
        private void MarkerChangedEvent(AudioMarker m, MarkerChangeType c)
        {
            try
            {
                dgrMarkers.ClearSelection();
                wavEditor.AudioMarkers.Sort();
                bsMarkers.ResetBindings(false);
                wavEditor.UpdateMarkers(null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
        }

        private void btnSegment_Click(object sender, EventArgs e)
        {
            try
            {
                // Returns without segmenting while the editor's NumClasses is null.
                if (wavEditor.NumClasses == null) return;
                Cursor.Current = Cursors.WaitCursor;
                float segmentLength;
                bool useSegmentCountProb;
                // Both settings are read in one try, so if either one fails, both fall back to 10
                // seconds and true, and both defaults are written back.
                try
                {
                    segmentLength = (float)Settings.Default["MinSegmentLengthInSec"];
                    useSegmentCountProb = (bool)Settings.Default["UseSegmentLengthProbability"];
                }
                catch
                {
                    segmentLength = 10f;
                    Settings.Default["MinSegmentLengthInSec"] = segmentLength;
                    useSegmentCountProb = true;
                    Settings.Default["UseSegmentLengthProbability"] = useSegmentCountProb;

                }
                // The slider's 0..100 value is scaled to 0..1, e.g. 50 / 100 = 0.5; higher values
                // are meant to give more boundaries.
                wavEditor.SegmentRecording((float) tbrSensitivity.Value / tbrSensitivity.Maximum, segmentLength, useSegmentCountProb);
                bsMarkers.ResetBindings(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                wavEditor.Focus();
            }
        }

        private void BsMarkersPositionChanged(object sender, EventArgs e)
        {
            try
            {
                // Mono raises PositionChanged on every ResetBindings, also when the position stays
                // where it was; only a real move goes on to the editor.
                int last = lastMarkerPosition;
                // Updated even when the move is ignored, so the next comparison uses the newest
                // position. Example: after ResetBindings at position 3, PositionChanged fires with
                // 3 again, last equals 3 and the method returns.
                lastMarkerPosition = bsMarkers.Position;
                if (bIgnorePositionChanged || last == lastMarkerPosition) return;
                var m = bsMarkers.Current as AudioMarker;
                if (m == null) return;
                wavEditor.SetCursorToMarker(m, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves the grid to the marker the editor's cursor reached. Unlike
        /// WavEditor_MovedToNewMarkerEvent, it clears the flag afterwards instead of restoring it.
        /// </summary>
        private void WavEditorCursorToMarkerEvent(AudioMarker m)
        {
            try
            {
                bIgnorePositionChanged = true;
                bsMarkers.Position = bsMarkers.IndexOf(m);
                dgrMarkers.Rows[bsMarkers.Position].Selected = true;
            }
            catch
            {
            }
            finally
            {
                bIgnorePositionChanged = false;
            }
        }

        /// <summary>
        /// An edited item may have a new time, so the list is re-sorted and redrawn. The
        /// ResetBindings here raises a Reset change, which neither branch handles, so the handler
        /// does not call itself again. A row deleted in the grid only needs the editor to redraw.
        /// </summary>
        private void BsMarkersOnListChanged(object sender, ListChangedEventArgs e)
        {
            try
            {
                if (e.ListChangedType == ListChangedType.ItemChanged)
                {
                    wavEditor.AudioMarkers.Sort();
                    bsMarkers.ResetBindings(false);
                    wavEditor.UpdateMarkers(null);
                }
                else if (e.ListChangedType == ListChangedType.ItemDeleted)
                {
                    wavEditor.UpdateMarkers(null);
                }

            }
            catch
            {
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(wavEditor.FileName)) return;
                var sfd = new SaveFileDialog
                {
                    Filter = @"csv files (*.csv)|*.csv",
                    RestoreDirectory = true,
                    FileName = Path.GetFileNameWithoutExtension(wavEditor.FileName) + @".csv"
                };
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Tab-separated despite the .csv name: a header, then one line per marker with
                    // Order, Time, seconds in invariant culture (e.g. 12.5) and Label, plus a
                    // trailing newline. An empty marker list writes only the header.
                    var content = wavEditor.AudioMarkers.Aggregate("No\tTime\tTime(s)\tLabel", (x, y) =>
                        x + Environment.NewLine + string.Format("{0}\t{1}\t{2}\t{3}", y.Order, y.Time, y.StartTime.TotalSeconds.ToString(CultureInfo.InvariantCulture.NumberFormat), y.Label)) +
                        Environment.NewLine;
                     File.WriteAllText(sfd.FileName, content);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
            wavEditor.Focus();
        }

        private void SeFiRe_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only F9 is passed to the editor; KeyPreview lets the form see it before the
                // focused control does.
                if (e.KeyCode == Keys.F9)
                {
                    wavEditor.WaveEditor_KeyDown(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
        }

        private void btnOpenSeg_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(wavEditor.FileName)) return;
                var ofd = new OpenFileDialog
                {
                    Filter = @"csv files (*.csv)|*.csv",
                    RestoreDirectory = true,
                    FileName = Path.GetFileNameWithoutExtension(wavEditor.FileName) + @".csv"
                };
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Reads the format btnSave_Click writes: the header line is skipped, seconds
                    // come from the third column and the label from the fourth if present.
                    var lines = File.ReadAllLines(ofd.FileName);
                    // Existing markers are removed before parsing, so a file with no usable lines
                    // leaves the recording without markers.
                    wavEditor.AudioMarkers.Clear();
                    foreach (var line in lines.Skip(1))
                    {
                        var cols = line.Split('\t');
                        // Lines with fewer than three columns are skipped, and so is any line
                        // whose seconds fail to parse, through the inner catch; the rest of the
                        // file still loads.
                        if (cols.Length >= 3)
                        {
                            try
                            {
                                var f = float.Parse(cols[2], CultureInfo.InvariantCulture.NumberFormat);
                                var audioMarker = new AudioMarker
                                {
                                    Label = cols.Length > 3 ? cols[3] : "",
                                    Position = f,
                                    MarkerCollection = wavEditor.AudioMarkers
                                };
                                wavEditor.AudioMarkers.Add(audioMarker);
                            }
                            catch
                            {
                                
                            }
                        }
                    }
                    wavEditor.UpdateMarkers(null);
                    bsMarkers.ResetBindings(false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
            wavEditor.Focus();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // With no recording loaded, returns before asking anything.
            if (string.IsNullOrEmpty(wavEditor.FileName)) return;
            try
            {
                if (MessageBox.Show(this, @"Are you sure you want to delete all segments?", @"Really?",
                        MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    wavEditor.AudioMarkers.Clear();
                    wavEditor.UpdateMarkers(null);
                    bsMarkers.ResetBindings(false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
        }

        private void lblClassifier_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                using (var scf = new SelectClassifier(selectedClassifier))
                {
                    if (scf.ShowDialog() == DialogResult.OK)
                    {
                        if (scf.ClassifierType != selectedClassifier)
                        {
                            // With no recording loaded, the choice is only remembered. Otherwise
                            // the recording is reloaded with the new classifier, and
                            // selectedClassifier changes only when the load completes.
                            if (string.IsNullOrEmpty(wavEditor.FileName))
                            {
                                selectedClassifier = scf.ClassifierType;
                                lblClassifier.Text = classifiers[selectedClassifier];
                            }
                            else
                            {
                                try
                                {
                                    Cursor.Current = Cursors.WaitCursor;
                                    DisableActions();
                                    wavEditor.LoadAudio(wavEditor.FileName, -1, scf.ClassifierType, true, null);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
        }

        private void lblSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                using (var ssf = new SegmentationSettingsForm())
                {
                    // The dialog's result is not checked; btnSegment_Click reads the segmentation
                    // values from Settings each time it runs.
                    ssf.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
        }

        private void SeFiRe_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Saves the slider and classifier so the constructor can restore them; any failure
                // while saving is ignored and the form still closes.
                Settings.Default["SegmentationSensitivity"] = tbrSensitivity.Value;
                Settings.Default["ClassifierType"] = (int) selectedClassifier;
                Settings.Default.Save();
            }
            catch
            {
                // ignored
            }
        }

        private void dgrMarkers_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                var dataGridView = sender as DataGridView;
                // Space goes to the editor only from the read-only No column or with no current
                // cell, so typing a space in the Time or Description cells still works.
                if (e.KeyCode == Keys.Space && (dataGridView.CurrentCell?.ColumnIndex ?? 0) < 1)
                {
                    // Forwarded as a new KeyEventArgs built from the key code alone.
                    wavEditor.WaveEditor_KeyDown(sender, new KeyEventArgs(e.KeyCode));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $@"Error occurred: {ex.Message}", @"Error", MessageBoxButtons.OK);
            }
        }
    }
}
