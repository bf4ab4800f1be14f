/*
 * Manages eight consecutive Studio Set slots, USER1-USER8, on the connected synth through an
 * IStudioSetHost. The constructor copies the caller's table and reconciles it with any names the
 * host already knows. It then fills the grid and the copy-from list, and each grid selection
 * change redraws the detail panel. Copy, Rename and Delete each select a Studio Set, set its name
 * through the host, and then ask the user to store it from the device's front panel. The table is
 * updated only after WriteOnIntegra7 reports success; Record then saves it and redraws. The
 * loading flag makes event handlers return early while controls are being set from code.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MidiControl
{
    public class FormUserStudioSets : Form
    {
        // USER1-USER8 use 8 Studio Set numbers in a row, starting at FirstStudioSet. Studio Sets 1-16 are Roland's factory Sets (protected);
        // 17 is the first number that is both safe to write and in the sound list's User1-User8 range.
        public const int FirstAllowedStudioSet = 17;

        /// <summary>
        /// Handles all device access for this form: name lookups, selecting and naming Studio Sets,
        /// connection checks and saving the user-set table.
        /// </summary>
        private readonly IStudioSetHost host;
        /// <summary>
        /// Working table for USER1-USER8, indexed 0-7. Its entries are changed in place through
        /// Defined and Name and are never replaced.
        /// </summary>
        private readonly UserStudioSet[] sets;

        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Label labelFirst;
        private System.Windows.Forms.NumericUpDown numericUpDownFirst;
        private System.Windows.Forms.Label labelFirstRange;
        private System.Windows.Forms.Button buttonReadNames;
        private System.Windows.Forms.DataGridView dgvUserSets;
        private System.Windows.Forms.DataGridViewTextBoxColumn colUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colStatus;
        private System.Windows.Forms.Panel panelSelected;
        private System.Windows.Forms.Label labelSelected;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Button buttonRename;
        private System.Windows.Forms.Label labelCopyFrom;
        private System.Windows.Forms.ComboBox comboBoxCopyFrom;
        private System.Windows.Forms.Button buttonCopy;
        private System.Windows.Forms.Button buttonSelect;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>Studio Set number of USER1.</summary>
        public int FirstStudioSet { get; private set; }

        /// <summary>Result message after closing (set when a user set was selected).</summary>
        public string ResultMessage { get; private set; }

        public FormUserStudioSets(IStudioSetHost host, int firstStudioSet, UserStudioSet[] currentSets)
        {
            InitializeComponent();
            ButtonStyler.ApplyToTextButtons(this);
            this.host = host;
            // Clamps the value to 17-57 so that USER8 (first + 7) never goes past 64. For example,
            // 60 becomes 57, giving Studio Sets 57-64, and 5 becomes 17.
            FirstStudioSet = Math.Max(FirstAllowedStudioSet, Math.Min(57, firstStudioSet));

            // Work on a copy of the current table (this window changes nothing until an action is confirmed).
            sets = new UserStudioSet[8];
            for (int u = 0; u < 8; u++)
            {
                // A missing or short input table is padded with empty slots. A null entry or a
                // null name gives an undefined set with an empty name, so sets[u] and its Name are
                // non-null from here on.
                UserStudioSet c = (currentSets != null && u < currentSets.Length) ? currentSets[u] : null;
                sets[u] = new UserStudioSet { Defined = c != null && c.Defined, Name = c == null ? "" : (c.Name ?? "") };
            }

            // This is set before the handler is attached and while loading is still true, so the
            // assignment cannot trigger the move prompt.
            numericUpDownFirst.Value = FirstStudioSet;
            numericUpDownFirst.ValueChanged += numericUpDownFirst_ValueChanged;

            dgvUserSets.EnableHeadersVisualStyles = false;
            dgvUserSets.ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            dgvUserSets.ColumnHeadersDefaultCellStyle.Font = new Font(dgvUserSets.Font, FontStyle.Bold);
            // Exactly eight blank rows are created here. RefreshGrid and SelectedIndex address
            // them by index 0-7, so the row count must stay at eight.
            for (int u = 0; u < 8; u++)
                dgvUserSets.Rows.Add("", "", "", "");
            // The loading guard keeps row additions and the initial selection from calling
            // ShowSelected before the table and the grid are filled.
            dgvUserSets.SelectionChanged += (s, e) => { if (!loading) ShowSelected(); };

            // find any Studio Sets the user saved from the Integra-7's own front panel (no names have been read yet)
            DetectSetsOnIntegra7(false);

            FillCopyFromList();
            RefreshGrid();
            // Cleared only after the grid and list are populated; the first row is then selected
            // and shown explicitly, because the handler above was suppressed until now.
            loading = false;
            dgvUserSets.Rows[0].Selected = true;
            ShowSelected();
        }

        /// <summary>Fills in what the known Studio Set names say about the 8 user sets. Only where a name is
        /// known for that Studio Set, so Studio Sets whose names are not known are left as they are.
        /// If 'save' is true and something changed, the table is saved. Returns true if anything changed.</summary>
        private bool DetectSetsOnIntegra7(bool save)
        {
            bool changed = false;
            for (int u = 0; u < 8; u++)
            {
                // Null means the host has no name for this slot yet. That case is skipped, so an
                // unread slot keeps its stored state.
                string name = host.GetKnownStudioSetName(StudioSetNumber(u));
                if (name == null)
                    continue;                                  // this Studio Set's name is not known - keep what's there
                string trimmed = name.Trim();
                // A blank name, INIT STUDIO, or a default-style name such as "USER 3" or "user12"
                // marks the slot as free.
                bool empty = trimmed.Length == 0
                             || trimmed.Equals("INIT STUDIO", StringComparison.OrdinalIgnoreCase)
                             || Regex.IsMatch(trimmed, @"^user\s*\d+$", RegexOptions.IgnoreCase);

                // Only a real difference sets the flag. A slot already defined as "Piano Set" that
                // reads "Piano Set" again is left alone, so a repeated call returns false.
                if (!empty && (!sets[u].Defined || sets[u].Name != trimmed))
                {
                    sets[u].Defined = true;
                    sets[u].Name = trimmed;
                    changed = true;
                }
                else if (empty && sets[u].Defined)
                {
                    sets[u].Defined = false;
                    sets[u].Name = "";
                    changed = true;
                }
            }
            if (changed && save)
                host.SaveUserStudioSets(FirstStudioSet, sets);
            return changed;
        }

        // ---- window events ----

        private void buttonReadNames_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this,
                    "Read the names of Studio Sets " + StudioSetNumber(0) + "-" + StudioSetNumber(7)
                    + " from the Integra-7?\n\nThis selects each of them in turn (about 10 seconds), then goes back to the Studio Set you're using now."
                    + " Unsaved edits to the current Studio Set will be lost.",
                    "Read Names", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;

            Cursor = Cursors.WaitCursor;
            string error;
            try
            {
                // The host returns null on success or an error text. The finally block restores
                // the cursor even if the read throws.
                error = host.ReadStudioSetNames(StudioSetNumber(0), 8);
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            DetectSetsOnIntegra7(true);                    // detects (and saves) the user sets from the names just read
            RefreshGrid();
            FillCopyFromList();
            ShowSelected();
            // A null error shows the success text; otherwise the host's message is shown. This is
            // set last because ShowSelected clears the label.
            labelStatus.Text = error ?? "Names read from the Integra-7.";
        }

        private int SelectedIndex
        {
            // Falls back to row 0 when nothing is selected, so callers always get an index from 0
            // to 7.
            get { return dgvUserSets.SelectedRows.Count > 0 ? dgvUserSets.SelectedRows[0].Index : 0; }
        }

        private int StudioSetNumber(int userIndex)
        {
            // For example, with FirstStudioSet 17, index 7 gives 24.
            return FirstStudioSet + userIndex;
        }

        private static string UserLabel(int userIndex)
        {
            return "USER" + (userIndex + 1);
        }

        private bool AnyDefined()
        {
            foreach (UserStudioSet s in sets)
                if (s.Defined) return true;
            return false;
        }

        private void RefreshGrid()
        {
            for (int u = 0; u < 8; u++)
            {
                DataGridViewRow row = dgvUserSets.Rows[u];
                row.Cells[0].Value = UserLabel(u);
                row.Cells[1].Value = StudioSetNumber(u).ToString();
                string known = host.GetKnownStudioSetName(StudioSetNumber(u));
                // A defined slot shows its stored name. An undefined slot shows the host's known
                // name, or USERn when no name is known.
                row.Cells[2].Value = sets[u].Defined ? sets[u].Name : (known ?? UserLabel(u));
                // Tells apart an empty slot whose name has been read from one whose name has not.
                row.Cells[3].Value = sets[u].Defined ? "In use" : (known == null ? "Empty (name not read yet - press Read Names)" : "Empty");
                row.DefaultCellStyle.ForeColor = sets[u].Defined ? SystemColors.ControlText : Color.Gray;
            }
            labelFirstRange.Text = "(USER1 - USER8 = Studio Sets " + StudioSetNumber(0) + " - " + StudioSetNumber(7) + ")";
            numericUpDownFirst.Enabled = true;
        }

        private void FillCopyFromList()
        {
            // Keeps the currently picked Studio Set number so that the choice survives the
            // rebuild. It defaults to 1 on the first fill, when nothing is selected.
            StudioSetItem pickedItem = comboBoxCopyFrom.SelectedItem as StudioSetItem;
            int picked = pickedItem != null ? pickedItem.Number : 1;

            comboBoxCopyFrom.Items.Clear();
            for (int i = 1; i <= 64; i++)
            {
                string note = "";
                // Slots in the user range get a USERn tag. For example, with first 20, Studio Set
                // 22 gives u = 2 and the tag "[USER3]".
                int u = i - FirstStudioSet;
                if (u >= 0 && u < 8) note = "  [" + UserLabel(u) + "]";
                comboBoxCopyFrom.Items.Add(new StudioSetItem { Number = i, Text = i.ToString() + ":  " + host.GetStudioSetName(i) + note });
            }
            // Item k holds Studio Set k + 1, so picked - 1 is its index, clamped to 0-63.
            comboBoxCopyFrom.SelectedIndex = Math.Max(0, Math.Min(63, picked - 1));
        }

        private void ShowSelected()
        {
            int i = SelectedIndex;
            labelSelected.Text = UserLabel(i) + "   (Integra-7 Studio Set " + StudioSetNumber(i) + ")   - " + (sets[i].Defined ? "in use" : "empty");
            textBoxName.Text = sets[i].Defined ? sets[i].Name : "";
            // Rename, Delete and Select are only offered for a slot in use. Copy stays enabled so
            // that an empty slot can be filled.
            buttonRename.Enabled = sets[i].Defined;
            buttonDelete.Enabled = sets[i].Defined;
            buttonSelect.Enabled = sets[i].Defined;
            // Clearing the status here is why Record saves the status text before calling this
            // method and restores it afterwards.
            labelStatus.Text = "";
        }

        private void numericUpDownFirst_ValueChanged(object sender, EventArgs e)
        {
            // Ignores the reset to the old value made further down with loading raised.
            if (loading) return;
            int newFirst = (int)numericUpDownFirst.Value;
            if (newFirst == FirstStudioSet) return;

            // Confirmation is asked only when a slot is in use. When all slots are empty, the move
            // goes ahead without a prompt.
            if (AnyDefined())
            {
                DialogResult r = MessageBox.Show(this,
                    "Move USER1-USER8 to Studio Sets " + newFirst + "-" + (newFirst + 7) + "?\n\n"
                    + "Nothing is changed on the Integra-7 - the Studio Sets at " + StudioSetNumber(0) + "-" + StudioSetNumber(7) + " stay as they are. "
                    + "This window will just use the new numbers.",
                    "User Studio Sets", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (r != DialogResult.OK)
                {
                    // loading is raised so that putting the old value back does not re-enter this
                    // handler.
                    loading = true;
                    numericUpDownFirst.Value = FirstStudioSet;
                    loading = false;
                    return;
                }
            }

            FirstStudioSet = newFirst;
            // Moving clears every slot and then rebuilds the table from the names known at the new
            // numbers; nothing is sent to the device.
            foreach (UserStudioSet s in sets)
            {
                s.Defined = false;
                s.Name = "";
            }
            DetectSetsOnIntegra7(false);
            RefreshGrid();
            FillCopyFromList();
            ShowSelected();
            // Saved unconditionally, because FirstStudioSet itself has changed even if no slot
            // did.
            host.SaveUserStudioSets(FirstStudioSet, sets);
        }

        /// <summary>Printable ASCII only (other characters become spaces); max 16.</summary>
        private string CleanName(string name)
        {
            if (name == null) return "";
            char[] ch = name.Trim().ToCharArray();
            for (int i = 0; i < ch.Length; i++)
                if (ch[i] < 32 || ch[i] > 126) ch[i] = ' ';
            string clean = new string(ch).Trim();
            // For example, "My Long Studio Set Name" (23 characters) is cut to "My Long Studio S".
            // TrimEnd removes a space left at the cut.
            return clean.Length > 16 ? clean.Substring(0, 16).TrimEnd() : clean;
        }

        private bool Ready()
        {
            return Ready(-1);
        }

        private bool Ready(int targetStudioSet)
        {
            // Numbers below 1, such as the -1 passed by the parameterless overload, skip the range
            // check and only test the connection.
            if (targetStudioSet >= 1 && targetStudioSet < FirstAllowedStudioSet)
            {
                MessageBox.Show(this, "Studio Set " + targetStudioSet + " is one of Roland's factory Studio Sets (1-16) and is protected.\n\n"
                                + "User sets must use Studio Sets " + FirstAllowedStudioSet + "-64.", "User Studio Sets");
                return false;
            }
            // Null means the connection is usable. Any other value is the message shown to the
            // user.
            string error = host.CheckStudioSetConnection();
            if (error != null)
            {
                MessageBox.Show(error, "User Studio Sets");
                return false;
            }
            return true;
        }

        /// <summary>Asks the user to write the current Studio Set to 'number' on the Integra-7 and then checks its
        /// name - the Integra-7's front-panel write is the only way to save a Studio Set. Returns true if written.</summary>
        private bool WriteOnIntegra7(int number, string name, string userLabel)
        {
            if (number < FirstAllowedStudioSet)
                return false;                              // never write Studio Sets 1-16 (Roland factory sets)

            string what = "Now save it on the Integra-7 itself:\n\n"
                + "   1.  Hold SHIFT and press EDIT  (WRITE MENU).\n"
                + "   2.  Choose STUDIO SET WRITE and press ENTER.\n"
                + "   3.  The name \"" + name + "\" is already filled in - press ENTER.\n"
                + "   4.  Choose Studio Set " + number + " (" + userLabel + ") and press ENTER.\n"
                + "   5.  At \"Are you sure?\" choose OK and press ENTER.\n\n"
                + "Press OK here after it's saved, or Cancel if you didn't save it.";
            DialogResult r = MessageBox.Show(this, what, "Write Studio Set " + number, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            if (r != DialogResult.OK)
            {
                labelStatus.Text = "Not saved - nothing was changed in " + userLabel + ".";
                return false;
            }

            Cursor = Cursors.WaitCursor;
            try
            {
                // Selects the target number and reads its name back to check that the front-panel
                // write really happened.
                host.SelectStudioSet(number);
                string nameNow = host.ReadCurrentStudioSetName();
                // A null read-back is accepted without a check. Otherwise the names are compared
                // trimmed and ignoring case.
                if (nameNow != null && !nameNow.Trim().Equals(name.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show(this, "Studio Set " + number + " is named \"" + nameNow + "\", not \"" + name
                        + "\" - it doesn't look like it was saved there.\n\nPlease try again.", "Write Studio Set " + number);
                    labelStatus.Text = "Studio Set " + number + " wasn't saved - " + userLabel + " is unchanged.";
                    return false;
                }
                labelStatus.Text = nameNow == null
                    ? userLabel + " saved (not checked - no Midi In device)."
                    : userLabel + " saved and checked: Studio Set " + number + " is \"" + nameNow + "\".";
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            return true;
        }

        /// <summary>
        /// Commits slot i after a confirmed write. It updates the table, passes the name to the
        /// host, saves the table, redraws, and refreshes the host's parts view.
        /// </summary>
        private void Record(int i, bool defined, string name)
        {
            sets[i].Defined = defined;
            sets[i].Name = defined ? name : "";
            // Passes the name even when defined is false, so after a delete the host records the
            // USERn name.
            host.UpdateStudioSetName(StudioSetNumber(i), name);
            host.SaveUserStudioSets(FirstStudioSet, sets);
            RefreshGrid();
            FillCopyFromList();
            // ShowSelected clears the status label, so the message left by WriteOnIntegra7 is kept
            // across the call.
            string keptStatus = labelStatus.Text;
            ShowSelected();
            labelStatus.Text = keptStatus;
            host.RefreshParts();
        }

        private void buttonCopy_Click(object sender, EventArgs e)
        {
            int i = SelectedIndex;
            int studioSet = StudioSetNumber(i);
            StudioSetItem item = comboBoxCopyFrom.SelectedItem as StudioSetItem;
            if (item == null) return;

            // The name is chosen in order: the typed name, then the source Set's cleaned name,
            // then USERn.
            string name = CleanName(textBoxName.Text);
            if (name.Length == 0)
                name = CleanName(host.GetStudioSetName(item.Number));
            if (name.Length == 0)
                name = UserLabel(i);

            if (sets[i].Defined)
            {
                DialogResult confirm = MessageBox.Show(this,
                    UserLabel(i) + " (\"" + sets[i].Name + "\") is in use.\n\nReplace it with a copy of Studio Set " + item.Number + "?",
                    "Copy to " + UserLabel(i), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (confirm != DialogResult.OK)
                    return;
            }
            // Checked after the replace prompt and before any device call, which also refuses
            // targets 1-16.
            if (!Ready(studioSet)) return;

            Cursor = Cursors.WaitCursor;
            string copyError;
            try
            {
                // Selecting the source and setting the current name prepares what WriteOnIntegra7
                // then asks the user to store at the target number.
                host.SelectStudioSet(item.Number);
                copyError = host.SetCurrentStudioSetName(name);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // The table is changed only when naming succeeded and the user confirmed the write. In
            // every other case USERn keeps its old state.
            if (copyError != null)
            {
                labelStatus.Text = "Could not set the name: " + copyError;
            }
            else if (WriteOnIntegra7(studioSet, name, UserLabel(i)))
                Record(i, true, name);
        }

        private void buttonRename_Click(object sender, EventArgs e)
        {
            int i = SelectedIndex;
            int studioSet = StudioSetNumber(i);
            // An empty name after cleaning, such as a name made only of spaces or non-ASCII
            // characters, is refused.
            string name = CleanName(textBoxName.Text);
            if (name.Length == 0)
            {
                MessageBox.Show(this, "Please type a name first.", "Rename " + UserLabel(i));
                return;
            }
            if (!Ready(studioSet)) return;

            Cursor = Cursors.WaitCursor;
            string renameError;
            try
            {
                // The slot itself is selected, so its parts stay the same and only the name
                // changes before the write.
                host.SelectStudioSet(studioSet);
                renameError = host.SetCurrentStudioSetName(name);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            if (renameError != null)
            {
                labelStatus.Text = "Could not set the name: " + renameError;
            }
            else if (WriteOnIntegra7(studioSet, name, UserLabel(i)))
                Record(i, true, name);
        }

        private void buttonSelect_Click(object sender, EventArgs e)
        {
            int i = SelectedIndex;
            int studioSet = StudioSetNumber(i);
            if (!Ready(studioSet)) return;

            Cursor = Cursors.WaitCursor;
            try
            {
                host.SelectStudioSet(studioSet);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // Lets the host show the newly selected Set's parts before this dialog closes.
            host.RefreshParts();
            ResultMessage = UserLabel(i) + " (\"" + sets[i].Name + "\", Studio Set " + studioSet + ") selected - drag tones onto its parts, then WRITE it on the Integra-7 to Studio Set " + studioSet + ".";
            // Setting DialogResult closes the modal form, and the caller can then read
            // ResultMessage.
            DialogResult = DialogResult.OK;
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            int i = SelectedIndex;
            int studioSet = StudioSetNumber(i);
            DialogResult confirm = MessageBox.Show(this,
                "Delete " + UserLabel(i) + " (\"" + sets[i].Name + "\")?\n\nStudio Set " + studioSet + " will be reset and named " + UserLabel(i) + " again.",
                "Delete " + UserLabel(i), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            if (confirm != DialogResult.OK)
                return;
            if (!Ready(studioSet)) return;

            // A user set is reset by copying a Studio Set named "INIT STUDIO" (outside the user sets).
            int initIndex = -1;
            // Looks through 1-64 for the first Set named INIT STUDIO outside the current user
            // range. The loop condition stops at the first match.
            for (int n = 1; n <= 64 && initIndex < 0; n++)
            {
                int u = n - FirstStudioSet;
                if (u >= 0 && u < 8) continue;             // never copy from a user set
                if (string.Equals((host.GetStudioSetName(n) ?? "").Trim(), "INIT STUDIO", StringComparison.OrdinalIgnoreCase))
                    initIndex = n;
            }
            string name = UserLabel(i);

            Cursor = Cursors.WaitCursor;
            string deleteError;
            try
            {
                // Without an INIT STUDIO source the slot itself is selected, so only its name goes
                // back to USERn.
                host.SelectStudioSet(initIndex > 0 ? initIndex : studioSet);
                deleteError = host.SetCurrentStudioSetName(name);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            if (deleteError != null)
            {
                labelStatus.Text = "Could not set the name: " + deleteError;
            }
            else if (WriteOnIntegra7(studioSet, name, UserLabel(i)))
            {
                // Marks the slot as free. The status that Record keeps is then replaced with the
                // delete summary.
                Record(i, false, name);
                labelStatus.Text = UserLabel(i) + " deleted"
                    + (initIndex > 0 ? " (reset from Studio Set " + initIndex + ", INIT STUDIO)." : " (name reset; parts kept - no INIT STUDIO set known).");
            }
        }
        /// <summary>A copy-from source: its Studio Set number.</summary>
        private class StudioSetItem
        {
            /// <summary>
            /// The Studio Set number, 1-64, that this list entry stands for.
            /// </summary>
            public int Number;
            public string Text;
            /// <summary>
            /// The combo box shows each item through ToString, so Text is what the user sees.
            /// </summary>
            public override string ToString() { return Text; }
        }
        /// <summary>
        /// True until the constructor finishes, and briefly while the spinner is reset. Handlers
        /// that check it do nothing while it is set.
        /// </summary>
        private bool loading = true;
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.labelFirst = new System.Windows.Forms.Label();
            this.numericUpDownFirst = new System.Windows.Forms.NumericUpDown();
            this.labelFirstRange = new System.Windows.Forms.Label();
            this.buttonReadNames = new System.Windows.Forms.Button();
            this.dgvUserSets = new System.Windows.Forms.DataGridView();
            this.colUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelSelected = new System.Windows.Forms.Panel();
            this.labelSelected = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.buttonRename = new System.Windows.Forms.Button();
            this.labelCopyFrom = new System.Windows.Forms.Label();
            this.comboBoxCopyFrom = new System.Windows.Forms.ComboBox();
            this.buttonCopy = new System.Windows.Forms.Button();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFirst)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUserSets)).BeginInit();
            this.panelSelected.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelTitle.Location = new System.Drawing.Point(10, 12);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(252, 16);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "User Studio Sets (USER1 - USER8)";
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(10, 36);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(700, 44);
            this.labelInfo.TabIndex = 1;
            this.labelInfo.Text = "Each user set is one of the Integra-7\'s 64 Studio Set memories.  Copy an existing Studio Set into a user set, give it a name, then put tones on its parts by dragging them from the Search Results List.  The Integra-7 saves Studio Sets only from its own front panel, so after each step this window tells you exactly which number to WRITE to.";
            // 
            // labelFirst
            // 
            this.labelFirst.Location = new System.Drawing.Point(10, 88);
            this.labelFirst.Name = "labelFirst";
            this.labelFirst.Size = new System.Drawing.Size(200, 21);
            this.labelFirst.TabIndex = 2;
            this.labelFirst.Text = "USER1 is Integra-7 Studio Set number:";
            this.labelFirst.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDownFirst
            // 
            this.numericUpDownFirst.Location = new System.Drawing.Point(212, 89);
            this.numericUpDownFirst.Maximum = new decimal(new int[] {57, 0, 0, 0});
            this.numericUpDownFirst.Minimum = new decimal(new int[] {17, 0, 0, 0});
            this.numericUpDownFirst.Name = "numericUpDownFirst";
            this.numericUpDownFirst.Size = new System.Drawing.Size(50, 20);
            this.numericUpDownFirst.TabIndex = 3;
            this.toolTip1.SetToolTip(this.numericUpDownFirst, "USER1-USER8 use 8 Studio Set numbers in a row, starting here (17-57). Studio Sets 1" +
                    "-16 are Roland\'s factory sets and are protected. 17 = Studio Sets 17-24 (the sou" +
                    "nd list\'s User1-User8).");
            this.numericUpDownFirst.Value = new decimal(new int[] {17, 0, 0, 0});
            // 
            // labelFirstRange
            // 
            this.labelFirstRange.Location = new System.Drawing.Point(270, 88);
            this.labelFirstRange.Name = "labelFirstRange";
            this.labelFirstRange.Size = new System.Drawing.Size(300, 21);
            this.labelFirstRange.TabIndex = 4;
            this.labelFirstRange.Text = "(USER1 - USER8 = Studio Sets 17 - 24)";
            this.labelFirstRange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonReadNames
            // 
            this.buttonReadNames.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonReadNames.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonReadNames.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonReadNames.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonReadNames.Location = new System.Drawing.Point(590, 86);
            this.buttonReadNames.Name = "buttonReadNames";
            this.buttonReadNames.Size = new System.Drawing.Size(120, 22);
            this.buttonReadNames.TabIndex = 9;
            this.buttonReadNames.Text = "Read Names";
            this.toolTip1.SetToolTip(this.buttonReadNames, "Read the names of these 8 Studio Sets from the Integra-7 - finds sets you saved f" +
                    "rom its front panel.");
            this.buttonReadNames.UseVisualStyleBackColor = false;
            this.buttonReadNames.Click += new System.EventHandler(this.buttonReadNames_Click);
            // 
            // dgvUserSets
            // 
            this.dgvUserSets.AllowUserToAddRows = false;
            this.dgvUserSets.AllowUserToDeleteRows = false;
            this.dgvUserSets.AllowUserToResizeRows = false;
            this.dgvUserSets.BackgroundColor = System.Drawing.Color.White;
            this.dgvUserSets.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvUserSets.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colUser,
            this.colNumber,
            this.colName,
            this.colStatus});
            this.dgvUserSets.Location = new System.Drawing.Point(10, 118);
            this.dgvUserSets.MultiSelect = false;
            this.dgvUserSets.Name = "dgvUserSets";
            this.dgvUserSets.ReadOnly = true;
            this.dgvUserSets.RowHeadersVisible = false;
            this.dgvUserSets.RowTemplate.Height = 22;
            this.dgvUserSets.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dgvUserSets.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvUserSets.Size = new System.Drawing.Size(700, 205);
            this.dgvUserSets.TabIndex = 5;
            // 
            // colUser
            // 
            this.colUser.HeaderText = "User Set";
            this.colUser.Name = "colUser";
            this.colUser.ReadOnly = true;
            this.colUser.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colUser.Width = 80;
            // 
            // colNumber
            // 
            this.colNumber.HeaderText = "Studio Set #";
            this.colNumber.Name = "colNumber";
            this.colNumber.ReadOnly = true;
            this.colNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colNumber.Width = 90;
            // 
            // colName
            // 
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            this.colName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colName.Width = 250;
            // 
            // colStatus
            // 
            this.colStatus.HeaderText = "Status";
            this.colStatus.Name = "colStatus";
            this.colStatus.ReadOnly = true;
            this.colStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colStatus.Width = 275;
            // 
            // panelSelected
            // 
            this.panelSelected.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSelected.Controls.Add(this.labelSelected);
            this.panelSelected.Controls.Add(this.labelName);
            this.panelSelected.Controls.Add(this.textBoxName);
            this.panelSelected.Controls.Add(this.buttonRename);
            this.panelSelected.Controls.Add(this.labelCopyFrom);
            this.panelSelected.Controls.Add(this.comboBoxCopyFrom);
            this.panelSelected.Controls.Add(this.buttonCopy);
            this.panelSelected.Controls.Add(this.buttonSelect);
            this.panelSelected.Controls.Add(this.buttonDelete);
            this.panelSelected.Location = new System.Drawing.Point(10, 332);
            this.panelSelected.Name = "panelSelected";
            this.panelSelected.Size = new System.Drawing.Size(700, 132);
            this.panelSelected.TabIndex = 6;
            // 
            // labelSelected
            // 
            this.labelSelected.AutoSize = true;
            this.labelSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelSelected.Location = new System.Drawing.Point(6, 8);
            this.labelSelected.Name = "labelSelected";
            this.labelSelected.Size = new System.Drawing.Size(170, 13);
            this.labelSelected.TabIndex = 0;
            this.labelSelected.Text = "USER1  (Studio Set 17)";
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(6, 34);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(80, 21);
            this.labelName.TabIndex = 1;
            this.labelName.Text = "Name:";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxName
            // 
            this.textBoxName.Font = new System.Drawing.Font("Consolas", 9F);
            this.textBoxName.Location = new System.Drawing.Point(90, 34);
            this.textBoxName.MaxLength = 16;
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(180, 22);
            this.textBoxName.TabIndex = 2;
            this.toolTip1.SetToolTip(this.textBoxName, "Up to 16 characters (letters, numbers, spaces and basic symbols).");
            // 
            // buttonRename
            // 
            this.buttonRename.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonRename.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonRename.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRename.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonRename.Location = new System.Drawing.Point(280, 33);
            this.buttonRename.Name = "buttonRename";
            this.buttonRename.Size = new System.Drawing.Size(120, 22);
            this.buttonRename.TabIndex = 3;
            this.buttonRename.Text = "Rename";
            this.toolTip1.SetToolTip(this.buttonRename, "Give this user set a new name (keeps its parts).");
            this.buttonRename.UseVisualStyleBackColor = false;
            this.buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
            // 
            // labelCopyFrom
            // 
            this.labelCopyFrom.Location = new System.Drawing.Point(6, 66);
            this.labelCopyFrom.Name = "labelCopyFrom";
            this.labelCopyFrom.Size = new System.Drawing.Size(80, 21);
            this.labelCopyFrom.TabIndex = 4;
            this.labelCopyFrom.Text = "Copy from:";
            this.labelCopyFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxCopyFrom
            // 
            this.comboBoxCopyFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCopyFrom.FormattingEnabled = true;
            this.comboBoxCopyFrom.Location = new System.Drawing.Point(90, 66);
            this.comboBoxCopyFrom.MaxDropDownItems = 20;
            this.comboBoxCopyFrom.Name = "comboBoxCopyFrom";
            this.comboBoxCopyFrom.Size = new System.Drawing.Size(310, 21);
            this.comboBoxCopyFrom.TabIndex = 5;
            this.toolTip1.SetToolTip(this.comboBoxCopyFrom, "The Studio Set to start from (its 16 parts, effects and settings are copied).");
            // 
            // buttonCopy
            // 
            this.buttonCopy.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonCopy.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonCopy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCopy.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonCopy.Location = new System.Drawing.Point(410, 64);
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Size = new System.Drawing.Size(140, 22);
            this.buttonCopy.TabIndex = 6;
            this.buttonCopy.Text = "Copy to User Set";
            this.toolTip1.SetToolTip(this.buttonCopy, "Start this user set as a copy of the chosen Studio Set, with the name above.");
            this.buttonCopy.UseVisualStyleBackColor = false;
            this.buttonCopy.Click += new System.EventHandler(this.buttonCopy_Click);
            // 
            // buttonSelect
            // 
            this.buttonSelect.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonSelect.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonSelect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSelect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonSelect.Location = new System.Drawing.Point(90, 98);
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Size = new System.Drawing.Size(180, 22);
            this.buttonSelect.TabIndex = 7;
            this.buttonSelect.Text = "Select for Editing Parts";
            this.toolTip1.SetToolTip(this.buttonSelect, "Select this user set on the Integra-7 and close, so you can drag tones onto its 1" +
                    "6 parts.");
            this.buttonSelect.UseVisualStyleBackColor = false;
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonDelete.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonDelete.ForeColor = System.Drawing.Color.Maroon;
            this.buttonDelete.Location = new System.Drawing.Point(280, 98);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(120, 22);
            this.buttonDelete.TabIndex = 8;
            this.buttonDelete.Text = "Delete";
            this.toolTip1.SetToolTip(this.buttonDelete, "Free this user set: its name goes back to USERn (and it is reset from an INIT STU" +
                    "DIO set if one is known).");
            this.buttonDelete.UseVisualStyleBackColor = false;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.ForeColor = System.Drawing.Color.Maroon;
            this.labelStatus.Location = new System.Drawing.Point(10, 470);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(540, 36);
            this.labelStatus.TabIndex = 7;
            this.labelStatus.Text = "";
            // 
            // buttonClose
            // 
            this.buttonClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonClose.Location = new System.Drawing.Point(590, 476);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(120, 22);
            this.buttonClose.TabIndex = 8;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = false;
            // 
            // FormUserStudioSets
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(720, 512);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.labelFirst);
            this.Controls.Add(this.numericUpDownFirst);
            this.Controls.Add(this.labelFirstRange);
            this.Controls.Add(this.buttonReadNames);
            this.Controls.Add(this.dgvUserSets);
            this.Controls.Add(this.panelSelected);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUserStudioSets";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "User Studio Sets";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFirst)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUserSets)).EndInit();
            this.panelSelected.ResumeLayout(false);
            this.panelSelected.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
