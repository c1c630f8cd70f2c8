/*
 * Checks BRASATEC_Function's bit helpers on single bytes and on 32-bit masks, its base conversion,
 * and the round trip of EncryptString through DecryptString.
 */
using PRILAVIO;
using Xunit;

namespace PRILAVIO.Tests
{
    public class BRASATEC_FunctionTests
    {
        [Fact]
        public void Bit_LeggeEImpostaUnSoloBit()
        {
            Assert.True(BRASATEC_Function.IsBitSet(0x08, 3));
            // 0xF7 has every bit set except bit 3, so only bit 3 decides the result.
            Assert.False(BRASATEC_Function.IsBitSet(0xF7, 3));
            // Setting bit 3 adds 0x08: 0x81 becomes 0x89, and clearing it goes back to 0x81.
            Assert.Equal(0x89, BRASATEC_Function.SetBit(0x81, 3, true));
            Assert.Equal(0x81, BRASATEC_Function.SetBit(0x89, 3, false));

            // Bits 0 and 31 together give 0x80000001, and clearing bit 31 leaves 1.
            uint mask = BRASATEC_Function.SetBit32(BRASATEC_Function.SetBit32(0, 0, true), 31, true);
            Assert.Equal(0x80000001u, mask);
            Assert.True(BRASATEC_Function.IsBitSet32(mask, 31));
            Assert.False(BRASATEC_Function.IsBitSet32(mask, 30));
            Assert.Equal(1u, BRASATEC_Function.SetBit32(mask, 31, false));
        }

        [Fact]
        public void ConvertAny2Any_MaiuscoloSenzaZeriSuTuttoIlRangeUint()
        {
            Assert.Equal("FF", BRASATEC_Function.ConvertAny2Any("255", 10, 16));
            // The maximum uint value comes out in upper case with no leading zeros, and 0 stays
            // "0".
            Assert.Equal("FFFFFFFF", BRASATEC_Function.ConvertAny2Any("4294967295", 10, 16));
            Assert.Equal("255", BRASATEC_Function.ConvertAny2Any("FF", 16, 10));
            Assert.Equal("0", BRASATEC_Function.ConvertAny2Any("0", 10, 16));
        }

        [Fact]
        public void EncryptString_SiDecifraENonHaApici()
        {
            // The text holds an apostrophe and accented letters; the cipher text must contain no
            // apostrophe yet still decrypt back exactly.
            string testo = "002'password' àè";
            string cifrato = BRASATEC_Function.EncryptString(testo);
            Assert.DoesNotContain("'", cifrato);
            Assert.NotEqual(testo, cifrato);
            Assert.Equal(testo, BRASATEC_Function.DecryptString(cifrato));
        }
    }
}
