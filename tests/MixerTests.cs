/*
 * Checks that the mixer, and the windows it opens, write each change to the module and read values
 * back from it. Values are set up and checked through the main form's module link: Part reads one
 * part's whole block, and Wheel sends a single mouse-wheel event to a fader or knob. OpenMixer
 * opens the mixer from the toolbar and waits for its first read, so that every later step starts
 * from values read from the module.
 */
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace MidiControl.Tests
{
    public class MixerTests
    {
        private static Integra7Link Link(Form1Integra7 form) { return (Integra7Link)Ui.Call(form, "GetIntegra7Link"); }
        private static byte[] Part(Form1Integra7 form, int part) { return Link(form).Read(Integra7Link.StudioSetPart(part), Integra7Link.StudioSetPartSize); }
        /// <summary>
        /// A delta of 120 is one standard wheel notch, and the sign gives the direction.
        /// </summary>
        private static void Wheel(Control control, int delta) { Ui.Call(control, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta)); }

        private static FormMixer OpenMixer(Form1Integra7 form)
        {
            Ui.Click(form, "toolStripButtonMixer_Click");
            FormMixer mixer = Ui.Get<FormMixer>(form, "formMixer");
            // Waits both for the form's parts read to end and for the mixer's own read, so the
            // controls hold module values before anything is changed.
            Assert.True(Ui.Until(() => !Ui.Get<bool>(form, "partsReadInProgress") && Ui.Get<Label>(mixer, "labelStatus").Text.StartsWith("Read ")));
            return mixer;
        }

        [Fact]
        public void MixerChangesReachTheModuleAndResetAndReadBack()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                // Level 100 and pan 64 are written first so the single wheel steps below have
                // known results: 101 and 63.
                Link(form).Write(Integra7Link.StudioSetPart(0), Integra7Link.PartLevel, 100, 64);
                // The solo value is 1-based: part 3 must show on the third button, index 2.
                Link(form).Write(Integra7Link.StudioSetCommon, Integra7Link.CommonSoloPart, 3);
                FormMixer mixer = OpenMixer(form);
                // A solo read from the module shows in the solo colour, checked.
                CheckBox readSolo = Ui.Get<CheckBox[]>(mixer, "soloButtons")[2];
                Assert.True(readSolo.Checked);
                Assert.Equal(Ui.Get<System.Drawing.Color>(typeof(FormMixer), "SoloOn"), readSolo.FlatAppearance.CheckedBackColor);
                Wheel(Ui.Get<MixerFader[]>(mixer, "faders")[0], 120);
                Wheel(Ui.Get<MixerKnob[]>(mixer, "knobs")[0], -120);
                Wheel(Ui.Get<MixerKnob[]>(mixer, "revKnobs")[0], 120);
                Wheel(Ui.Get<MixerKnob[]>(mixer, "choKnobs")[0], 240);
                Ui.Get<CheckBox[]>(mixer, "muteButtons")[0].Checked = true;
                // Ticking the second button makes part 2 the solo part in place of part 3, and the
                // common block read below checks for 2.
                Ui.Get<CheckBox[]>(mixer, "soloButtons")[1].Checked = true;
                // Output index 3 goes to the module unchanged, as the byte 3.
                Ui.Get<ComboBox[]>(mixer, "outputBoxes")[0].SelectedIndex = 3;
                Wheel(Ui.Get<MixerKnob>(mixer, "keyShiftKnob"), 120);
                Wheel(Ui.Get<MixerFader>(mixer, "masterFader"), -120);
                // Gives the writes time to arrive before the reads below.
                Ui.Wait(300);
                byte[] part = Part(form, 0);
                Assert.Equal(new byte[] { 101, 63 }, part.Skip(Integra7Link.PartLevel).Take(2));
                Assert.Equal(1, part[Integra7Link.PartMute]);
                Assert.Equal(1, part[Integra7Link.PartReverbSend]);
                Assert.Equal(1, part[Integra7Link.PartChorusSend]);
                Assert.Equal(3, part[Integra7Link.PartOutputAssign]);
                Assert.Equal(2, Link(form).Read(Integra7Link.StudioSetCommon, 84)[Integra7Link.CommonSoloPart]);
                // System common bytes 4 and 5 each move one step: the key-shift knob's +120 gives
                // 65 and the master fader's -120 gives 126.
                Assert.Equal(new byte[] { 65, 126 }, Link(form).Read(Integra7Link.SystemCommon, 47).Skip(4).Take(2));

                // Part 6 (index 5) is checked to show that the reset reaches beyond the first
                // part, with level 102 and pan 64.
                Ui.Call(mixer, "ResetAll");
                Assert.Equal(new byte[] { 102, 64 }, Part(form, 5).Skip(Integra7Link.PartLevel).Take(2));
                // Setting Value from code sends nothing, so the module keeps 102, and the refresh
                // must bring the fader back from 0 to it.
                Ui.Get<MixerFader[]>(mixer, "faders")[0].Value = 0;
                Ui.Get<System.Action>(mixer, "RefreshRequested")();
                Assert.True(Ui.Until(() => Ui.Get<MixerFader[]>(mixer, "faders")[0].Value == 102));
                // Mute and solo are cleared on the module so that later tests do not start with
                // them.
                Link(form).Write(Integra7Link.StudioSetPart(0), Integra7Link.PartMute, 0);
                Link(form).Write(Integra7Link.StudioSetCommon, Integra7Link.CommonSoloPart, 0);
            });
        }

        [Fact]
        public void PartEqPartSettingsAndToneNameWindowsWriteTheirChanges()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                FormMixer mixer = OpenMixer(form);
                // One answer serves both dialogs: the EQ dialog gets a gain change, and any other
                // dialog is treated as the part settings.
                Ui.Answer = f =>
                {
                    ComboBox[] values = Ui.Get<ComboBox[]>(f, "values");
                    if (f is FormPartEQ) values[1].SelectedIndex = 21;       // low gain +6 dB
                    else
                    {
                        values[0].SelectedIndex = 60;                         // coarse tune +12
                        values[7].SelectedIndex = 128;                        // portamento time TONE
                        Ui.Get<TextBox>(f, "toneName").Text = "My Piano";
                        Ui.Get<Button>(f, "writeName").PerformClick();
                    }
                    return DialogResult.OK;
                };
                Ui.Get<System.Action<int>>(mixer, "OpenPartEq")(2);
                // Low gain is stored at byte 2 of the 8-byte EQ block as the list index itself; 21
                // reads +6 dB because the list starts at -15 dB.
                Assert.Equal(21, Link(form).Read(Integra7Link.StudioSetPartEq(2), 8)[2]);
                Ui.Get<System.Action<int>>(mixer, "OpenPartSettings")(2);
                byte[] part = Part(form, 2);
                // Coarse tune stores the index plus 16, so index 60, shown as +12, goes out as 76.
                Assert.Equal(76, part[Integra7Link.PartCoarseTune]);
                // Portamento time index 128 is 0x80, sent as the two nibbles 8 and 0.
                Assert.Equal(new byte[] { 8, 0 }, part.Skip(Integra7Link.PartPortaTime).Take(2));
                byte[] name = Link(form).Read(Integra7SysEx.TemporaryToneNameAddress(2, 89, out int length), length);
                // The name is padded with spaces to the read length: eight characters plus four
                // spaces.
                Assert.Equal("My Piano    ", Encoding.ASCII.GetString(name));
            });
        }

        [Fact]
        public void EffectsMasterEqAndSplitsLayersWriteTheirChanges()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                FormMixer mixer = OpenMixer(form);
                Ui.Answer = f =>
                {
                    if (f is FormStudioSetEffects)
                    {
                        Ui.Get<ComboBox>(f, "reverbType").SelectedIndex = 5;
                        Ui.Get<TrackBar>(f, "chorusLevel").Value = 99;
                        Ui.Get<CheckBox>(f, "chorusOn").Checked = false;
                    }
                    else
                    {
                        // The second bar belongs to the part read back below as Part(form, 1).
                        KeyRangeBar bar = Ui.Get<KeyRangeBar[]>(f, "bars")[1];
                        bar.Lower = 36; bar.Upper = 72;
                        // A click without a drag at the x position of key 50, inside 36–72; the
                        // check below expects the range to be unchanged.
                        Ui.Call(bar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 50 * bar.Width / 128, 5, 0));
                        Ui.Call(bar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 50 * bar.Width / 128, 5, 0));
                        Ui.Get<NumericUpDown[]>(f, "velUpper")[1].Value = 100;
                    }
                    return DialogResult.OK;
                };
                Ui.Get<System.Action>(mixer, "OpenEffects")();
                // Reverb type sits at byte 0 of its block and chorus level at byte 1 of its block,
                // while the chorus switch lives in the common block and reads 0 once unticked.
                Assert.Equal(5, Link(form).Read(Integra7Link.StudioSetReverb, 2)[0]);
                Assert.Equal(99, Link(form).Read(Integra7Link.StudioSetChorus, 2)[1]);
                Assert.Equal(0, Link(form).Read(Integra7Link.StudioSetCommon, 84)[Integra7Link.CommonChorusSwitch]);
                Ui.Get<System.Action>(mixer, "OpenSplitsLayers")();
                byte[] part = Part(form, 1);
                Assert.Equal(new byte[] { 36, 72 }, part.Skip(Integra7Link.PartKeyLower).Take(2));
                Assert.Equal(100, part[Integra7Link.PartVelUpper]);

                // The master EQ window is shown modeless with no Answer, so each change must reach
                // the module as soon as its control changes.
                FormPartEQ master = FormPartEQ.ForMasterEq(Link(form));
                master.Show();
                Ui.Get<ComboBox[]>(master, "values")[5].SelectedIndex = 2;    // high freq 8000 Hz
                Ui.Get<CheckBox>(master, "eqOn").Checked = false;
                Assert.Equal(2, Link(form).Read(Integra7Link.StudioSetMasterEq, 7)[5]);
                Assert.Equal(0, Link(form).Read(Integra7Link.StudioSetCommon, 84)[Integra7Link.CommonMasterEqSwitch]);
            });
        }

        [Fact]
        public void AnUnansweredReadSendsNothingAndAFailedWriteIsShown()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                FormMixer mixer = OpenMixer(form);
                // Reads made with device ID 20 from here on get no reply.
                Ui.Get<NumericUpDown>(form, "numericUpDownDeviceId").Value = 20;
                var eq = new FormPartEQ(Link(form), 0, "Part 1");
                eq.Show();
                Assert.StartsWith("Could not read the EQ", Ui.Get<Label>(eq, "labelStatus").Text);
                // The value controls stay disabled after a failed read, so nothing can be sent
                // from values that were never read.
                Assert.False(Ui.Get<ComboBox[]>(eq, "values")[0].Enabled);
                // Sixteen null names are enough here; only the read status and the bars are
                // checked.
                var splits = new FormSplitsLayers(Link(form), new string[16]);
                splits.Show();
                Assert.StartsWith("Could not read the parts", Ui.Get<Label>(splits, "labelStatus").Text);
                Assert.False(Ui.Get<KeyRangeBar[]>(splits, "bars")[0].Enabled);

                // Marks the out device as closed without closing it, so the next write fails; it
                // is set back at the end for later tests.
                Ui.Set(form, "isMidiOpen", false);
                Wheel(Ui.Get<MixerFader[]>(mixer, "faders")[0], 120);
                Ui.Until(() => Ui.Get<Label>(mixer, "labelStatus").Text.StartsWith("Could not send"));
                Assert.Equal("Could not send: No Midi Out device is open.", Ui.Get<Label>(mixer, "labelStatus").Text);
                Ui.Set(form, "isMidiOpen", true);
            });
        }
    }
}
