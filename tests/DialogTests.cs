/*
 * UI tests that open the main window and drive it through the Ui and MainWindow helpers, calling
 * handlers and reading private fields by name. They answer each modal dialog through Ui.Answer and
 * check the results on the module through the form's Integra7Link: the tones of the parts, the
 * selected Studio Set and the part levels. Some tests also check what was saved to
 * Integra7ControlSettings.config. Each test starts from a freshly opened window, and some first
 * seed settings lines, so tests share no state apart from the files under MainWindow.Folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace MidiControl.Tests
{
    public class DialogTests
    {
        // The stand-in's front panel (what "write N" on its standard input does).
        [DllImport("winmm.dll")]
        private static extern void integra7_panel(string line);

        /// <summary>
        /// Reaches the form's link by calling its GetIntegra7Link method by name.
        /// </summary>
        private static Integra7Link Link(Form1Integra7 form) { return (Integra7Link)Ui.Call(form, "GetIntegra7Link"); }

        /// <summary>
        /// Reads 9 bytes at the part's address and drops the first 6, leaving bank MSB, bank LSB
        /// and a zero-based program, so patch 3 reads back as 2 and patch 17 as 16.
        /// </summary>
        private static byte[] Tone(Form1Integra7 form, int part)
        {
            return Link(form).Read(Integra7Link.StudioSetPart(part), 9).Skip(6).ToArray();
        }

        [Fact]
        public void ScanStudioSetsShowsItsProgressUntilCancelledAndReturns()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                // Studio Set 3 is saved as "Scan Check" on the module; Studio Set 7 is in use.
                Link(form).SelectStudioSet(3);
                Link(form).Write(Integra7Link.StudioSetCommon, 0, Encoding.ASCII.GetBytes("Scan Check      "));
                // Marks Studio Set 3 as written on the module, as a front-panel write would,
                // before the app moves away to Studio Set 7.
                integra7_panel("write 3");
                Link(form).SelectStudioSet(7);
                string shown = null;
                Ui.Answer = f =>
                {
                    // The progress dialog is created as a plain Form, so any dialog of another
                    // type, a subclass included, is simply answered OK.
                    if (f.GetType() != typeof(Form)) return DialogResult.OK;
                    // The progress dialog: Cancel once it shows the third Studio Set.
                    Label progress = f.Controls.OfType<Label>().First();
                    // After 10 seconds the poll stops waiting and clicks anyway, so a scan that
                    // never reaches Studio Set 3 ends with a failed assert rather than a hung
                    // test.
                    DateTime giveUp = DateTime.Now.AddSeconds(10);
                    // The dialog is modal, so a timer on the UI thread watches the label and
                    // presses the dialog's first button once the text is right, while the handler
                    // returns None.
                    Timer poll = new Timer { Interval = 20 };
                    poll.Tick += (s, e) =>
                    {
                        if (!progress.Text.StartsWith("Studio Set 3: ") && DateTime.Now < giveUp) return;
                        poll.Stop();
                        shown = progress.Text;
                        f.Controls.OfType<Button>().First().PerformClick();
                    };
                    poll.Start();
                    return DialogResult.None;
                };
                Ui.Click(form, "buttonScanStudioSets_Click");
                Assert.Equal("Studio Set 3: Scan Check", shown);
                Assert.Matches(@"^Scan cancelled after \d+ Studio Sets\. Returned to Studio Set 7\.$", MainWindow.Message(form));
                // The names array is zero-based: index 2 is Studio Set 3.
                Assert.Equal("Scan Check", Ui.Get<string[]>(form, "studioSetNames")[2]);
                // Byte 2 of the setup read is the selected Studio Set, zero-based, so 6 shows the
                // scan went back to Studio Set 7.
                Assert.Equal(6, Link(form).Read(Integra7Link.SetupStudioSet, 3)[2]);
            });
        }

        [Fact]
        public void SinglePatchPlaysAPatchAndSavesItToRecentPatches()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                FormSinglePatch single = Ui.Get<FormSinglePatch>(form, "formSinglePatch");
                // Previews play a two-note scale, which keeps the time until playback stops short.
                Ui.Get<RadioButton>(form, "radioButtonScale").Checked = true;
                Ui.Get<NumericUpDown>(form, "numericUpDownNotes").Value = 2;
                single.nudMSB.Value = 95; single.nudLSB.Value = 64; single.nudPatch.Value = 3;
                Ui.Click(form, "buttonPlayPatch_Click");
                Assert.Equal("Synth Bass 101", single.labelPreviewName.Text);
                Assert.Equal("Stop Patch", single.buttonPlayPatch.Text);
                // Bank 95:64 with patch 3 reaches part 1 as program 2, zero-based.
                Assert.Equal(new byte[] { 95, 64, 2 }, Tone(form, 0));
                Ui.Click(form, "buttonPlayPatch_Click");   // Stop Patch
                // Stopping finishes on its own time, so the test waits for the button text to
                // change back.
                Assert.True(Ui.Until(() => single.buttonPlayPatch.Text == "Play Patch"));

                // Types the name into the save dialog's first text box and confirms.
                Ui.Answer = f => { f.Controls.OfType<TextBox>().First().Text = "Bass Line"; return DialogResult.OK; };
                Ui.Click(form, "buttonSave2_Click");
                // The saved entry reads bank MSB:LSB, the one-based patch number, then the name.
                Assert.Equal("95:64   3   Bass Line", Ui.Get<ComboBox>(form, "comboBoxSavedPatches").Text);

                // With no answer set, dialogs are handled by the helper's default, and Ui.Dialogs
                // keeps the caption of each dialog shown.
                Ui.Answer = null;
                Ui.Click(form, "toolStripButtonSinglePatch_Click");
                Assert.Contains(Ui.Dialogs, d => d.StartsWith("Single Patch"));
            });
        }

        [Fact]
        public void SavedPatchesWindowSendsAndDeletesAndKeepsTheList()
        {
            Ui.Run(() =>
            {
                // Each seeded entry is MSB|LSB|one-based patch|name.
                Form1Integra7 form = MainWindow.Open("    <add key=\"savedPatch1\" value=\"87|64|1|Pop Piano 1\" />\n    <add key=\"savedPatch2\" value=\"121|0|17|Organ 1\" />\n");
                Ui.Click(form, "toolStripButtonSavedPatches_Click");
                FormSavedPatches window = Ui.Get<FormSavedPatches>(form, "formSavedPatches");
                DataGridView grid = Ui.Get<DataGridView>(window, "dgvSavedPatches");
                Assert.Equal(2, grid.Rows.Count);
                // Clears part 1's tone first, so the read that follows proves the Select click
                // sent it.
                MainWindow.ClearTone(form, 0);
                Ui.Call(window, "dgvSavedPatches_CellClick", grid, new DataGridViewCellEventArgs(grid.Columns["colSelect"].Index, 1));
                // Row 1 is "Organ 1", 121|0|17, and the part gets program 16, zero-based.
                Assert.Equal(new byte[] { 121, 0, 16 }, Tone(form, 0));
                Ui.Answer = f => DialogResult.Yes;
                // Deletes row 0, with Yes answering the confirmation; the entry that remains is
                // saved again as savedPatch1, which 644 and 645 check.
                Ui.Call(window, "dgvSavedPatches_CellClick", grid, new DataGridViewCellEventArgs(grid.Columns["colDelete"].Index, 0));
                Assert.Equal(1, grid.Rows.Count);
                string settings = File.ReadAllText(Path.Combine(MainWindow.Folder, "Integra7ControlSettings.config"));
                Assert.Contains("\"savedPatch1\" value=\"121|0|17|Organ 1\"", settings);
                Assert.DoesNotContain("savedPatch2", settings);
            });
        }

        [Fact]
        public void PartsGridTargetsAPartSendsPlaysAndTakesADroppedTone()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                DataGridView parts = MainWindow.Parts(form);
                Ui.Get<RadioButton>(form, "radioButtonScale").Checked = true;
                Ui.Get<NumericUpDown>(form, "numericUpDownNotes").Value = 2;
                Ui.Get<NumericUpDown>(form, "numericUpDownDelay").Value = 10;
                // Column 0 of row 2 targets part 3, which receives on channel 3.
                Ui.Call(form, "dgvParts_CellClick", parts, new DataGridViewCellEventArgs(0, 2));
                Assert.Equal(3, Ui.Get<NumericUpDown>(form, "numericUpDownChannel").Value);
                Assert.Equal("Midi Part 3 selected (receives on channel 3).", MainWindow.Message(form));

                // Send puts the part's tone, as read, back on the Integra-7.
                string[] bank = ((string)parts.Rows[2].Cells[4].Value).Split(':');
                // Rebuilds what row 2 shows as module bytes: the "MSB:LSB" bank text from column 4
                // and the one-based patch from column 5, minus 1 to match what Tone returns.
                byte[] read = { byte.Parse(bank[0]), byte.Parse(bank[1]), (byte)(int.Parse((string)parts.Rows[2].Cells[5].Value) - 1) };
                MainWindow.ClearTone(form, 2);
                // Column 2 is Send; columns 1 and 2 of the same row later open the preview options
                // and play.
                Ui.Call(form, "dgvParts_CellClick", parts, new DataGridViewCellEventArgs(2, 2));
                Assert.Equal(read, Tone(form, 2));
                Ui.Call(form, "dgvParts_CellClick", parts, new DataGridViewCellEventArgs(1, 2));
                Ui.Get<Form>(form, "formPreviewOptions").Controls[0].Controls.OfType<Button>().First(b => b.Text == "Play").PerformClick();
                Assert.True(Ui.Get<bool>(form, "isPatchPlaybackActive"));
                // The flag is true just after Play and must fall back once the preview ends.
                Assert.True(Ui.Until(() => !Ui.Get<bool>(form, "isPatchPlaybackActive")));

                // Drag the "Fingered Bass" search result onto part 4.
                Ui.Get<ComboBox>(form, "cbTone").Text = "fingered";
                Ui.Click(form, "buttonSearch_Click");
                // Builds the drag data for search result 0, just as starting a drag on that row
                // would.
                object data = Ui.Call(form, "GetPatchDragData", 0, null);
                // Part index 3 is part 4, zero-based.
                Ui.Call(form, "AssignPatchToPart", 3, data);
                Assert.True(Ui.Until(() => MainWindow.Message(form).EndsWith("assigned to part 4.")));
                Assert.Equal(new byte[] { 121, 0, 33 }, Tone(form, 3));
                Assert.True(Ui.Until(() => (string)parts.Rows[3].Cells[6].Value == "Fingered Bass"));

                // A Studio Set can't be dropped on a part.
                Ui.Click(form, "buttonResetToStudioSets_Click");
                object[] args = { 0, null };
                // Called through reflection by hand so that the out argument comes back in
                // args[1], the text the UI shows when the drag is refused.
                Assert.Null(typeof(Form1Integra7).GetMethod("GetPatchDragData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, args));
                Assert.StartsWith("Studio Sets can't be put on a part", (string)args[1]);
            });
        }

        [Fact]
        public void ExpansionSlotsRecordLoadAndUnlockTheirBanks()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                Ui.Get<ComboBox>(form, "cbTone").Text = "concert";
                Ui.Click(form, "buttonSearch_Click");
                // Column 1's Tag is true for a tone whose expansion isn't loaded; after the load
                // it turns false, as 713 checks.
                Assert.Equal(true, MainWindow.Results(form).Rows[0].Cells[1].Tag);
                // Clicking column 2 of that tone brings up the "Expansion Not Identified" dialog
                // instead of playing it.
                Ui.Call(form, "dgvPreview_CellClick", MainWindow.Results(form), new DataGridViewCellEventArgs(2, 0));
                Assert.Contains(Ui.Dialogs, d => d.StartsWith("Expansion Not Identified"));

                Ui.Answer = f =>
                {
                    // Load asks for confirmation in a second dialog, which takes OK.
                    if (!(f is FormExpansionSlots)) return DialogResult.OK;   // Load's "Send this to the Integra-7?"
                    Ui.Get<ComboBox>(f, "comboSlotB").SelectedIndex = 2;   // SRX-02
                    // Ui.Later defers the click until the expansion dialog is showing, so Load
                    // runs with slot B already set.
                    Ui.Later(() => Ui.Get<Button>(f, "buttonLoad").PerformClick());
                    return DialogResult.None;
                };
                Ui.Click(form, "toolStripButtonExpansionSlots_Click");
                Assert.Contains(Ui.Dialogs, d => d.StartsWith("Load Expansions: Send this to the Integra-7?"));
                Assert.Equal("SRX-02 Concert Piano", Ui.Get<Label>(form, "labelSlotBValue").Text);
                Assert.Equal(false, MainWindow.Results(form).Rows[0].Cells[1].Tag);
                // Entry 37 of the tone list records slot B as its source once the SRX-02 card is
                // in.
                Assert.Equal("B", Ui.Get<System.Collections.Generic.List<string[]>>(form, "toneList")[37][1]);
                // The slot choice is saved as its index in the list, 2 for SRX-02.
                Assert.Contains("<add key=\"integra7Slot2\" value=\"2\" />", File.ReadAllText(Path.Combine(MainWindow.Folder, "Integra7ControlSettings.config")));
            });
        }

        [Fact]
        public void UserStudioSetsAreRecordedOnlyOnceWrittenOnTheModule()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                // Studio Set 19 was saved as "Band Mix" on the module's front panel.
                Link(form).SelectStudioSet(19);
                Link(form).Write(Integra7Link.StudioSetCommon, 0, Encoding.ASCII.GetBytes("Band Mix        "));
                integra7_panel("write 19");
                // Left false for the first Copy, so the module never writes and the app reports
                // USER2 unchanged; later prompts are carried out on the module.
                bool write = false;
                var seen = new System.Collections.Generic.List<string>();
                Ui.Answer = f =>
                {
                    // The prompt to STUDIO SET WRITE on the module: done, except the first time.
                    if (write && f.Text.StartsWith("Write Studio Set ")) integra7_panel("write " + f.Text.Substring(17));
                    if (!(f is FormUserStudioSets)) return DialogResult.OK;
                    Label status = Ui.Get<Label>(f, "labelStatus");
                    DataGridView grid = Ui.Get<DataGridView>(f, "dgvUserSets");
                    TextBox name = Ui.Get<TextBox>(f, "textBoxName");
                    Ui.Later(() =>
                    {
                        // Rows are USER1, USER2 and USER3 in order; with the first slot at its
                        // default, USER2 is Studio Set 18 and USER3 is Studio Set 19.
                        grid.CurrentCell = grid.Rows[1].Cells[0];
                        name.Text = "My Songs";
                        Ui.Click(f, "buttonCopy_Click");
                        seen.Add(status.Text);
                        write = true;
                        name.Text = "My Songs";
                        Ui.Click(f, "buttonCopy_Click");
                        seen.Add(status.Text);
                        name.Text = "Live Set";
                        Ui.Click(f, "buttonRename_Click");
                        seen.Add(status.Text);
                        Ui.Click(f, "buttonReadNames_Click");
                        // Read Names fetches USER3's name from Studio Set 19, the "Band Mix"
                        // written at the start.
                        seen.Add((string)grid.Rows[2].Cells[2].Value);
                        grid.CurrentCell = grid.Rows[2].Cells[0];
                        Ui.Click(f, "buttonDelete_Click");
                        seen.Add(status.Text);
                        // Setting the first slot to 18 shifts every row down one, so USER1 becomes
                        // Studio Set 18, now named "Live Set".
                        Ui.Get<NumericUpDown>(f, "numericUpDownFirst").Value = 18;   // USER1 moves to Studio Set 18
                        grid.CurrentCell = grid.Rows[0].Cells[0];
                        Ui.Click(f, "buttonSelect_Click");
                    });
                    return DialogResult.None;
                };
                Ui.Click(form, "toolStripButtonUserStudioSets_Click");
                Assert.Equal(new[] { "Studio Set 18 wasn't saved - USER2 is unchanged.", "USER2 saved and checked: Studio Set 18 is \"My Songs\".",
                    "USER2 saved and checked: Studio Set 18 is \"Live Set\".", "Band Mix", "USER3 deleted (name reset; parts kept - no INIT STUDIO set known)." }, seen);
                Assert.StartsWith("USER1 (\"Live Set\", Studio Set 18) selected", MainWindow.Message(form));
                // Index 18 is Studio Set 19, whose name the delete reset to "USER3".
                Assert.Equal("USER3", Ui.Get<string[]>(form, "studioSetNames")[18]);
                string settings = File.ReadAllText(Path.Combine(MainWindow.Folder, "Integra7ControlSettings.config"));
                Assert.Contains("<add key=\"userStudioSetFirst\" value=\"18\" />", settings);
                // Each user slot is saved as its in-use flag, 1 here, then its name.
                Assert.Contains("<add key=\"userStudioSet1\" value=\"1|Live Set\" />", settings);
            });
        }

        [Fact]
        public void BackupAndRestoreAStudioSet()
        {
            Ui.Run(() =>
            {
                // A unique folder per run, deleted at the end, so backups from other runs can't be
                // mistaken for this one's.
                string folder = Path.Combine(Path.GetTempPath(), "i7-backup-" + Guid.NewGuid().ToString("N"));
                Form1Integra7 form = MainWindow.Open("    <add key=\"backupFolder\" value=\"" + folder + "\" />\n");
                var window = new FormBackupRestore(Link(form));
                window.Show();
                // Unticks Studio Sets 1 to 64, then ticks only Studio Set 2, so exactly one file
                // is written.
                Ui.Call(window, "TickRange", 1, 64, false);
                Ui.Call(window, "TickRange", 2, 2, true);
                Ui.Call(window, "BackUpSelected");
                // The backup runs in the background and can take a while, so this waits up to
                // 20000 milliseconds.
                Assert.True(Ui.Until(() => !Ui.Get<bool>(window, "busy"), 20000));
                string file = Directory.GetFiles(folder, "*.syx", SearchOption.AllDirectories).Single();
                // The file name is the two-digit Studio Set number followed by its name.
                Assert.Equal("02 - INIT STUDIO.syx", Path.GetFileName(file));

                // Change the current Studio Set's part 1 level, then restore the backup over it.
                Link(form).Write(Integra7Link.StudioSetPart(0), Integra7Link.PartLevel, 5);
                ListView backups = Ui.Get<ListView>(window, "backups");
                backups.Items[0].Selected = true;
                Ui.Call(window, "RestoreSelected");
                // Byte 9 of the part's first 10 bytes is the level that 791 changed.
                Assert.True(Ui.Until(() => Link(form).Read(Integra7Link.StudioSetPart(0), 10)[9] == 100));
                Directory.Delete(folder, true);
            });
        }
    }
}
