/*
 * Edits eight settings of one Studio Set part, plus the name of the part's temporary tone. Each
 * Settings entry supplies a label, the byte offset in the part block, the raw value of its first
 * text, and the texts. A drop-down's index is the raw value minus that base. On Load the part
 * block and the name are read; until then loading blocks writes. Each later change sends one
 * setting, while the name is sent only by Write Name. The portamento time is the one setting
 * stored as two 4-bit bytes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace MidiControl
{
    // A part's settings from its Studio Set Part block: tuning, octave, mono/poly, legato, bend
    // range and portamento, each shown in its units ("TONE" where the value means "as the tone"),
    // and the name of the part's temporary tone.
    public class FormPartSettings : Form
    {
        /// <summary>
        /// Positive values get an explicit "+", and zero stays "0".
        /// </summary>
        private static string Signed(int v) { return v > 0 ? "+" + v : v.ToString(); }

        /// <summary>Each setting: its offset in the part block, its lowest raw value, and the text of each value from there.</summary>
        public static readonly Tuple<string, byte, int, string[]>[] Settings =
        {
            Tuple.Create("Coarse tune", Integra7Link.PartCoarseTune, 16, Enumerable.Range(-48, 97).Select(Signed).ToArray()),
            Tuple.Create("Fine tune", Integra7Link.PartFineTune, 14, Enumerable.Range(-50, 101).Select(Signed).ToArray()),
            Tuple.Create("Octave shift", Integra7Link.PartOctaveShift, 61, Enumerable.Range(-3, 7).Select(Signed).ToArray()),
            Tuple.Create("Mono / poly", Integra7Link.PartMonoPoly, 0, new[] { "MONO", "POLY", "TONE" }),
            Tuple.Create("Legato", Integra7Link.PartLegato, 0, new[] { "OFF", "ON", "TONE" }),
            Tuple.Create("Bend range", Integra7Link.PartBendRange, 0, Enumerable.Range(0, 25).Select(v => v.ToString()).Concat(new[] { "TONE" }).ToArray()),
            Tuple.Create("Portamento", Integra7Link.PartPortaSwitch, 0, new[] { "OFF", "ON", "TONE" }),
            Tuple.Create("Portamento time", Integra7Link.PartPortaTime, 0, Enumerable.Range(0, 128).Select(v => v.ToString()).Concat(new[] { "TONE" }).ToArray()),
        };

        private readonly Integra7Link link;
        private readonly byte[] block;
        private readonly byte[] nameAddress;
        private readonly int nameLength;
        private readonly ComboBox[] values = new ComboBox[8];
        private readonly TextBox toneName = new TextBox { Location = new Point(130, 252), Width = 150, Font = new Font("Consolas", 9f) };
        private readonly Button writeName = new Button { Text = "Write Name", Location = new Point(290, 251), Size = new Size(120, 22) };
        private readonly Label labelStatus = new Label { Location = new Point(14, 290), Size = new Size(400, 32), ForeColor = Color.Maroon };
        private bool loading = true;

        public FormPartSettings(Integra7Link link, int part, string title, int bankMsb)
        {
            this.link = link;
            block = Integra7Link.StudioSetPart(part);
            // A null address leaves the name box and Write Name disabled when the form is read.
            // nameLength is set here, before the MaxLength below uses it.
            nameAddress = Integra7SysEx.TemporaryToneNameAddress(part, bankMsb, out nameLength);
            Text = "Part " + (part + 1) + " Settings - " + title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(424, 360);
            for (int i = 0; i < Settings.Length; i++)
            {
                int index = i;
                Controls.Add(new Label { Text = Settings[i].Item1 + ":", Location = new Point(14, 17 + i * 28), AutoSize = true });
                values[i] = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 14 + i * 28), Width = 100 };
                values[i].Items.AddRange(Settings[i].Item4);
                values[i].SelectedIndexChanged += (s, e) => { if (!loading) Send(index); };
                Controls.Add(values[i]);
            }
            Controls.Add(new Label { Text = "Tone name:", Location = new Point(14, 255), AutoSize = true });
            toneName.MaxLength = nameLength;
            writeName.Click += (s, e) => WriteName();
            Button close = new Button { Text = "Close", Location = new Point(290, 328), Size = new Size(120, 22), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { toneName, writeName, labelStatus, close });
            CancelButton = close;
            ButtonStyler.ApplyToTextButtons(this);
            Load += (s, e) => ReadFromIntegra7();
        }

        private void ReadFromIntegra7()
        {
            byte[] data = link.Read(block, Integra7Link.StudioSetPartSize);
            byte[] name = nameAddress == null ? null : link.Read(nameAddress, nameLength);
            toneName.Enabled = writeName.Enabled = name != null;
            // Bytes outside printable ASCII are shown as spaces, and trailing padding is trimmed.
            if (name != null) toneName.Text = Encoding.ASCII.GetString(name.Select(b => b >= 0x20 && b < 0x7F ? b : (byte)0x20).ToArray()).TrimEnd();
            if (data == null || data.Length < Integra7Link.StudioSetPartSize)
            {
                labelStatus.Text = "Could not read the part from the Integra-7 (check the Midi In device).";
                // The name controls keep the state set above, since they come from a separate
                // read.
                foreach (ComboBox c in values) c.Enabled = false;
                return;
            }
            for (int i = 0; i < Settings.Length; i++)
            {
                int raw = data[Settings[i].Item2];
                // The portamento time is two 4-bit bytes, high nibble first.
                if (Settings[i].Item2 == Integra7Link.PartPortaTime) raw = (raw << 4) | data[Settings[i].Item2 + 1];
                // Out-of-range values are clamped to the first or last entry. For example, a
                // coarse tune byte of 70 gives index 54, which is "+6".
                values[i].SelectedIndex = Math.Max(0, Math.Min(values[i].Items.Count - 1, raw - Settings[i].Item3));
            }
            loading = false;
        }

        private void Send(int index)
        {
            // This reverses the read: index plus base gives the raw byte.
            int raw = values[index].SelectedIndex + Settings[index].Item3;
            byte offset = Settings[index].Item2;
            // For example, "TONE" is raw 128 and is sent as 0x08 then 0x00, high nibble first.
            string error = offset == Integra7Link.PartPortaTime
                ? link.Write(block, offset, (byte)(raw >> 4), (byte)(raw & 0x0F))
                : link.Write(block, offset, (byte)raw);
            labelStatus.Text = error == null ? "Sent. (WRITE the Studio Set on the Integra-7 to keep it.)" : "Could not send: " + error;
        }

        private void WriteName()
        {
            // The name is padded with spaces, or cut, to exactly nameLength characters.
            string text = toneName.Text.PadRight(nameLength).Substring(0, nameLength);
            // Characters outside printable ASCII are sent as spaces.
            byte[] data = text.Select(c => c < ' ' || c > '~' ? (byte)0x20 : (byte)c).ToArray();
            // The whole name is written starting at the first byte of nameAddress.
            string error = link.Write(nameAddress, 0, data);
            labelStatus.Text = error == null ? "Tone name written. (WRITE the tone on the Integra-7 to keep it.)" : "Could not send: " + error;
        }
    }
}
