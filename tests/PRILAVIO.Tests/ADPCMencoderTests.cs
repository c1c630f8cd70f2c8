/*
 * Checks that ADPCMencoder.OpenWavFile loads only 8 kHz PCM WAV files into rawSamples, and that it
 * turns stereo and 8-bit data into one 16-bit value per frame. It also checks that Encode packs
 * two 4-bit codes into each byte. ScriviWav writes the temporary WAV inputs, and WavTests reuses
 * it for its own files.
 */
using System;
using System.IO;
using System.Linq;
using PRILAVIO;
using Xunit;

namespace PRILAVIO.Tests
{
    public class ADPCMencoderTests
    {
        // A PCM WAV file as OpenWavFile reads it: RIFF, fmt (16 bytes), data.
        internal static string ScriviWav(short[] campioni, int sampleRate)
        {
            return ScriviWav(campioni.SelectMany(BitConverter.GetBytes).ToArray(), sampleRate, 1, 16);
        }

        private static string ScriviWav(byte[] dati, int sampleRate, short canali, short bit)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                // The RIFF size counts everything after its own 8-byte preamble: 4 bytes of form
                // tag, 24 bytes of fmt chunk and 8 bytes of data header, hence 36 plus the data
                // length.
                w.Write(0x46464952); w.Write(36 + dati.Length); w.Write(0x45564157);
                w.Write(0x20746D66); w.Write(16); w.Write((short)1); w.Write(canali);
                // Byte rate and block align are derived from the format: 8000 Hz, mono, 16-bit
                // gives 8000 × 1 × 16 / 8 = 16000 and 1 × 16 / 8 = 2.
                w.Write(sampleRate); w.Write(sampleRate * canali * bit / 8); w.Write((short)(canali * bit / 8)); w.Write(bit);
                w.Write(0x61746164); w.Write(dati.Length);
                w.Write(dati);
            }
            return file;
        }

        [Fact]
        public void OpenWavFile_Accetta8kHzERifiuta44kHz()
        {
            short[] campioni = { 0, 1000, -1000, 32767, -32768 };
            ADPCMencoder enc = new ADPCMencoder();
            Assert.True(enc.OpenWavFile(ScriviWav(campioni, 8000)));
            Assert.Equal(campioni, enc.rawSamples);

            Assert.False(new ADPCMencoder().OpenWavFile(ScriviWav(campioni, 44100)));
            // A path that doesn't exist must give false rather than an exception.
            Assert.False(new ADPCMencoder().OpenWavFile(Path.Combine(Path.GetTempPath(), "manca.wav")));

            // Stereo is averaged to one value per frame; 8-bit data is unsigned with 128 as silence.
            enc = new ADPCMencoder();
            Assert.True(enc.OpenWavFile(ScriviWav(new short[] { 1000, 3000, -2000, -4000 }.SelectMany(BitConverter.GetBytes).ToArray(), 8000, 2, 16)));
            // The frames (1000, 3000) and (-2000, -4000) average to 2000 and -3000.
            Assert.Equal(new short[] { 2000, -3000 }, enc.rawSamples);
            Assert.True(enc.OpenWavFile(ScriviWav(new byte[] { 255, 255, 0, 0, 128, 128 }, 8000, 2, 8)));
            // The bytes 255, 0 and 128 must map to the two extremes and to zero.
            Assert.Equal(new short[] { 32767, -32768, 0 }, enc.rawSamples);
        }

        [Fact]
        public void Encode_DueCodiciPerByteIlPrimoNelNibbleBasso()
        {
            // From state 0: +8000 gives code 7 (step 7, predicted 11), then the index goes to 8
            // (step 16); -8000 from 11 gives code 15.
            ADPCMencoder enc = new ADPCMencoder { rawSamples = new short[] { 8000, -8000, 8000 } };
            enc.Encode();
            // Three samples give three codes, so the third fills the low nibble of the second byte
            // and that byte's high nibble stays 0.
            Assert.Equal(new byte[] { 0xF7, 0x07 }, enc.encodedSamples);
        }
    }
}
