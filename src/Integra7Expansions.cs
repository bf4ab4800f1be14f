/*
 * Keeps a fixed table of 19 expansions, codes 1 to 19, each with an inclusive range of tone-list
 * rows, and looks entries up by code or by row number. SlotText turns a slot's code into text.
 * Code 0, or any code not in the table, reads as empty or not identified.
 */
using System.Linq;

namespace MidiControl
{
    /// <summary>An expansion the Integra-7 can load into a slot, and the tone-list rows of its banks.</summary>
    public class Integra7Expansion
    {
        public int Code;
        public string Id;
        public string Name;
        /// <summary>
        /// Both bounds are inclusive; a range of one row has equal first and last values.
        /// </summary>
        public int FirstToneRow;
        public int LastToneRow;
        public string DisplayName { get { return Id + " " + Name; } }
    }

    /// <summary>The expansions by their slot code (0 = empty slot).</summary>
    public static class Integra7Expansions
    {
        public static readonly string[] SlotLetters = { "A", "B", "C", "D" };

        /// <summary>
        /// The ranges don't overlap and run upward without gaps from row 36 to row 79, so each row
        /// in that span maps to exactly one entry.
        /// </summary>
        public static readonly Integra7Expansion[] All =
        {
            Make(1, "SRX-01", "Dynamic Drum Kits", 36, 37),
            Make(2, "SRX-02", "Concert Piano", 38, 38),
            Make(3, "SRX-03", "Studio SRX", 39, 40),
            Make(4, "SRX-04", "Symphonique Strings", 41, 41),
            Make(5, "SRX-05", "Supreme Dance", 42, 45),
            Make(6, "SRX-06", "Complete Orchestra", 46, 50),
            Make(7, "SRX-07", "Ultimate Keys", 51, 55),
            Make(8, "SRX-08", "Platinum Trax", 56, 60),
            Make(9, "SRX-09", "World Collection", 61, 65),
            Make(10, "SRX-10", "Big Brass Ensemble", 66, 66),
            Make(11, "SRX-11", "Complete Piano", 67, 67),
            Make(12, "SRX-12", "Classic EPs", 68, 68),
            Make(13, "ExSN1", "Ethnic", 69, 69),
            Make(14, "ExSN2", "Wood Winds", 70, 70),
            Make(15, "ExSN3", "Session", 71, 71),
            Make(16, "ExSN4", "Acoustic Guitar", 72, 72),
            Make(17, "ExSN5", "Brass", 73, 73),
            Make(18, "ExSN6", "SFX", 74, 74),
            Make(19, "ExPCM", "HQ GM2 + HQ PCM", 75, 79),
        };

        private static Integra7Expansion Make(int code, string id, string name, int first, int last)
        {
            return new Integra7Expansion { Code = code, Id = id, Name = name, FirstToneRow = first, LastToneRow = last };
        }

        public static Integra7Expansion ByCode(int code)
        {
            return All.FirstOrDefault(e => e.Code == code);
        }

        public static Integra7Expansion ByToneRow(int row)
        {
            // Returns the first entry whose range holds the row, or null outside 36-79; row 43,
            // for example, falls in 42-45 and gives code 5.
            return All.FirstOrDefault(e => row >= e.FirstToneRow && row <= e.LastToneRow);
        }

        public static string SlotText(int code)
        {
            Integra7Expansion e = ByCode(code);
            return e == null ? "(empty / not identified)" : e.DisplayName;
        }
    }
}
