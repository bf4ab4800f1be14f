/*
 * Edits one EQ of the Integra-7, either a part's or the Studio Set's master EQ, through seven
 * drop-downs and an on/off box, drawing the result in an EqCurveControl. On Load it reads the EQ
 * block, fills the controls and clears loading. After that, each change writes a single byte
 * through link and redraws the curve. A drop-down's index is the raw value itself, so the index
 * written is the byte stored at firstValue plus the control's position. If the read fails, loading
 * stays true and the controls are disabled, so nothing is ever sent.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MidiControl
{
    // A part's EQ (18 00 5n 00: switch, low freq/gain, mid freq/gain/Q, high freq/gain) or the
    // Studio Set's master EQ (18 00 09 00, its switch in Studio Set Common). Each change is
    // written as it is made, and drawn in the curve.
    public class FormPartEQ : Form
    {
        /// <summary>
        /// These tables are indexed by the raw value, so a value's drop-down index equals the byte
        /// stored on the Integra-7.
        /// </summary>
        public static readonly int[] LowFreqs = { 200, 400 };
        public static readonly int[] MidFreqs = { 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };
        public static readonly int[] HighFreqs = { 2000, 4000, 8000 };
        public static readonly double[] MidQs = { 0.5, 1.0, 2.0, 4.0, 8.0 };

        /// <summary>Gain values 0-30 are -15..+15 dB.</summary>
        public static string GainText(int value)
        {
            // For example, 20 gives "+5 dB", 15 gives "0 dB" and 0 gives "-15 dB".
            int db = value - 15;
            return (db > 0 ? "+" : "") + db + " dB";
        }

        private readonly Integra7Link link;
        private readonly byte[] block;
        private readonly int size;
        private readonly byte[] switchBlock;
        private readonly byte switchOffset;
        private readonly int firstValue;   // offset of low freq in the block
        private readonly CheckBox eqOn = new CheckBox { Text = "EQ on", AutoSize = true, Location = new Point(14, 14) };
        private readonly ComboBox[] values = new ComboBox[7];
        private readonly EqCurveControl curve = new EqCurveControl { Location = new Point(14, 216) };
        private readonly Label labelStatus = new Label { Location = new Point(14, 372), Size = new Size(420, 20), ForeColor = Color.Maroon };
        /// <summary>
        /// This stays true until a read succeeds, so the Load-time filling of the controls sends
        /// nothing back.
        /// </summary>
        private bool loading = true;

        /// <summary>
        /// For a part, the switch is byte 0 of the part EQ block itself, and the seven values
        /// follow from byte 1.
        /// </summary>
        public FormPartEQ(Integra7Link link, int part, string title)
            : this(link, "Part " + (part + 1) + " EQ - " + title, Integra7Link.StudioSetPartEq(part), Integra7Link.StudioSetPartEqSize, Integra7Link.StudioSetPartEq(part), 0, 1)
        {
        }

        public static FormPartEQ ForMasterEq(Integra7Link link)
        {
            // For the master EQ, the values start at byte 0 and the switch is a separate byte in
            // Studio Set Common.
            return new FormPartEQ(link, "Master EQ", Integra7Link.StudioSetMasterEq, Integra7Link.StudioSetMasterEqSize, Integra7Link.StudioSetCommon, Integra7Link.CommonMasterEqSwitch, 0);
        }

        private FormPartEQ(Integra7Link link, string title, byte[] block, int size, byte[] switchBlock, byte switchOffset, int firstValue)
        {
            this.link = link;
            this.block = block;
            this.size = size;
            this.switchBlock = switchBlock;
            this.switchOffset = switchOffset;
            this.firstValue = firstValue;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(448, 430);
            Controls.Add(eqOn);
            string[] gains = Enumerable.Range(0, 31).Select(GainText).ToArray();
            // The entries are in the same order as names and as the bytes in the block.
            string[][] texts =
            {
                LowFreqs.Select(f => f + " Hz").ToArray(), gains,
                MidFreqs.Select(f => f + " Hz").ToArray(), gains, MidQs.Select(q => q.ToString("0.0")).ToArray(),
                HighFreqs.Select(f => f + " Hz").ToArray(), gains
            };
            string[] names = { "Low freq", "Low gain", "Mid freq", "Mid gain", "Mid Q", "High freq", "High gain" };
            for (int i = 0; i < 7; i++)
            {
                // Each handler captures its own copy of the index, not the shared loop variable.
                int index = i;
                // Low, mid and high each in a column.
                int column = i < 2 ? 0 : i < 5 ? 1 : 2, row = i - new[] { 0, 2, 5 }[column];
                Controls.Add(new Label { Text = names[i] + ":", Location = new Point(14 + column * 146, 44 + row * 50), AutoSize = true });
                values[i] = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(14 + column * 146, 62 + row * 50), Width = 130 };
                values[i].Items.AddRange(texts[i]);
                values[i].SelectedIndexChanged += (s, e) => { if (!loading) Send(block, (byte)(firstValue + index), values[index].SelectedIndex); };
                Controls.Add(values[i]);
            }
            eqOn.CheckedChanged += (s, e) => { if (!loading) Send(switchBlock, switchOffset, eqOn.Checked ? 1 : 0); };
            Controls.Add(curve);
            Controls.Add(labelStatus);
            Button close = new Button { Text = "Close", Location = new Point(314, 398), Size = new Size(120, 22), DialogResult = DialogResult.OK };
            Controls.Add(close);
            CancelButton = close;
            ButtonStyler.ApplyToTextButtons(this);
            Load += (s, e) => ReadFromIntegra7();
        }

        private void ReadFromIntegra7()
        {
            byte[] data = link.Read(block, size);
            // When firstValue is 0, the switch is not in the block and is read as a single byte.
            // Otherwise data[0] is the switch, which is why sw[0] then reads the same array.
            byte[] sw = firstValue == 0 ? link.Read(Integra7Link.Offset(switchBlock, switchOffset), 1) : data;
            // The block must reach past the last of the seven values.
            if (data == null || sw == null || data.Length < firstValue + 7)
            {
                labelStatus.Text = "Could not read the EQ from the Integra-7 (check the Midi In device).";
                foreach (Control c in Controls) if (c is ComboBox || c is CheckBox) c.Enabled = false;
                return;
            }
            eqOn.Checked = sw[0] != 0;
            for (int i = 0; i < 7; i++)
                values[i].SelectedIndex = Math.Min(data[firstValue + i], values[i].Items.Count - 1);
            // This is cleared only after the controls are set, so their change events during
            // loading were ignored.
            loading = false;
            UpdateCurve();
        }

        private void Send(byte[] target, byte offset, int value)
        {
            string error = link.Write(target, offset, (byte)value);
            // The message notes that the change is not kept until the Studio Set is written on the
            // Integra-7.
            labelStatus.Text = error == null ? "Sent. (WRITE the Studio Set on the Integra-7 to keep it.)" : "Could not send: " + error;
            UpdateCurve();
        }

        private void UpdateCurve()
        {
            curve.EqOn = eqOn.Checked;
            curve.LowFreq = LowFreqs[values[0].SelectedIndex];
            // Subtracting 15 turns an index into dB, the same mapping as GainText.
            curve.LowGain = values[1].SelectedIndex - 15;
            curve.MidFreq = MidFreqs[values[2].SelectedIndex];
            curve.MidGain = values[3].SelectedIndex - 15;
            curve.MidQ = MidQs[values[4].SelectedIndex];
            curve.HighFreq = HighFreqs[values[5].SelectedIndex];
            curve.HighGain = values[6].SelectedIndex - 15;
            curve.Invalidate();
        }
    }
}
