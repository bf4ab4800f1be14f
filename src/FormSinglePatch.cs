/*
 * Lays out a small fixed-size dialog whose controls are public fields, so the owning window can
 * read the chosen bank MSB, bank LSB and patch number, attach handlers to the two action buttons
 * and write a name into the preview label. The constructor only places and styles the controls.
 * Nothing here reacts to a click or sends anything.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    /// <summary>
    /// Single Patch: a bank MSB / LSB and patch number to play, and a button to save it to the
    /// Recent Patches. The main window wires the buttons.
    /// </summary>
    public class FormSinglePatch : Form
    {
        /// <summary>
        /// MSB and LSB keep the NumericUpDown default minimum of 0, giving 0-127. The patch box
        /// runs 1-128, the 1-based numbering its label shows.
        /// </summary>
        public NumericUpDown nudMSB = new NumericUpDown { Maximum = 127, Location = new Point(110, 44), Width = 60 };
        public NumericUpDown nudLSB = new NumericUpDown { Maximum = 127, Location = new Point(110, 72), Width = 60 };
        public NumericUpDown nudPatch = new NumericUpDown { Minimum = 1, Maximum = 128, Location = new Point(110, 100), Width = 60 };
        public Button buttonPlayPatch = new Button { Text = "Play Patch", Location = new Point(190, 44), Size = new Size(130, 22) };
        public Button buttonSave2 = new Button { Text = "Save to Recent Patches", Location = new Point(190, 72), Size = new Size(130, 22) };
        public Label labelPreviewName = new Label { Location = new Point(14, 134), Size = new Size(306, 18), Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold) };

        public FormSinglePatch()
        {
            Text = "Single Patch";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 196);
            Controls.Add(new Label { Text = "Bank and patch to play on the Midi Part:", Location = new Point(14, 14), AutoSize = true });
            Controls.Add(new Label { Text = "Bank MSB:", Location = new Point(14, 47), AutoSize = true });
            Controls.Add(new Label { Text = "Bank LSB:", Location = new Point(14, 75), AutoSize = true });
            Controls.Add(new Label { Text = "Patch (1-128):", Location = new Point(14, 103), AutoSize = true });
            // The button's DialogResult, together with CancelButton below, lets both a click and
            // the Escape key close the dialog with Cancel.
            Button close = new Button { Text = "Close", Location = new Point(200, 164), Size = new Size(120, 22), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { nudMSB, nudLSB, nudPatch, buttonPlayPatch, buttonSave2, labelPreviewName, close });
            CancelButton = close;
            ButtonStyler.ApplyToTextButtons(this);
        }
    }
}
