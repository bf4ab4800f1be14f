/*
 * A window of sixteen channel strips and a master strip that edits the current Studio Set and
 * system settings on the Integra-7. Knob and fader drags only store the newest value in
 * per-control pending slots, and a 40 ms timer drains those slots to the instrument. Mute, solo
 * and output changes are written at once. ShowParts loads values read elsewhere, with the shared
 * updating flag raised so that control events it triggers send nothing back. The owner wires up
 * Link or SendParameter and the Open... and RefreshRequested callbacks, and shows the window
 * through ShowModeless.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MidiControl
{
    // A 16-part mixer for the Studio Set: each Integra-7 part's level, pan,
    // reverb/chorus sends, mute, solo, output and shortcuts to its EQ and part
    // settings, plus the Key Shift (master transpose) and master level.
    //
    // Changes edit the current Studio Set on the Integra-7, so press WRITE on
    // the Integra-7 to keep them.
    public class FormMixer : Form
    {
        /// <summary>
        /// Each of these sixteen-slot arrays is indexed by part index 0..15, so slot p of every
        /// array belongs to the strip drawn for part p+1.
        /// </summary>
        private readonly Panel[] strips = new Panel[16];
        private readonly Label[] channelLabels = new Label[16];
        private readonly Label[] toneLabels = new Label[16];
        private readonly MixerKnob[] revKnobs = new MixerKnob[16];
        private readonly MixerKnob[] choKnobs = new MixerKnob[16];
        private readonly Label[] sendLabels = new Label[16];
        /// <summary>
        /// The pan knobs, one per strip; their 0..127 value goes straight to the part's pan byte.
        /// </summary>
        private readonly MixerKnob[] knobs = new MixerKnob[16];
        private readonly Label[] panLabels = new Label[16];
        private readonly MixerFader[] faders = new MixerFader[16];
        private readonly Label[] levelLabels = new Label[16];
        private readonly CheckBox[] muteButtons = new CheckBox[16];
        private readonly CheckBox[] soloButtons = new CheckBox[16];
        private readonly ComboBox[] outputBoxes = new ComboBox[16];
        private readonly Button[] eqButtons = new Button[16];
        private readonly Button[] partButtons = new Button[16];
        private readonly MixerKnob keyShiftKnob = new MixerKnob();
        private readonly Label keyShiftLabel = new Label();
        private readonly MixerFader masterFader = new MixerFader();
        private readonly Label masterLevelLabel = new Label();

        // Values waiting to go out, one slot per control, sent by the timer (-1 = nothing pending).
        private readonly int[] pendingLevel = new int[16];
        /// <summary>
        /// The same -1-means-empty rule as pendingLevel applies here and in the two arrays below;
        /// the constructor fills every slot with -1 before building the strips.
        /// </summary>
        private readonly int[] pendingPan = new int[16];
        private readonly int[] pendingRev = new int[16];
        private readonly int[] pendingCho = new int[16];
        /// <summary>
        /// Master level and key shift use the same -1 sentinel, but as single values because there
        /// is only one master strip.
        /// </summary>
        private int pendingMasterLevel = -1;
        private int pendingKeyShift = -1;
        /// <summary>
        /// Drives FlushPending, so a fast drag sends at most one value per control per tick instead
        /// of one per mouse move.
        /// </summary>
        private readonly Timer sendTimer = new Timer();

        private readonly Label labelTitle = new Label();
        private readonly Label labelStatus = new Label();
        private readonly ToolTip toolTip = new ToolTip();
        /// <summary>
        /// Set the first time ShowModeless places the window, so later calls keep wherever the user
        /// has moved it.
        /// </summary>
        private bool positioned = false;
        /// <summary>
        /// While true, control event handlers skip writing to the Integra-7, so values being loaded
        /// into the controls are not echoed back.
        /// </summary>
        private bool updating = false;
        private int soloPart = 0; // 0 = solo off, else the part number solo is on for

        /// <summary>
        /// When null, Write does nothing; mute, solo and output changes then go nowhere, while
        /// pending level, pan and send values fall back to SendParameter.
        /// </summary>
        public Integra7Link Link;
        public Action<int, byte, byte> SendParameter;  // used when there is no Link
        public Action RefreshRequested;
        public Action<int> OpenPartEq;             // part index, 0..15
        public Action<int> OpenPartSettings;       // part index, 0..15
        public Action OpenEffects;
        public Action OpenSplitsLayers;

        private static readonly Color WindowBack   = Color.FromArgb(36, 38, 44);
        private static readonly Color StripBack    = Color.FromArgb(52, 55, 62);
        private static readonly Color StripBackOff = Color.FromArgb(44, 46, 52);
        private static readonly Color MasterBack   = Color.FromArgb(60, 56, 46);
        private static readonly Color TextLight    = Color.FromArgb(225, 228, 235);
        private static readonly Color TextDim      = Color.FromArgb(150, 155, 165);
        private static readonly Color MuteOn       = Color.FromArgb(220, 70, 50);
        private static readonly Color SoloOn       = Color.FromArgb(240, 200, 40);
        private static readonly Color ToggleOff    = Color.FromArgb(70, 74, 84);

        /// <summary>
        /// Byte offsets inside a part block: the level is at 9 and the pan at 10, which is why
        /// ShowParts needs blocks of at least 11 bytes.
        /// </summary>
        public const byte OffsetLevel = 9;
        public const byte OffsetPan = 10;

        private const int StripWidth = 72;
        private const int StripGap = 2;
        private const int StripTop = 44;
        private const int StripHeight = 498;
        private const int MasterWidth = 92;
        // 80% of full scale, used by Reset
        public const int ResetLevel = 102;

        public FormMixer()
        {
            Text = "Mixer";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = true;
            ShowIcon = false;
            ShowInTaskbar = false;
            BackColor = WindowBack;
            Font = new Font("Microsoft Sans Serif", 8.25f);
            // Sixteen strips of 72 px plus a 2 px gap each: 16 * 74 = 1184 px.
            int stripsWidth = 16 * (StripWidth + StripGap);
            // 10 px margin + 1184 strips + 6 px gap + 92 px master strip + 10 px margin gives a
            // client width of 1302.
            ClientSize = new Size(10 + stripsWidth + 6 + MasterWidth + 10, 588);
            KeyPreview = true;

            // the Studio Set's name
            labelTitle.AutoSize = false;
            labelTitle.Location = new Point(10, 10);
            labelTitle.Size = new Size(460, 22);
            labelTitle.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Bold);
            labelTitle.ForeColor = TextLight;
            labelTitle.Text = "Studio Set:";
            Controls.Add(labelTitle);

            labelStatus.AutoSize = false;
            labelStatus.Location = new Point(480, 14);
            // Fills the title row to the right of the title label: 1302 - 490 = 812 px wide,
            // ending 10 px from the right edge.
            labelStatus.Size = new Size(ClientSize.Width - 490, 18);
            labelStatus.TextAlign = ContentAlignment.MiddleRight;
            labelStatus.ForeColor = TextDim;
            labelStatus.Text = "Drag a fader or knob - double-click resets it.";
            Controls.Add(labelStatus);

            for (int p = 0; p < 16; p++)
            {
                // Marks every slot as having nothing to send before the strip's handlers can fill
                // it.
                pendingLevel[p] = pendingPan[p] = pendingRev[p] = pendingCho[p] = -1;
                BuildStrip(p);
            }

            // The master strip starts 6 px after the last channel strip, at x = 1200.
            BuildMasterStrip(10 + stripsWidth + 6);

            int bottom = 554;
            AddBottomButton("Read from Integra-7", 150, 10, bottom,
                "Read every part's mixer settings from the Integra-7.", delegate
            {
                labelStatus.Text = "Reading the 16 parts...";
                if (RefreshRequested != null) RefreshRequested();
            });
            AddBottomButton("Reset", 120, 170, bottom,
                "Center every pan knob and set every volume fader to 80% (" + ResetLevel + " of 127).", ResetAll);
            AddBottomButton("Effects...", 120, 300, bottom,
                "Studio Set reverb, chorus and master EQ.", delegate
            {
                if (OpenEffects != null) OpenEffects();
            });
            AddBottomButton("Splits && Layers...", 140, 430, bottom,
                "Key range and velocity range of every part.", delegate
            {
                if (OpenSplitsLayers != null) OpenSplitsLayers();
            });
            // Close only hides the window, as the close box does through OnFormClosing, so the
            // form and its state can be shown again.
            Button close = AddBottomButton("Close", 120, ClientSize.Width - 130, bottom, null, Hide);
            // Makes the Escape key press the Close button.
            CancelButton = close;

            ButtonStyler.ApplyToTextButtons(this);

            // A 40 ms interval sends pending values up to 25 times a second.
            sendTimer.Interval = 40;
            sendTimer.Tick += delegate { FlushPending(); };
            sendTimer.Start();
        }

        private Button AddBottomButton(string text, int width, int x, int y, string tip, Action click)
        {
            Button button = new Button();
            button.Text = text;
            button.Size = new Size(width, 22);
            button.Location = new Point(x, y);
            // Wrapped in a delegate so any Action, including a method group such as Hide or
            // ResetAll, can serve as the handler.
            button.Click += delegate { click(); };
            if (tip != null) toolTip.SetToolTip(button, tip);
            Controls.Add(button);
            return button;
        }

        private static Label MakeLabel(Control parent, string text, int x, int y, int width, int height, Font font, Color color)
        {
            Label label = new Label();
            label.AutoSize = false;
            label.Location = new Point(x, y);
            label.Size = new Size(width, height);
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Font = font;
            label.ForeColor = color;
            // A transparent background lets the strip colour show through, including the dimmed
            // colour set by SetStripEnabled.
            label.BackColor = Color.Transparent;
            label.AutoEllipsis = true;
            label.Text = text;
            parent.Controls.Add(label);
            return label;
        }

        private CheckBox MakeToggle(Panel strip, string text, int x, int y, string tip)
        {
            CheckBox box = new CheckBox();
            box.Appearance = System.Windows.Forms.Appearance.Button;
            box.FlatStyle = FlatStyle.Flat;
            box.Text = text;
            box.TextAlign = ContentAlignment.MiddleCenter;
            box.Location = new Point(x, y);
            box.Size = new Size(31, 20);
            box.Font = new Font("Microsoft Sans Serif", 7.5f, FontStyle.Bold);
            box.ForeColor = TextLight;
            box.BackColor = ToggleOff;
            box.FlatAppearance.BorderColor = Color.FromArgb(30, 32, 36);
            // The checked colour starts as the off colour; the mute handler and SetSolo change it
            // together with BackColor, so the button's look follows the state the code sets.
            box.FlatAppearance.CheckedBackColor = ToggleOff;
            box.Cursor = Cursors.Hand;
            toolTip.SetToolTip(box, tip);
            strip.Controls.Add(box);
            return box;
        }

        private Button MakeSmallButton(Panel strip, string text, int x, int y, string tip)
        {
            Button button = new Button();
            button.Text = text;
            button.Location = new Point(x, y);
            button.Size = new Size(31, 20);
            button.FlatStyle = FlatStyle.Flat;
            button.Font = new Font("Microsoft Sans Serif", 7f, FontStyle.Bold);
            button.ForeColor = TextLight;
            button.BackColor = Color.FromArgb(44, 86, 160);
            button.FlatAppearance.BorderColor = Color.FromArgb(18, 42, 90);
            button.Cursor = Cursors.Hand;
            toolTip.SetToolTip(button, tip);
            strip.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Builds part p's strip from top to bottom: number and channel, tone name, reverb and
        /// chorus send knobs, pan knob, level fader, mute and solo buttons, output list, and the EQ
        /// and Part buttons. Each handler captures this strip's index.
        /// </summary>
        private void BuildStrip(int p)
        {
            Panel strip = new Panel();
            // Strips sit side by side at 74 px steps, for example part index 15 at x = 10 + 15 *
            // 74 = 1120.
            strip.Location = new Point(10 + p * (StripWidth + StripGap), StripTop);
            strip.Size = new Size(StripWidth, StripHeight);
            strip.BackColor = StripBack;
            strips[p] = strip;
            int part = p;
            int sw = StripWidth;
            Font small = new Font("Microsoft Sans Serif", 7f);

            MakeLabel(strip, (p + 1).ToString(), 1, 4, sw - 2, 22, new Font("Microsoft Sans Serif", 12f, FontStyle.Bold), TextLight);
            channelLabels[p] = MakeLabel(strip, "Ch " + (p + 1), 1, 26, sw - 2, 14, small, TextDim);
            toneLabels[p] = MakeLabel(strip, "", 1, 40, sw - 2, 30, small, TextLight);

            MixerKnob rev = new MixerKnob();
            rev.Location = new Point(4, 72);
            rev.Size = new Size(30, 30);
            rev.ArcFromMinimum = true;
            // A user drag only queues the value and updates the label; the timer sends it later.
            rev.ValueChangedByUser += delegate { pendingRev[part] = rev.Value; UpdateSendLabel(part); };
            toolTip.SetToolTip(rev, "Part " + (p + 1) + " reverb send (0-127).");
            strip.Controls.Add(rev);
            revKnobs[p] = rev;
            MixerKnob cho = new MixerKnob();
            cho.Location = new Point(38, 72);
            cho.Size = new Size(30, 30);
            cho.ArcFromMinimum = true;
            cho.ValueChangedByUser += delegate { pendingCho[part] = cho.Value; UpdateSendLabel(part); };
            toolTip.SetToolTip(cho, "Part " + (p + 1) + " chorus send (0-127).");
            strip.Controls.Add(cho);
            choKnobs[p] = cho;
            sendLabels[p] = MakeLabel(strip, "R 0   C 0", 1, 103, sw - 2, 13, small, TextDim);

            MixerKnob knob = new MixerKnob();
            // Centres the 40 px knob in the 72 px strip: (72 - 40) / 2 = 16.
            knob.Location = new Point((sw - 40) / 2, 120);
            knob.Size = new Size(40, 40);
            knob.ValueChangedByUser += delegate
            {
                // The label is updated at once, while the value waits in pendingPan for the timer.
                panLabels[part].Text = MixerKnob.PanText(knob.Value);
                pendingPan[part] = knob.Value;
            };
            toolTip.SetToolTip(knob, "Part " + (p + 1) + " pan (balance). Drag up/right or down/left, mouse wheel, double-click = center.");
            strip.Controls.Add(knob);
            knobs[p] = knob;
            panLabels[p] = MakeLabel(strip, "C", 1, 161, sw - 2, 14, new Font("Microsoft Sans Serif", 7.5f, FontStyle.Bold), TextLight);

            MixerFader fader = new MixerFader();
            fader.Location = new Point((sw - 48) / 2, 178);
            fader.Size = new Size(48, 220);
            // Only user-made changes fire ValueChangedByUser, so values set from code in ShowParts
            // and ResetAll do not queue a send through this handler.
            fader.ValueChangedByUser += delegate { levelLabels[part].Text = fader.Value.ToString(); pendingLevel[part] = fader.Value; };
            toolTip.SetToolTip(fader, "Part " + (p + 1) + " level (0-127). Drag, mouse wheel or arrow keys; double-click = 100.");
            strip.Controls.Add(fader);
            faders[p] = fader;
            levelLabels[p] = MakeLabel(strip, "100", 1, 399, sw - 2, 16, new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold), TextLight);

            CheckBox mute = MakeToggle(strip, "M", 4, 420, "Mute part " + (p + 1) + ".");
            mute.CheckedChanged += delegate
            {
                // The colour is updated even while updating is set, so a mute state loaded by
                // ShowParts still shows; only the write is skipped.
                mute.BackColor = mute.Checked ? MuteOn : ToggleOff;
                mute.FlatAppearance.CheckedBackColor = mute.BackColor;
                if (!updating) Write(Integra7Link.StudioSetPart(part), Integra7Link.PartMute, mute.Checked ? 1 : 0);
            };
            muteButtons[p] = mute;
            CheckBox solo = MakeToggle(strip, "S", 37, 420, "Solo part " + (p + 1) + " (only one part can be soloed).");
            solo.CheckedChanged += delegate
            {
                if (updating) return;
                // Checking a solo moves solo to this part. Unchecking clears solo only if this
                // part held it. For example, with part 3 soloed, checking part 5 gives 5, and
                // unchecking part 3 gives 0.
                SetSolo(solo.Checked ? part + 1 : (soloPart == part + 1 ? 0 : soloPart));
            };
            soloButtons[p] = solo;

            ComboBox output = new ComboBox();
            output.DropDownStyle = ComboBoxStyle.DropDownList;
            output.Location = new Point(4, 444);
            output.Size = new Size(sw - 8, 21);
            output.Font = small;
            output.FlatStyle = FlatStyle.Flat;
            // The list index is the value written to the output assign byte, so the order of
            // OutputNames must match the instrument's numbering.
            foreach (string name in Integra7Link.OutputNames) output.Items.Add("Out " + name);
            // Index 0 is selected before the handler is attached, so this default sends nothing.
            output.SelectedIndex = 0;
            output.SelectedIndexChanged += delegate
            {
                // The index can be -1 while nothing is selected, and -1 is not a valid output
                // value.
                if (!updating && output.SelectedIndex >= 0)
                    Write(Integra7Link.StudioSetPart(part), Integra7Link.PartOutputAssign, output.SelectedIndex);
            };
            toolTip.SetToolTip(output, "Part " + (p + 1) + " output: A-D (stereo) or 1-8 (individual outputs).");
            strip.Controls.Add(output);
            outputBoxes[p] = output;

            eqButtons[p] = MakeSmallButton(strip, "EQ", 4, 470, "Part " + (p + 1) + " EQ (low / mid / high).");
            eqButtons[p].Click += delegate { if (OpenPartEq != null) OpenPartEq(part); };

            partButtons[p] = MakeSmallButton(strip, "Part", 37, 470, "Part " + (p + 1) + " settings: tuning, mono/poly, portamento, bend range, tone name.");
            partButtons[p].Click += delegate { if (OpenPartSettings != null) OpenPartSettings(part); };

            Controls.Add(strip);
            // Every strip starts disabled and dimmed until ShowParts receives a usable block for
            // that part.
            SetStripEnabled(p, false, false);
        }

        /// <summary>
        /// Builds the master strip at x: the key shift knob and the master level fader. Both queue
        /// their values for FlushPending like the part controls do.
        /// </summary>
        private void BuildMasterStrip(int x)
        {
            Panel master = new Panel();
            master.Location = new Point(x, StripTop);
            master.Size = new Size(MasterWidth, StripHeight);
            master.BackColor = MasterBack;
            int mw = MasterWidth;
            MakeLabel(master, "Master", 1, 4, mw - 2, 22, new Font("Microsoft Sans Serif", 11f, FontStyle.Bold), TextLight);
            MakeLabel(master, "Integra-7", 1, 26, mw - 2, 14, new Font("Microsoft Sans Serif", 7f), TextDim);

            MakeLabel(master, "Key Shift", 1, 100, mw - 2, 14, new Font("Microsoft Sans Serif", 7f), TextDim);
            // Raw values 40..88 with 64 at the centre give -24..+24 semitones, matching the
            // tooltip.
            keyShiftKnob.Minimum = 40;
            keyShiftKnob.Maximum = 88;
            keyShiftKnob.CenterValue = 64;
            keyShiftKnob.Value = 64;
            keyShiftKnob.Location = new Point((mw - 40) / 2, 120);
            keyShiftKnob.Size = new Size(40, 40);
            keyShiftKnob.ValueChangedByUser += delegate
            {
                pendingKeyShift = keyShiftKnob.Value;
                keyShiftLabel.Text = KeyShiftText(keyShiftKnob.Value);
            };
            toolTip.SetToolTip(keyShiftKnob, "Master Key Shift (transpose) -24 to +24 semitones. Double-click = 0.");
            master.Controls.Add(keyShiftKnob);
            keyShiftLabel.AutoSize = false;
            keyShiftLabel.Location = new Point(1, 161);
            keyShiftLabel.Size = new Size(mw - 2, 14);
            keyShiftLabel.TextAlign = ContentAlignment.MiddleCenter;
            keyShiftLabel.Font = new Font("Microsoft Sans Serif", 7.5f, FontStyle.Bold);
            keyShiftLabel.ForeColor = TextLight;
            keyShiftLabel.BackColor = Color.Transparent;
            keyShiftLabel.Text = "0";
            master.Controls.Add(keyShiftLabel);

            masterFader.Location = new Point((mw - 48) / 2, 178);
            masterFader.Size = new Size(48, 220);
            // Double-clicking the master fader returns it to full scale, 127, as the tooltip says.
            masterFader.DefaultValue = 127;
            masterFader.Value = 127;
            masterFader.ValueChangedByUser += delegate
            {
                pendingMasterLevel = masterFader.Value;
                masterLevelLabel.Text = masterFader.Value.ToString();
            };
            toolTip.SetToolTip(masterFader, "Integra-7 Master Level (0-127). Double-click = 127.");
            master.Controls.Add(masterFader);
            masterLevelLabel.AutoSize = false;
            masterLevelLabel.Location = new Point(1, 399);
            masterLevelLabel.Size = new Size(mw - 2, 16);
            masterLevelLabel.TextAlign = ContentAlignment.MiddleCenter;
            masterLevelLabel.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);
            masterLevelLabel.ForeColor = TextLight;
            masterLevelLabel.BackColor = Color.Transparent;
            masterLevelLabel.Text = "127";
            master.Controls.Add(masterLevelLabel);

            MakeLabel(master, "system setting", 1, 420, mw - 2, 14, new Font("Microsoft Sans Serif", 7f), TextDim);
            Controls.Add(master);
        }

        /// <summary>
        /// Converts a raw key shift value to signed semitones, for example 52 gives "-12", 76 gives
        /// "+12" and 64 gives "0".
        /// </summary>
        private static string KeyShiftText(int v)
        {
            int s = v - 64;
            return s == 0 ? "0" : (s > 0 ? "+" + s : s.ToString());
        }

        private void UpdateSendLabel(int p)
        {
            sendLabels[p].Text = "R " + revKnobs[p].Value + "   C " + choKnobs[p].Value;
        }

        // a part that is not receiving is shown on a dimmer strip
        private void SetStripEnabled(int p, bool enabled, bool receiveOff)
        {
            // Lists every input control of the strip; the labels are left out and stay visible.
            foreach (Control control in new Control[]
            {
                revKnobs[p], choKnobs[p], knobs[p], faders[p], muteButtons[p], soloButtons[p],
                outputBoxes[p], eqButtons[p], partButtons[p]
            })
            {
                control.Enabled = enabled;
                // Repaints each control so its new enabled state is drawn at once.
                control.Invalidate();
            }
            // An enabled part whose receive switch is off gets the dimmer background, like a part
            // that was not read.
            strips[p].BackColor = (enabled && !receiveOff) ? StripBack : StripBackOff;
        }

        /// <summary>
        /// The part argument is 1..16, or 0 to turn solo off, which is also the value written to
        /// the common block.
        /// </summary>
        private void SetSolo(int part)
        {
            soloPart = part;
            // Raises updating so the Checked changes below do not re-enter the solo handler and
            // call SetSolo again.
            updating = true;
            for (int p = 0; p < 16; p++)
            {
                // Only the soloed part's button stays checked, so at most one solo button is lit.
                soloButtons[p].Checked = (p + 1 == soloPart);
                soloButtons[p].BackColor = soloButtons[p].Checked ? SoloOn : ToggleOff;
                soloButtons[p].ForeColor = soloButtons[p].Checked ? Color.Black : TextLight;
                soloButtons[p].FlatAppearance.CheckedBackColor = soloButtons[p].BackColor;
            }
            updating = false;
            // Written after updating is cleared, and always sent, even when the solo part has not
            // changed.
            Write(Integra7Link.StudioSetCommon, Integra7Link.CommonSoloPart, soloPart);
            labelStatus.Text = soloPart == 0 ? "Solo off." : "Part " + soloPart + " soloed.";
        }

        // one byte to the Integra-7
        private void Write(byte[] block, byte offset, int value)
        {
            // Without a Link this write is dropped without any message.
            if (Link == null) return;
            // Only the low seven bits are sent, since MIDI data bytes are 0..127; for example 130
            // would go out as 2.
            string error = Link.Write(block, offset, new byte[] { (byte)(value & 0x7F) });
            if (error != null) labelStatus.Text = "Could not send: " + error;
        }

        // parts: the sixteen part blocks, null for any that was not read
        public void ShowParts(string studioSetTitle, byte[][] parts, string[] toneNames, byte[] common = null, byte[] system = null)
        {
            // An empty or null title falls back to the bare "Studio Set:" caption.
            labelTitle.Text = string.IsNullOrEmpty(studioSetTitle) ? "Studio Set:" : studioSetTitle;
            int readCount = 0;
            // The try/finally makes sure updating is cleared even if a block throws, so the
            // controls do not stop sending afterwards.
            updating = true;
            try
            {
                for (int p = 0; p < 16; p++)
                {
                    // A null parts array leaves every strip disabled as unread.
                    byte[] block = (parts == null) ? null : parts[p];
                    string tone = (toneNames != null && p < toneNames.Length) ? toneNames[p] : null;
                    toneLabels[p].Text = tone ?? "";
                    toolTip.SetToolTip(toneLabels[p], tone ?? "");
                    // Needs at least 11 bytes so that both the level byte (9) and the pan byte
                    // (10) exist.
                    if (block == null || block.Length < 11)
                    {
                        channelLabels[p].Text = "Ch " + (p + 1);
                        SetStripEnabled(p, false, false);
                        continue;
                    }
                    readCount++;
                    bool receive = block[Integra7Link.PartReceiveSwitch] != 0;
                    // Only the low four bits are kept as the channel: raw 0 shows "Ch 1" and 15
                    // shows "Ch 16".
                    channelLabels[p].Text = "Ch " + ((block[Integra7Link.PartReceiveChannel] & 0x0F) + 1) + (receive ? "" : " off");
                    SetStripEnabled(p, true, !receive);
                    // A control with a value still waiting to be sent keeps the user's value
                    // instead of the older one just read, so a refresh during a drag does not snap
                    // it back.
                    if (pendingLevel[p] < 0)
                    {
                        faders[p].Value = block[OffsetLevel];
                        levelLabels[p].Text = block[OffsetLevel].ToString();
                    }
                    if (pendingPan[p] < 0)
                    {
                        knobs[p].Value = block[OffsetPan];
                        panLabels[p].Text = MixerKnob.PanText(block[OffsetPan]);
                    }
                    // A shorter block still fills level and pan, but the sends, mute, solo and
                    // output are disabled because their bytes are missing.
                    bool full = block.Length > Integra7Link.PartOutputAssign;
                    foreach (Control control in new Control[] { revKnobs[p], choKnobs[p], muteButtons[p], soloButtons[p], outputBoxes[p] })
                        control.Enabled = full;
                    if (full)
                    {
                        if (pendingRev[p] < 0) revKnobs[p].Value = block[Integra7Link.PartReverbSend];
                        if (pendingCho[p] < 0) choKnobs[p].Value = block[Integra7Link.PartChorusSend];
                        UpdateSendLabel(p);
                        // Raises CheckedChanged; the handler updates the colour but writes nothing
                        // because updating is set.
                        muteButtons[p].Checked = block[Integra7Link.PartMute] != 0;
                        muteButtons[p].BackColor = muteButtons[p].Checked ? MuteOn : ToggleOff;
                        int output = block[Integra7Link.PartOutputAssign];
                        // An out-of-range output value falls back to the first entry.
                        outputBoxes[p].SelectedIndex = (output >= 0 && output < outputBoxes[p].Items.Count) ? output : 0;
                    }
                }
                // Without a common block, the current solo state is left as it is.
                if (common != null && common.Length > Integra7Link.CommonSoloPart)
                {
                    // A stored value above 16 is treated as solo off.
                    soloPart = common[Integra7Link.CommonSoloPart] > 16 ? 0 : common[Integra7Link.CommonSoloPart];
                    for (int p = 0; p < 16; p++)
                    {
                        soloButtons[p].Checked = (p + 1 == soloPart);
                        soloButtons[p].BackColor = soloButtons[p].Checked ? SoloOn : ToggleOff;
                        soloButtons[p].ForeColor = soloButtons[p].Checked ? Color.Black : TextLight;
                        soloButtons[p].FlatAppearance.CheckedBackColor = soloButtons[p].BackColor;
                    }
                }
                // Key shift sits at index 4 and master level at index 5 of the system block, so at
                // least six bytes are needed.
                if (system != null && system.Length > 5)
                {
                    if (pendingKeyShift < 0)
                    {
                        keyShiftKnob.Value = system[4];
                        keyShiftLabel.Text = KeyShiftText(keyShiftKnob.Value);
                    }
                    if (pendingMasterLevel < 0)
                    {
                        masterFader.Value = system[5];
                        masterLevelLabel.Text = masterFader.Value.ToString();
                    }
                }
            }
            finally { updating = false; }

            // Reports failure only when no part gave a usable block; a partial read still counts
            // as read.
            labelStatus.Text = readCount == 0
                ? "Could not read the parts - check the Midi In device."
                : "Read " + DateTime.Now.ToString("h:mm:ss tt")
                    + ".  Changes edit the current Studio Set - WRITE it on the Integra-7 to keep them.";
        }

        /// <summary>
        /// After confirmation, sets each enabled strip to level 102 and pan 64, queues both values
        /// and flushes them at once instead of waiting for the next tick.
        /// </summary>
        private void ResetAll()
        {
            DialogResult answer = MessageBox.Show(this,
                "Center all 16 pan knobs and set all 16 volume faders to 80% (" + ResetLevel + ")?",
                "Reset Mixer", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (answer != DialogResult.OK) return;
            int done = 0;
            for (int p = 0; p < 16; p++)
            {
                if (!faders[p].Enabled) continue;   // part not read, nothing to reset
                faders[p].Value = ResetLevel;
                levelLabels[p].Text = ResetLevel.ToString();
                // Queued as well as shown, because setting a fader from code does not raise its
                // user event.
                pendingLevel[p] = ResetLevel;
                knobs[p].Value = 64;
                panLabels[p].Text = MixerKnob.PanText(64);
                pendingPan[p] = 64;
                done++;
            }
            // Sends the reset values right away, so they arrive even if the window is hidden
            // before the next tick.
            FlushPending();
            labelStatus.Text = done == 0
                ? "Nothing to reset - press Read from Integra-7 first."
                : "Reset " + done + " parts: pans centered, faders at 80% (" + ResetLevel + ").";
        }

        /// <summary>
        /// Sends and clears every pending slot: level, pan, reverb and chorus for each part, then
        /// master level and key shift to the system block.
        /// </summary>
        private void FlushPending()
        {
            for (int p = 0; p < 16; p++)
            {
                FlushOne(pendingLevel, p, OffsetLevel);
                FlushOne(pendingPan, p, OffsetPan);
                FlushOne(pendingRev, p, Integra7Link.PartReverbSend);
                FlushOne(pendingCho, p, Integra7Link.PartChorusSend);
            }
            if (pendingMasterLevel >= 0)
            {
                int v = pendingMasterLevel;
                // The slot is cleared before the write, so a failed write is not repeated on the
                // next tick; only the status text reports it.
                pendingMasterLevel = -1;
                Write(Integra7Link.SystemCommon, Integra7Link.SystemMasterLevel, v);
            }
            if (pendingKeyShift >= 0)
            {
                int v = pendingKeyShift;
                pendingKeyShift = -1;
                Write(Integra7Link.SystemCommon, Integra7Link.SystemMasterKeyShift, v);
            }
        }

        /// <summary>
        /// Sends one part's pending value for the given block offset, if any, and marks the slot
        /// empty.
        /// </summary>
        private void FlushOne(int[] pending, int p, byte offset)
        {
            // A -1 slot means there is nothing new for this control.
            if (pending[p] < 0) return;
            int v = pending[p];
            pending[p] = -1;
            // through the link when there is one, otherwise through SendParameter
            if (Link != null) Write(Integra7Link.StudioSetPart(p), offset, v);
            else if (SendParameter != null) SendParameter(p, offset, (byte)v);
        }

        /// <summary>
        /// Shows the window without blocking the owner. The first call centres it horizontally over
        /// the owner and puts it 60 px below the owner's top; later calls only bring it to the
        /// front.
        /// </summary>
        public void ShowModeless(Form owner)
        {
            StartPosition = FormStartPosition.Manual;
            if (!positioned)
            {
                // Math.Max keeps the window from starting left of the owner when it is wider than
                // the owner.
                Left = owner.Left + Math.Max(0, (owner.Width - Width) / 2);
                Top = owner.Top + 60;
                positioned = true;
            }
            if (!Visible) Show(owner);
            Activate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a user close is turned into a hide; other reasons, such as the application
            // exiting, let the form close normally.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                // Sends values still waiting from the last drag before the window is hidden.
                FlushPending();
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
