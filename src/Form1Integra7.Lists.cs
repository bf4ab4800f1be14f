/*
 * Fills the two grids of the Integra-7 tone browser: the Sound Banks grid with bank rows from
 * toneList, and the Search Results grid with the patches of one bank. Clicking a bank row parses
 * its "MSB-LSB", patch range and list range into the shared cc* fields, then loadGridviewPreview
 * reads those fields back to build one row per patch. A bank of an expansion held in no slot is
 * greyed and refused, and a preview row whose bank lookup ends in "[expansion not identified]"
 * gets the disabled play icon. Play Entire List and Single Patch each toggle between start and
 * stop, and each refuses to start while the other is running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MidiControl
{
    public partial class Form1Integra7 : Form
    {
        // Adds one bank row: row, expansion slot, group, type, "MSB-LSB", patch range, list range.
        private void Integra7ToneList(List<string[]> list, int row, string exp, string group, string type, string msbLsb, string patches, string listRange)
        {
            // The column order is relied on elsewhere: loadGridview reads [1] to [3], and
            // gvIntegra7_CellClick parses [0] and splits [4], [5] and [6] on '-'. So msbLsb,
            // patches and listRange must each be two numbers joined by '-', such as "1-128".
            list.Add(new string[] { row.ToString(), exp, group, type, msbLsb, patches, listRange });
        }

        // The slot letter holding the expansion of this tone-list row, "" for an expansion in no
        // slot, "---" for a row that needs no expansion.
        private string expansionTest(int row)
        {
            // A row that ByToneRow maps to no expansion needs none.
            if (Integra7Expansions.ByToneRow(row) == null) return "---";
            // integra7ExpansionFrom and integra7ExpansionTo give each of the four slots the
            // inclusive range of tone rows its expansion covers, and the first slot that contains
            // the row wins. For example, if slot index 1 covers rows 10 to 20, row 15 gets
            // SlotLetters[1].
            for (int i = 0; i < 4; i++)
                if (row >= integra7ExpansionFrom[i] && row <= integra7ExpansionTo[i]) return Integra7Expansions.SlotLetters[i];
            // The blank result is what loadGridview and gvIntegra7_CellClick test with
            // IsNullOrWhiteSpace to grey or refuse the row.
            return "";
        }

        /// <summary>
        /// True while any FormExpansionSlots is among the application's open forms, whoever opened
        /// it.
        /// </summary>
        private bool expansionSlotsDialogOpen { get { return Application.OpenForms.OfType<FormExpansionSlots>().Any(); } }

        private void ShowExpansionSlotsDialogActiveMessage()
        {
            MessageBox.Show("Please close the Expansion Slots dialog first.", "Expansion Slots");
        }

        // The bank rows into the Sound Banks grid: user banks hidden while the box is ticked,
        // shown blue otherwise; banks of an expansion in no slot grey.
        private void loadGridview()
        {
            // Before toneList is built, the grid is left as it is.
            if (toneList == null) return;
            // The grid is rebuilt from scratch on each call, so toggling checkBoxRemoveUserTones
            // and calling again gives a fresh list with no duplicates.
            gvIntegra7.Rows.Clear();
            foreach (string[] tone in toneList)
            {
                // A bank counts as a user bank when its type column contains "User".
                bool user = tone[3].Contains("User");
                if (user && checkBoxRemoveUserTones.Checked) continue;
                // Cells are filled in the order of the string array, and Rows.Add returns the new
                // row's index for the colouring below.
                int r = gvIntegra7.Rows.Add(tone.Cast<object>().ToArray());
                if (user) gvIntegra7.Rows[r].DefaultCellStyle.ForeColor = Color.Blue;
                else if (tone[2].Contains("Expansion") && string.IsNullOrWhiteSpace(tone[1])) gvIntegra7.Rows[r].DefaultCellStyle.ForeColor = Color.Gray;
            }
            gvIntegra7.ClearSelection();
        }

        private void initGridview()
        {
            gvIntegra7.EnableHeadersVisualStyles = false;
            gvIntegra7.ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            gvIntegra7.ColumnHeadersDefaultCellStyle.Font = new Font(gvIntegra7.Font, FontStyle.Bold);
            gvIntegra7.Columns[0].DefaultCellStyle.BackColor = Color.LightGray;
            gvIntegra7.Columns[2].Width = 180;
            gvIntegra7.Columns[3].Width = 220;
            gvIntegra7.Cursor = Cursors.Hand;
        }

        private void initGridviewPreview()
        {
            dgvPreview.EnableHeadersVisualStyles = false;
            dgvPreview.ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            dgvPreview.ColumnHeadersDefaultCellStyle.Font = new Font(dgvPreview.Font, FontStyle.Bold);
            dgvPreview.Columns[pvRow].DefaultCellStyle.BackColor = Color.LightGray;
            SetupIconColumn((DataGridViewImageColumn)dgvPreview.Columns[pvPlay], "previewPlayColumn", "Play", gridPlayIcon);
            SetupIconColumn((DataGridViewImageColumn)dgvPreview.Columns[pvSend], "previewSendColumn", "Send", gridSendIcon);
            SetupIconColumn((DataGridViewImageColumn)dgvPreview.Columns[pvSave], "previewSaveColumn", "Save", gridSaveIcon);
            dgvPreview.ShowCellToolTips = true;
        }

        private void SetupIconColumn(DataGridViewImageColumn column, string name, string header, Image icon)
        {
            column.Name = name;
            column.HeaderText = header;
            column.Image = icon;
            // The rows are added with null in the icon cells, and NullValue makes those cells show
            // the icon instead of an empty image.
            column.DefaultCellStyle.NullValue = icon;
            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            column.ImageLayout = DataGridViewImageCellLayout.Normal;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            column.Width = 40;
        }

        // A row whose bank needs an expansion in no slot can't be played or sent.
        private void ApplyPreviewRowPlayability(int rowIndex, string combined)
        {
            // combined has the form "MSB:LSB", so "12:3" gives bank 12, 3. int.Parse throws if
            // either part is not a number.
            string[] bank = combined.Split(':');
            bool blocked = LookupSoundBank(int.Parse(bank[0]), int.Parse(bank[1])).EndsWith("[expansion not identified]");
            // The Tag keeps the blocked flag on the play cell next to its icon.
            dgvPreview.Rows[rowIndex].Cells[pvPlay].Tag = blocked;
            dgvPreview.Rows[rowIndex].Cells[pvPlay].Value = blocked ? gridDisabledIcon : gridPlayIcon;
            dgvPreview.Rows[rowIndex].Cells[pvSend].Value = gridSendIcon;
            dgvPreview.Rows[rowIndex].Cells[pvSave].Value = gridSaveIcon;
        }

        private void UpdatePlayEntireListButton()
        {
            // The button stays enabled while the worker runs, even with an empty list, so a
            // running list can always be stopped.
            buttonSB.Enabled = dgvPreviewList.Count > 0 || (workerThread != null && workerThread.IsAlive);
        }

        // The cc* bank into the Search Results List and dgvPreviewList, one row per patch.
        private void loadGridviewPreview()
        {
            labelSoundBank.Text = ccGroup.Trim() + ": " + ccName.Trim() + " (" + ccMSB + "-" + ccLSB + ")";
            dgvPreview.Rows.Clear();
            dgvPreviewList.Clear();
            string combined = ccMSB + ":" + ccLSB;
            // The patch range is inclusive, and if ccLower is greater than ccUpper no rows are
            // added.
            for (uint patch = ccLower; patch <= ccUpper; patch++)
            {
                // The list number moves in step with the patch. With ccListLower 1 and ccLower 1,
                // patch 5 gets "0005". Patches past ccListUpper get a blank list number.
                uint listNumber = ccListLower + patch - ccLower;
                string list = listNumber <= ccListUpper ? listNumber.ToString("0000") : "";
                // MSB 85 is handled as the Studio Set bank here and in buttonPlayPatch_Click: its
                // names come from StudioSetDisplayName instead of the tone lookup.
                string name = ccMSB == 85 ? StudioSetDisplayName((int)patch) : LookupToneName((int)ccMSB, (int)ccLSB, (int)patch);
                // Row numbers are 1-based within the bank.
                string row = (patch - ccLower + 1).ToString();
                // The play, send and save cells start as null and get their icons from
                // ApplyPreviewRowPlayability on the next line.
                int idx = dgvPreview.Rows.Add(new object[] { row, null, null, null, combined, patch.ToString(), name, list });
                ApplyPreviewRowPlayability(idx, combined);
                // dgvPreviewList holds the same patches as plain strings, and its count drives
                // UpdatePlayEntireListButton.
                dgvPreviewList.Add(new string[] { row, " ", combined, patch.ToString(), name, ccName.Trim() });
            }
            UpdatePlayEntireListButton();
        }

        // A bank row loads that bank and closes the Sound Banks dialog.
        private void gvIntegra7_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A click on the column header gives a RowIndex of -1.
            if (e.RowIndex < 0) return;
            // Loading a bank clears dgvPreviewList, so this is refused while Play Entire List
            // runs.
            if (workerThread != null && workerThread.IsAlive)
            {
                MessageBox.Show("Please stop \"Play Entire List\" first.", "Sound Banks");
                return;
            }
            // Empty cells become "" so that the Contains and Split calls below never see null.
            string[] tone = gvIntegra7.Rows[e.RowIndex].Cells.Cast<DataGridViewCell>().Select(c => c.Value as string ?? "").ToArray();
            // This refuses exactly the rows that loadGridview greyed.
            if (tone[2].Contains("Expansion") && string.IsNullOrWhiteSpace(tone[1]))
            {
                ShowExpansionNotIdentifiedMessage();
                return;
            }
            // For example, "12-3" splits into "12" and "3". A part missing after a split makes the
            // index below throw.
            string[] bank = tone[4].Split('-'), patches = tone[5].Split('-'), list = tone[6].Split('-');
            ccRow = int.Parse(tone[0]); ccExp = tone[1]; ccGroup = tone[2]; ccName = tone[3];
            ccMSB = uint.Parse(bank[0]); ccLSB = uint.Parse(bank[1]);
            ccLower = uint.Parse(patches[0]); ccUpper = uint.Parse(patches[1]);
            ccListLower = uint.Parse(list[0]); ccListUpper = uint.Parse(list[1]);
            loadGridviewPreview();
            // Setting DialogResult closes formSoundBanks when it is shown modally.
            formSoundBanks.DialogResult = DialogResult.OK;
        }

        // Play Entire List, and pressed again, stop it.
        private void buttonSB_Click(object sender, EventArgs e)
        {
            // A second press only asks the worker to stop: it sets stopProcess and shows
            // "Stopping" without waiting for the thread.
            if (workerThread != null && workerThread.IsAlive)
            {
                stopProcess = true;
                buttonSB.Text = "Stopping";
                // A file preview that is playing is also stopped directly through playback.
                if (dwInProgress && playback != null) playback.Stop();
                return;
            }
            if (isPatchPlaybackActive)
            {
                MessageBox.Show("Please stop the current preview first.", "Play Entire List");
                return;
            }
            // If the options dialog is cancelled, nothing starts.
            if (!ShowPreviewOptions(this)) return;
            // The flag is cleared before the new thread starts, so a stop request from the last
            // run does not end this one at once.
            stopProcess = false;
            buttonSB.Text = "Stop Preview";
            SetPlaybackProgressVisible(true);
            // As a background thread, it does not keep the process alive after the form closes.
            workerThread = new Thread(threadOperation) { IsBackground = true };
            workerThread.Start();
        }

        // Single Patch: sends the bank and patch to the Midi Part and previews it; pressed again
        // while playing, stops it.
        private void buttonPlayPatch_Click(object sender, EventArgs e)
        {
            if (isPatchPlaybackActive)
            {
                StopPatchPreview();
                labelMessage.Text = "Preview stopped.";
                return;
            }
            if (mod == null || !isMidiOpen)
            {
                MessageBox.Show("Please open a connection to Integra-7 to proceed.", "Midi Connection Error");
                return;
            }
            if (workerThread != null && workerThread.IsAlive)
            {
                MessageBox.Show("Please stop \"Play Entire List\" before playing a patch.", "Preview In Progress");
                return;
            }
            // The patch is 1-based, as shown in the up-down control.
            uint msb = (uint)nudMSB.Value, lsb = (uint)nudLSB.Value, patch = (uint)nudPatch.Value;
            string name = msb == 85 ? StudioSetDisplayName((int)patch) : LookupToneName((int)msb, (int)lsb, (int)patch);
            labelPreviewName.Text = name;
            // Studio Sets are sent without the Preview Options dialog.
            if (msb != 85 && !ShowPreviewOptions(formSinglePatch, null, name)) return;
            // Studio Sets always go on channel index 15, which is channel 16. Other patches go on
            // the selected part's 1-based channel, minus one.
            uint chan = msb == 85 ? 15u : SelectedPartChannel() - 1u;
            Utilities.sendIntegra7BankSelect(mod, chan, msb, lsb);
            // A short pause separates the bank select from the program change that follows it.
            Thread.Sleep(20);
            // The program number is 0-based, so patch 1 is sent as program 0.
            sendIntegra7PatchChange(mod, chan, patch - 1u);
            AddToRecentTones(msb, lsb, patch, name);
            labelMessage.Text = msb + ":" + lsb + " patch " + patch + " (" + name + ") sent to Integra-7 on channel " + (chan + 1) + ".";
            // After a Studio Set change, the part names are read again, with 1000 passed as the
            // delay.
            if (msb == 85) ReadPartNamesAsync(1000);
            else if (radioButtonScale.Checked) StartScalePreview(previewChannel - 1u, false);
            else
            {
                // The piano and drum buttons pick the bundled files. Any other choice uses
                // userMidi, and an empty path plays nothing.
                string file = radioButtonSamplePiano.Checked ? projectBasePath + "PianoTest.mid"
                    : radioButtonSampleDrum.Checked ? projectBasePath + "DrumTest.mid" : userMidi;
                if (!string.IsNullOrEmpty(file)) StartFilePreview(file, previewChannel, patch - 1u);
            }
        }
    }
}
