/*
 * Builds a dialog that saves Integra-7 Studio Sets as .syx files and loads such files back into
 * the current Studio Set. Each backup reads the Studio Set block by block through Integra7Link,
 * wraps each block in a DT1 message and writes the messages back to back into one file. Restore
 * parses a file back into (address, data) blocks and sends them in file order. Backing up several
 * sets runs on a worker thread that selects each ticked set, reads it and reports through
 * BeginInvoke. The busy flag keeps other actions and closing blocked until that thread finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MidiControl
{
    /// <summary>
    /// Backup &amp; Restore.  Backs up Studio Sets to .syx files in a backup folder (one subfolder per
    /// multi-set backup), restores a backup into the current Studio Set, and can back up the current
    /// Studio Set on demand. When backing up several Studio Sets it selects each one in turn on the
    /// Integra-7 and reads it, then returns to the Studio Set that was loaded when the backup started.
    /// </summary>
    public class FormBackupRestore : Form
    {
        /// <summary>
        /// Supplies every device read and write; its delegate members are null-checked before use,
        /// so any of them may be absent.
        /// </summary>
        private readonly Integra7Link link;

        private readonly TextBox folderBox = new TextBox();
        private readonly CheckedListBox setList = new CheckedListBox();
        private readonly NumericUpDown fromBox = new NumericUpDown();
        private readonly NumericUpDown toBox = new NumericUpDown();
        private readonly ListView backups = new ListView();
        private readonly Label previewLabel = new Label();
        private readonly ProgressBar progress = new ProgressBar();
        private readonly Label labelStatus = new Label();
        private readonly Button buttonBackupSelected = new Button();
        private readonly Button buttonCancel = new Button();
        private readonly Button buttonRestore = new Button();
        private readonly ToolTip toolTip = new ToolTip();

        /// <summary>
        /// Set by the Cancel button on the UI thread and read by the worker thread at the top of
        /// each loop pass, hence volatile.
        /// </summary>
        private volatile bool cancelRequested = false;
        /// <summary>
        /// True only while the multi-set backup thread runs; it is set and cleared on the UI thread
        /// and checked by every action, the Close button and FormClosing.
        /// </summary>
        private bool busy = false;

        /// <summary>
        /// Builds every control in code and fills the set list at once, so the Studio Set names
        /// come from the link when the form is built.
        /// </summary>
        public FormBackupRestore(Integra7Link link)
        {
            this.link = link;
            Text = "Backup & Restore";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(900, 600);
            Font = new Font("Microsoft Sans Serif", 8.25f);

            // Backup folder.
            Controls.Add(new Label { Text = "Backup folder:", Location = new Point(12, 15), AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            folderBox.Location = new Point(110, 12);
            folderBox.Size = new Size(640, 21);
            folderBox.ReadOnly = true;
            folderBox.TabStop = false;
            // Uses the folder the link supplies, falling back to DefaultFolder when the delegate
            // is absent or returns null.
            folderBox.Text = link.GetBackupFolder?.Invoke() ?? DefaultFolder();
            Controls.Add(folderBox);
            Button browse = new Button { Text = "Browse...", Location = new Point(760, 11), Size = new Size(128, 22) };
            browse.Click += (s, e) => ChooseFolder();
            toolTip.SetToolTip(browse, "Choose the folder for backups (you can make a new folder, e.g. on the Desktop).");
            Controls.Add(browse);

            // ---- Backup ----
            Controls.Add(new Label { Text = "Back up", Location = new Point(12, 48), AutoSize = true, Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold) });
            Button backupCurrent = new Button { Text = "Back Up Current Studio Set...", Location = new Point(12, 72), Size = new Size(420, 22) };
            backupCurrent.Click += (s, e) => BackUpCurrent();
            toolTip.SetToolTip(backupCurrent, "Save the Studio Set that is loaded on the Integra-7 now (including unsaved edits) to a .syx file.");
            Controls.Add(backupCurrent);

            Controls.Add(new Label { Text = "Studio Sets to back up (all are ticked by default):", Location = new Point(12, 106), AutoSize = true });
            setList.Location = new Point(12, 126);
            setList.Size = new Size(420, 300);
            setList.CheckOnClick = true;
            setList.MultiColumn = false;
            // Adds 64 items, all ticked, so item index n-1 holds Studio Set n; TickRange and
            // BackUpSelected rely on that mapping.
            for (int n = 1; n <= 64; n++) setList.Items.Add(n.ToString("00") + "  " + (link.StudioSetName?.Invoke(n) ?? "Studio Set " + n), true);
            Controls.Add(setList);
            Button all = new Button { Text = "All", Location = new Point(12, 432), Size = new Size(80, 22) };
            all.Click += (s, e) => TickRange(1, 64, true);
            Button none = new Button { Text = "None", Location = new Point(98, 432), Size = new Size(80, 22) };
            none.Click += (s, e) => TickRange(1, 64, false);
            Button users = new Button { Text = "User Sets", Location = new Point(184, 432), Size = new Size(90, 22) };
            // Clears every tick first, so only sets 17 to 24 stay ticked.
            users.Click += (s, e) => { TickRange(1, 64, false); TickRange(17, 24, true); };
            toolTip.SetToolTip(users, "Studio Sets 17-24 (USER1-USER8 by default).");
            Controls.AddRange(new Control[] { all, none, users });

            Controls.Add(new Label { Text = "From", Location = new Point(12, 466), AutoSize = true });
            fromBox.Minimum = 1; fromBox.Maximum = 64; fromBox.Value = 1;
            fromBox.Location = new Point(50, 463); fromBox.Size = new Size(50, 20);
            Controls.Add(new Label { Text = "to", Location = new Point(108, 466), AutoSize = true });
            toBox.Minimum = 1; toBox.Maximum = 64; toBox.Value = 64;
            toBox.Location = new Point(128, 463); toBox.Size = new Size(50, 20);
            Button range = new Button { Text = "Tick Range", Location = new Point(184, 462), Size = new Size(90, 22) };
            // Takes the smaller and larger of the two boxes, so From 10 to 5 ticks sets 5 to 10
            // and unticks the rest.
            range.Click += (s, e) => { TickRange(1, 64, false); TickRange((int)Math.Min(fromBox.Value, toBox.Value), (int)Math.Max(fromBox.Value, toBox.Value), true); };
            Controls.AddRange(new Control[] { fromBox, toBox, range });

            buttonBackupSelected.Text = "Back Up Selected";
            buttonBackupSelected.Location = new Point(12, 500);
            buttonBackupSelected.Size = new Size(200, 22);
            buttonBackupSelected.Click += (s, e) => BackUpSelected();
            toolTip.SetToolTip(buttonBackupSelected, "Select each ticked Studio Set on the Integra-7, read it, and save it to a dated subfolder. Unsaved edits to the current Studio Set are lost.");
            Controls.Add(buttonBackupSelected);
            buttonCancel.Text = "Cancel";
            buttonCancel.Location = new Point(222, 500);
            buttonCancel.Size = new Size(100, 22);
            buttonCancel.Enabled = false;
            // Only raises the flag; the worker finishes the set it is reading before it checks the
            // flag and stops.
            buttonCancel.Click += (s, e) => { cancelRequested = true; buttonCancel.Enabled = false; labelStatus.Text = "Stopping..."; };
            Controls.Add(buttonCancel);

            // ---- Restore ----
            Controls.Add(new Label { Text = "Restore", Location = new Point(456, 48), AutoSize = true, Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold) });
            Controls.Add(new Label { Text = "Backups in the backup folder (newest first):", Location = new Point(456, 76), AutoSize = true });
            backups.Location = new Point(456, 96);
            backups.Size = new Size(432, 226);
            backups.View = View.Details;
            backups.FullRowSelect = true;
            backups.MultiSelect = false;
            backups.HideSelection = false;
            backups.Columns.Add("Studio Set", 175);
            backups.Columns.Add("Backup", 150);
            backups.Columns.Add("Saved", 100);
            backups.SelectedIndexChanged += (s, e) => ShowPreview();
            backups.DoubleClick += (s, e) => RestoreSelected();
            Controls.Add(backups);

            previewLabel.Location = new Point(456, 328);
            previewLabel.Size = new Size(432, 136);
            previewLabel.Font = new Font("Consolas", 8f);
            previewLabel.BorderStyle = BorderStyle.FixedSingle;
            previewLabel.BackColor = Color.White;
            Controls.Add(previewLabel);

            buttonRestore.Text = "Restore Selected";
            buttonRestore.Location = new Point(456, 470);
            buttonRestore.Size = new Size(200, 22);
            buttonRestore.Click += (s, e) => RestoreSelected();
            toolTip.SetToolTip(buttonRestore, "Load the backup into the current Studio Set (then WRITE it on the Integra-7 to keep it).");
            Controls.Add(buttonRestore);
            Button restoreFile = new Button { Text = "Restore From File...", Location = new Point(666, 470), Size = new Size(160, 22) };
            restoreFile.Click += (s, e) => RestoreFromFile();
            Controls.Add(restoreFile);
            Button refreshList = new Button { Text = "Refresh", Location = new Point(832, 470), Size = new Size(56, 22) };
            refreshList.Click += (s, e) => LoadBackupList();
            Controls.Add(refreshList);

            // Progress / status / close.
            progress.Location = new Point(12, 536);
            progress.Size = new Size(876, 16);
            progress.Visible = false;
            Controls.Add(progress);
            labelStatus.Location = new Point(12, 556);
            labelStatus.Size = new Size(740, 34);
            labelStatus.ForeColor = Color.Maroon;
            Controls.Add(labelStatus);
            Button close = new Button { Text = "Close", Location = new Point(768, 566), Size = new Size(120, 22) };
            // Setting CancelButton below means Esc also runs this handler, which ignores the click
            // while a backup runs.
            close.Click += (s, e) => { if (!busy) Close(); };
            Controls.Add(close);
            CancelButton = close;

            ButtonStyler.ApplyToTextButtons(this);
            Load += (s, e) => LoadBackupList();
            // Also blocks closing from the title bar or system menu during a backup and tells the
            // user why.
            FormClosing += (s, e) => { if (busy) { e.Cancel = true; labelStatus.Text = "Please wait for the backup to finish (or press Cancel)."; } };
        }

        /// <summary>
        /// Gives the folder used when the link supplies none: a subfolder of the user's Personal
        /// (Documents) folder.
        /// </summary>
        public static string DefaultFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Integra7Control Backups");
        }

        /// <summary>
        /// Starts the browser at the current folder when it exists, stores the choice through the
        /// link when it can, then reloads the list.
        /// </summary>
        private void ChooseFolder()
        {
            using (FolderBrowserDialog f = new FolderBrowserDialog())
            {
                f.Description = "Choose the folder for Integra7Control backups. Use \"Make New Folder\" to create one (e.g. on the Desktop).";
                f.ShowNewFolderButton = true;
                if (Directory.Exists(folderBox.Text)) f.SelectedPath = folderBox.Text;
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    folderBox.Text = f.SelectedPath;
                    // Without this delegate the choice lasts only as long as this dialog.
                    if (link.SetBackupFolder != null) link.SetBackupFolder(f.SelectedPath);
                    LoadBackupList();
                }
            }
        }

        /// <summary>
        /// Creates the folder if needed, which is harmless when it already exists; on failure it
        /// shows the error and returns null, and callers then stop.
        /// </summary>
        private string EnsureFolder()
        {
            try
            {
                Directory.CreateDirectory(folderBox.Text);
                return folderBox.Text;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Could not create the backup folder:\n\n" + folderBox.Text + "\n\n" + ex.Message, "Backup & Restore");
                return null;
            }
        }

        /// <summary>
        /// Takes 1-based inclusive Studio Set numbers; TickRange(17, 24, true) ticks list indexes
        /// 16 to 23.
        /// </summary>
        private void TickRange(int from, int to, bool ticked)
        {
            for (int n = from; n <= to; n++) setList.SetItemChecked(n - 1, ticked);
        }

        /// <summary>
        /// Replaces each character Windows forbids in file names with '_' and then trims, so
        /// "Piano/Strings" becomes "Piano_Strings" and a blank name becomes "Studio Set".
        /// </summary>
        private static string SafeFileName(string s)
        {
            foreach (char c in Path.GetInvalidFileNameChars()) s = s.Replace(c, '_');
            s = s.Trim();
            return s.Length == 0 ? "Studio Set" : s;
        }

        /// <summary>Read the Studio Set that is currently loaded on the Integra-7, block by block.
        /// Returns one DT1 message per block, or null on any failure.</summary>
        private List<byte[]> ReadCurrentStudioSet(out string name)
        {
            // The name is only set from the common block, so it stays null when that block holds
            // fewer than 16 bytes.
            name = null;
            List<byte[]> messages = new List<byte[]>();
            foreach (Tuple<byte[], int> block in Integra7Link.StudioSetBlocks())
            {
                byte[] data = link.Read(block.Item1, block.Item2);
                if (data == null) return null;
                // The first 16 bytes of the common block hold the name, turned into text by Ascii.
                if (block.Item1 == Integra7Link.StudioSetCommon && data.Length >= 16) name = Ascii(data, 0, 16);
                messages.Add(BuildDT1(block.Item1, data));
            }
            return messages;
        }

        /// <summary>
        /// Wraps one block as a DT1 message, F0 41 device 00 00 64 12, then the address and data,
        /// the checksum and F7, the same layout ParseSyx expects.
        /// </summary>
        private byte[] BuildDT1(byte[] address, byte[] data)
        {
            // Uses the link's Device ID when the delegate exists, otherwise a fixed fallback byte.
            byte device = link.DeviceId != null ? link.DeviceId() : (byte)0x10;
            List<byte> m = new List<byte> { 0xF0, 0x41, device, 0x00, 0x00, 0x64, 0x12 };
            m.AddRange(address);
            m.AddRange(data);
            // The checksum covers only the address and data bytes, not the header.
            int sum = address.Sum(b => (int)b) + data.Sum(b => (int)b);
            // Picks the value that brings the byte sum to a multiple of 128; a sum of 89 gives 128
            // - 89 = 39, and a sum of 256 gives (128 - 0) % 128 = 0 rather than 128.
            m.Add((byte)((128 - (sum % 128)) % 128));
            m.Add(0xF7);
            return m.ToArray();
        }

        /// <summary>
        /// Turns bytes into text for names; bytes outside printable ASCII, or past the end of the
        /// array, become spaces, and the result is trimmed.
        /// </summary>
        private static string Ascii(byte[] d, int start, int length)
        {
            char[] c = new char[length];
            for (int i = 0; i < length; i++) c[i] = start + i < d.Length && d[start + i] >= 0x20 && d[start + i] < 0x7F ? (char)d[start + i] : ' ';
            return new string(c).Trim();
        }

        /// <summary>
        /// Writes the messages back to back with no separators; File.Create overwrites a file of
        /// the same name.
        /// </summary>
        private static void WriteSyx(string path, List<byte[]> messages)
        {
            using (FileStream fs = File.Create(path))
                foreach (byte[] m in messages) fs.Write(m, 0, m.Length);
        }

        /// <summary>Split a .syx file into its data DT1 blocks: list of (address, data).</summary>
        private static List<Tuple<byte[], byte[]>> ParseSyx(string path)
        {
            // Scans for F0 ... F7 messages, so bytes between messages and messages of other kinds
            // are skipped.
            byte[] d = File.ReadAllBytes(path);
            List<Tuple<byte[], byte[]>> blocks = new List<Tuple<byte[], byte[]>>();
            int i = 0;
            while (i < d.Length)
            {
                // Any byte outside a message is stepped over one at a time until the next F0.
                if (d[i] != 0xF0) { i++; continue; }
                // A message with no closing F7 ends the scan, and everything from its F0 onward is
                // dropped.
                int end = Array.IndexOf(d, (byte)0xF7, i + 1);
                if (end < 0) break;
                // 13 bytes are framing (7 header, 4 address, checksum, F7), so len >= 14 requires
                // at least one data byte.
                int len = end - i + 1;
                // a data DT1: F0 41 <dev> 00 00 64 12 <addr x4> <data...> <sum> F7
                if (len >= 14 && d[i + 1] == 0x41 && d[i + 3] == 0x00 && d[i + 4] == 0x00 && d[i + 5] == 0x64 && d[i + 6] == 0x12 && d[i + 7] == 0x18)
                {
                    // Only messages whose first address byte is 0x18 are kept; the device byte is
                    // not checked, so files from other Device IDs still parse, and the checksum is
                    // not verified.
                    byte[] addr = new byte[4];
                    Array.Copy(d, i + 7, addr, 0, 4);
                    // Data runs from after the 4 address bytes up to, but not including, the
                    // checksum; a 20-byte message gives 7 data bytes.
                    byte[] data = new byte[len - 13];
                    Array.Copy(d, i + 11, data, 0, data.Length);
                    blocks.Add(Tuple.Create(addr, data));
                }
                // Continues after this message's F7, whether or not the message was kept.
                i = end + 1;
            }
            return blocks;
        }

        /// <summary>
        /// Returns the data of the first block whose 4-byte address matches exactly, or null when
        /// there is none.
        /// </summary>
        private static byte[] FindBlock(List<Tuple<byte[], byte[]>> blocks, byte[] address)
        {
            foreach (Tuple<byte[], byte[]> b in blocks) if (b.Item1.SequenceEqual(address)) return b.Item2;
            return null;
        }

        // ---------------------------------------------------------------- backup

        private void BackUpCurrent()
        {
            // BackUpCurrent runs on the UI thread, so the wait cursor shows while it reads and the
            // form doesn't respond until the read ends.
            if (busy) return;
            string folder = EnsureFolder();
            if (folder == null) return;
            Cursor = Cursors.WaitCursor;
            string name;
            List<byte[]> messages;
            // The finally restores the cursor even if a read throws.
            try { messages = ReadCurrentStudioSet(out name); }
            finally { Cursor = Cursors.Default; }
            if (messages == null)
            {
                labelStatus.Text = "Could not read the Studio Set from the Integra-7 (check the Midi In device and the Device ID).";
                return;
            }
            using (SaveFileDialog f = new SaveFileDialog())
            {
                f.InitialDirectory = folder;
                // Proposes the Studio Set name plus the current date and time to the minute; the
                // user may change name and folder in the dialog.
                f.FileName = SafeFileName(name) + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm") + ".syx";
                f.Filter = "SysEx files (*.syx)|*.syx";
                f.Title = "Save Studio Set Backup";
                if (f.ShowDialog(this) != DialogResult.OK) return;
                try
                {
                    WriteSyx(f.FileName, messages);
                    labelStatus.Text = "Saved \"" + name + "\" to " + f.FileName;
                    LoadBackupList();
                }
                catch (Exception ex) { labelStatus.Text = "Could not save: " + ex.Message; }
            }
        }

        /// <summary>
        /// Gathers the ticked numbers, confirms with the user, creates a new subfolder, then hands
        /// the slow device work to a background thread.
        /// </summary>
        private void BackUpSelected()
        {
            if (busy) return;
            List<int> numbers = new List<int>();
            // Item index i holds Studio Set i+1, so the numbers are 1-based.
            for (int i = 0; i < 64; i++) if (setList.GetItemChecked(i)) numbers.Add(i + 1);
            if (numbers.Count == 0) { labelStatus.Text = "Tick at least one Studio Set."; return; }
            string folder = EnsureFolder();
            if (folder == null) return;
            DialogResult ok = MessageBox.Show(this,
                "Back up " + numbers.Count + " Studio Set" + (numbers.Count == 1 ? "" : "s") + "?\n\n"
                + "Integra7Control selects each one on the Integra-7 and reads it (about 2-3 seconds each), then returns to the Studio Set you are using now.\n\n"
                + "Unsaved edits to the current Studio Set will be lost - save them first.",
                "Back Up Studio Sets", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (ok != DialogResult.OK) return;
            // Names the subfolder by the time to the minute; two runs in the same minute share the
            // folder, and File.Create then overwrites files with the same name.
            string target = Path.Combine(folder, "Backup " + DateTime.Now.ToString("yyyy-MM-dd HH-mm"));
            try { Directory.CreateDirectory(target); }
            catch (Exception ex) { labelStatus.Text = "Could not create " + target + ": " + ex.Message; return; }

            // These changes are undone only in the final BeginInvoke, on the UI thread, once the
            // thread ends.
            busy = true;
            cancelRequested = false;
            buttonBackupSelected.Enabled = false;
            buttonRestore.Enabled = false;
            buttonCancel.Enabled = true;
            progress.Maximum = numbers.Count;
            progress.Value = 0;
            progress.Visible = true;

            // The thread touches controls only through BeginInvoke, because WinForms controls
            // belong to the UI thread.
            Thread t = new Thread(() =>
            {
                string result;
                int backedUp = 0;
                int failed = 0;
                try
                {
                    // current Studio Set number, to return to it at the end
                    byte[] num = link.Read(Integra7Link.SetupStudioSet, 3);
                    // Keeps a 1-based set number only when the reply is at least 3 bytes and
                    // starts with 0x55 0x00; otherwise -1, and the return step is skipped.
                    int original = num != null && num.Length >= 3 && num[0] == 0x55 && num[1] == 0x00 ? num[2] + 1 : -1;
                    // The cancel flag is checked only here, so Cancel takes effect between sets.
                    for (int i = 0; i < numbers.Count && !cancelRequested; i++)
                    {
                        int number = numbers[i];
                        if (link.SelectStudioSet != null) link.SelectStudioSet(number);
                        Thread.Sleep(800); // the Integra-7 needs a moment to load it
                        string name;
                        List<byte[]> messages = ReadCurrentStudioSet(out name);
                        // A failed read is tried once more after a further pause; a second failure
                        // counts the set as failed.
                        if (messages == null) { Thread.Sleep(700); messages = ReadCurrentStudioSet(out name); } // one retry
                        if (messages != null)
                        {
                            string file = Path.Combine(target, number.ToString("00") + " - " + SafeFileName(name) + ".syx");
                            WriteSyx(file, messages);
                            backedUp++;
                        }
                        else failed++;
                        // done and shown are fresh locals on each pass, so each queued BeginInvoke
                        // shows the values of its own pass.
                        int done = i + 1;
                        string shown = number + ": " + (name ?? "(no reply)");
                        BeginInvoke(new Action(() => { progress.Value = done; labelStatus.Text = "Backing up " + done + " of " + numbers.Count + "  -  " + shown; }));
                        // Stops early only when the first two sets both failed and none was saved;
                        // after any success the loop goes on whatever fails later.
                        if (backedUp == 0 && failed >= 2) break; // it isn't answering at all
                    }
                    // Reselects the set that was loaded when the backup started, after a cancel or
                    // early stop as well; a thrown exception skips this step.
                    if (original >= 1 && link.SelectStudioSet != null) link.SelectStudioSet(original);
                    result = (cancelRequested ? "Cancelled. " : "")
                        + "Saved " + backedUp + " Studio Set" + (backedUp == 1 ? "" : "s") + " to " + target
                        + (failed > 0 ? "  (" + failed + " didn't answer)" : "")
                        + (original >= 1 ? ".  Returned to Studio Set " + original + "." : ".");
                    // When nothing was saved this replaces the summary, including the "Cancelled."
                    // prefix.
                    if (backedUp == 0) result = "No Studio Sets were saved - check the Midi In device and the Device ID.";
                }
                catch (Exception ex) { result = "Backup stopped: " + ex.Message; }
                // Runs on the UI thread after every outcome, including an exception, so the
                // controls are always re-enabled and busy cleared.
                BeginInvoke(new Action(() =>
                {
                    busy = false;
                    progress.Visible = false;
                    buttonBackupSelected.Enabled = true;
                    buttonRestore.Enabled = true;
                    buttonCancel.Enabled = false;
                    labelStatus.Text = result;
                    LoadBackupList();
                    if (link.RefreshParts != null) link.RefreshParts();
                }));
            });
            t.IsBackground = true;
            t.Start();
        }

        // ---------------------------------------------------------------- restore

        private void LoadBackupList()
        {
            // Lists every .syx file under the backup folder and its subfolders, newest first by
            // last write time.
            backups.Items.Clear();
            previewLabel.Text = "";
            if (!Directory.Exists(folderBox.Text)) return;
            try
            {
                DirectoryInfo d = new DirectoryInfo(folderBox.Text);
                // Searching all subfolders picks up both single backups and each multi-set backup
                // folder.
                FileInfo[] files = d.GetFiles("*.syx", SearchOption.AllDirectories);
                foreach (FileInfo fi in files.OrderByDescending(f => f.LastWriteTime))
                {
                    string name = Path.GetFileNameWithoutExtension(fi.Name);
                    // Files directly in the backup folder show as "(single)"; others show the name
                    // of their subfolder, compared without regard to case.
                    bool loose = string.Equals(fi.Directory.FullName, d.FullName, StringComparison.OrdinalIgnoreCase);
                    ListViewItem item = new ListViewItem(new[] { name, loose ? "(single)" : fi.Directory.Name, fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm") });
                    // The full path in Tag is what ShowPreview and RestoreSelected read back.
                    item.Tag = fi.FullName;
                    backups.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                labelStatus.Text = "Could not list the backups: " + ex.Message;
            }
        }

        private void ShowPreview()
        {
            // Shows the set name, block count and each part's tone for the backup selected in the
            // list.
            if (backups.SelectedItems.Count == 0) { previewLabel.Text = ""; return; }
            previewLabel.Text = Describe((string)backups.SelectedItems[0].Tag);
        }

        private string Describe(string path)
        {
            try
            {
                // Any error while reading or parsing becomes the preview text instead of an
                // exception.
                List<Tuple<byte[], byte[]>> blocks = ParseSyx(path);
                string text = "";
                byte[] common = FindBlock(blocks, Integra7Link.StudioSetCommon);
                text += "Studio Set: " + (common != null ? Ascii(common, 0, 16) : "?") + "   (" + blocks.Count + " blocks)\n";
                // Lays out 16 parts two per line, each tone cut to 18 characters and padded to 19
                // so the columns line up.
                for (int p = 0; p < 16; p++)
                {
                    byte[] part = FindBlock(blocks, Integra7Link.StudioSetPart(p));
                    string tone = "";
                    // Parts with 8 bytes of data or fewer, or no block, show an empty tone.
                    if (part != null && part.Length > 8)
                    {
                        // ToneName takes msb, lsb and the 1-based patch number
                        string name = link.ToneName?.Invoke(part[Integra7Link.PartBankMsb], part[Integra7Link.PartBankLsb], part[Integra7Link.PartProgram] + 1);
                        // Without a tone name it shows bank MSB:LSB and the 1-based program, e.g.
                        // "87:64 #1" for program byte 0.
                        tone = name != null ? name : (part[Integra7Link.PartBankMsb] + ":" + part[Integra7Link.PartBankLsb] + " #" + (part[Integra7Link.PartProgram] + 1));
                    }
                    text += (p + 1).ToString().PadLeft(2) + " " + (tone.Length > 18 ? tone.Substring(0, 18) : tone).PadRight(19) + (p % 2 == 1 ? "\n" : "");
                }
                return text;
            }
            catch (Exception ex)
            {
                return "Could not read the file: " + ex.Message;
            }
        }

        private void RestoreSelected()
        {
            if (busy) return;
            if (backups.SelectedItems.Count == 0) { labelStatus.Text = "Select a backup in the list first (or use Restore From File)."; return; }
            // Restores the file whose path the selected row keeps in its Tag.
            Restore((string)backups.SelectedItems[0].Tag);
        }

        private void RestoreFromFile()
        {
            if (busy) return;
            using (OpenFileDialog f = new OpenFileDialog())
            {
                f.Filter = "SysEx files (*.syx)|*.syx|All files (*.*)|*.*";
                f.Title = "Restore Studio Set Backup";
                if (Directory.Exists(folderBox.Text)) f.InitialDirectory = folderBox.Text;
                if (f.ShowDialog(this) == DialogResult.OK) Restore(f.FileName);
            }
        }

        /// <summary>
        /// Parses the file, asks for confirmation, then writes its blocks into the current Studio
        /// Set on the UI thread.
        /// </summary>
        private void Restore(string path)
        {
            List<Tuple<byte[], byte[]>> blocks;
            try { blocks = ParseSyx(path); }
            catch (Exception ex) { labelStatus.Text = "Could not read the file: " + ex.Message; return; }
            // A file with no matching DT1 blocks is rejected before anything is sent.
            if (blocks.Count == 0) { MessageBox.Show(this, "This file doesn't contain an Integra-7 Studio Set.", "Restore"); return; }
            byte[] common = FindBlock(blocks, Integra7Link.StudioSetCommon);
            // Falls back to the file name when the file has no common block.
            string name = common != null ? Ascii(common, 0, 16) : Path.GetFileNameWithoutExtension(path);
            DialogResult ok = MessageBox.Show(this,
                "Load \"" + name + "\" into the current Studio Set?\n\n"
                + "This replaces the Studio Set that is loaded on the Integra-7 now (unsaved edits are lost). It is NOT stored until you WRITE it on the Integra-7 "
                + "(hold SHIFT, press EDIT, STUDIO SET WRITE) to the number you want.",
                "Restore Studio Set", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (ok != DialogResult.OK) return;
            Cursor = Cursors.WaitCursor;
            int written = 0;
            string failed = null;
            try
            {
                // Sends blocks in file order and stops at the first failure, so earlier blocks
                // stay on the device and the status reports how many were written.
                foreach (Tuple<byte[], byte[]> block in blocks)
                {
                    // WriteData returns null on success or an error text, and a missing delegate
                    // counts as a failure.
                    failed = link.WriteData != null ? link.WriteData(block.Item1, block.Item2) : "Not connected.";
                    if (failed != null) break;
                    written++;
                    // Waits a short moment between blocks.
                    Thread.Sleep(10);
                }
            }
            finally { Cursor = Cursors.Default; }
            if (failed != null)
            {
                labelStatus.Text = "Restore stopped after " + written + " blocks: " + failed;
                return;
            }
            labelStatus.Text = "\"" + name + "\" loaded into the current Studio Set. WRITE it on the Integra-7 to keep it.";
            // Asks the main form to reload its parts view so it shows what was just written.
            if (link.RefreshParts != null) link.RefreshParts();
        }
    }
}
