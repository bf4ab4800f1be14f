using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace MidiControl
{
    public partial class Form1Integra7 : Form
    {
        // Drop a patch from the preview list or a saved-patch list onto a part row to
        // assign it: the part's tone bank and program are written by SysEx, read back,
        // and sent as bank select + program change if the part didn't take them.
        void AssignPatchToPart(int part, PatchDragData data)
        {
            if (mod == null || !isMidiOpen)
            {
                MessageBox.Show("No Midi Device is connected to Integra-7\nOpen a Midi Device connection to Integra-7 to proceed.", "Midi Connection Error");
                return;
            }
            byte[] addr = Integra7SysEx.StudioSetPartAddress(part);
            // Offset 6 in the part block is where the tone bank MSB starts; the three bytes
            // written are MSB, LSB and program, in that order, matching the read-back check below.
            addr[3] = Integra7Link.PartBankMsb;
            // Each byte is masked to 7 bits because SysEx data bytes must stay below 0x80. The
            // 1-based patch number becomes 0-based here, so patch 1 is sent as 0 and patch 128 as
            // 127.
            byte[] values = { (byte)(data.Msb & 0x7F), (byte)(data.Lsb & 0x7F), (byte)((data.Patch - 1) & 0x7F) };
            string err = Integra7SysEx.SendLong(mod.handle, sysEx.BuildDT1(addr, values));
            // A failed SysEx send stops here, before the status text claims an assignment and
            // before the check thread starts.
            if (err != null) { labelMessage.Text = "Could not assign the patch: " + err; return; }
            labelMessage.Text = $"Assigning \"{data.Name}\" to part {part + 1}...";
            labelSoundBank.Text = $"Row {data.Row}: Patch {data.Name} assigned to part {part + 1}.";
            // The part's receive channel (kept in the row's Tag), used for the bank select +
            // program change fallback when the SysEx write doesn't land.
            int channel = dgvParts.Rows[part].Tag is int t ? t : part + 1;
            // The handle and device are captured now so the background thread keeps using the
            // device that received the write, even if the connection is changed meanwhile.
            IntPtr outHandle = mod.handle;
            MidiOutDevice device = mod;
            Thread check = new Thread(() =>
            {
                string message;
                try
                {
                    // The panel takes a moment to show the part's new tone - give it
                    // time before reading the settings back.
                    Thread.Sleep(400);
                    // This reads 9 bytes from the start of the part block so that offsets 6 to 8
                    // can be compared with what was written. Without Midi In there is no reply,
                    // toneBytes stays null and the fallback path runs.
                    byte[] toneBytes = sysEx.IsInputOpen ? sysEx.Request(outHandle, Integra7SysEx.StudioSetPartAddress(part), 9, 600, out _) : null;
                    // The assignment counts as confirmed only when all three read-back bytes equal
                    // the masked values that were sent.
                    bool ok = toneBytes != null && toneBytes.Length >= 9 &&
                              toneBytes[Integra7Link.PartBankMsb] == values[0] && toneBytes[Integra7Link.PartBankLsb] == values[1] && toneBytes[Integra7Link.PartProgram] == values[2];
                    if (ok) message = $"\"{data.Name}\" ({data.Msb}:{data.Lsb}, patch {data.Patch}) assigned to part {part + 1}.";
                    else
                    {
                        // Channel numbers here are 1-based, so 1 is subtracted for the MIDI status
                        // byte; for example, channel 16 becomes 15.
                        Utilities.sendIntegra7BankSelect(device, (uint)(channel - 1), data.Msb, data.Lsb);
                        // This short gap lets the bank select register before the program change
                        // that depends on it.
                        Thread.Sleep(20);
                        sendIntegra7PatchChange(device, (uint)(channel - 1), data.Patch - 1);
                        message = $"\"{data.Name}\" sent to part {part + 1} as a program change on channel {channel}" +
                                  (toneBytes == null ? " (couldn't check the part - no Midi In reply)." : " (the part didn't take the SysEx change).");
                    }
                }
                catch (Exception ex) { message = "Could not assign the patch: " + ex.Message; }
                // The form may be closing while the thread sleeps. BeginInvoke on a disposed form
                // or one with no handle would throw, so the UI update is skipped in that case.
                if (IsHandleCreated && !IsDisposed)
                    BeginInvoke(new Action(() => { labelMessage.Text = message; ReadPartNamesAsync(300); }));
            });
            check.IsBackground = true;
            check.Start();
        }
        // Shows the full Integra-7 Control manual (PDF shipped with the app).
        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            string pdf = Path.Combine(projectBasePath, HelpPdfName);
            if (!File.Exists(pdf))
            {
                MessageBox.Show("The help file wasn't found:\n\n" + pdf, "Integra7Control Help");
                return;
            }
            try { System.Diagnostics.Process.Start(pdf); }
            catch (Exception ex) { MessageBox.Show("Could not open the help file (is a PDF viewer installed?)\n\n" + ex.Message, "Integra7Control Help"); }
        }
        /// <summary>
        /// The startup flag is saved only when the dialog changed it, which avoids a settings write
        /// on every viewing.
        /// </summary>
        private void ShowVersionHistory()
        {
            using (FormVersionHistory form = new FormVersionHistory(projectBasePath, showVersionHistoryOnStartup))
            {
                form.ShowDialog(this);
                if (form.ShowOnStartup != showVersionHistoryOnStartup)
                {
                    showVersionHistoryOnStartup = form.ShowOnStartup;
                    SaveSettings();
                }
            }
        }
        private void toolStripButtonCoffee_Click(object sender, EventArgs e)
        {
            try { System.Diagnostics.Process.Start(BuyMeACoffeeUrl); }
            catch (Exception ex) { MessageBox.Show("Could not open the web browser:\n\n" + ex.Message + "\n\n" + BuyMeACoffeeUrl, "Buy Me a Coffee"); }
        }
        // The mixer window, a two-way view of the Integra-7 Studio Set's mixing.
        private void toolStripButtonMixer_Click(object sender, EventArgs e)
        {
            // The mixer form is created once and reused, so its callbacks are wired only on the
            // first open; later clicks only show it again and refresh it.
            if (formMixer == null)
            {
                formMixer = new FormMixer();
                formMixer.Icon = Icon;
                formMixer.SendParameter = (part, offset, value) => SendMixerParameter(part, offset, value);
                formMixer.Link = GetIntegra7Link();
                formMixer.RefreshRequested = () => ReadPartNamesAsync(0);
                formMixer.OpenPartEq = part =>
                {
                    using (FormPartEQ eq = new FormPartEQ(GetIntegra7Link(), part, PartToneTitle(part)))
                        eq.ShowDialog(formMixer);
                };
                formMixer.OpenPartSettings = part =>
                {
                    // The tone category is byte 6 of the cached part data. It falls back to 0 when
                    // nothing has been read yet or the cached block is too short.
                    int cat = lastPartsData == null || lastPartsData[part] == null || lastPartsData[part].Length <= 6
                        ? 0 : lastPartsData[part][Integra7Link.PartBankMsb];
                    using (FormPartSettings ps = new FormPartSettings(GetIntegra7Link(), part, PartToneTitle(part), cat))
                        ps.ShowDialog(formMixer);
                };
                formMixer.OpenEffects = () =>
                {
                    using (FormStudioSetEffects fx = new FormStudioSetEffects(GetIntegra7Link(), labelPartsTitle.Text))
                        fx.ShowDialog(formMixer);
                };
                formMixer.OpenSplitsLayers = () =>
                {
                    // The array always has 16 slots, and any part without a grid row stays null.
                    string[] partNames = new string[16];
                    for (int p = 0; p < 16 && p < dgvParts.Rows.Count; p++)
                        partNames[p] = dgvParts.Rows[p].Cells[ptTone].Value as string;
                    using (FormSplitsLayers sp = new FormSplitsLayers(GetIntegra7Link(), partNames))
                        sp.ShowDialog(formMixer);
                };
            }
            formMixer.ShowModeless(this);
            // UpdateMixer returns early unless the mixer is visible, so it must come after
            // ShowModeless.
            UpdateMixer();
            ReadPartNamesAsync(0);
        }
        // Writes a mixer change to the Integra-7 (part common offsets) and into the cached
        // part copy, so the other views stay right.
        private void SendMixerParameter(int part, byte offset, byte value)
        {
            if (mod == null || !isMidiOpen) return;
            byte[] addr = Integra7SysEx.StudioSetPartAddress(part);
            // The mixer passes offsets within the part block, so only byte 3 of the part's base
            // address is replaced.
            addr[3] = offset;
            string error = Integra7SysEx.SendLong(mod.handle, sysEx.BuildDT1(addr, new[] { (byte)(value & 0x7F) }));
            if (error != null) labelMessage.Text = "Mixer: " + error;
            else if (lastPartsData != null && lastPartsData[part] != null && offset < lastPartsData[part].Length)
                lastPartsData[part][offset] = value;
        }
        private string PartToneTitle(int part)
        {
            string tone = part < dgvParts.Rows.Count ? dgvParts.Rows[part].Cells[ptTone].Value as string : null;
            return string.IsNullOrEmpty(tone) ? "Part " + (part + 1) : tone;
        }
        // The data path the editor windows (and the backup dialog) share with the main form.
        private Integra7Link GetIntegra7Link()
        {
            // The link is built once and shared; its lambdas read mod and isMidiOpen at call time,
            // so they follow later device changes.
            if (integra7Link == null)
            {
                integra7Link = new Integra7Link
                {
                    WriteData = (addr, data) =>
                    {
                        if (mod == null || !isMidiOpen) return "No Midi Out device is open.";
                        return Integra7SysEx.SendLong(mod.handle, sysEx.BuildDT1(addr, data));
                    },
                    ReadData = (addr, size) =>
                    {
                        // The read returns null, not an error string, when Midi In is missing;
                        // callers treat null as no reply.
                        if (mod == null || !isMidiOpen || !sysEx.IsInputOpen) return null;
                        return sysEx.Request(mod.handle, addr, size, 600, out _);
                    },
                    RefreshParts = () => ReadPartNamesAsync(300),
                    // Selects a Studio Set by number (bank select 85:0 on channel 16).
                    SelectStudioSet = number =>
                    {
                        // Studio Sets are numbered 1 to 64. Any number outside that range is
                        // ignored rather than wrapped.
                        if (mod == null || number < 1 || number > 64) return;
                        // Studio Sets are selected on channel 16 (index 15) with bank 85:0, and
                        // the program is the number minus 1.
                        Utilities.sendIntegra7BankSelect(mod, 15, 85, 0);
                        sendIntegra7PatchChange(mod, 15, (uint)(number - 1));
                    },
                    StudioSetName = number => StudioSetDisplayName(number),
                    ToneName = (msb, lsb, patch) => LookupToneName(msb, lsb, patch),
                    // The device ID at the time it's asked for.
                    DeviceId = () => sysEx.DeviceId,
                    // The folder Backup/Restore opens to, or the default one.
                    GetBackupFolder = () => string.IsNullOrEmpty(backupFolder) ? FormBackupRestore.DefaultFolder() : backupFolder,
                    // The folder chosen in Backup/Restore, saved with the settings.
                    SetBackupFolder = folder => { backupFolder = folder; SaveSettings(); }
                };
            }
            return integra7Link;
        }
        private void UpdateMixer()
        {
            if (formMixer == null || !formMixer.Visible) return;
            string[] partNames = new string[16];
            for (int p = 0; p < 16 && p < dgvParts.Rows.Count; p++)
                partNames[p] = dgvParts.Rows[p].Cells[ptTone].Value as string;
            formMixer.ShowParts(lastStudioSetTitle, lastPartsData, partNames, lastStudioSetCommon, lastSystemCommon);
        }
        // Opens the Backup/Restore tool.
        private void toolStripButtonBackup_Click(object sender, EventArgs e)
        {
            if (isPatchPlaybackActive || (workerThread != null && workerThread.IsAlive))
            {
                MessageBox.Show("Please stop the current preview first.", "Backup & Restore");
                return;
            }
            using (FormBackupRestore form = new FormBackupRestore(GetIntegra7Link()))
                form.ShowDialog(this);
        }
        private void toolStripButtonSavedPatches_Click(object sender, EventArgs e)
        {
            buttonOpenSavedPatches_Click(sender, e);
        }
        private void toolStripButtonUserStudioSets_Click(object sender, EventArgs e)
        {
            if (isPatchPlaybackActive || (workerThread != null && workerThread.IsAlive))
            {
                MessageBox.Show("Please stop the current preview first.", "User Studio Sets");
                return;
            }
            using (FormUserStudioSets form = new FormUserStudioSets(new StudioSetHostAdapter(this), userStudioSetFirst, userStudioSets))
            {
                form.ShowDialog(this);
                if (!string.IsNullOrEmpty(form.ResultMessage))
                    labelMessage.Text = form.ResultMessage;
            }
        }
        // The StudioSetHost operations the 'User Studio Sets' tool calls, bridging its
        // adapter to this form's Midi Out/In, the studioSetNames cache/lookup and the
        // settings save.
        internal string HostCheckStudioSetConnection()
        {
            if (mod == null || !isMidiOpen) return "Open the Integra-7 Midi Out device first.";
            return null;
        }
        internal void HostSelectStudioSet(int number)
        {
            if (mod == null || number < 1 || number > 64) return;
            Utilities.sendIntegra7BankSelect(mod, 15, 85, 0);
            sendIntegra7PatchChange(mod, 15, (uint)(number - 1));
            // This wait gives the Integra-7 time to load the set before a caller reads its Common
            // area.
            Thread.Sleep(900);
        }
        internal string HostSetCurrentStudioSetName(string name)
        {
            if (mod == null || !isMidiOpen) return "Midi Out device is not open.";
            byte[] data = new byte[16];
            // The name is always exactly 16 bytes, padded with spaces. Longer names are cut, and
            // characters outside printable ASCII (space to '~') are replaced with spaces. For
            // example, "Piano" becomes "Piano" followed by 11 spaces.
            for (int i = 0; i < 16; i++) { char c = i < name.Length ? name[i] : ' '; data[i] = (byte)((c < ' ' || c > '~') ? 0x20 : c); }
            return Integra7SysEx.SendLong(mod.handle, sysEx.BuildDT1(Integra7SysEx.StudioSetCommonAddress, data));
        }
        internal string HostReadCurrentStudioSetName()
        {
            if (mod == null || !sysEx.IsInputOpen) return null;
            byte[] r = sysEx.Request(mod.handle, Integra7SysEx.StudioSetCommonAddress, 16, 800, out _);
            return r == null ? null : AsciiName(r);
        }
        internal string HostGetStudioSetName(int number) { return (number < 1 || number > 64) ? "" : StudioSetDisplayName(number); }
        internal void HostUpdateStudioSetName(int number, string name)
        {
            if (number < 1 || number > 64) return;
            // The stored name is used as given, without the 16-character padding applied when
            // writing to the device.
            studioSetNames[number - 1] = name;
            BuildSoundNameLookup();     // rebuild after editing a name
            RefreshStudioSetNamesInGrid();
            SaveSettings();             // and persist
        }
        // Copy the adapter's 8 UserStudioSet slots back into this form's array and persist.
        internal void HostSaveUserStudioSets(int firstStudioSet, UserStudioSet[] sets)
        {
            userStudioSetFirst = firstStudioSet;
            // Copies are made so later edits in the dialog's array don't change the saved set.
            // Exactly 8 slots are expected in sets.
            for (int i = 0; i < 8; i++)
                userStudioSets[i] = new UserStudioSet { Defined = sets[i].Defined, Name = sets[i].Name };
            SaveSettings();
        }
        internal string HostGetKnownStudioSetName(int number) { return (number < 1 || number > 64) ? null : studioSetNames[number - 1]; }
        // Reads the names of the Studio Sets from 'first' on by selecting each in turn,
        // then selects the Studio Set that was selected before.
        internal string HostReadStudioSetNames(int first, int count)
        {
            if (mod == null || !isMidiOpen) return "Open the Integra-7 Midi Out device first.";
            if (!sysEx.IsInputOpen) return "Select the Integra-7 Midi In device first - it's needed to read the names.";
            IntPtr outHandle = mod.handle;

            // Remember which Studio Set the Integra-7 has selected now (setup block, made
            // 1-based here) and its name, so it can be selected back at the end.
            byte[] setup = sysEx.Request(outHandle, Integra7SysEx.SetupStudioSetAddress, 3, 800, out _);
            byte[] cur = sysEx.Request(outHandle, Integra7SysEx.StudioSetCommonAddress, 16, 800, out _);
            string curName = cur == null ? null : AsciiName(cur);
            // The setup block holds bank 85, 0 and a 0-based program for a selected Studio Set. It
            // is turned 1-based here, and -1 means it could not be told.
            int current = (setup != null && setup[0] == 0x55 && setup[1] == 0x00) ? setup[2] + 1 : -1;

            int got = 0;
            string last = null;
            // The loop stops at 64 whatever count is given, so first 60 with count 10 reads only
            // sets 60 to 64.
            for (int n = first; n < first + count && n <= 64; n++)
            {
                Utilities.sendIntegra7BankSelect(mod, 15, 85, 0);
                sendIntegra7PatchChange(mod, 15, (uint)(n - 1));
                Thread.Sleep(700);
                byte[] r = sysEx.Request(outHandle, Integra7SysEx.StudioSetCommonAddress, 16, 1000, out _);
                string name = r == null ? null : AsciiName(r);
                // The Common area can take a moment to update - if it's the same as the
                // previous set's, wait a little more and read again.
                if (name != null && name == last)
                {
                    Thread.Sleep(700);
                    r = sysEx.Request(outHandle, Integra7SysEx.StudioSetCommonAddress, 16, 1000, out _);
                    if (r != null) name = AsciiName(r);
                }
                last = name;
                if (name != null) { studioSetNames[n - 1] = name; got++; }
            }
            // If the setup block didn't tell, find the original Studio Set by its name.
            if (current < 0 && curName != null)
            {
                // When the setup reply failed, the first set whose scanned name matches is chosen,
                // which may be the wrong one if names repeat.
                int index = Array.IndexOf(studioSetNames, curName);
                current = index >= 0 ? index + 1 : -1;
            }
            if (current >= 1)
            {
                Utilities.sendIntegra7BankSelect(mod, 15, 85, 0);
                sendIntegra7PatchChange(mod, 15, (uint)(current - 1));
            }
            BuildSoundNameLookup();
            RefreshStudioSetNamesInGrid();
            SaveSettings();
            // The longer delay lets the reselected set load before the parts are read.
            ReadPartNamesAsync(1000);   // the scan changed the Studio Set on the Integra-7
            return got == 0 ? "No reply from the Integra-7 - check the Midi In device and the Device ID." : null;
        }
        internal void HostRefreshParts() { ReadPartNamesAsync(300); }
        // Sets up the Studio Set list (MSB 85, LSB 0, 1-64) and loads it into the grid.
        void LoadStudioSetList()
        {
            ccRow = 1; ccExp = "---"; ccGroup = "Integra-7 Studio Set1 (channel 16)"; ccName = "Studio Set";
            ccMSB = 85; ccLSB = 0; ccLower = 1; ccUpper = 64;
            // Only rows 1 to 24 are listed initially, though the range covers 1 to 64.
            ccListLower = 1; ccListUpper = 24;
            loadGridviewPreview();
        }
        // Restores the 64-row Studio Set list in the Search Results List.
        private void buttonResetToStudioSets_Click(object sender, EventArgs e)
        {
            if (workerThread != null && workerThread.IsAlive)
            {
                MessageBox.Show("Please stop \"Play Entire List\" first.", "Reset to Studio Sets");
                return;
            }
            LoadStudioSetList();
            labelMessage.Text = "Search Results List reset to the 64 Studio Sets.";
        }
        string StudioSetDisplayName(int number)
        {
            if (number >= 1 && number <= 64)
            {
                if (studioSetNames[number - 1] != null) return studioSetNames[number - 1];
                if (soundNameLookup.TryGetValue("85:0:" + number, out string fromList)) return fromList;
                return "Studio Set " + number + " (not scanned)";
            }
            return "";
        }
        void RefreshStudioSetNamesInGrid()
        {
            // Studio Set rows shown in the preview grid.
            foreach (DataGridViewRow gridRow in dgvPreview.Rows)
            {
                // Preview grid rows keep the bank as "MSB:LSB" in column 4 and the patch number in
                // column 5.
                if (gridRow.Cells[pvBank].Value as string == "85:0" && int.TryParse(gridRow.Cells[pvPatch].Value as string, out int number) && number >= 1 && number <= 64)
                    gridRow.Cells[pvName].Value = StudioSetDisplayName(number);
            }
            // Preview list as loaded from the file.
            foreach (string[] row in dgvPreviewList)
            {
                // The file-loaded rows use a different layout: bank at index 2, number at 3, name
                // at 4.
                if (row.Length > 4 && row[2] == "85:0" && int.TryParse(row[3], out int n) && n >= 1 && n <= 64)
                    row[4] = StudioSetDisplayName(n);
            }
        }
        // Names a whole sound list (the 64-row Studio Sets list, a saved-patch list...) by
        // its MSB:LSB:patch triple where it can - a list row is the same sound as a preview
        // row, so the known Studio Set name goes here the same as in the preview list
        // above. Otherwise the stored name with any autostart flag ('~' suffix) stripped.
        private string SoundListName(string[] fields)
        {
            if (fields.Length > 3 && int.TryParse(fields[1].Trim(), out int msb) && int.TryParse(fields[2].Trim(), out int lsb) &&
                int.TryParse(fields[3].Trim(), out int patch) && msb == 85 && lsb == 0 && patch >= 1 && patch <= 64 &&
                studioSetNames[patch - 1] != null)
                return studioSetNames[patch - 1];
            // The autostart flag is a '~' suffix on the stored name; everything after the first
            // '~' is dropped.
            return fields.Length > 4 ? fields[4].Split('~')[0] : "";
        }
        // Reads all 64 Studio Set names by selecting each in turn, then returns to the one
        // that was selected before.
        void buttonScanStudioSets_Click(object sender, EventArgs e)
        {
            if (mod == null || !isMidiOpen) { MessageBox.Show("Open the Integra-7 Midi Out device first.", "Scan Studio Sets"); return; }
            if (!sysEx.IsInputOpen) { MessageBox.Show("Select the Integra-7 Midi In device first - it's needed to read the names.", "Scan Studio Sets"); return; }
            if (isPatchPlaybackActive || (workerThread != null && workerThread.IsAlive)) { MessageBox.Show("Please stop the current preview first.", "Scan Studio Sets"); return; }
            if (MessageBox.Show("This selects each of the Integra-7's 64 Studio Sets in turn to read its name (about a minute), then goes back to the Studio Set you're using now.\n\n" +
                "Unsaved edits to the current Studio Set will be lost - save them on the Integra-7 first.\n\n" +
                "The Integra-7's Studio Set Control Channel must be 16 (the factory default).\n\nContinue?",
                "Scan Studio Sets", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) return;
            IntPtr outHandle = mod.handle;
            MidiOutDevice device = mod;
            // The worker writes into this local array, which is copied into studioSetNames only
            // after the dialog closes, so a cancelled or failed scan never clears known names.
            string[] names = new string[64];
            bool cancelled = false;
            string result = null;

            Form progress = new Form { Width = 420, Height = 150, FormBorderStyle = FormBorderStyle.FixedDialog, Text = "Scan Studio Sets",
                StartPosition = FormStartPosition.CenterParent, ControlBox = false, ShowInTaskbar = false };
            Label progressLabel = new Label { Left = 16, Top = 12, Width = 380, Text = "Reading the current Studio Set..." };
            ProgressBar progressBar = new ProgressBar { Left = 16, Top = 38, Width = 380, Height = 20, Minimum = 0, Maximum = 64 };
            Button cancelButton = new Button { Text = "Cancel", Left = 296, Top = 70, Width = 100, Height = 22 };
            // Cancel only sets a flag; the worker checks it between sets, so stopping waits for
            // the current set to finish.
            cancelButton.Click += (s2, e2) => { cancelled = true; cancelButton.Enabled = false; progressLabel.Text = "Stopping..."; };
            progress.Controls.Add(progressLabel); progress.Controls.Add(progressBar); progress.Controls.Add(cancelButton);
            ButtonStyler.ApplyToTextButtons(progress);

            // The worker starts on Shown so that its BeginInvoke calls on the progress form have a
            // window handle to target.
            progress.Shown += (s2, e2) =>
            {
                Thread worker = new Thread(() =>
                {
                    try
                    {
                        // Remember which Studio Set is selected now, so the scan can leave it
                        // selected afterwards - its number (setup block, 0-based, or -1) and
                        // its current name.
                        byte[] setup = sysEx.Request(outHandle, Integra7SysEx.SetupStudioSetAddress, 3, 800, out _);
                        byte[] cur = sysEx.Request(outHandle, Integra7SysEx.StudioSetCommonAddress, 16, 800, out _);
                        string curName = cur == null ? null : AsciiName(cur);
                        // This copy stays 0-based, unlike the one in HostReadStudioSetNames, which
                        // is 1-based.
                        int current = (setup != null && setup[0] == 0x55 && setup[1] == 0x00) ? setup[2] : -1;   // 0-based
                        string last = null;
                        int found = 0;
                        for (int n = 0; n < 64 && !cancelled; n++)
                        {
                            Utilities.sendIntegra7BankSelect(device, 15, 85, 0);
                            sendIntegra7PatchChange(device, 15, (uint)n);
                            Thread.Sleep(600);
                            byte[] r = sysEx.Request(outHandle, Integra7SysEx.StudioSetCommonAddress, 16, 1000, out _);
                            string name = r == null ? null : AsciiName(r);
                            if (name != null && name == last)   // didn't update in time - try once more
                            {
                                Thread.Sleep(700);
                                r = sysEx.Request(outHandle, Integra7SysEx.StudioSetCommonAddress, 16, 1000, out _);
                                if (r != null) name = AsciiName(r);
                            }
                            names[n] = name;
                            last = name;
                            if (name != null) found++;
                            int done = n + 1;
                            string shown = (n + 1) + ": " + (name ?? "(no reply)");
                            progress.BeginInvoke((Action)(() => { progressBar.Value = done; if (!cancelled) progressLabel.Text = "Studio Set " + shown; }));
                            // After three sets with no reply at all, the scan gives up rather than
                            // spending about a minute on a silent device.
                            if (found == 0 && n >= 2) { result = "No reply from the Integra-7 - check the Midi In device and the Device ID."; break; }
                        }
                        // Put the originally-selected Studio Set back; if the setup block
                        // didn't tell which it was, find it by its name.
                        if (current < 0 && curName != null) current = Array.IndexOf(names, curName);
                        if (current >= 0 && current < 64)
                        {
                            Utilities.sendIntegra7BankSelect(device, 15, 85, 0);
                            sendIntegra7PatchChange(device, 15, (uint)current);
                        }
                        if (result == null)
                            result = (cancelled ? "Scan cancelled after " + found + " Studio Sets. " : "Read " + found + " Studio Set names. ") +
                                     (current >= 0 ? "Returned to Studio Set " + (current + 1) + "." : "Could not tell which Studio Set was selected before - please re-select it.");
                    }
                    catch (Exception ex) { result = "Scan failed: " + ex.Message; }
                    finally { progress.BeginInvoke((Action)(() => progress.Close())); }
                });
                worker.IsBackground = true; worker.Start();
            };

            progress.ShowDialog(this);
            progress.Dispose();

            int got = 0;
            // Empty or missing names leave the earlier cached name in place.
            for (int i = 0; i < 64; i++) { if (!string.IsNullOrEmpty(names[i])) { studioSetNames[i] = names[i]; got++; } }
            if (got > 0) { BuildSoundNameLookup(); RefreshStudioSetNamesInGrid(); SaveSettings(); }
            labelMessage.Text = result ?? "";

            // The scan changed the Studio Set on the Integra-7 - re-read the current parts.
            ReadPartNamesAsync(1000);
        }
        private void cbTone_SelectionChangeCommitted(object sender, EventArgs e)
        {
            string sign = (string)cbTone.SelectedItem;
            buttonSearchInstrument(sign);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
