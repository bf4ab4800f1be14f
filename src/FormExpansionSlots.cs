/*
 * Lets the user assign one expansion code, or 0 for empty, to each of four slots held in combo
 * boxes, with a grid of all expansions showing which slots use each one. The constructor fills
 * every combo with an "(empty)" entry followed by each entry of Integra7Expansions.All, selects
 * the caller's codes, and adds grid rows tagged with their codes. Combo changes, grid
 * double-clicks and Clear All all end in RefreshGrid, which rereads the combos through
 * CurrentCodes. OK and Load both reject duplicate slots and then store the codes in SlotCodes, but
 * Load first asks for confirmation and calls the supplied callback, and the dialog stays open if
 * that callback reports an error.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    /// <summary>
    /// The Expansion Sound Banks slot manager.
    /// Each of the Integra-7's four virtual slots (A-D) holds one expansion, or none.
    /// "Load into Integra-7" sends the slot assignments to the Integra-7, which then
    /// loads those expansions (slots that already hold the selected expansion are left
    /// alone).  OK only records the assignments, for a board that is already set up.
    /// </summary>
    public partial class FormExpansionSlots : Form
    {
        /// <summary>
        /// Receives the codes for slots A to D in that order; buttonLoad_Click treats any non-null
        /// return as the error text and a null return as success.
        /// </summary>
        private readonly Func<int, int, int, int, string> loadExpansions;
        private readonly System.Windows.Forms.ComboBox[] slotCombos;
        /// <summary>
        /// Built once in the constructor from the grid font so that RefreshGrid can reuse it for
        /// every highlighted row.
        /// </summary>
        private readonly System.Drawing.Font boldFont;

        /// <summary>The dialog result: the working slot assignments as expansion codes
        /// (0 = slot empty), indexed A-D.</summary>
        public int[] SlotCodes { get; private set; }

        /// <param name="currentSlotCodes">the initial assignment (four codes, 0 = empty)</param>
        /// <param name="loadExpansions">sends the four codes to the board and returns an
        /// error message, or null</param>
        public FormExpansionSlots(int[] currentSlotCodes, Func<int, int, int, int, string> loadExpansions)
        {
            InitializeComponent();
            ButtonStyler.ApplyToTextButtons(this);
            boldFont = new System.Drawing.Font(this.dgvExpansions.Font, System.Drawing.FontStyle.Bold);
            this.loadExpansions = loadExpansions;
            slotCombos = new System.Windows.Forms.ComboBox[] { comboSlotA, comboSlotB, comboSlotC, comboSlotD };
            // Cloned so the caller's array is not changed by the dialog; the constructor reads
            // indexes 0 to 3, so the array needs at least four entries.
            SlotCodes = (int[])currentSlotCodes.Clone();
            loading = true;
            for (int s = 0; s < 4; s++)
            {
                var combo = slotCombos[s];
                // Index 0 of every combo is this code 0 entry; SelectCode's fallback and Clear All
                // depend on that position.
                combo.Items.Add(new SlotItem { Code = 0, Text = "(empty)" });
                foreach (var ex in Integra7Expansions.All)
                    combo.Items.Add(new SlotItem { Code = ex.Code, Text = ex.DisplayName });
                // A code that matches no expansion shows as "(empty)".
                SelectCode(combo, SlotCodes[s]);
                combo.SelectedIndexChanged += delegate { if (!loading) RefreshGrid(); };
            }
            loading = false;

            foreach (var ex in Integra7Expansions.All)
            {
                // For example, FirstToneRow 5 and LastToneRow 5 give "5", while 5 and 8 give "5 -
                // 8".
                string rows = ex.FirstToneRow == ex.LastToneRow
                    ? ex.FirstToneRow.ToString()
                    : ex.FirstToneRow + " - " + ex.LastToneRow;
                int i = dgvExpansions.Rows.Add(ex.Id, ex.Name, rows, "");
                // The Tag holds the boxed expansion code, which RefreshGrid and the double-click
                // handler cast back to int.
                dgvExpansions.Rows[i].Tag = ex.Code;
            }
            dgvExpansions.CellDoubleClick += dgvExpansions_CellDoubleClick;
            Shown += delegate { dgvExpansions.ClearSelection(); };  // start with no row selected
            RefreshGrid();
        }

        /// <summary>
        /// Does a linear search of the combo for the code and falls back to index 0 (empty) when no
        /// item matches. Setting SelectedIndex raises SelectedIndexChanged, so the grid refreshes
        /// unless loading is true.
        /// </summary>
        private static void SelectCode(System.Windows.Forms.ComboBox cb, int code)
        {
            for (int i = 0; i < cb.Items.Count; i++)
            {
                if (((SlotItem)cb.Items[i]).Code == code)
                {
                    cb.SelectedIndex = i;
                    return;
                }
            }
            cb.SelectedIndex = 0;
        }

        private int[] CurrentCodes()
        {
            int[] codes = new int[4];
            for (int s = 0; s < 4; s++)
            {
                var item = slotCombos[s].SelectedItem as SlotItem;
                // A combo with nothing selected counts as an empty slot.
                codes[s] = item == null ? 0 : item.Code;
            }
            return codes;
        }

        /// <summary>Refreshes the "Slot" column of the expansion list (which slot, if any,
        /// each expansion is assigned to - highlighted rows).</summary>
        private void RefreshGrid()
        {
            int[] codes = CurrentCodes();
            foreach (System.Windows.Forms.DataGridViewRow row in dgvExpansions.Rows)
            {
                int code = (int)row.Tag;
                var slots = new System.Collections.Generic.List<string>();
                for (int s = 0; s < 4; s++)
                    if (codes[s] == code) slots.Add(Integra7Expansions.SlotLetters[s]);
                row.Cells[3].Value = slots.Count == 0 ? "" : "Slot " + string.Join(", ", slots);
                row.DefaultCellStyle.BackColor = slots.Count == 0
                    ? System.Drawing.Color.White
                    : System.Drawing.Color.FromArgb(255, 244, 200);
                row.DefaultCellStyle.Font = slots.Count == 0 ? dgvExpansions.Font : boldFont;
            }
            dgvExpansions.ClearSelection();
        }

        /// <summary>Double-clicking a row puts that expansion in the first empty slot.</summary>
        private void dgvExpansions_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // A double-click on the column header gives RowIndex -1.
            if (e.RowIndex < 0) return;
            int code = (int)dgvExpansions.Rows[e.RowIndex].Tag;
            int[] codes = CurrentCodes();
            if (System.Array.IndexOf(codes, code) >= 0)
            {
                labelStatus.Text = Integra7Expansions.ByCode(code).Id + " is already in a slot.";
                return;
            }
            for (int s = 0; s < 4; s++)
            {
                // Slots are searched in order A to D. Because loading is false here, SelectCode
                // triggers the combo handler, which refreshes the grid.
                if (codes[s] == 0)
                {
                    SelectCode(slotCombos[s], code);
                    labelStatus.Text = Integra7Expansions.ByCode(code).Id + " put in slot "
                        + Integra7Expansions.SlotLetters[s] + ".";
                    return;
                }
            }
            labelStatus.Text = "All four slots are in use - pick a slot from the drop-down lists instead.";
        }

        /// <summary>Refuses a slot set with the same expansion in two slots.  Returns true
        /// when the selection is valid.</summary>
        private bool ValidateSlots(int[] codes)
        {
            // Every pair of slots is checked once. Empty slots (0) are skipped, so any number of
            // them is allowed. Only the first duplicate pair found is reported.
            for (int a = 0; a < 4; a++)
                for (int b = a + 1; b < 4; b++)
                    if (codes[a] != 0 && codes[a] == codes[b])
                    {
                        MessageBox.Show(
                            Integra7Expansions.ByCode(codes[a]).DisplayName + " is selected in both slot "
                            + Integra7Expansions.SlotLetters[a] + " and slot " + Integra7Expansions.SlotLetters[b] + ".\n\n"
                            + "Each expansion can only be in one slot.",
                            "Expansion Slots");
                        return false;
                    }
            return true;
        }

        private void buttonClearAll_Click(object sender, System.EventArgs e)
        {
            // Suppresses the four per-combo refreshes so that the grid is rebuilt only once, after
            // all combos have been reset.
            loading = true;
            foreach (var cb in slotCombos) cb.SelectedIndex = 0;
            loading = false;
            RefreshGrid();
            labelStatus.Text = "All slots cleared (press OK to record, or Load into Integra-7 to unload them).";
        }

        private void buttonLoad_Click(object sender, System.EventArgs e)
        {
            int[] codes = CurrentCodes();
            if (!ValidateSlots(codes)) return;
            string summary = "";
            for (int s = 0; s < 4; s++)
                summary += "Slot " + Integra7Expansions.SlotLetters[s] + ":  "
                    + Integra7Expansions.SlotText(codes[s]).Replace("(empty / not identified)", "(empty)") + "\n";
            if (MessageBox.Show(
                    "Send this to the Integra-7?\n\n" + summary
                    + "\nThe Integra-7 will load the expansions, which takes a while.  Slots that already"
                    + " hold the selected expansion are left alone.  Tones that use an expansion you remove"
                    + " will no longer sound correct.",
                    "Load Expansions",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            // If this returns an error, the method returns before SlotCodes and DialogResult are
            // set, so the dialog stays open with the user's choices.
            string error = loadExpansions(codes[0], codes[1], codes[2], codes[3]);
            if (error != null)
            {
                labelStatus.Text = "Load failed: " + error;
                MessageBox.Show("The load command could not be sent:\n\n" + error,
                    "Load Expansions");
                return;
            }
            SlotCodes = codes;
            // Setting DialogResult closes a modal dialog; the caller then reads SlotCodes.
            DialogResult = DialogResult.OK;
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            int[] codes = CurrentCodes();
            if (!ValidateSlots(codes)) return;
            SlotCodes = codes;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Combo item pairing an expansion code with its label; ToString supplies the text that the
        /// combo shows.
        /// </summary>
        private class SlotItem
        {
            public int Code;
            public string Text;
            public override string ToString() { return Text; }
        }

        /// <summary>
        /// True while code changes several combo selections at once; the SelectedIndexChanged
        /// handlers skip RefreshGrid while it is set.
        /// </summary>
        private bool loading = false;
    }
}
