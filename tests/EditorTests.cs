/*
 * Drives WaveEditorControl inside a shown WinForms form on the test thread. Load shows the form,
 * installs a synchronization context that posts through the form's BeginInvoke, starts LoadAudio
 * and pumps messages until LoadAudioCompleted fires. Tests then call the editor's key handler and
 * navigation methods directly and read the results from named child controls located with Find.
 * Pump and CursorTime let queued work and repaints run before a value is read. Pump, Find and Load
 * are internal so SeFiReTests can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WaveEditor;
using WaveEditor.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// WaveEditorControl in a shown form, driven as SeFiRe drives it.
    /// </summary>
    public class EditorTests
    {
        /// <summary>Runs the message loop until done holds.</summary>
        internal static void Pump(Func<bool> done, int timeoutMs = 30000)
        {
            // Sleeps 5 ms between DoEvents calls and stops once done holds or after timeoutMs, 30
            // s by default.
            for (var clock = Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < timeoutMs; Thread.Sleep(5))
            {
                Application.DoEvents();
            }
            // Checks done once more, so a timeout fails the test instead of returning quietly.
            Assert.True(done());
        }

        /// <summary>
        /// Sends posted callbacks to the form's thread; only Post is overridden.
        /// </summary>
        private class FormContext : SynchronizationContext
        {
            private readonly Control m_Control;

            public FormContext(Control control)
            {
                m_Control = control;
            }

            /// <summary>
            /// BeginInvoke queues d on the control's thread, where it runs during a later DoEvents
            /// in Pump.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => m_Control.BeginInvoke(d, state);
        }

        /// <summary>
        /// Searches all descendants by Name; Single throws if no control, or more than one, has
        /// that name.
        /// </summary>
        internal static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        private static WaveEditorControl Open(Form form, ClassifierTypeEnum type = ClassifierTypeEnum.FourClassLogistic)
        {
            var editor = new WaveEditorControl { Dock = DockStyle.Fill };
            form.Controls.Add(editor);
            Load(form, editor, type);
            return editor;
        }

        /// <summary>Shows the form and loads the test mix into its editor, as Open Recording does.</summary>
        internal static void Load(Form form, WaveEditorControl editor, ClassifierTypeEnum type = ClassifierTypeEnum.FourClassLogistic)
        {
            // Shown first so the form has a window handle, which BeginInvoke in FormContext needs.
            form.Show();
            // The load completes through the synchronization context, which must post to this
            // thread's message loop (Mono's WindowsFormsSynchronizationContext posts to the first
            // thread that made one).
            SynchronizationContext.SetSynchronizationContext(new FormContext(form));
            bool loaded = false;
            // Subscribed before LoadAudio so a completion that arrives quickly is still caught.
            editor.LoadAudioCompleted += ct => loaded = true;
            editor.LoadAudio(Recording.CopyOfMix(), -1, type);
            Pump(() => loaded);
        }

        private static float CursorTime(WaveEditorControl editor)
        {
            Pump(() => true);
            // Waits 50 ms and handles messages once, so a pending update of lblCursorTime shows
            // before it is read.
            Thread.Sleep(50);
            Application.DoEvents();
            // The label is parsed as a TimeSpan; for example, 00:00:05.5 gives 5.5 seconds.
            return (float)TimeSpan.Parse(Find<Label>(editor, "lblCursorTime").Text).TotalSeconds;
        }

        [Fact]
        public void OpenShowsClassesAndLegend()
        {
            using (var form = new Form { Size = new Size(1000, 500) })
            {
                var editor = Open(form);

                Assert.Equal(4, editor.NumClasses);
                Assert.True(File.Exists(Path.ChangeExtension(editor.FileName, ".sfr")));
                var legend = Find<FlowLayoutPanel>(editor, "pnlAddLegend").Controls.OfType<Label>().Select(x => x.Text);
                // The legend labels must list the four class names in this order.
                Assert.Equal(new[] { "speech", "solo", "choir", "instrumental" }, legend);
            }
        }

        [Fact]
        public void KeysDropAndDeleteMarkers()
        {
            using (var form = new Form { Size = new Size(1000, 500) })
            {
                var editor = Open(form);
                var changes = new List<MarkerChangeType>();
                editor.MarkerChangedEvent += (m, c) => changes.Add(c);

                // End then Insert drops a marker at the end of the recording; Home then Insert
                // drops one at 0.
                editor.WaveEditor_KeyDown(editor, new KeyEventArgs(Keys.End));
                editor.WaveEditor_KeyDown(editor, new KeyEventArgs(Keys.Insert));
                editor.WaveEditor_KeyDown(editor, new KeyEventArgs(Keys.Home));
                editor.WaveEditor_KeyDown(editor, new KeyEventArgs(Keys.Insert));
                // The mix is speech, 3 s of silence, the 20 s chord, 3 s of silence and the speech
                // again, so it lasts ChordEnd + 3 + SpeechEnd; positions are compared to one
                // decimal.
                Assert.Equal(new[] { 0f, (float)Math.Round(Recording.ChordEnd + 3 + Recording.SpeechEnd, 1) }, editor.AudioMarkers.Select(x => (float)Math.Round(x.Position, 1)));

                // Delete removes one of the two markers, and the handler has logged two adds and
                // one delete in that order.
                editor.WaveEditor_KeyDown(editor, new KeyEventArgs(Keys.Delete));
                Assert.Single(editor.AudioMarkers);
                Assert.Equal(new[] { MarkerChangeType.mcAdded, MarkerChangeType.mcAdded, MarkerChangeType.mcDeleted }, changes.ToArray());
            }
        }

        [Fact]
        public void CursorGoesToMarkersAndNudges()
        {
            using (var form = new Form { Size = new Size(1000, 500) })
            {
                var editor = Open(form);
                editor.UpdateMarkers(new[] { new AudioMarker { Position = 5 }, new AudioMarker { Position = 10 } });
                var reached = new List<float>();
                editor.CursorToMarkerEvent += m => reached.Add(m.Position);

                // BeginningEnd(true) must leave the cursor before 5, since the first NextMarker
                // reaches 5.
                editor.BeginningEnd(true);
                editor.NextMarker();
                editor.NextMarker();
                editor.PreviousMarker();
                Assert.Equal(new[] { 5f, 10f, 5f }, reached);
                Assert.Equal(5f, CursorTime(editor));

                editor.NudgeCursor(true);
                // A forward nudge must move the cursor past 5 s, but by no more than half a
                // second.
                Assert.InRange(CursorTime(editor), 5.01f, 5.5f);
            }
        }

        [Fact]
        public void PlayMovesTheTimeAndStopKeepsIt()
        {
            using (var form = new Form { Size = new Size(1000, 500) })
            {
                var editor = Open(form);
                var play = Find<RoundButton>(editor, "btnPlay");
                int changes = 0;
                play.EnabledChanged += (s, e) => changes++;
                // Turning Enabled off and back on must raise EnabledChanged twice.
                play.Enabled = false;
                play.Enabled = true;
                Assert.Equal(2, changes);

                editor.Play();
                // The condition reads the cursor time, so each check also handles pending
                // messages.
                Pump(() => CursorTime(editor) > 0.3f);
                editor.Stop();
                float stopped = CursorTime(editor);
                Thread.Sleep(300);
                // After Stop, the cursor time must be unchanged 300 ms later.
                Assert.Equal(stopped, CursorTime(editor));
            }
        }

        [Fact]
        public void DisableColorDrawsThePlainWave()
        {
            using (var form = new Form { Size = new Size(1000, 500) })
            {
                var editor = Open(form);
                var wave = Find<BitmapControl>(editor, "pbxWave");
                // Counts the pure blue pixels in the middle row of the wave bitmap.
                Func<int> blue = () => Enumerable.Range(0, wave.ImageBuffer.Width).Count(x => wave.ImageBuffer.GetPixel(x, wave.ImageBuffer.Height / 2).ToArgb() == Color.Blue.ToArgb());

                int before = blue();
                Find<CheckBox>(editor, "chkDisableLabeling").Checked = true;
                // With labelling disabled, that row must hold more than 100 extra plain blue
                // pixels.
                Assert.True(blue() > before + 100);
            }
        }
    }
}
