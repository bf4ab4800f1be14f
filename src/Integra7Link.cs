using System;
using System.Collections.Generic;

namespace MidiControl
{
    // Shared link to the Integra-7 for the part designer forms: how to send a value to the current
    // location and to refresh the dependent pages. The studio set's Part SysEx addresses are 0-15.
    public class Integra7Link
    {
        // WriteData sends a SysEx write to an address, ReadData sends an RQ1 and returns the reply.
        public Func<byte[], byte[], string> WriteData;
        public Func<byte[], int, byte[]> ReadData;

        public Action RefreshParts;          // ask the designer to re-read its Parts
        public Action<int> SelectStudioSet;  // move a list to a given Studio Set

        // The Studio Set names and tone names from the designer's own tables, so no form has to keep
        // a tone list of its own.
        public Func<int, string> StudioSetName;
        public Func<int, int, int, string> ToneName;

        // This Integra-7's SysEx device id, and the shared backup folder, so the per-Part forms can
        // read a whole Part into memory and write it out to a file without re-picking a location.
        public Func<byte> DeviceId;
        public Func<string> GetBackupFolder;
        public Action<string> SetBackupFolder;

        public static byte[] Offset(byte[] address, int offset)
        {
            // SysEx addresses are 7-bit bytes stringing four together; offsetting the whole 28-bit
            // value carries into the next byte rather than wrapping.
            int value = (address[0] << 21) | (address[1] << 14) | (address[2] << 7) | address[3];
            value += offset;
            // Each byte is masked to 7 bits as SysEx data bytes need. A total past 28 bits is not
            // caught.
            return new byte[] { (byte)((value >> 21) & 0x7F), (byte)((value >> 14) & 0x7F), (byte)((value >> 7) & 0x7F), (byte)(value & 0x7F) };
        }

        public string Write(byte[] block, int offset, params byte[] data)
        {
            // An error is returned as text and null means success; forms show it in a status line.
            return WriteData == null ? "Not connected." : WriteData(Offset(block, offset), data);
        }

        public byte[] Read(byte[] block, int size)
        {
            // Returns null when no reader is set, the same as a failed read, so callers must check
            // for null.
            return ReadData == null ? null : ReadData(block, size);
        }

        public static readonly byte[] SetupStudioSet = { 0x01, 0x00, 0x00, 0x04 };   // which Studio Set is current
        public static readonly byte[] SystemCommon = { 0x02, 0x00, 0x00, 0x00 };      // system common; offset 04 = master key shift, 05 = master level
        public static readonly byte[] StudioSetCommon = { 0x18, 0x00, 0x00, 0x00 };   // offset 63 = solo part, 64 = reverb switch, 65 = chorus switch, 66 = master EQ switch
        public static readonly byte[] StudioSetChorus = { 0x18, 0x00, 0x04, 0x00 };   // 84 bytes: type, level, ...
        public static readonly byte[] StudioSetReverb = { 0x18, 0x00, 0x06, 0x00 };   // 99 bytes: type, level, ...
        public static readonly byte[] StudioSetMasterEq = { 0x18, 0x00, 0x09, 0x00 }; // the studio set's own EQ
        public static readonly string[] OutputNames = { "A", "B", "C", "D", "1", "2", "3", "4", "5", "6", "7", "8" };

        public const int SystemCommonSize = 47;
        public const int StudioSetCommonSize = 84;
        public const byte SystemMasterKeyShift = 0x04, SystemMasterLevel = 0x05;

        // The sixteen studio set parts each start at the same relative place and spread evenly.
        public static byte[] StudioSetPart(int part) => new byte[] { 0x18, 0x00, (byte)(0x20 + part), 0x00 };
        public const int StudioSetChorusSize = 84;
        public const int StudioSetReverbSize = 99;
        public const int StudioSetMasterEqSize = 7;
        public const int StudioSetPartEqSize = 8;
        public static byte[] StudioSetPartEq(int part) => new byte[] { 0x18, 0x00, (byte)(0x50 + part), 0x00 };

        // The whole current Studio Set description as (address block, length) pairs.
        public static List<Tuple<byte[], int>> StudioSetBlocks()
        {
            List<Tuple<byte[], int>> blocks = new List<Tuple<byte[], int>>
            {
                Tuple.Create(StudioSetCommon, StudioSetCommonSize),
                Tuple.Create(StudioSetChorus, StudioSetChorusSize),
                Tuple.Create(StudioSetReverb, StudioSetReverbSize),
                Tuple.Create(new byte[] { 0x18, 0x00, 0x08, 0 }, 16),
                Tuple.Create(StudioSetMasterEq, StudioSetMasterEqSize),
            };
            // Sixteen one-byte blocks at 18 00 10..1F 00, read one per part.
            for (int i = 0; i < 16; i++) blocks.Add(Tuple.Create(new byte[] { 0x18, 0x00, (byte)(0x10 + i), 0 }, 1));
            for (int i = 0; i < 16; i++) blocks.Add(Tuple.Create(StudioSetPart(i), StudioSetPartSize));
            for (int i = 0; i < 16; i++) blocks.Add(Tuple.Create(StudioSetPartEq(i), StudioSetPartEqSize));
            return blocks;
        }

        // Structural fields of one studio set part: RX channel, RX switch, the tone number (MSB, LSB,
        // PC), level, pan, tune, note range, fades, sends and output assign.
        public const int StudioSetPartSize = 77;
        public const byte PartReceiveChannel = 0x00, PartReceiveSwitch = 0x01, PartBankMsb = 0x06,
            PartBankLsb = 0x07, PartProgram = 0x08, PartLevel = 0x09, PartPan = 0x0A,
            PartCoarseTune = 0x0B, PartFineTune = 0x0C, PartMonoPoly = 0x0D, PartLegato = 0x0E,
            PartBendRange = 0x0F, PartPortaSwitch = 0x10, PartPortaTime = 0x11, PartOctaveShift = 0x1B,
            PartKeyLower = 0x1D, PartKeyUpper = 0x1E, PartKeyFadeLower = 0x1F, PartKeyFadeUpper = 0x20,
            PartVelLower = 0x21, PartVelUpper = 0x22, PartVelFadeLower = 0x23, PartVelFadeUpper = 0x24,
            PartMute = 0x25, PartChorusSend = 0x27, PartReverbSend = 0x28, PartOutputAssign = 0x29;
        public const byte CommonSoloPart = 0x3F;
        public const byte CommonReverbSwitch = 0x40, CommonChorusSwitch = 0x41, CommonMasterEqSwitch = 0x42;

        public static string NoteName(int note)
        {
            string[] names = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
            note = Math.Max(0, Math.Min(127, note));
            // Octave numbers start with note 0 as C-1, so note 60 is C4.
            return names[note % 12] + ((note / 12) - 1);
        }
    }
}
