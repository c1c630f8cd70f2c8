/*
 * Holds one option's format, size, repetition, bit, address and extra text as public fields filled
 * by a constructor.
 */
namespace PRILAVIO
{
    public class OptionMapping
    {
        public Format Format;
        public uint Size;
        public int Repetition;
        public int Bit;
        public uint Address;
        public string Extra;

        /// <summary>
        /// Each argument is stored as given, with no range checks.
        /// </summary>
        public OptionMapping(Format format, uint size, int repetition, int bit, uint address, string extra)
        {
            this.Format = format;
            this.Size = size;
            this.Repetition = repetition;
            this.Bit = bit;
            this.Address = address;
            this.Extra = extra;
        }
    }
}
