/*
 * Edits the Studio Set's reverb and chorus switches, types and levels, and opens the master EQ
 * dialog. The constructor lays out both effect rows through BuildEffect and wires each control to
 * write a single byte through Integra7Link.Write, with the result shown in labelStatus. Load calls
 * ReadFromIntegra7, which fills the controls from three block reads. The loading flag stays true
 * until that read ends, so filling the controls does not echo writes back to the device. The flag
 * is cleared even when the read fails, so later user edits are still sent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    // The Studio Set's own reverb and chorus (the ones each part's R / C knob sends to), and the
    // master EQ. Reverb and chorus each have a type, a level and an on / off; they are shared by the
    // Studio Set and apply to every Part.
    public class FormStudioSetEffects : Form
    {
        private readonly Integra7Link link;
        /// <summary>
        /// Suppresses Send while the controls are filled from the device.
        /// </summary>
        private bool loading = true;
        private readonly CheckBox reverbOn = new CheckBox();
        private readonly CheckBox chorusOn = new CheckBox();
        private readonly ComboBox reverbType = new ComboBox();
        private readonly ComboBox chorusType = new ComboBox();
        private readonly TrackBar reverbLevel = new TrackBar();
        private readonly TrackBar chorusLevel = new TrackBar();
        private readonly Label reverbLevelLabel = new Label();
        private readonly Label chorusLevelLabel = new Label();
        private readonly Label labelStatus = new Label();

        /// <summary>
        /// The position of each name is the type number that is both sent and read back.
        /// </summary>
        public static readonly string[] ReverbTypes = { "OFF", "ROOM 1", "ROOM 2", "HALL 1", "HALL 2", "PLATE", "GM2 REVERB" };
        public static readonly string[] ChorusTypes = { "OFF", "CHORUS", "DELAY", "GM2 CHORUS" };

        public FormStudioSetEffects(Integra7Link link, string studioSetTitle)
        {
            this.link = link;
            Text = "Studio Set Effects - " + studioSetTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 330);
            Font = new Font("Microsoft Sans Serif", 8.25f);

            BuildEffect("Reverb", 14, reverbOn, reverbType, ReverbTypes, reverbLevel, reverbLevelLabel,
                "The sense of room or space. Each part's amount = its mixer R knob.");
            BuildEffect("Chorus", 124, chorusOn, chorusType, ChorusTypes, chorusLevel, chorusLevelLabel,
                "Thickens / shimmers the sound. Each part's amount = its mixer C knob.");

            // The switches live in the common block at its own offsets; type and level are bytes 0
            // and 1 of the reverb or chorus block.
            reverbOn.CheckedChanged += (s, e) => { if (!loading) Send(Integra7Link.StudioSetCommon, Integra7Link.CommonReverbSwitch, reverbOn.Checked ? 1 : 0); };
            chorusOn.CheckedChanged += (s, e) => { if (!loading) Send(Integra7Link.StudioSetCommon, Integra7Link.CommonChorusSwitch, chorusOn.Checked ? 1 : 0); };
            reverbType.SelectedIndexChanged += (s, e) => { if (!loading) Send(Integra7Link.StudioSetReverb, 0, reverbType.SelectedIndex); };
            chorusType.SelectedIndexChanged += (s, e) => { if (!loading) Send(Integra7Link.StudioSetChorus, 0, chorusType.SelectedIndex); };
            // The number label is updated even while loading so it always shows the slider value.
            reverbLevel.ValueChanged += (s, e) => { reverbLevelLabel.Text = reverbLevel.Value.ToString(); if (!loading) Send(Integra7Link.StudioSetReverb, 1, reverbLevel.Value); };
            chorusLevel.ValueChanged += (s, e) => { chorusLevelLabel.Text = chorusLevel.Value.ToString(); if (!loading) Send(Integra7Link.StudioSetChorus, 1, chorusLevel.Value); };

            // Master EQ - the whole-mix tone control.
            Controls.Add(new Label { Text = "Master EQ", Location = new Point(14, 238), AutoSize = true,
                Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold) });
            Button bMasterEq = new Button { Text = "Master EQ...", Location = new Point(120, 234), Size = new Size(120, 22) };
            // The master EQ dialog is modal and is disposed once it closes.
            bMasterEq.Click += (s, e) => { using (FormPartEQ f = FormPartEQ.ForMasterEq(link)) f.ShowDialog(this); };
            Controls.Add(bMasterEq);
            Controls.Add(new Label { Text = "Tone control for the whole Studio Set.", Location = new Point(250, 238),
                AutoSize = true, ForeColor = Color.DimGray });

            labelStatus.Location = new Point(14, ClientSize.Height - 58);
            labelStatus.Size = new Size(430, 20);
            labelStatus.ForeColor = Color.Maroon;
            Controls.Add(labelStatus);

            Button bClose = new Button { Text = "Close" };
            bClose.Location = new Point(ClientSize.Width - 130, ClientSize.Height - 32);
            bClose.Size = new Size(120, 22);
            // With the same button as Accept and Cancel, both Enter and Escape close the dialog
            // with OK.
            bClose.DialogResult = DialogResult.OK;
            Controls.Add(bClose);
            AcceptButton = bClose;
            CancelButton = bClose;

            ButtonStyler.ApplyToTextButtons(this);
            // The read runs on Load rather than in the constructor, once the form is about to be
            // shown.
            Load += (s, e) => ReadFromIntegra7();
        }

        /// <summary>
        /// Lays out one effect row starting at y: title and On box, a grey note, then the type list
        /// and the level slider with its number.
        /// </summary>
        private void BuildEffect(string name, int y, CheckBox on, ComboBox type, string[] types, TrackBar level, Label levelLabel, string note)
        {
            Controls.Add(new Label { Text = name, Location = new Point(14, y), AutoSize = true, Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold) });
            on.Text = "On";
            on.AutoSize = true;
            on.Location = new Point(120, y);
            Controls.Add(on);
            Controls.Add(new Label { Text = note, Location = new Point(14, y + 20), Size = new Size(430, 16), ForeColor = Color.DimGray });

            Controls.Add(new Label { Text = "Type:", Location = new Point(30, y + 46), AutoSize = true });
            type.DropDownStyle = ComboBoxStyle.DropDownList;
            type.Items.AddRange(types);
            type.Location = new Point(90, y + 42);
            type.Size = new Size(140, 21);
            Controls.Add(type);

            Controls.Add(new Label { Text = "Level:", Location = new Point(250, y + 46), AutoSize = true });
            level.Minimum = 0;
            // 0 to 127 matches one 7-bit SysEx data byte.
            level.Maximum = 127;
            level.TickFrequency = 16;
            level.Location = new Point(290, y + 40);
            level.Size = new Size(120, 45);
            Controls.Add(level);
            levelLabel.Location = new Point(412, y + 46);
            levelLabel.Size = new Size(36, 16);
            levelLabel.Text = "0";
            Controls.Add(levelLabel);
        }

        private void Send(byte[] block, byte offset, int value)
        {
            // Write returns null on success and an error text otherwise; the value is cast to one
            // byte, and the controls only produce 0 to 127 or a list index.
            string error = link.Write(block, offset, (byte)value);
            labelStatus.Text = error == null ? "Sent. (WRITE the Studio Set on the Integra-7 to keep it.)" : "Could not send: " + error;
        }

        private void ReadFromIntegra7()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                byte[] common = link.Read(Integra7Link.StudioSetCommon, Integra7Link.StudioSetCommonSize);
                byte[] reverb = link.Read(Integra7Link.StudioSetReverb, Integra7Link.StudioSetReverbSize);
                byte[] chorus = link.Read(Integra7Link.StudioSetChorus, Integra7Link.StudioSetChorusSize);
                // common.Length above CommonChorusSwitch covers both switch bytes, because the
                // reverb switch sits one below it; the effect blocks need their type and level
                // bytes.
                if (common == null || reverb == null || chorus == null || common.Length <= Integra7Link.CommonChorusSwitch || reverb.Length < 2 || chorus.Length < 2)
                {
                    labelStatus.Text = "Could not read the effects from the Integra-7 (check the Midi In device).";
                    return;
                }
                reverbOn.Checked = common[Integra7Link.CommonReverbSwitch] != 0;
                chorusOn.Checked = common[Integra7Link.CommonChorusSwitch] != 0;
                // An unknown type byte selects the last entry instead of an index past the list,
                // which would throw; a reverb byte of 9 shows GM2 REVERB.
                reverbType.SelectedIndex = Math.Min(reverb[0], ReverbTypes.Length - 1);
                chorusType.SelectedIndex = Math.Min(chorus[0], ChorusTypes.Length - 1);
                // Capped at 127 because setting Value above Maximum throws.
                reverbLevel.Value = Math.Min((int)reverb[1], 127);
                chorusLevel.Value = Math.Min((int)chorus[1], 127);
                // Set directly because ValueChanged does not fire when the read value equals the
                // current one, such as 0.
                reverbLevelLabel.Text = reverbLevel.Value.ToString();
                chorusLevelLabel.Text = chorusLevel.Value.ToString();
                labelStatus.Text = "";
            }
            finally
            {
                Cursor = Cursors.Default;
                // In finally so user edits are sent even after a failed read.
                loading = false;
            }
        }
    }
}
