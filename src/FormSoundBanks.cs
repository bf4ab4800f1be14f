/*
 * Builds a resizable window around one read-only grid of seven text columns and a checkbox. Both
 * are public so the owning window can fill the rows, react to a row click and read the checkbox.
 * Everything sits on one panel docked to fill the form. The grid and the Close button are
 * anchored, so the grid grows with the window while the button stays at the bottom right.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    /// <summary>
    /// Sound Banks: the Integra-7's banks, one row each. The main window fills the grid and loads
    /// the clicked bank into its Search Results List.
    /// </summary>
    public class FormSoundBanks : Form
    {
        public Panel panelSoundBank = new Panel { Dock = DockStyle.Fill };
        public DataGridView gvIntegra7 = new DataGridView();
        public CheckBox checkBoxRemoveUserTones = new CheckBox { Text = "Hide user tones", AutoSize = true, Location = new Point(10, 10) };

        public FormSoundBanks()
        {
            Text = "Sound Banks";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(760, 560);
            gvIntegra7.Location = new Point(10, 36);
            gvIntegra7.Size = new Size(740, 484);
            gvIntegra7.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Rows can't be added, deleted or edited, and selection takes whole rows, so a click
            // selects one complete bank row.
            gvIntegra7.AllowUserToAddRows = false;
            gvIntegra7.AllowUserToDeleteRows = false;
            gvIntegra7.ReadOnly = true;
            gvIntegra7.RowHeadersVisible = false;
            gvIntegra7.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Sorting is switched off on every column, so rows stay in the order the owning window
            // adds them.
            foreach (string header in new[] { "Row", "Exp", "Group", "Type", "MSB-LSB", "Patches", "List" })
                gvIntegra7.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = header, SortMode = DataGridViewColumnSortMode.NotSortable });
            Label note = new Label { Text = "Click a bank to load it into the Search Results List. Exp: the expansion slot that holds the bank.", Location = new Point(140, 11), AutoSize = true };
            Button close = new Button { Text = "Close", Location = new Point(630, 528), Size = new Size(120, 22), DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            panelSoundBank.Controls.AddRange(new Control[] { checkBoxRemoveUserTones, note, gvIntegra7, close });
            Controls.Add(panelSoundBank);
            CancelButton = close;
            ButtonStyler.ApplyToTextButtons(this);
        }
    }
}
