namespace MidiControl
{
    /// <summary>Data carried by a tone drag-and-drop.</summary>
    internal class PatchDragData
    {
        /// <summary>
        /// Fields of a dragged tone; the bank MSB, LSB and patch number identify it.
        /// </summary>
        public string Row;
        public uint Msb;
        public uint Lsb;
        public uint Patch;
        public string Name;
    }
}
