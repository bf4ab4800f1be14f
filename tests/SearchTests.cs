/*
 * Exercises the search results list: searching the sound list, loading a bank or the Studio Sets
 * into it, and the Play, Send and Save actions on its rows, one row at a time or for the whole
 * list. Rows are driven through the grid's cell-click handler, where the column chooses the
 * action. Results are checked in the grid and in part blocks read back from the module, where
 * bytes 6 to 8 hold bank MSB, bank LSB and a program one below the patch number shown.
 * ScalePreview keeps each preview to two scale notes 10 ms apart so that playback ends quickly.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Melanchall.DryWetMidi.Common;
using Melanchall.DryWetMidi.Multimedia;
using Xunit;

namespace MidiControl.Tests
{
    public class SearchTests
    {
        private static string[] Names(Form1Integra7 form)
        {
            // Column 6 holds the tone name.
            return MainWindow.Results(form).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[6].Value).ToArray();
        }

        private static void ScalePreview(Form1Integra7 form)
        {
            Ui.Get<RadioButton>(form, "radioButtonScale").Checked = true;
            Ui.Get<NumericUpDown>(form, "numericUpDownNotes").Value = 2;
            Ui.Get<NumericUpDown>(form, "numericUpDownDelay").Value = 10;
        }

        private static byte[] PartBlock(Form1Integra7 form, int part)
        {
            // Reads the first nine bytes of the part block; only bytes 6 to 8 are checked.
            return ((Integra7Link)Ui.Call(form, "GetIntegra7Link")).Read(Integra7Link.StudioSetPart(part), 9);
        }

        private static void ClickRow(Form1Integra7 form, int column, int row)
        {
            // As the tests below use it, column 1 plays the row, column 2 sends it and column 3
            // saves it.
            Ui.Call(form, "dgvPreview_CellClick", MainWindow.Results(form), new DataGridViewCellEventArgs(column, row));
        }

        [Fact]
        public void SearchFillsTheListFromTheSoundList()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                ComboBox tone = Ui.Get<ComboBox>(form, "cbTone");
                // Matching ignores case and takes part of the name: bass finds three tones.
                tone.Text = "bass";
                Ui.Click(form, "buttonSearch_Click");
                Assert.Equal(new[] { "Acoustic Bass", "Synth Bass 101", "Fingered Bass" }, Names(form));
                Assert.Equal("Results for bass", Ui.Get<Label>(form, "labelSoundBank").Text);

                // "drums" drops the two steel drums and picks the drum sample.
                tone.Text = "drums";
                Ui.Click(form, "buttonSearch_Click");
                Assert.DoesNotContain("Steel Drums", Names(form));
                Assert.Equal(6, Names(form).Length);
                // A drum search also switches the preview to the drum sample.
                Assert.True(Ui.Get<RadioButton>(form, "radioButtonSampleDrum").Checked);

                // An empty search leaves the list as it was.
                tone.Text = "  ";
                Ui.Click(form, "buttonSearch_Click");
                Assert.Equal(6, Names(form).Length);
            });
        }

        [Fact]
        public void SoundBanksLoadABankHideUserTonesAndRefuseAMissingExpansion()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                DataGridView banks = Ui.Get<DataGridView>(form, "gvIntegra7");
                CheckBox hideUser = Ui.Get<CheckBox>(form, "checkBoxRemoveUserTones");
                // User tone rows are hidden by default; unticking the box shows all 79 rows.
                Assert.True(hideUser.Checked);
                int presetRows = banks.Rows.Count;
                hideUser.Checked = false;
                Assert.Equal(79, banks.Rows.Count);
                Assert.True(presetRows < 79);
                Assert.Equal(System.Drawing.Color.Blue, banks.Rows[1].DefaultCellStyle.ForeColor);

                // Finds a bank row by its text in column 4 and builds the click event for it.
                Func<string, DataGridViewCellEventArgs> row = bank => new DataGridViewCellEventArgs(4,
                    banks.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[4].Value == bank).Index);
                // SRX-02 is in no slot: refused.
                Ui.Call(form, "gvIntegra7_CellClick", banks, row("93-01"));
                // Open wrote no slot keys, so no expansion is in a slot here.
                Assert.Contains(Ui.Dialogs, d => d.StartsWith("Expansion Not Identified"));
                Ui.Answer = f =>
                {
                    // The bank is clicked while the Sound Banks dialog is still showing.
                    if (f is FormSoundBanks) Ui.Call(form, "gvIntegra7_CellClick", banks, row("89-64"));
                    return DialogResult.OK;
                };
                Ui.Click(form, "toolStripButtonSoundBanks_Click");
                Assert.Equal(128, MainWindow.Results(form).Rows.Count);
                Assert.Equal("Sound bank 89-64 loaded into the Search Results List.", MainWindow.Message(form));
                Assert.Equal("Full Grand 1 Piano", Names(form)[0]);
                // Patch numbers show four digits, starting at 0001.
                Assert.Equal("0001", MainWindow.Results(form).Rows[0].Cells[7].Value);
            });
        }

        [Fact]
        public void ResetToStudioSetsListsThe64StudioSets()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                Ui.Get<ComboBox>(form, "cbTone").Text = "piano";
                Ui.Click(form, "buttonSearch_Click");
                Ui.Click(form, "buttonResetToStudioSets_Click");
                // The earlier piano search is replaced by all 64 Studio Sets.
                Assert.Equal(64, Names(form).Length);
                Assert.Equal("Integra Preview", Names(form)[0]);
                Assert.Equal("Studio Set 64 (not scanned)", Names(form)[63]);
                // Studio Set rows use bank 85:0.
                Assert.Equal("85:0", MainWindow.Results(form).Rows[63].Cells[4].Value);
            });
        }

        [Fact]
        public void ARowPlaysSendsAndSaves()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                ScalePreview(form);
                Ui.Get<ComboBox>(form, "cbTone").Text = "organ";
                Ui.Click(form, "buttonSearch_Click");

                // Play opens the Preview Options beside the window; its Play plays the row on part 1.
                MainWindow.ClearTone(form, 0);
                // Part 3 is reset as well, for the Send below.
                MainWindow.ClearTone(form, 2);
                ClickRow(form, 1, 1);
                Form options = Ui.Get<Form>(form, "formPreviewOptions");
                Assert.True(options.Visible);
                options.Controls[0].Controls.OfType<Button>().First(b => b.Text == "Play").PerformClick();
                // Playback is marked active at once and cleared when the short scale ends.
                Assert.True(Ui.Get<bool>(form, "isPatchPlaybackActive"));
                Assert.True(Ui.Until(() => !Ui.Get<bool>(form, "isPatchPlaybackActive")));
                // Row 1 is Organ 1, patch 17, so part 1 holds 121, 0 and program 16.
                Assert.Equal(new byte[] { 121, 0, 16 }, PartBlock(form, 0).Skip(6).Take(3));
                // Playing also puts the tone into the Saved Patches list.
                Assert.Equal("121:0   17   Organ 1", Ui.Get<ComboBox>(form, "comboBoxSavedPatches").Text);
                options.Hide();

                // Send selects the row's tone on the Midi Part.
                Ui.Get<NumericUpDown>(form, "numericUpDownChannel").Value = 3;
                // Channel 3 makes the third part, index 2, the target; row 0 is patch 33 of 87:64,
                // written as 32.
                ClickRow(form, 2, 0);
                Assert.Equal(new byte[] { 87, 64, 32 }, PartBlock(form, 2).Skip(6).Take(3));

                // Save asks for a name and keeps it in Saved Patches and the settings.
                Ui.Answer = f => { f.Controls.OfType<TextBox>().First().Text = "My Organ"; return DialogResult.OK; };
                ClickRow(form, 3, 0);
                // The message counts the new entry against a limit of 256.
                Assert.Equal("My Organ added to Saved Patches (1/256).", MainWindow.Message(form));
                // The settings line holds MSB, LSB, patch number and name, the pipe form
                // SavedIntegra7Patch.FromSettingValue reads.
                Assert.Contains("87|64|33|My Organ", System.IO.File.ReadAllText(System.IO.Path.Combine(MainWindow.Folder, "Integra7ControlSettings.config")));

                // A Studio Set row goes out on channel 16 and selects that Studio Set.
                Ui.Click(form, "buttonResetToStudioSets_Click");
                // Column 2 on row 4 sends the fifth Studio Set, so the title must then name Studio
                // Set 5.
                ClickRow(form, 2, 4);
                Assert.True(Ui.Until(() => Ui.Get<Label>(form, "labelPartsTitle").Text.StartsWith("Integra-7 Studio Set Maintenance: 5 - ")));
            });
        }

        [Fact]
        public void PlayEntireListPlaysEveryRowAndStopsOnRequest()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                ScalePreview(form);
                Ui.Get<NumericUpDown>(form, "numericUpDownDelay").Value = 100;
                Button play = Ui.Get<Button>(form, "buttonSB");
                Label row = Ui.Get<Label>(form, "labelSoundBank");
                Label message = Ui.Get<Label>(form, "labelMessage");
                bool offUiThread = false;
                // InvokeRequired is true only when the label is changed from a thread other than
                // its own, so the flag records any update made off the UI thread.
                message.TextChanged += (s, e) => offUiThread |= message.InvokeRequired;
                Ui.Get<ComboBox>(form, "cbTone").Text = "organ";
                Ui.Click(form, "buttonSearch_Click");
                MainWindow.ClearTone(form, 0);
                Ui.Click(form, "buttonSB_Click");
                Assert.Equal("Stop Preview", play.Text);
                var rows = new System.Collections.Generic.List<string>();
                // Samples the row label while waiting, keeping each distinct Playing entry up to
                // its first comma, until the button text returns.
                Assert.True(Ui.Until(() =>
                {
                    string now = row.Text.Split(',')[0];
                    if (now.StartsWith("Playing") && !rows.Contains(now)) rows.Add(now);
                    return play.Text == "Play Entire List";
                }));
                Assert.Equal(new[] { "Playing 1: 87-64: Jazz Organ 1", "Playing 2: 121-0: Organ 1" }, rows);
                Assert.Equal(new byte[] { 121, 0, 16 }, PartBlock(form, 0).Skip(6).Take(3));   // the last row

                Ui.Click(form, "buttonResetToStudioSets_Click");
                // The 64-row Studio Set list is long enough to be stopped midway; the second click
                // shows Stopping, and the button must come back within 5 s.
                Ui.Click(form, "buttonSB_Click");
                Ui.Wait(300);
                Ui.Click(form, "buttonSB_Click");
                Assert.Equal("Stopping", play.Text);
                Assert.True(Ui.Until(() => play.Text == "Play Entire List", 5000));
                Assert.True(Ui.Until(() => MainWindow.Message(form).StartsWith("Stopped playing Integra7")));
                // Every message from both runs must have been set on the UI thread.
                Assert.False(offUiThread);

                // Closing the window mid-list waits for the list to stop, which it does at once.
                Ui.Click(form, "buttonSB_Click");
                Ui.Wait(300);
                var closing = System.Diagnostics.Stopwatch.StartNew();
                form.Close();
                // Close waits for the list to stop, and 2 s bounds how long that may take.
                Assert.InRange(closing.ElapsedMilliseconds, 0, 2000);
            });
        }

        [Fact]
        public void PreviewOptionsCancelPutsThePreviousModeBack()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                ScalePreview(form);
                // The answer changes the mode and the delay inside the dialog and then cancels.
                Ui.Answer = f =>
                {
                    Ui.Get<RadioButton>(form, "radioButtonSamplePiano").Checked = true;
                    Ui.Get<NumericUpDown>(form, "numericUpDownDelay").Value = 500;
                    return DialogResult.Cancel;
                };
                // Cancel makes ShowPreviewOptions return false and puts back the scale mode and
                // the 10 ms delay.
                Assert.False((bool)Ui.Call(form, "ShowPreviewOptions", form, null, null));
                Assert.True(Ui.Get<RadioButton>(form, "radioButtonScale").Checked);
                Assert.Equal(10, Ui.Get<NumericUpDown>(form, "numericUpDownDelay").Value);
            });
        }

        [Fact]
        public void PreviewOptionsShownModelessStayUsableWhenShownModal()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                ScalePreview(form);
                Form options = Ui.Get<Form>(form, "formPreviewOptions");
                Func<string, Button> button = text => options.Controls[0].Controls.OfType<Button>().First(b => b.Text == text);
                Ui.Get<ComboBox>(form, "cbTone").Text = "organ";
                Ui.Click(form, "buttonSearch_Click");
                // Playing a row shows the options modeless, and Close hides them again before the
                // modal uses below.
                ClickRow(form, 1, 0);
                button("Close").PerformClick();

                // Play Entire List shows it modal: its Play starts the list.
                Ui.Answer = f => { button("Play").PerformClick(); return f.DialogResult == DialogResult.OK ? DialogResult.None : DialogResult.Cancel; };
                Ui.Click(form, "buttonSB_Click");
                Assert.Equal("Stop Preview", Ui.Get<Button>(form, "buttonSB").Text);
                // No prompt to press Play appears, because Play was pressed inside the dialog.
                Assert.DoesNotContain(Ui.Dialogs, d => d.Contains("Press Play"));
                Assert.True(Ui.Until(() => Ui.Get<Button>(form, "buttonSB").Text == "Play Entire List"));

                // Single Patch's Play Patch shows it modal over the modal Single Patch.
                FormSinglePatch single = Ui.Get<FormSinglePatch>(form, "formSinglePatch");
                // One answer handles both modal levels: for the options form it clicks Play, and
                // for the Single Patch form it sets 87:64 patch 2, then clicks Play Patch later
                // and closes with OK.
                Ui.Answer = f =>
                {
                    if (f == options) { button("Play").PerformClick(); return DialogResult.None; }
                    single.nudMSB.Value = 87; single.nudLSB.Value = 64; single.nudPatch.Value = 2;
                    // Deferred so that Play Patch is clicked while Single Patch is showing, which
                    // opens the options on top of it.
                    Ui.Later(() => { single.buttonPlayPatch.PerformClick(); f.DialogResult = DialogResult.OK; });
                    return DialogResult.None;
                };
                Ui.Click(form, "toolStripButtonSinglePatch_Click");
                // Patch 2 is written as program 1.
                Assert.Equal(new byte[] { 87, 64, 1 }, PartBlock(form, 0).Skip(6).Take(3));
            });
        }

        [Fact]
        public void RecentPatchesPlayAndDelete()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                ScalePreview(form);
                ComboBox recent = Ui.Get<ComboBox>(form, "comboBoxSavedPatches");
                Ui.Call(form, "AddToRecentTones", 95u, 64u, 2u, "Saw Lead Synth");
                Ui.Call(form, "AddToRecentTones", 87u, 64u, 1u, "Pop Piano 1");
                // Index 0 holds Saw Lead Synth, as the play message below confirms.
                recent.SelectedIndex = 0;
                Ui.Click(form, "buttonPlaySavedPatch_Click");
                Form options = Ui.Get<Form>(form, "formPreviewOptions");
                options.Controls[0].Controls.OfType<Button>().First(b => b.Text == "Play").PerformClick();
                Assert.Equal("Playing Saw Lead Synth (Midi Part 1).", MainWindow.Message(form));
                Assert.True(Ui.Until(() => !Ui.Get<bool>(form, "isPatchPlaybackActive")));
                // Patch 2 goes out as program 1 on part 1.
                Assert.Equal(new byte[] { 95, 64, 1 }, PartBlock(form, 0).Skip(6).Take(3));

                // Delete removes the selected entry, leaving only Pop Piano 1.
                Ui.Click(form, "buttonDeleteSavedPatch_Click");
                Assert.Equal(new[] { "87:64   1   Pop Piano 1" }, recent.Items.Cast<string>());
            });
        }

        [Fact]
        public void AFilePreviewIsShiftedByTheOctaveBothWays()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                // Octave -1 moves each note down 12 semitones.
                Ui.Get<NumericUpDown>(form, "numericUpDownOctave").Value = -1;
                Assert.True((bool)Ui.Call(form, "playDryWetMidiFile", System.IO.Path.Combine(MainWindow.Folder, "PianoTest.mid"), 2u, 0u, false));
                Playback playback = Ui.Get<Playback>(form, "playback");
                // The note callback is called directly, and note 60 comes back as 48.
                NotePlaybackData note = playback.NoteCallback(new NotePlaybackData((SevenBitNumber)60, (SevenBitNumber)90, (SevenBitNumber)0, (FourBitNumber)0), 0, 0, TimeSpan.Zero);
                Assert.Equal(48, (byte)note.NoteNumber);
                // Note 5 would fall to -7, so it is held at 0, the lowest note.
                note = playback.NoteCallback(new NotePlaybackData((SevenBitNumber)5, (SevenBitNumber)90, (SevenBitNumber)0, (FourBitNumber)0), 0, 0, TimeSpan.Zero);
                Assert.Equal(0, (byte)note.NoteNumber);
            });
        }
    }
}
