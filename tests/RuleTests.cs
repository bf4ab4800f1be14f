/*
 * Covers the rules the program applies to settings, tone lists, patch parsing, value text and the
 * mixer controls' events. Some tests open the window with chosen settings and inspect its fields
 * by name. The others call static helpers or build controls directly, outside Ui.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MidiControl.Tests
{
    public class RuleTests
    {
        [Fact]
        public void SettingsFallBackAndTakeTheOlderExpansionFormat()
        {
            Ui.Run(() =>
            {
                // Each key tests one rule: device ID 40 is out of range, the expansion uses the
                // older pipe form, slot 2 holds the unknown code 99, and one user set and one
                // Studio Set name are given.
                Form1Integra7 form = MainWindow.Open(
                    "    <add key=\"integra7DeviceId\" value=\"40\" />\n    <add key=\"integra7Expansion1\" value=\"38|38\" />\n" +
                    "    <add key=\"integra7Slot2\" value=\"99\" />\n    <add key=\"userStudioSet1\" value=\"1|My Set\" />\n" +
                    "    <add key=\"studioSetName3\" value=\"Jazz Trio\" />\n");
                // The out-of-range ID falls back to 17.
                Assert.Equal(17, Ui.Get<NumericUpDown>(form, "numericUpDownDeviceId").Value);
                // The older form fills slot A with code 2, and slot B's 99 is dropped to 0.
                Assert.Equal(new[] { 2, 0, 0, 0 }, Ui.Get<int[]>(form, "expansionSlotCodes"));
                UserStudioSet first = Ui.Get<UserStudioSet[]>(form, "userStudioSets")[0];
                Assert.True(first.Defined);
                Assert.Equal("My Set", first.Name);
                // studioSetName3 names the third row, index 2, of the results list.
                Assert.Equal("Jazz Trio", MainWindow.Results(form).Rows[2].Cells[6].Value);
                form.Close();

                // A first user Studio Set outside 17-57 discards the saved user sets.
                form = MainWindow.Open("    <add key=\"userStudioSetFirst\" value=\"60\" />\n    <add key=\"userStudioSet1\" value=\"1|My Set\" />\n", false);
                // The first user Studio Set number falls back to 17 as well.
                Assert.Equal(17, Ui.Get<int>(form, "userStudioSetFirst"));
                Assert.False(Ui.Get<UserStudioSet[]>(form, "userStudioSets")[0].Defined);
            });
        }

        [Fact]
        public void ToneListMarksExpansionBanksBySlot()
        {
            Ui.Run(() =>
            {
                // Only slot C is set, to code 19, which is the code the tone-row lookup gives for
                // ExPCM's rows.
                Form1Integra7 form = MainWindow.Open("    <add key=\"integra7Slot3\" value=\"19\" />\n", false);
                List<string[]> tones = Ui.Get<List<string[]>>(form, "toneList");
                // There are 79 bank rows, and those from 74 on belong to ExPCM and so carry slot
                // letter C.
                Assert.Equal(79, tones.Count);
                Assert.Equal("---", tones[9][1]);
                Assert.Equal("", tones[36][1]);                         // SRX-01 drums, in no slot
                Assert.All(tones.Skip(74), t => Assert.Equal("C", t[1])); // ExPCM in slot C
                Assert.Equal("Expansion Sounds: Tone 2 (ExPCM) HQ GM2 + HQ PCM", Ui.Call(form, "LookupSoundBank", 97, 1));
                // An unknown bank is reported by its MSB and LSB.
                Assert.Equal("(unknown bank 1:2)", Ui.Call(form, "LookupSoundBank", 1, 2));
                // LSB 0 under MSB 87 counts as a user tone, while 87:64 patch 5 is missing from
                // the list.
                Assert.Equal("(user tone)", Ui.Call(form, "LookupToneName", 87, 0, 5));
                Assert.Equal("(not in sound list)", Ui.Call(form, "LookupToneName", 87, 64, 5));

                // ExPCM's fourth tone bank offers every tone of its list span.
                DataGridView banks = Ui.Get<DataGridView>(form, "gvIntegra7");
                // 97-003 is the fourth bank counting from 0, so it covers list entries 385 to 512;
                // its 128th row therefore shows 0512 (4 × 128 = 512).
                Ui.Call(form, "gvIntegra7_CellClick", banks, new DataGridViewCellEventArgs(4,
                    banks.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[4].Value == "97-003").Index));
                Assert.Equal(128, MainWindow.Results(form).Rows.Count);
                Assert.Equal("0512", MainWindow.Results(form).Rows[127].Cells[7].Value);
            });
        }

        [Fact]
        public void PatchNumbersAndSavedPatchesParse()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open("", false);
                // The number after the bank letter is parsed, and text without one gives 0.
                Assert.Equal(12u, Ui.Call(form, "ParsePatchNumber", "A 012"));
                Assert.Equal(0u, Ui.Call(form, "ParsePatchNumber", "none"));
                // Null is wrapped in an array so it is passed as the single argument.
                Assert.Equal(0u, Ui.Call(form, "ParsePatchNumber", new object[] { null }));
            });
            // Fields after the third are joined back together, so a name may itself hold a pipe; a
            // non-numeric bank or a missing name gives null.
            Assert.Equal("A|B", SavedIntegra7Patch.FromSettingValue("87|64|3|A|B").Name);
            Assert.Null(SavedIntegra7Patch.FromSettingValue("x|64|3|Piano"));
            Assert.Null(SavedIntegra7Patch.FromSettingValue("87|64|3"));
        }

        [Fact]
        public void ValuesShowInTheirUnits()
        {
            // Index 15 is 0 dB, and each step is 1 dB.
            Assert.Equal(new[] { "-15 dB", "0 dB", "+15 dB" }, new[] { 0, 15, 30 }.Select(FormPartEQ.GainText));
            Assert.Equal(17, FormPartEQ.MidFreqs.Length);
            Assert.Equal(8000, FormPartEQ.MidFreqs[16]);
            Assert.Equal(8.0, FormPartEQ.MidQs[4]);
            var coarse = FormPartSettings.Settings[0];
            // Item3 is the raw value at list index 0, so coarse tune index 48 reads 0 and is
            // stored as 64.
            Assert.Equal(new object[] { Integra7Link.PartCoarseTune, 16, "-48", "0", "+48" }, new object[] { coarse.Item2, coarse.Item3, coarse.Item4[0], coarse.Item4[48], coarse.Item4[96] });
            // The third setting starts at raw 61 as -3, so raw 64 again means 0.
            Assert.Equal("-3", FormPartSettings.Settings[2].Item4[0]);
            Assert.Equal(61, FormPartSettings.Settings[2].Item3);
            Assert.Equal("TONE", FormPartSettings.Settings[5].Item4[25]);
            Assert.Equal("TONE", FormPartSettings.Settings[7].Item4[128]);
            // 64 is the centre, so 0 is 64 steps left and 127 is 63 steps right.
            Assert.Equal(new[] { "L64", "C", "R63" }, new[] { 0, 64, 127 }.Select(MixerKnob.PanText));
            Assert.Equal("(empty / not identified)", Integra7Expansions.SlotText(0));
            Assert.Equal("ExSN4 Acoustic Guitar", Integra7Expansions.SlotText(16));
            Assert.Equal(19, Integra7Expansions.ByToneRow(77).Code);
            Assert.Null(Integra7Expansions.ByToneRow(35));
        }

        [Fact]
        public void KnobsAndFadersReportOnlyTheUsersChanges()
        {
            // The double-click value 64 checked below lies midway in this 40–88 range.
            var knob = new MixerKnob { Minimum = 40, Maximum = 88 };
            int events = 0;
            knob.ValueChangedByUser += (s, e) => events++;
            knob.Value = 80;                                          // from code: no event
            Assert.Equal(0, events);
            Ui.Call(knob, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            Assert.Equal(64, knob.Value);
            Ui.Call(knob, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            Assert.Equal(1, events);                                  // no change, no event
            // The drag adds one per pixel moved right and one per pixel moved up: 64 + 3 + 5 = 72.
            Ui.Call(knob, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
            Ui.Call(knob, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 13, 5, 0));
            Assert.Equal(72, knob.Value);                             // right 3 and up 5

            var fader = new MixerFader();
            fader.ValueChangedByUser += (s, e) => events++;
            // Setting 5 from code raises nothing; the Up key and the double-click back to 100 each
            // raise one event, taking the count from 2 to 4.
            fader.Value = 5;
            Ui.Call(fader, "OnKeyDown", new KeyEventArgs(Keys.Up));
            Ui.Call(fader, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            Assert.Equal(100, fader.Value);
            Assert.Equal(4, events);
        }
    }
}
