/*
 * Tests for Integra7SysEx. One test checks the DT1 byte layout and checksum without any device.
 * Two tests need a MIDI port named INTEGRA-7 for both output and input: one writes and reads back
 * a value, the other checks the input errors. The last test checks the address and name-length
 * mapping for temporary tone names.
 */
using System;
using System.Collections;
using System.Linq;
using Xunit;

namespace MidiControl.Tests
{
    public class SysExTests
    {
        /// <summary>
        /// Fills both device lists, then picks the single output named INTEGRA-7. Single throws if
        /// there is no match or more than one. The caller owns the open device and must close it.
        /// </summary>
        private static MidiOutDevice OpenOut()
        {
            ArrayList ins = new ArrayList(), outs = new ArrayList();
            MidiDeviceAbstract.ConfigMidiDevices(ins, outs);
            MidiOutDevice mod = outs.Cast<MidiOutDevice>().Single(d => d.deviceName == "INTEGRA-7");
            Assert.True(mod.MidiOutOpen());
            return mod;
        }

        [Fact]
        public void DT1CarriesTheRolandChecksum()
        {
            // BuildDT1 here needs no device. With empty data, bytes 0 to 6 are the header and
            // bytes 7 to 10 are the address, so index 11 is the sum byte. In the second case 0x18
            // + 0x68 = 0x80.
            Integra7SysEx sysEx = new Integra7SysEx();
            // 18 00 20 09 = part 1 level; 0x18 + 0x20 + 0x09 + 0x40 = 129, so the sum byte is 127.
            Assert.Equal(new byte[] { 0xF0, 0x41, 0x10, 0x00, 0x00, 0x64, 0x12, 0x18, 0x00, 0x20, 0x09, 0x40, 0x7F, 0xF7 },
                sysEx.BuildDT1(new byte[] { 0x18, 0x00, 0x20, 0x09 }, new byte[] { 0x40 }));
            // A sum that is already a multiple of 128 gives 0, not 128.
            Assert.Equal(0, sysEx.BuildDT1(new byte[] { 0x18, 0x00, 0x00, 0x68 }, new byte[0])[11]);
        }

        [Fact]
        public void RequestReadsBackWhatDT1Wrote()
        {
            MidiOutDevice mod = OpenOut();
            using (Integra7SysEx sysEx = new Integra7SysEx())
            {
                // OpenInput returns null on success and an error message otherwise.
                Assert.Null(sysEx.OpenInput("INTEGRA-7"));
                byte[] level = Integra7SysEx.StudioSetPartAddress(2);
                // Overwrites the last address byte with 0x09, the same offset the checksum test
                // writes to.
                level[3] = 0x09;
                Assert.Null(Integra7SysEx.SendLong(mod.handle, sysEx.BuildDT1(level, new byte[] { 77, 33 })));
                // Asks for 2 bytes and waits up to 1000 ms. The data should match the two bytes
                // just written.
                byte[] data = sysEx.Request(mod.handle, level, 2, 1000, out string error);
                Assert.Null(error);
                Assert.Equal(new byte[] { 77, 33 }, data);
            }
            // The output closes after the using block has disposed the input.
            mod.MidiOutClose();
        }

        [Fact]
        public void RequestErrorsNoInputAndUnknownPort()
        {
            MidiOutDevice mod = OpenOut();
            using (Integra7SysEx sysEx = new Integra7SysEx())
            {
                // No OpenInput has been made yet, so Request returns null and sets only the error
                // text.
                Assert.Null(sysEx.Request(mod.handle, Integra7SysEx.StudioSetCommonAddress, 16, 300, out string error));
                Assert.Equal("No Midi In device is open.", error);
                // An unknown port name gives an error and leaves the input closed.
                Assert.NotNull(sysEx.OpenInput("USB MIDI"));
                Assert.False(sysEx.IsInputOpen);

                Assert.Null(sysEx.OpenInput("INTEGRA-7"));
                sysEx.CloseInput();
                Assert.False(sysEx.IsInputOpen);
                // Closing and then reopening the same port must succeed.
                Assert.Null(sysEx.OpenInput("INTEGRA-7"));                   // closing freed it
            }
            mod.MidiOutClose();
        }

        [Fact]
        public void TemporaryToneNamesFollowThePartAndTheBank()
        {
            // Each case gives a part index and a bank number. The first two cases return name
            // lengths of 12 and 16. Bank 93 has no mapping and returns null.
            Assert.Equal(new byte[] { 0x19, 0x02, 0, 0 }, Integra7SysEx.TemporaryToneNameAddress(0, 89, out int length));
            Assert.Equal(12, length);
            Assert.Equal(new byte[] { 0x1C, 0x63, 0, 0 }, Integra7SysEx.TemporaryToneNameAddress(15, 88, out length));
            Assert.Equal(16, length);
            Assert.Equal(new byte[] { 0x1A, 0x10, 0, 0 }, Integra7SysEx.TemporaryToneNameAddress(4, 120, out length));
            Assert.Null(Integra7SysEx.TemporaryToneNameAddress(0, 93, out length));
        }
    }
}
