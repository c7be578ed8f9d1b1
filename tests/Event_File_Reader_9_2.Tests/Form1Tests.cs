/*
 * Drives the main window as a user would. Each window is built with a settings path and optional
 * startup files, then filtered, reloaded, saved or asked to choose between data sets. Message
 * boxes go into a list through showMessage, and every test ends by asserting that list is empty,
 * so any message shown fails it. Control changes are checked straight after they are made, which
 * shows the grid refilters with no further call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Event_File_Reader_9_2.Tests
{
    /// <summary>
    /// The main window, driven through its controls on a thread with a message loop.
    /// </summary>
    public class Form1Tests
    {
        private static Form1 OpenWindow(string settingsPath, string[] files, List<string> messages)
        {
            var form = new Form1(settingsPath, files);
            // Records the text of each message the window would show, in place of a modal box.
            form.showMessage = (text, caption) => messages.Add(text);
            form.Show();
            return form;
        }

        private static List<string> Details(Form1 form)
        {
            // Column 5 holds the details text, and these are only the rows currently shown after
            // filtering.
            return form.dgv_Events.Rows.Cast<DataGridViewRow>().Select(x => (string)x.Cells[5].Value).ToList();
        }

        [Fact]
        public void WindowOpensEmptyAndWritesDefaultSettings()
        {
            string settingsPath = Path.Combine(TestFiles.NewFolder(), "Settings.ini");
            var messages = new List<string>();
            TestFiles.RunOnUiThread(async () =>
            {
                using (Form1 form = OpenWindow(settingsPath, null, messages))
                {
                    await form.StartupLoad;
                    Assert.Equal(0, form.dgv_Events.Rows.Count);
                    Assert.False(form.btn_Save.Enabled);
                    Assert.True(form.chk_RecordTypes[LogRecordFormats.LedRecord].Checked);
                    Assert.Equal("Red-LED event", form.chk_RecordTypes[LogRecordFormats.LedRecord].Text);
                    Assert.Equal(RiseFallStatus.Both, form.cBox_PinStatus[0].SelectedItem);
                }
            });
            // The window wrote default settings to the given path, and they still parse after it
            // is disposed.
            Assert.True(new EventDisplaySettings().ReadSettingsFromFile(settingsPath));
            Assert.Empty(messages);
        }

        [Fact]
        public void FiltersHideRowsAndAreKeptForTheNextStart()
        {
            string folder = TestFiles.WriteSamples();
            string settingsPath = Path.Combine(folder, "Settings.ini");
            var messages = new List<string>();
            TestFiles.RunOnUiThread(async () =>
            {
                using (Form1 form = OpenWindow(settingsPath, new[] { Path.Combine(folder, "LOG.NLE") }, messages))
                {
                    // Pumps messages until the first rows arrive, then awaits StartupLoad so the
                    // count below sees the finished load of all 17 rows.
                    TestFiles.PumpUntil(() => form.dgv_Events.Rows.Count > 0);
                    await form.StartupLoad;
                    Assert.StartsWith("General information", form.txt_Header.Text);
                    Assert.Equal(17, form.dgv_Events.Rows.Count);

                    // Unchecking a record type, setting pin index 1 to Rise and naming pin index 0
                    // each refilter at once. The mode-change row goes, pin number 1 gets its name,
                    // and the falling edge on pin number 2 is hidden.
                    form.chk_RecordTypes[LogRecordFormats.ModeChangeRecord].Checked = false;
                    form.cBox_PinStatus[1].SelectedItem = RiseFallStatus.Rise;
                    form.txt_PinName[0].Text = "Lever";

                    Assert.DoesNotContain("Started recording", Details(form));
                    Assert.Contains(Details(form), x => x.EndsWith("Digital in rising edge on pin number 1. Event name: Lever;"));
                    Assert.DoesNotContain(Details(form), x => x.Contains("falling edge on pin number 2. Event name"));
                }
                // A second window with no files reads the same settings file. The three changes
                // above have therefore been stored by the time the first window is disposed.
                using (Form1 form = OpenWindow(settingsPath, null, messages))
                {
                    await form.StartupLoad;
                    Assert.False(form.chk_RecordTypes[LogRecordFormats.ModeChangeRecord].Checked);
                    Assert.Equal(RiseFallStatus.Rise, form.cBox_PinStatus[1].SelectedItem);
                    Assert.Equal("Lever", form.txt_PinName[0].Text);
                }
            });
            Assert.Empty(messages);
        }

        [Fact]
        public void NewSetLoadsWithProgressAndSavesTheShownRowsWithTabs()
        {
            string folder = TestFiles.WriteSamples();
            string csv = Path.Combine(folder, "shown.csv");
            var messages = new List<string>();
            TestFiles.RunOnUiThread(async () =>
            {
                using (Form1 form = OpenWindow(Path.Combine(folder, "Settings.ini"), null, messages))
                using (var seen = new ManualResetEventSlim())
                {
                    // The load waits after its first file until the progress window has been seen.
                    EventHandler<FileLoadedEventArgs> hold = (sender, e) => seen.Wait(TimeSpan.FromSeconds(60));
                    // EventRecordSet is one shared instance, so the handler is removed in finally
                    // to keep it from stalling later loads. Each wait is capped at 60 seconds.
                    EventRecordSet.GetInstance.FileLoaded += hold;
                    try
                    {
                        Task load = form.LoadFilesAsync(TestFiles.NewSet(folder));
                        // Releasing the load only after a ProgressForm is found proves the window
                        // opened while loading was still under way.
                        TestFiles.PumpUntil(() => Application.OpenForms.OfType<ProgressForm>().Any());
                        seen.Set();
                        await load;
                    }
                    finally
                    {
                        EventRecordSet.GetInstance.FileLoaded -= hold;
                    }
                    // The progress window is gone once the load task has completed.
                    Assert.Empty(Application.OpenForms.OfType<ProgressForm>());
                    Assert.Equal(22, form.dgv_Events.Rows.Count);

                    // Hiding Information leaves 21 of the 22 rows, and SaveToCsv writes those
                    // shown rows, not the full set. After two leading lines, each file line equals
                    // one grid row joined with tabs.
                    form.chk_Information.Checked = false;
                    form.cBox_Delimiter.SelectedItem = Delimiter.Tab;
                    form.SaveToCsv(csv);

                    Assert.Equal(21, form.dgv_Events.Rows.Count);
                    IEnumerable<string> shown = form.dgv_Events.Rows.Cast<DataGridViewRow>()
                        .Select(x => string.Join("\t", x.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value)));
                    Assert.Equal(shown, File.ReadAllLines(csv).Skip(2));
                }
            });
            Assert.Empty(messages);
        }

        [Fact]
        public void SelectionWithTwoDataSetsAsksWhichToLoad()
        {
            string folder = TestFiles.WriteSamples();
            // Copying a data file under the AUDI prefix gives the selection two candidate
            // recording sets.
            File.Copy(Path.Combine(folder, "NEUR0000.DF1"), Path.Combine(folder, "AUDI0000.DF1"));
            var messages = new List<string>();
            var offered = new List<string>();
            TestFiles.RunOnUiThread(async () =>
            {
                using (Form1 form = OpenWindow(Path.Combine(folder, "Settings.ini"), null, messages))
                using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    // The chooser is modal, so it is answered from a timer on the same thread.
                    timer.Tick += (sender, e) =>
                    {
                        ChooseRecordingSet chooser = Application.OpenForms.OfType<ChooseRecordingSet>().FirstOrDefault();
                        if (chooser == null)
                        {
                            return;
                        }
                        // Stopped first so a later tick cannot answer again. The offered prefixes
                        // are recorded before NEUR is chosen.
                        timer.Stop();
                        var prefixes = (ComboBox)chooser.Controls["cBox_RecordingPrefixes"];
                        offered.AddRange(prefixes.Items.Cast<string>());
                        prefixes.SelectedItem = "NEUR";
                        ((Button)chooser.Controls["btn_Select"]).PerformClick();
                    };
                    timer.Start();

                    await form.LoadFilesAsync(TestFiles.NewSet(folder).Concat(new[] { Path.Combine(folder, "AUDI0000.DF1") }).ToArray());

                    // Choosing NEUR loads the same 22 rows as the plain set, and the prefixes were
                    // offered as AUDI then NEUR.
                    Assert.Equal(22, form.dgv_Events.Rows.Count);
                }
            });
            Assert.Equal(new[] { "AUDI", "NEUR" }, offered);
            Assert.Empty(messages);
        }
    }
}
