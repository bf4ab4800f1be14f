/*
 * Shows one row for each of 16 parts, with a key range bar and lower and upper velocity boxes, and
 * writes changes back through an Integra7Link. On Load it reads each part's block once and fills
 * that row, enabling only rows that were read. After that, edits go straight to the unit: a bar
 * sends its four key bytes when it raises RangeCommitted, and a velocity box sends one byte on
 * every value change. The loading flag keeps the values filled in from the read from being echoed
 * back as writes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    // Splits & Layers: every part's key range with its fades, and its velocity range, one row a
    // part. A key range is written when the bar settles, a velocity range as it is changed.
    public class FormSplitsLayers : Form
    {
        private readonly Integra7Link link;
        private readonly KeyRangeBar[] bars = new KeyRangeBar[16];
        private readonly NumericUpDown[] velLower = new NumericUpDown[16];
        private readonly NumericUpDown[] velUpper = new NumericUpDown[16];
        private readonly Label labelStatus = new Label { Location = new Point(14, 492), Size = new Size(600, 20), ForeColor = Color.Maroon };
        /// <summary>
        /// Stays true until ReadFromIntegra7 finishes, so the velocity ValueChanged handlers ignore
        /// the values it sets.
        /// </summary>
        private bool loading = true;

        public FormSplitsLayers(Integra7Link link, string[] partNames)
        {
            this.link = link;
            Text = "Splits & Layers";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(900, 550);
            Controls.Add(new Label { Text = "Part", Location = new Point(14, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            Controls.Add(new Label { Text = "Key range (drag the ends or the band)", Location = new Point(200, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            Controls.Add(new Label { Text = "Velocity", Location = new Point(730, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            for (int p = 0; p < 16; p++)
            {
                // A fresh copy on each pass: the lambdas below capture this rather than the loop
                // variable p, so each handler keeps its own part number.
                int part = p;
                // Rows are 28 pixels apart, starting at 30; the third part (p = 2) sits at y = 86.
                int y = 30 + p * 28;
                string name = partNames != null && p < partNames.Length ? partNames[p] : null;
                Controls.Add(new Label { Text = (p + 1) + "  " + (name ?? ""), Location = new Point(14, y + 4), Size = new Size(180, 16), AutoEllipsis = true });
                bars[p] = new KeyRangeBar { Location = new Point(200, y), Size = new Size(512, 24), Enabled = false };
                // Sends lower key, upper key, lower fade and upper fade as one write starting at
                // PartKeyLower.
                bars[p].RangeCommitted += (s, e) => Send(part, Integra7Link.PartKeyLower,
                    (byte)bars[part].Lower, (byte)bars[part].Upper, (byte)bars[part].FadeLower, (byte)bars[part].FadeUpper);
                velLower[p] = new NumericUpDown { Minimum = 1, Maximum = 127, Location = new Point(730, y + 2), Width = 50, Enabled = false };
                velUpper[p] = new NumericUpDown { Minimum = 1, Maximum = 127, Value = 127, Location = new Point(790, y + 2), Width = 50, Enabled = false };
                velLower[p].ValueChanged += (s, e) => { if (!loading) Send(part, Integra7Link.PartVelLower, (byte)velLower[part].Value); };
                velUpper[p].ValueChanged += (s, e) => { if (!loading) Send(part, Integra7Link.PartVelUpper, (byte)velUpper[part].Value); };
                Controls.AddRange(new Control[] { bars[p], velLower[p], velUpper[p] });
            }
            Controls.Add(labelStatus);
            Button close = new Button { Text = "Close", Location = new Point(766, 518), Size = new Size(120, 22), DialogResult = DialogResult.OK };
            Controls.Add(close);
            CancelButton = close;
            ButtonStyler.ApplyToTextButtons(this);
            Load += (s, e) => ReadFromIntegra7();
        }

        private void ReadFromIntegra7()
        {
            Cursor = Cursors.WaitCursor;
            int read = 0;
            for (int p = 0; p < 16; p++)
            {
                byte[] data = link.Read(Integra7Link.StudioSetPart(p), Integra7Link.StudioSetPartSize);
                // A missing answer, or one too short to hold the byte at PartVelUpper, leaves that
                // part's row disabled.
                if (data == null || data.Length <= Integra7Link.PartVelUpper)
                {
                    // Nothing answers: don't wait for the other parts.
                    if (read == 0) break;
                    continue;
                }
                read++;
                bars[p].Lower = data[Integra7Link.PartKeyLower];
                bars[p].Upper = data[Integra7Link.PartKeyUpper];
                bars[p].FadeLower = data[Integra7Link.PartKeyFadeLower];
                bars[p].FadeUpper = data[Integra7Link.PartKeyFadeUpper];
                // Clamped to 1-127 because assigning a Value outside a NumericUpDown's
                // Minimum..Maximum throws, so a stored 0 shows as 1. With loading still true, the
                // ValueChanged this raises sends nothing.
                velLower[p].Value = Math.Max(1, Math.Min(127, (int)data[Integra7Link.PartVelLower]));
                velUpper[p].Value = Math.Max(1, Math.Min(127, (int)data[Integra7Link.PartVelUpper]));
                bars[p].Enabled = velLower[p].Enabled = velUpper[p].Enabled = true;
            }
            // Cleared even when nothing was read; the controls of unread parts stay disabled, so
            // they can't send.
            loading = false;
            Cursor = Cursors.Default;
            labelStatus.Text = read == 0 ? "Could not read the parts from the Integra-7 (check the Midi In device)." : "";
        }

        private void Send(int part, byte offset, params byte[] data)
        {
            // A null error means the write went out. Either way the status line reports the result
            // for this part, numbered from 1.
            string error = link.Write(Integra7Link.StudioSetPart(part), offset, data);
            labelStatus.Text = error == null ? "Part " + (part + 1) + " sent. (WRITE the Studio Set on the Integra-7 to keep it.)" : "Could not send: " + error;
        }
    }
}
