/*
 * Sends bank and program changes to the Integra-7, reads the current Studio Set and its 16 parts
 * back over SysEx, and lets a search result be dragged onto a part. ReadPartNamesAsync does its
 * requests on a background thread and hands the results to ShowPartNames through BeginInvoke.
 * ShowPartNames fills dgvParts, stores lastPartsData, and starts one more read if another was
 * asked for while it was busy. Each part row's Tag holds its receive channel only when that part's
 * receive switch is on, and SendPartPatch and PlayPart refuse rows without it. A drag is armed in
 * MouseDown, started in MouseMove, highlighted in DragOver and finished in DragDrop through
 * AssignPatchToPart.
 */
namespace MidiControl
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using Melanchall.DryWetMidi.Common;
    using Melanchall.DryWetMidi.Core;
    using System.Text.RegularExpressions;
    public partial class Form1Integra7 : Form
    {
        /// <summary>
        /// The checks run in this order and each one returns early: unidentified expansion, no open
        /// output, a running "Play Entire List" worker, then a bad bank or patch. The patch number
        /// in the grid is 1-based and goes out as patchNumber - 1, so patch "12" is sent as program
        /// 11.
        /// </summary>
        private void SendSearchResultPatch(int rowIndex, string row, string bankMSB, string bankLSB, string patch, string name)
        {
            // Expansion bank that isn't identified by one of the Expansion 1..4 slots?
            if (dgvPreview.Rows[rowIndex].Cells[pvPlay].Tag is bool expansionMatch && expansionMatch)
            {
                ShowExpansionNotIdentifiedMessage();
                return;
            }

            // Both the device object and the open flag must be set before anything is sent.
            if (!isMidiOpen || mod == null)
            {
                MessageBox.Show("No Midi Device is connected to Integra-7\nOpen a Midi Device connection to Integra-7 to proceed.", "Midi Connection Error");
                return;
            }

            // The send is refused while workerThread is alive, which is the list playback named in
            // the message.
            if (workerThread != null && workerThread.IsAlive)
            {
                MessageBox.Show("Please stop \"Play Entire List\" before sending a patch.", "Preview In Progress");
                return;
            }

            // ParsePatchNumber returns 0 when it fails, so the < 1 test also catches a missing or
            // non-numeric patch.
            uint patchNumber = ParsePatchNumber(patch);
            if (!uint.TryParse(bankMSB.Trim(), out uint bMSB) || !uint.TryParse(bankLSB.Trim(), out uint bLSB) || patchNumber < 1)
            {
                labelMessage.Text = "Error: row " + row + " doesn't have a valid bank / patch number.";
                return;
            }

            // ccChnl is zero-based, so 15 is channel 16. The label below adds 1 back.
            ccChnl = bankMSB.Trim() == "85" ? 15u : SelectedPartChannel() - 1;      // studio sets on channel 16, else the selected part's channel
            Utilities.sendIntegra7BankSelect(mod, ccChnl, bMSB, bLSB);
            // SendPartPatch puts the same 20 ms gap between bank select and program change.
            System.Threading.Thread.Sleep(20);
            sendIntegra7PatchChange(mod, ccChnl, patchNumber - 1);
            labelSoundBank.Text = "Row " + row + ": Patch " + name + " sent to Integra7 (channel " + (ccChnl + 1) + ").";
            // Refresh repaints the label at once instead of waiting for the message loop.
            labelSoundBank.Refresh();
            restoreDgvPreviewStyle();

            // Sent a Studio Set? The parts then hold its patches - read them back and show them.
            if (bMSB == 85)
                ReadPartNamesAsync(1000);
        }

        /// <summary>
        /// Takes the last run of digits in the text and ignores trailing whitespace. "A 012" gives
        /// 12, while "12x", null, or a number too big for a uint all give 0.
        /// </summary>
        private uint ParsePatchNumber(string patch)
        {
            if (patch == null)
                return 0;

            Match patchNumber = Regex.Match(patch, @"(\d+)\s*$");
            return patchNumber.Success && uint.TryParse(patchNumber.Groups[1].Value, out uint number) ? number : 0;
        }

        /// <summary>
        /// Refills the combo with midiInNone at index 0 and then the current input device names. It
        /// then reselects the device sysEx has open, or index 0 if that device is no longer listed.
        /// </summary>
        private void getMidiInDevicesToComboBox()
        {
            string current = sysEx.InputDeviceName;
            comboBox_midiInDevice.Items.Clear();
            comboBox_midiInDevice.Items.Add(midiInNone);
            foreach (string name in Integra7SysEx.GetInputDeviceNames())
                comboBox_midiInDevice.Items.Add(name);
            SelectMidiInComboItem(current);
        }

        private void SelectMidiInComboItem(string deviceName)
        {
            // Null, empty or unlisted names fall back to index 0, which getMidiInDevicesToComboBox
            // fills with midiInNone.
            int index = string.IsNullOrEmpty(deviceName) ? -1 : comboBox_midiInDevice.Items.IndexOf(deviceName);
            comboBox_midiInDevice.SelectedIndex = index >= 0 ? index : 0;
        }

        /// <summary>
        /// midiInNone closes the input. A blank name is replaced by the first listed device whose
        /// name contains "integra" in any case. A real name is opened, and only a successful open
        /// is remembered in lastMidiInDevice.
        /// </summary>
        private void midiInDeviceSelect(string deviceName)
        {
            if (deviceName == midiInNone)
            {
                sysEx.CloseInput();
                SelectMidiInComboItem(null);
                labelPartsStatus.Text = "No Midi In device selected - the part names can't be read.";
                return;
            }

            // Nothing configured - default to the first Integra name that's in the list.
            if (string.IsNullOrWhiteSpace(deviceName))
            {
                // Scans in list order, so the first matching entry wins when several Integra ports
                // are present.
                foreach (var item in comboBox_midiInDevice.Items)
                {
                    string name = item.ToString();
                    if (name != midiInNone && name.ToLower().Contains("integra"))
                    { deviceName = name; break; }
                }
            }

            // Still blank means no Integra-like device was listed, so the input is closed and the
            // combo shows none.
            if (string.IsNullOrWhiteSpace(deviceName))
            {
                sysEx.CloseInput();
                SelectMidiInComboItem(null);
                labelPartsStatus.Text = "Select the Integra-7 Midi In device to read the part names.";
                return;
            }

            // OpenInput returns null on success; any other value is an error text shown as the
            // status.
            var error = sysEx.OpenInput(deviceName);
            if (error == null)
            {
                lastMidiInDevice = deviceName;
                SelectMidiInComboItem(deviceName);
                labelPartsStatus.Text = "Midi In device " + deviceName + " opened.";
            }
            else
            {
                SelectMidiInComboItem(null);
                labelPartsStatus.Text = error;
            }
        }

        /// <summary>
        /// SelectionChangeCommitted fires only for user changes, so setting SelectedIndex in
        /// SelectMidiInComboItem does not call back into this handler.
        /// </summary>
        private void comboBox_midiInDevice_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!(comboBox_midiInDevice.SelectedItem is string name) || name == midiInNone)
            {
                lastMidiInDevice = midiInNone;
                midiInDeviceSelect(midiInNone);
                return;
            }

            midiInDeviceSelect(name);
            // Reads the parts after 200 ms. If the open failed, ReadPartNamesAsync only sets the
            // status text and returns.
            ReadPartNamesAsync(200);
        }

        /// <summary>
        /// Builds the 16 fixed part rows numbered 1-16. ShowPartNames and PartRowAtScreenPoint rely
        /// on row index = part number - 1.
        /// </summary>
        private void InitPartsGrid()
        {
            dgvParts.Rows.Clear();

            // grey header, bold font
            dgvParts.EnableHeadersVisualStyles = false;
            dgvParts.ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            dgvParts.ColumnHeadersDefaultCellStyle.Font = new Font(dgvParts.Font, FontStyle.Bold);
            // The height is set while resizing is enabled, then DisableResizing locks the 26 px
            // header against user dragging.
            dgvParts.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
            dgvParts.ColumnHeadersHeight = 26;
            dgvParts.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            // Row # on a grey fill; Row # and columns 3-5 centred
            dgvParts.Columns[ptPart].DefaultCellStyle.BackColor = Color.LightGray;
            dgvParts.Columns[ptPart].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgvParts.Columns[ptChannel].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgvParts.Columns[ptBank].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgvParts.Columns[ptPatch].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            SetupIconColumn((DataGridViewImageColumn)dgvParts.Columns[ptPlay], "colPartPlay", "Play", gridPlayIcon);
            SetupIconColumn((DataGridViewImageColumn)dgvParts.Columns[ptSend], "colPartSend", "Send", gridSendIcon);
            dgvParts.ShowCellToolTips = true;
            // The hand cursor appears only over the Play and Send cells of data rows, not over
            // headers.
            dgvParts.CellMouseEnter += (s2, e2) => dgvParts.Cursor = (e2.RowIndex >= 0 && (e2.ColumnIndex == ptPlay || e2.ColumnIndex == ptSend)) ? Cursors.Hand : Cursors.Default;
            dgvParts.CellMouseLeave += (s2, e2) => dgvParts.Cursor = Cursors.Default;

            for (int i = 1; i <= 16; i++)
            {
                // One value per column. The icon cells are filled right after by column index.
                int r = dgvParts.Rows.Add(i.ToString(), null, null, "", "", "", "", "");
                dgvParts.Rows[r].Cells[ptPlay].Value = gridPlayIcon;
                dgvParts.Rows[r].Cells[ptSend].Value = gridSendIcon;
            }
            dgvParts.ClearSelection();
        }

        /// <summary>
        /// Maps "MSB:LSB:Patch" to the tone name, from the sound list.
        /// </summary>
        private void BuildSoundNameLookup()
        {
            // Each Integra7Sounds line is split on '|', with fields 1-3 taken as MSB, LSB and
            // patch. Lines with fewer than 5 fields or non-integer numbers are skipped. A key
            // looks like "87:64:5".
            soundNameLookup.Clear();
            foreach (string sound in Integra7Sounds)
            {
                string[] bits = sound.Split(new char[] { '|' });
                if (bits.Length < 5)
                    continue;
                if (!int.TryParse(bits[1].Trim(), out int msb) || !int.TryParse(bits[2].Trim(), out int lsb) || !int.TryParse(bits[3].Trim(), out int patchNum))
                    continue;

                string key = msb + ":" + lsb + ":" + patchNum;
                if (!soundNameLookup.ContainsKey(key))          // first occurrence wins
                    soundNameLookup.Add(key, SoundListName(bits).Trim());
            }
        }

        /// <summary>
        /// The patch here is 1-based, like the sound list keys, so ShowPartNames passes PartProgram
        /// + 1. Missing entries use the same bank test as IsUserToneBank: 87:10:3 gives "(user
        /// tone)", while 87:64:3 gives "(not in sound list)".
        /// </summary>
        private string LookupToneName(int msb, int lsb, int patch)
        {
            if (soundNameLookup.TryGetValue(msb + ":" + lsb + ":" + patch, out string name))
                return name;

            if (lsb < 64 && (msb == 86 || msb == 87 || msb == 88 || msb == 89 || msb == 95))
                return "(user tone)";

            return "(not in sound list)";
        }

        /// <summary>
        /// Scans toneList linearly and returns the first row whose column 4 parses as "MSB-LSB" and
        /// matches both numbers. The label is column 2 and column 3 joined by ": ". Returns "" when
        /// toneList is null and an "(unknown bank …)" text when nothing matches.
        /// </summary>
        private string LookupSoundBank(int msb, int lsb)
        {
            if (toneList == null)
                return "";

            foreach (string[] tone in toneList)
            {
                // column 4 holds "MSB-LSB"
                string[] msbLsb = tone[4].Split(new char[] { '-' });
                // Rows whose column 4 isn't exactly two integers joined by '-' are skipped rather
                // than failing the lookup.
                if (msbLsb.Length != 2 || !int.TryParse(msbLsb[0], out int m) || !int.TryParse(msbLsb[1], out int l))
                    continue;
                if (m == msb && l == lsb)
                {
                    string label = tone[2].Trim() + ": " + tone[3].Trim();
                    // An Expansion bank with an empty column 1 is still labelled, but flagged as
                    // not identified.
                    if (tone[2].Contains("Expansion") && string.IsNullOrWhiteSpace(tone[1]))
                        label += "  [expansion not identified]";
                    return label;
                }
            }
            return "(unknown bank " + msb + ":" + lsb + ")";
        }

        /// <summary>Ascii name out of a data block, non-printable chars as spaces, trimmed.</summary>
        private static string AsciiName(byte[] data)
        {
            // Bytes 0x20-0x7E are kept and everything else becomes a space before the trim. Zero
            // or space padding around the name therefore disappears.
            var sb = new System.Text.StringBuilder();
            foreach (byte b in data)
                sb.Append(b >= 0x20 && b <= 0x7E ? (char)b : ' ');
            return sb.ToString().Trim();
        }

        /// <summary>
        /// The button reads at once, without a delay.
        /// </summary>
        private void buttonReadParts_Click(object sender, EventArgs e)
        {
            ReadPartNamesAsync(0);
        }

        /// <summary>
        /// If a read is already running, this only sets partsReadPending. ShowPartNames then starts
        /// exactly one more read however many requests piled up. The button stays disabled until
        /// ShowPartNames runs.
        /// </summary>
        private void ReadPartNamesAsync(int delayMs)
        {
            if (!sysEx.IsInputOpen)
            {
                labelPartsStatus.Text = "Select the Integra-7 Midi In device to read the part names.";
                return;
            }

            if (mod == null || !isMidiOpen)
            {
                labelPartsStatus.Text = "Open the Integra-7 Midi Out device to read the part names.";
                return;
            }

            if (partsReadInProgress)
            {
                partsReadPending = true;
                return;
            }

            partsReadInProgress = true;
            buttonReadParts.Enabled = false;
            labelPartsStatus.Text = "Reading parts from Integra-7...";

            // The output handle is captured here so the worker thread does not read mod itself.
            IntPtr outHandle = mod.handle;
            var thread = new Thread(() =>
            {
                // Results are gathered in locals and reach the form only through the BeginInvoke
                // below.
                string studioSetName = null;
                int studioSetNumber = 0;
                byte[][] parts = new byte[16][];
                string[] userToneNames = new string[16];
                string error = null;
                byte[] studioSetCommon = null;
                byte[] systemCommon = null;
                try
                {
                    // The delay is 1000 ms after a Studio Set is sent, 200 ms after a Midi In
                    // change, and 0 from the button.
                    if (delayMs > 0)
                        Thread.Sleep(delayMs);

                    // the whole common block; if that gets no reply, just the 16 byte name
                    byte[] common = sysEx.Request(outHandle, Integra7SysEx.StudioSetCommonAddress, Integra7Link.StudioSetCommonSize, 500, out error);
                    if (common == null)
                        common = sysEx.Request(outHandle, Integra7SysEx.StudioSetCommonAddress, 16, 500, out error);
                    // Only a full-size reply is kept as studioSetCommon. The 16-byte fallback
                    // still gives a name, but lastStudioSetCommon becomes null.
                    studioSetCommon = common != null && common.Length >= Integra7Link.StudioSetCommonSize ? common : null;
                    if (common != null)
                    {
                        // Only the first 16 bytes make up the name, whichever request answered.
                        studioSetName = AsciiName(common.Length > 16
                            ? System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(common, 16))
                            : common);
                        // The System Common block is requested only when the Studio Set answered,
                        // and its error text is not used.
                        systemCommon = sysEx.Request(outHandle, Integra7Link.SystemCommon, Integra7Link.SystemCommonSize, 500, out string systemError);

                        // the Studio Set number (1-128) from the Setup block
                        byte[] setup = sysEx.Request(outHandle, Integra7SysEx.SetupStudioSetAddress, 3, 500, out string setupError);
                        // Only a reply starting 85, 0 is accepted, 85 being the MSB the send code
                        // uses for Studio Sets. The third byte, 0-127, becomes the number 1-128,
                        // so setup[2] = 4 gives Studio Set 5.
                        if (setup != null && setup.Length >= 3 && setup[0] == 85 && setup[1] == 0)
                            studioSetNumber = setup[2] + 1;
                    }

                    // the counts include the common block; give up early when nothing answers
                    int totalRequested = 1;
                    int totalReplied = common == null ? 0 : 1;
                    for (int part = 0; part < 16; part++)
                    {
                        // long block first; if there's no reply, try the short one
                        parts[part] = sysEx.Request(outHandle, Integra7SysEx.StudioSetPartAddress(part), Integra7Link.StudioSetPartSize, 500, out error);
                        if (parts[part] == null)
                            parts[part] = sysEx.Request(outHandle, Integra7SysEx.StudioSetPartAddress(part), 11, 500, out error);
                        totalRequested++;
                        if (parts[part] != null)
                            totalReplied++;
                        // After three requests with no reply (the common block and the first two
                        // parts), the loop stops. The remaining parts stay null instead of each
                        // costing two more timed requests.
                        if (totalReplied == 0 && totalRequested >= 3)
                            break;
                    }
                    // Any single reply clears error, so a partial read shows "(no reply)" rows. An
                    // error text survives only when nothing answered.
                    if (totalReplied > 0)
                        error = null;

                    // user tones: the name comes from the part's temporary tone
                    for (int part = 0; part < 16; part++)
                    {
                        // The same 9-byte minimum that ShowPartNames uses; the 11-byte short reply
                        // passes it.
                        byte[] p = parts[part];
                        if (p == null || p.Length < 9)
                            continue;
                        int msb = p[Integra7Link.PartBankMsb];
                        int lsb = p[Integra7Link.PartBankLsb];
                        int patchNumber = p[Integra7Link.PartProgram] + 1;
                        // already named by the sound list? leave it
                        if (soundNameLookup.ContainsKey(msb + ":" + lsb + ":" + patchNumber))
                            continue;
                        if (!IsUserToneBank(msb, lsb))
                            continue;
                        // A null path means no temporary-tone name address is known for this MSB,
                        // so the part keeps its fallback name.
                        byte[] namePath = Integra7SysEx.TemporaryToneNameAddress(part, msb, out int nameLength);
                        if (namePath == null)
                            continue;
                        // A failed name request leaves the entry null, and ShowPartNames then
                        // falls back to LookupToneName.
                        byte[] nameData = sysEx.Request(outHandle, namePath, nameLength, 500, out string nameError);
                        if (nameData != null)
                            userToneNames[part] = AsciiName(nameData);
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the remaining requests, but whatever was already read is
                    // still passed to ShowPartNames with the message as error.
                    error = ex.Message;
                }

                // Results are posted only while the form still has a live window handle.
                if (IsHandleCreated && !IsDisposed)
                    BeginInvoke((Action)(() =>
                    {
                        // These fields are written on the UI thread, not by the worker.
                        lastStudioSetCommon = studioSetCommon;
                        lastSystemCommon = systemCommon;
                        ShowPartNames(studioSetName, studioSetNumber, parts, userToneNames, error);
                    }));
            });
            // As a background thread it does not keep the process running on exit.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>User tone banks (MSB 86-89 and 95) at LSB 0-63.</summary>
        private static bool IsUserToneBank(int msb, int lsb)
        {
            // For example, 95:0 and 86:63 are user banks, while 95:64 and 85:0 are not.
            return lsb < 64 && (msb == 86 || msb == 87 || msb == 88 || msb == 89 || msb == 95);
        }

        /// <summary>
        /// Runs on the UI thread, first clearing the in-progress flag so a pending read can start
        /// at the end. Each row is filled from its part block, and rows with no usable block are
        /// blanked with Tag null.
        /// </summary>
        private void ShowPartNames(string studioSetName, int studioSetNumber, byte[][] parts, string[] userToneNames, string error)
        {
            partsReadInProgress = false;
            buttonReadParts.Enabled = true;

            int shown = 0;
            for (int part = 0; part < 16 && part < dgvParts.Rows.Count; part++)
            {
                var row = dgvParts.Rows[part];
                byte[] p = parts[part];
                row.Tag = null;

                if (p == null || p.Length < 9)
                {
                    row.Cells[ptChannel].Value = "";
                    row.Cells[ptBank].Value = "";
                    row.Cells[ptPatch].Value = "";
                    // "(no reply)" is shown only when error is null, meaning some other request
                    // did answer.
                    row.Cells[ptTone].Value = error == null ? "(no reply)" : "";
                    row.Cells[ptSoundBank].Value = "";
                    continue;
                }

                shown++;
                // Only the low nibble counts, plus 1: a stored 0x09 is channel 10.
                int channel = (p[Integra7Link.PartReceiveChannel] & 0x0F) + 1;
                bool receiveOn = p[Integra7Link.PartReceiveSwitch] != 0;
                int msb = p[Integra7Link.PartBankMsb];
                int lsb = p[Integra7Link.PartBankLsb];
                int patchNumber = p[Integra7Link.PartProgram] + 1;               // stored 0-127, shown 1-128 like the device

                // Only receiving parts get a channel Tag. Send and Play use that to refuse parts
                // that are off or unread.
                row.Tag = receiveOn ? (object)channel : null;
                row.Cells[ptChannel].Value = receiveOn ? channel.ToString() : channel + " (off)";
                row.Cells[ptBank].Value = msb + ":" + lsb;
                row.Cells[ptPatch].Value = patchNumber.ToString();
                // A name read from the device wins and is marked "(user)"; otherwise the sound
                // list lookup is used.
                row.Cells[ptTone].Value = !string.IsNullOrEmpty(userToneNames[part])
                    ? userToneNames[part] + "  (user)"
                    : LookupToneName(msb, lsb, patchNumber);
                row.Cells[ptSoundBank].Value = LookupSoundBank(msb, lsb);
                string partName = row.Cells[ptTone].Value as string;
                row.Cells[ptPlay].ToolTipText = "Play part " + (part + 1) + " (" + partName + ") using Preview Options";
                row.Cells[ptSend].ToolTipText = "Send part " + (part + 1) + "'s patch selection (program change) to the Integra-7";
            }

            // Reapplies the target highlight after the rows were rewritten.
            RefreshPartsTarget();

            if (shown == 0)
            {
                labelPartsTitle.Text = "Studio Set: (not read)";
                labelPartsStatus.Text = "Could not read the part names: " + (error ?? "no reply from Integra-7.") + "  Check the Midi In device and the Device ID.";
            }
            else
            {
                // With no number from the Setup block, the number is taken from studioSetNames
                // only if the name occurs exactly once. A name found only at index 4 gives 5,
                // while a duplicated name leaves it at 0.
                if (studioSetNumber == 0 && !string.IsNullOrEmpty(studioSetName))
                {
                    int match = Array.IndexOf(studioSetNames, studioSetName);
                    if (match >= 0 && Array.IndexOf(studioSetNames, studioSetName, match + 1) < 0)   // unique name?
                        studioSetNumber = match + 1;
                }

                labelPartsTitle.Text = "Integra-7 Studio Set Maintenance: " +
                    (studioSetNumber > 0 ? studioSetNumber + " - " : "") +
                    (string.IsNullOrEmpty(studioSetName) ? "?" : studioSetName);
                // When some parts did not answer, the count is shown: 13 rows filled reports 3
                // requests not answered.
                labelPartsStatus.Text = "Read " + DateTime.Now.ToString("h:mm:ss tt") +
                    (shown < 16 ? "  (" + (16 - shown) + " request(s) not answered)" : "")
                    + "    Click a part below to target for search results drag/drop operation.";
            }

            // Stored even when nothing answered, in which case every entry is null. UpdateMixer
            // runs after it.
            lastPartsData = parts;
            lastStudioSetTitle = labelPartsTitle.Text;
            UpdateMixer();

            // Cleared before the new read starts, so a request made during that read queues again.
            if (partsReadPending)
            {
                partsReadPending = false;
                ReadPartNamesAsync(0);
            }
        }

        /// <summary>
        /// Highlights row numericUpDownChannel - 1 in bold on pale yellow and resets every other
        /// row. It also wipes any blue drop highlight, which ClearPartsDropHighlight relies on.
        /// </summary>
        private void RefreshPartsTarget()
        {
            // Created once on first use and reused afterwards.
            if (partsBoldFont == null)
                partsBoldFont = new Font(dgvParts.Font, FontStyle.Bold);

            int target = (int)numericUpDownChannel.Value;
            foreach (DataGridViewRow row in dgvParts.Rows)
            {
                bool isTarget = row.Index == target - 1;
                row.DefaultCellStyle.Font = isTarget ? partsBoldFont : dgvParts.Font;
                row.DefaultCellStyle.BackColor = isTarget ? Color.FromArgb(255, 244, 200) : Color.White;
                row.Cells[ptPart].Style.BackColor = Color.LightGray;   // the grey "click to select" column is untouched
            }
            dgvParts.ClearSelection();   // the selection would just paint over the target highlight
        }

        /// <summary>
        /// Header clicks are ignored. The Send and Play cells act on their row, and a click on any
        /// other cell makes that part the target.
        /// </summary>
        private void dgvParts_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= dgvParts.Rows.Count)
                return;

            if (e.ColumnIndex == ptSend)      // "Send"
            {
                SendPartPatch(e.RowIndex);
                dgvParts.ClearSelection();
                return;
            }
            if (e.ColumnIndex == ptPlay)      // "Play"
            {
                PlayPart(e.RowIndex, sender, e);
                return;
            }

            // numericUpDownChannel is disabled while a preview runs, so the target part can't
            // change then.
            if (!numericUpDownChannel.Enabled)
            {
                // preview running; the assignment is locked until the preview is stopped
                labelMessage.Text = "Stop the current preview before changing the Midi Part.";
                dgvParts.ClearSelection();
                return;
            }

            // make it the Midi Part that preview options and "Play entire results list" use
            numericUpDownChannel.Value = e.RowIndex + 1;
            RefreshPartsTarget();
            var partRow = dgvParts.Rows[e.RowIndex];
            // The message shows the read channel, a receive-off notice from
            // SelectedPartReceiveOff, or the part number used as the channel when nothing has been
            // read.
            if (partRow.Tag is int channel)
                labelMessage.Text = "Midi Part " + (e.RowIndex + 1) + " selected (receives on channel " + channel + ").";
            else if (SelectedPartReceiveOff())
                labelMessage.Text = "Midi Part " + (e.RowIndex + 1) + " selected - its receive switch is off, so it won't play.";
            else
                labelMessage.Text = "Midi Part " + (e.RowIndex + 1) + " selected (parts not read yet - using channel " + (e.RowIndex + 1) + ").";
        }

        /// <summary>
        /// Resends the bank and patch last read for this part on the part's own receive channel,
        /// not on the selected part. The channel is 1-16 and goes out as channel - 1.
        /// </summary>
        private void SendPartPatch(int partIndex)
        {
            if (mod == null || !isMidiOpen)
            {
                MessageBox.Show("No Midi Device is connected to Integra-7\nOpen a Midi Device connection to Integra-7 to proceed.", "Midi Connection Error");
                return;
            }

            var partRow = dgvParts.Rows[partIndex];
            if (!(partRow.Tag is int channel))
            {
                labelMessage.Text = "Part " + (partIndex + 1) + " hasn't been read yet, or its receive switch is off.";
                return;
            }

            // The Bank cell holds "msb:lsb" as written by ShowPartNames, for example "89:0", and
            // the Patch cell holds the 1-based number.
            string[] parts = (partRow.Cells[ptBank].Value as string ?? "").Split(new char[] { ':' });
            if (parts.Length != 2 || !uint.TryParse(parts[0], out uint msb) || !uint.TryParse(parts[1], out uint lsb) ||
                !uint.TryParse(partRow.Cells[ptPatch].Value as string, out uint patchNumber) || patchNumber < 1)
            {
                labelMessage.Text = "Part " + (partIndex + 1) + " doesn't have a bank / patch to send - press Read Parts.";
                return;
            }
            Utilities.sendIntegra7BankSelect(mod, (uint)(channel - 1), msb, lsb);
            System.Threading.Thread.Sleep(20);
            sendIntegra7PatchChange(mod, (uint)(channel - 1), patchNumber - 1);
            labelMessage.Text = "Part " + (partIndex + 1) + ": " + (partRow.Cells[ptTone].Value as string) +
                " (" + msb + ":" + lsb + ", patch " + patchNumber + ") sent to Integra-7 on channel " + channel + ".";
        }

        /// <summary>
        /// Checks run in order: connection, list worker, stop if a preview is already playing,
        /// unread or receive-off row. Only then is the part selected and the preview options shown.
        /// </summary>
        private void PlayPart(int partIndex, object sender, DataGridViewCellEventArgs e)
        {
            var rowToPlay = dgvParts.Rows[partIndex];
            if (mod == null || !isMidiOpen)
            {
                MessageBox.Show("No Midi Device is connected to Integra-7\nOpen a Midi Device connection to Integra-7 to proceed.", "Midi Connection Error");
                return;
            }
            if (workerThread != null && workerThread.IsAlive)
            {
                MessageBox.Show("Please stop \"Play Entire List\" first.", "Preview In Progress");
                return;
            }

            // a preview is already playing: stop it
            if (isPatchPlaybackActive)
            {
                StopPatchPreview();
                labelMessage.Text = "Preview stopped.";
                return;
            }

            if (!(rowToPlay.Tag is int channel))
            {
                labelMessage.Text = "Part " + (partIndex + 1) + " hasn't been read yet, or its receive switch is off.";
                return;
            }

            if (numericUpDownChannel.Enabled)
            {
                // The target moves only while the spinner is enabled; otherwise the current target
                // is kept.
                numericUpDownChannel.Value = partIndex + 1;      // same as clicking this part's grey column
                RefreshPartsTarget();
            }

            string partName = "part " + (partIndex + 1) + " - " + (rowToPlay.Cells[ptTone].Value as string);
            // The callback replays this same cell click. A false return ends without playing.
            if (!ShowPreviewOptions(this, () => dgvParts_CellClick(sender, e), partName))
                return;

            labelMessage.Text = "Playing " + partName + ".";
            // Both preview kinds use previewChannel rather than the part's Tag channel.
            if (radioButtonScale.Checked)
            {
                StartScalePreview(previewChannel - 1, true);
            }
            else
            {
                string midiFile = null;
                if (radioButtonSamplePiano.Checked) midiFile = projectBasePath + "PianoTest.mid";
                else if (radioButtonSampleDrum.Checked) midiFile = projectBasePath + "DrumTest.mid";
                else if (radioButtonUserPiano.Checked || radioButtonUserDrum.Checked) midiFile = userMidi;
                if (!string.IsNullOrEmpty(midiFile))
                    StartFilePreview(midiFile, previewChannel, 0, false);
            }
        }

        private void numericUpDownChannel_ValueChanged(object sender, EventArgs e)
        {
            RefreshPartsTarget();
        }

        private void numericUpDownDeviceId_ValueChanged(object sender, EventArgs e)
        {
            sysEx.DeviceId = (byte)((int)numericUpDownDeviceId.Value - 1);   // show 1-16, store 0-15
        }

        // ---------------------------------------------------------------
        // Drag & drop a patch from the Search Results list (Midi Source)
        // onto a part row in the 16 MIDI Parts list (Destination).
        // ---------------------------------------------------------------

        private void SetupPatchDragDrop()
        {
            // The search grid arms and starts drags, and the parts grid accepts them. DragEnter
            // and DragOver share a handler so the drop effect is already set on entry.
            dgvPreview.MouseDown += dgvPreview_MouseDown;
            dgvPreview.MouseMove += dgvPreview_MouseMove;
            // Releasing the button disarms a drag that never left the box.
            dgvPreview.MouseUp += (s, e) => patchDragBox = Rectangle.Empty;

            dgvParts.AllowDrop = true;
            dgvParts.DragEnter += dgvParts_DragOver;
            dgvParts.DragOver += dgvParts_DragOver;
            dgvParts.DragLeave += (s, e) => ClearPartsDropHighlight();
            dgvParts.DragDrop += dgvParts_DragDrop;
        }

        private void dgvPreview_MouseDown(object sender, MouseEventArgs e)
        { 
            // Every press disarms first. Only a left press on a data cell outside the Play, Save
            // and Send columns arms a new drag.
            patchDragBox = Rectangle.Empty;
            patchDragRow = -1;
            if (e.Button != MouseButtons.Left)
                return;
            var hit = dgvPreview.HitTest(e.X, e.Y);
            if (hit.Type != DataGridViewHitTestType.Cell || hit.RowIndex < 0)
                return;
            if (hit.ColumnIndex == pvPlay || hit.ColumnIndex == pvSave || hit.ColumnIndex == pvSend)
                return;

            // hold off starting the drag until the mouse has really moved (so plain clicks still work)
            Size dragSize = SystemInformation.DragSize;
            // The box is centred on the press point. With a 4x4 drag size, a press at (100,50)
            // gives a box from (98,48) of size 4x4.
            patchDragBox = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
            patchDragRow = hit.RowIndex;
        }

        private void dgvPreview_MouseMove(object sender, MouseEventArgs e)
        {
            // The drag begins only while the left button is held, the box is armed, and the
            // pointer has left the box.
            if ((e.Button & MouseButtons.Left) == 0 || patchDragBox == Rectangle.Empty || patchDragBox.Contains(e.X, e.Y))
                return;
            // Disarming here means one press starts at most one drag.
            patchDragBox = Rectangle.Empty;

            string problem;
            var data = GetPatchDragData(patchDragRow, out problem);
            if (data == null)
            { 
                if (problem != null)
                    labelMessage.Text = problem;
                return;
            }

            labelMessage.Text = "Drop \"" + data.Name + "\" on a part in the 16 MIDI Parts list to assign it.";
            // DoDragDrop returns only after a drop or a cancel, so the highlight is cleared either
            // way.
            dgvPreview.DoDragDrop(data, DragDropEffects.Copy);
            ClearPartsDropHighlight();
        }

        /// <summary>The dragged search result: bank + voice + name, or the reason it can't be assigned.</summary>
        private PatchDragData GetPatchDragData(int rowIndex, out string problem)
        {
            // Returns null with problem null for silent failures: a bad row, bank or patch. It
            // returns null with a message for Studio Sets and unidentified expansions.
            problem = null;
            if (rowIndex < 0 || rowIndex >= dgvPreview.Rows.Count)
                return null;

            var row = dgvPreview.Rows[rowIndex];
            string bank = row.Cells[pvBank].Value as string;
            string[] parts = bank == null ? new string[0] : bank.Split(new char[] { ':' });
            if (parts.Length != 2 || !uint.TryParse(parts[0].Trim(), out uint msb) || !uint.TryParse(parts[1].Trim(), out uint lsb))
                return null;

            if (msb == 85)
            { 
                problem = "Studio Sets can't be put on a part - use Play or Send to select a Studio Set.";
                return null;
            }
            if (row.Cells[pvPlay].Tag is bool expansionMatch && expansionMatch)
            {
                problem = "This bank needs an expansion that isn't identified in one of your 4 expansion slots.";
                return null;
            }

            uint patch = ParsePatchNumber(row.Cells[pvPatch].Value as string);
            // Only patches 1-128 can be dragged.
            if (patch < 1 || patch > 128)
                return null;

            return new PatchDragData
            {
                Row = row.Cells[pvRow].Value as string,
                Msb = msb,
                Lsb = lsb,
                Patch = patch,
                Name = row.Cells[pvName].Value as string ?? ""
            };
        }

        /// <summary>Part row (0-15) under a screen point, or -1.</summary>
        private int PartRowAtScreenPoint(int screenX, int screenY)
        {
            // Drag events report screen coordinates, so they are converted to grid coordinates
            // before the hit test.
            Point client = dgvParts.PointToClient(new Point(screenX, screenY));
            var hit = dgvParts.HitTest(client.X, client.Y);
            return hit.Type == DataGridViewHitTestType.Cell && hit.RowIndex >= 0 && hit.RowIndex < 16 ? hit.RowIndex : -1;
        }

        private void dgvParts_DragOver(object sender, DragEventArgs e)
        {
            // Anything other than PatchDragData, or a point off the 16 part rows, gets no drop
            // effect.
            int row = e.Data.GetDataPresent(typeof(PatchDragData)) ? PartRowAtScreenPoint(e.X, e.Y) : -1;
            e.Effect = row < 0 ? DragDropEffects.None : DragDropEffects.Copy;

            // The row is repainted only when the row under the pointer changes.
            if (row != partsDropHighlight)
            {
                ClearPartsDropHighlight();
                if (row >= 0)
                {
                    dgvParts.Rows[row].DefaultCellStyle.BackColor = Color.FromArgb(190, 225, 255);
                    partsDropHighlight = row;
                }
            }
        }

        private void ClearPartsDropHighlight()
        {
            if (partsDropHighlight >= 0)
            {
                partsDropHighlight = -1;
                // RefreshPartsTarget repaints every row, which removes the blue drop colour.
                RefreshPartsTarget();
            }
        }

        private void dgvParts_DragDrop(object sender, DragEventArgs e)
        {
            // The row is taken before the highlight is cleared. A drop outside the part rows
            // assigns nothing.
            int row = PartRowAtScreenPoint(e.X, e.Y);
            ClearPartsDropHighlight();

            if (e.Data.GetData(typeof(PatchDragData)) is PatchDragData data && row >= 0)
                AssignPatchToPart(row, data);
        }
    }
}
