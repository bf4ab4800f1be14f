/*
 * Shows a read-only text file of version notes in a fixed dialog with one checkbox. The caller
 * passes the checkbox state in and reads it back through ShowOnStartup after the dialog closes.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MidiControl
{
    /// <summary>The version history shipped beside the program, with a "show on startup" box.</summary>
    public class FormVersionHistory : Form
    {
        private readonly CheckBox checkBoxShowOnStartup = new CheckBox { Text = "Show this on startup", AutoSize = true, Location = new Point(12, 378) };

        public bool ShowOnStartup { get { return checkBoxShowOnStartup.Checked; } }

        public FormVersionHistory(string basePath, bool showOnStartup)
        {
            Text = "Integra7Control " + Utilities.AppVersion + " - Version History";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(560, 410);
            // A null basePath becomes an empty one, which leaves a relative path resolved against
            // the current directory. A missing file shows a message with the path instead of
            // failing.
            string path = Path.Combine(basePath ?? "", "VersionHistory.txt");
            TextBox text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Location = new Point(12, 12), Size = new Size(536, 356),
                Text = File.Exists(path) ? File.ReadAllText(path) : "The version history wasn't found:\r\n" + path };
            checkBoxShowOnStartup.Checked = showOnStartup;
            Button close = new Button { Text = "Close", Location = new Point(428, 376), Size = new Size(120, 22), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { text, checkBoxShowOnStartup, close });
            // Close is both the accept and the cancel button and gets the focus, so Enter and
            // Escape both close the dialog with OK.
            AcceptButton = close;
            ActiveControl = close;
            CancelButton = close;
            ButtonStyler.ApplyToTextButtons(this);
        }
    }
}
