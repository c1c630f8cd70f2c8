/*
 * Checks that the WAV.IMAADPCM decoder follows ADPCMencoder's predictions and reproduces a tone
 * within a bound. It also checks that ADPCMencoder's own array Decode and per-code Decode agree
 * with it, and that WaveMemoryStream writes a 44-byte PCM WAV header before the data. Decodifica
 * carries one decoder state through the whole stream, just as the encoder keeps one state across
 * all samples.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PRILAVIO;
using Xunit;

namespace PRILAVIO.Tests
{
    public class WavTests
    {
        // Decodes as ucVoiceMsg plays: each byte low nibble first.
        private static short[] Decodifica(byte[] codici)
        {
            WAV.IMAADPCM.ADPCMState stato = new WAV.IMAADPCM.ADPCMState();
            // Each byte yields two samples; with an odd sample count the last sample comes from
            // the unused high nibble.
            short[] pcm = new short[codici.Length * 2];
            for (int i = 0; i < codici.Length; i++)
            {
                pcm[i * 2] = WAV.IMAADPCM.decodeADPCM((byte)(codici[i] & 0x0F), ref stato);
                pcm[i * 2 + 1] = WAV.IMAADPCM.decodeADPCM((byte)(codici[i] >> 4), ref stato);
            }
            return pcm;
        }

        [Fact]
        public void DecodeADPCM_RifaLaPredizioneDellEncoderESegueIlTono()
        {
            // The encoder's predictions for +8000, -8000, +8000 from its start state: step 7 gives
            // 11, then index 8 (step 16) gives -19, then index 16 (step 34) gives 44.
            ADPCMencoder enc = new ADPCMencoder { rawSamples = new short[] { 8000, -8000, 8000 } };
            enc.Encode();
            // Only three values are compared, because a fourth would come from the unused high
            // nibble.
            Assert.Equal(new short[] { 11, -19, 44 }, Decodifica(enc.encodedSamples).Take(3));

            // A loud tone and a quiet one, which needs the small steps.
            foreach (int ampiezza in new[] { 8000, 100 })
            {
                // One second of a 440 Hz tone at 8000 samples per second.
                short[] tono = Enumerable.Range(0, 8000).Select(n => (short)(ampiezza * Math.Sin(2 * Math.PI * 440 * n / 8000))).ToArray();
                enc = new ADPCMencoder();
                Assert.True(enc.OpenWavFile(ADPCMencoderTests.ScriviWav(tono, 8000)));
                enc.Encode();
                short[] pcm = Decodifica(enc.encodedSamples);
                // The RMS error is taken over samples 100 to 7999, leaving out the first 100 while
                // the step size adapts from the start state.
                double errore = Math.Sqrt(Enumerable.Range(100, 7900).Average(n => Math.Pow(pcm[n] - tono[n], 2)));
                // The bound scales with the amplitude: 800 for the loud tone and 10 for the quiet
                // one.
                Assert.True(errore < ampiezza / 10, "RMS error " + errore);

                // ADPCMencoder's own decoders give the same samples: the whole array, and one code
                // at a time in stream order.
                short[] array = null;
                enc.Decode(enc.encodedSamples, ref array);
                Assert.Equal(pcm, array);
                short campione = 0;
                Assert.Equal(pcm, Enumerable.Range(0, pcm.Length).Select(n =>
                {
                    // Sample n is in byte n / 2, in the low nibble when n is even, so n = 3 reads
                    // the high nibble of byte 1. Decode must carry its state from one call to the
                    // next.
                    enc.Decode((byte)((enc.encodedSamples[n / 2] >> (n % 2 * 4)) & 0xF), ref campione);
                    return campione;
                }));
            }
        }

        [Fact]
        public void WaveMemoryStream_IntestazionePcmEDati()
        {
            byte[] pcm = { 1, 2, 3, 4, 5, 6 };
            Stream s = new WAV.WaveMemoryStream(pcm, 8000, 16, 1)._waveStream;
            // The stream must come back rewound to position 0.
            Assert.Equal(0, s.Position);
            BinaryReader r = new BinaryReader(s);
            Assert.Equal("RIFF", Encoding.ASCII.GetString(r.ReadBytes(4)));
            Assert.Equal(36 + pcm.Length, r.ReadInt32());
            Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(r.ReadBytes(8)));
            Assert.Equal(16, r.ReadInt32());
            Assert.Equal(1, r.ReadInt16());
            Assert.Equal(1, r.ReadInt16());
            Assert.Equal(8000, r.ReadInt32());
            // 8000 × 16 / 8 × 1 = 16000 bytes per second, with a block align of 2.
            Assert.Equal(16000, r.ReadInt32());
            Assert.Equal(2, r.ReadInt16());
            Assert.Equal(16, r.ReadInt16());
            Assert.Equal("data", Encoding.ASCII.GetString(r.ReadBytes(4)));
            Assert.Equal(pcm.Length, r.ReadInt32());
            // Asking for 100 bytes returns only the 6 data bytes, so nothing follows the data.
            Assert.Equal(pcm, r.ReadBytes(100));
        }
    }
}
