using System;
using System.IO;
using PRILAVIO;
using Xunit;

namespace PRILAVIO.Tests
{
    public class ADPCMencoderTests
    {
        // A PCM WAV file as OpenWavFile reads it: RIFF, fmt (16 bytes), data.
        internal static string ScriviWav(short[] campioni, int sampleRate)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                w.Write(0x46464952); w.Write(36 + campioni.Length * 2); w.Write(0x45564157);
                w.Write(0x20746D66); w.Write(16); w.Write((short)1); w.Write((short)1);
                w.Write(sampleRate); w.Write(sampleRate * 2); w.Write((short)2); w.Write((short)16);
                w.Write(0x61746164); w.Write(campioni.Length * 2);
                foreach (short c in campioni) w.Write(c);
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
            Assert.False(new ADPCMencoder().OpenWavFile(Path.Combine(Path.GetTempPath(), "manca.wav")));
        }

        [Fact]
        public void Encode_DueCodiciPerByteIlPrimoNelNibbleBasso()
        {
            // From state 0: +8000 gives code 7 (step 7), then the index jumps to 50 (step 876);
            // -8000 from the predicted 13 gives code 15.
            ADPCMencoder enc = new ADPCMencoder { rawSamples = new short[] { 8000, -8000, 8000 } };
            enc.Encode();
            Assert.Equal(new byte[] { 0xF7, 0x07 }, enc.encodedSamples);
        }
    }
}
