/*
 * Displays a caller-owned list of saved patches in a grid and lets the user send a patch or delete
 * it after confirming. The constructor keeps the list by reference, together with the maximum
 * count and two callbacks. RefreshGrid rebuilds every row from that list on load and after each
 * delete, so row order always mirrors list order. A delete changes the shared list in place,
 * redraws the grid, then invokes onChanged so the owner can react to the new contents.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MidiControl
{
    public partial class FormSavedPatches : Form
    {
        /// <summary>
        /// Each icon is built once and reused for every row and as the column default.
        /// </summary>
        private readonly System.Drawing.Image sendIcon =
            ToolbarIcons.GridIcon(ToolbarIcons.GridSendColor, ToolbarIcons.GridGlyph.Send);
        private readonly System.Drawing.Image deleteIcon =
            ToolbarIcons.GridIcon(ToolbarIcons.GridSaveColor, ToolbarIcons.GridGlyph.Delete);

        private List<SavedIntegra7Patch> patches;
        private Action onChanged;
        private Action<SavedIntegra7Patch> onSelectPatch;
        private int patchesMax;

        public FormSavedPatches(List<SavedIntegra7Patch> patches, Action onChanged, int patchesMax, Action<SavedIntegra7Patch> onSelectPatch)
        {
            InitializeComponent();
            ButtonStyler.ApplyToTextButtons(this);
            this.patches = patches;
            this.onChanged = onChanged;
            this.patchesMax = patchesMax;
            this.onSelectPatch = onSelectPatch;

            // Icon cells centered both ways.
            foreach (var c in new[] { colSelect, colDelete })
            {
                c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                c.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                c.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // Colored glyphs as cell images.
            colSelect.Image = sendIcon;
            // NullValue makes a cell with no stored value still draw the icon instead of an empty
            // image.
            colSelect.DefaultCellStyle.NullValue = sendIcon;
            colDelete.Image = deleteIcon;
            colDelete.DefaultCellStyle.NullValue = deleteIcon;

            // Per-cell tooltips explain the icon columns.
            dgvSavedPatches.ShowCellToolTips = true;

            colRow.DefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
            colRow.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            colRow.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // With visual styles enabled, WinForms ignores the header BackColor set below, so they
            // must be turned off.
            dgvSavedPatches.EnableHeadersVisualStyles = false;
            dgvSavedPatches.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
            dgvSavedPatches.ColumnHeadersDefaultCellStyle.SelectionBackColor = System.Drawing.Color.LightGray;

            dgvSavedPatches.CellMouseEnter += (s, e) =>
            {
                // RowIndex is -1 on the header row, so the hand cursor shows only over icon cells
                // in data rows.
                bool hand = e.RowIndex >= 0
                    && (e.ColumnIndex == colSelect.Index || e.ColumnIndex == colDelete.Index);
                dgvSavedPatches.Cursor = hand ? Cursors.Hand : Cursors.Default;
            };
            dgvSavedPatches.CellMouseLeave += (s, e) =>
            {
                dgvSavedPatches.Cursor = Cursors.Default;
            };
        }

        private void FormSavedPatches_Load(object sender, EventArgs e)
        {
            RefreshGrid();
        }

        public void RefreshGrid()
        {
            dgvSavedPatches.Rows.Clear();
            foreach (var p in patches)
            {
                // The number is taken before Add, so numbering starts at 1: the first patch is
                // "1", the second "2". Values follow the designer column order: Row, Bank, Patch#,
                // Name, Send, Delete.
                int idx = dgvSavedPatches.Rows.Add((dgvSavedPatches.Rows.Count + 1).ToString(), $"{p.Msb}:{p.Lsb}", p.Patch, p.Name, sendIcon, deleteIcon);
                dgvSavedPatches.Rows[idx].Cells[colSelect.Index].ToolTipText = $"Send Patch - select \"{p.Name}\" on the Integra-7 (on the Midi Part) without playing it.";
                dgvSavedPatches.Rows[idx].Cells[colDelete.Index].ToolTipText = $"Delete \"{p.Name}\" from Saved Patches.";
            }
            // For example, 3 patches with a limit of 64 shows "3 / 64 patches".
            labelCount.Text = $"{patches.Count} / {patchesMax} patches";
        }

        private void dgvSavedPatches_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A grid row index is used directly as a list index, which relies on RefreshGrid
            // adding one row per patch in list order.
            if (e.RowIndex < 0 || e.RowIndex >= patches.Count) return;
            // Columns are matched by their designer Name, so renaming a column breaks this
            // dispatch.
            string col = dgvSavedPatches.Columns[e.ColumnIndex].Name;
            if (col == "colSelect")
            {
                onSelectPatch?.Invoke(patches[e.RowIndex]);
            }
            else if (col == "colDelete")
            {
                var sp = patches[e.RowIndex];
                var result = MessageBox.Show(
                    $"Delete \"{sp.Name}\" from Saved Patches?",
                    "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // The list is changed before the redraw, so the remaining rows are renumbered.
                    // onChanged runs last, so the owner sees the updated list.
                    patches.RemoveAt(e.RowIndex);
                    RefreshGrid();
                    onChanged?.Invoke();
                }
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
