using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    /// <summary>
    /// Preview Options: how a patch is previewed (a scale, a sample piano or drum file, or a user
    /// MIDI file), with the scale's notes and delay. Shown modal, Play closes it with OK; shown
    /// modeless, Play raises PlayClicked and it stays open.
    /// </summary>
    public class FormPreviewOptions : Form
    {
        public Panel panelPreviewOptions = new Panel { Location = new Point(0, 0), Size = new Size(360, 210) };
        public RadioButton radioButtonScale = new RadioButton { Text = "Scale", Location = new Point(14, 14), AutoSize = true };
        public RadioButton radioButtonSamplePiano = new RadioButton { Text = "Sample music: piano", Location = new Point(14, 38), AutoSize = true };
        public RadioButton radioButtonSampleDrum = new RadioButton { Text = "Sample music: drums", Location = new Point(14, 62), AutoSize = true };
        public RadioButton radioButtonUserPiano = new RadioButton { Text = "User MIDI file: piano", Location = new Point(14, 86), AutoSize = true };
        public RadioButton radioButtonUserDrum = new RadioButton { Text = "User MIDI file: drums", Location = new Point(14, 110), AutoSize = true };
        public NumericUpDown numericUpDownNotes = new NumericUpDown { Minimum = 1, Maximum = 127, Value = 36, Location = new Point(260, 12), Width = 60 };
        public NumericUpDown numericUpDownDelay = new NumericUpDown { Minimum = 10, Maximum = 2000, Value = 100, Increment = 10, Location = new Point(260, 40), Width = 60 };
        public event EventHandler PlayClicked;
        private readonly Label labelWaiting = new Label { Location = new Point(14, 142), Size = new Size(330, 30), ForeColor = Color.Maroon };

        public FormPreviewOptions()
        {
            Text = "Preview Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 210);
            Button play = new Button { Text = "Play", Location = new Point(94, 178), Size = new Size(120, 22) };
            play.Click += (s, e) =>
            {
                if (Modal) DialogResult = DialogResult.OK;
                else if (PlayClicked != null) PlayClicked(this, e);
            };
            Button close = new Button { Text = "Close", Location = new Point(224, 178), Size = new Size(120, 22), DialogResult = DialogResult.Cancel };
            close.Click += (s, e) => { if (!Modal) Hide(); };
            panelPreviewOptions.Controls.AddRange(new Control[] { radioButtonScale, radioButtonSamplePiano, radioButtonSampleDrum, radioButtonUserPiano, radioButtonUserDrum,
                new Label { Text = "Scale notes:", Location = new Point(180, 15), AutoSize = true }, numericUpDownNotes,
                new Label { Text = "Delay (ms):", Location = new Point(180, 43), AutoSize = true }, numericUpDownDelay, labelWaiting, play, close });
            Controls.Add(panelPreviewOptions);
            AcceptButton = play;
            CancelButton = close;
            ButtonStyler.ApplyToTextButtons(this);
        }

        /// <summary>Names what Play will preview while shown modeless; null clears it.</summary>
        public void SetWaiting(string what)
        {
            labelWaiting.Text = what == null ? "" : "Press Play to preview " + what + ".";
        }

        public void ShowModeless(IWin32Window owner)
        {
            StartPosition = FormStartPosition.CenterParent;
            if (!Visible) Show(owner);
            Activate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // Mono's ShowDialog disables every open form, hidden ones included (this one too, once
            // shown modeless, when it is the dialog): hidden, it stays enabled for its next showing.
            if (!Enabled && !Visible) Enabled = true;
            else base.OnEnabledChanged(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Shown modeless it is kept for the next preview.
            if (!Modal && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
