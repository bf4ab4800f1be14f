/*
 * Stores a patch as bank MSB, bank LSB, patch number and name, converting to and from a
 * pipe-separated setting string and formatting combo box text.
 */
using System;

namespace MidiControl
{
    public class SavedIntegra7Patch
    {
        public uint Msb;
        public uint Lsb;
        public uint Patch;
        public string Name;

        public string ToSettingValue()
        {
            return Msb.ToString() + "|" + Lsb.ToString() + "|" + Patch.ToString() + "|" + Name;
        }

        public static SavedIntegra7Patch FromSettingValue(string value)
        {
            // Parts past the third are joined back, so a name containing a pipe survives:
            // 87|64|5|A|B reads back with name A|B. Fewer than four parts or a non-numeric number
            // gives null.
            string[] parts = value.Split(new char[] { '|' });
            if (parts.Length < 4) return null;

            uint msb;
            uint lsb;
            uint patch;
            if (!uint.TryParse(parts[0], out msb) || !uint.TryParse(parts[1], out lsb) || !uint.TryParse(parts[2], out patch)) return null;

            string name = string.Join("|", parts, 3, parts.Length - 3);
            return new SavedIntegra7Patch { Msb = msb, Lsb = lsb, Patch = patch, Name = name };
        }

        public string ToComboBoxText()
        {
            return Msb.ToString() + ":" + Lsb.ToString() + "   " + Patch.ToString() + "   " + Name;
        }
    }
}
