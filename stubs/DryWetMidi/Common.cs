// Stand-in for Melanchall.DryWetMidi (not served by the package registry): the numbers it uses.
namespace Melanchall.DryWetMidi.Common
{
    public struct FourBitNumber
    {
        private readonly byte value;
        /// <summary>
        /// Keeps only the low four bits; DryWetMidi throws on values above 15.
        /// </summary>
        private FourBitNumber(byte value) { this.value = (byte)(value & 0x0F); }
        public static explicit operator FourBitNumber(byte value) { return new FourBitNumber(value); }
        public static implicit operator byte(FourBitNumber number) { return number.value; }
    }

    public struct SevenBitNumber
    {
        private readonly byte value;
        private SevenBitNumber(byte value) { this.value = (byte)(value & 0x7F); }
        public static explicit operator SevenBitNumber(byte value) { return new SevenBitNumber(value); }
        public static implicit operator byte(SevenBitNumber number) { return number.value; }
    }
}
