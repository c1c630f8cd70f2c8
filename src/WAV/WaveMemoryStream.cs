/*
 * Writes the RIFF header, the fmt chunk and the data chunk header ahead of the raw samples in one
 * MemoryStream, then exposes that stream rewound to its start.
 */
using System.IO;
using System.Text;

namespace WAV
{
    /// <summary>
    /// A PCM RIFF/WAVE file in memory (44-byte header, then the samples), ready for SoundPlayer.
    /// </summary>
    public class WaveMemoryStream
    {
        public Stream _waveStream;

        public WaveMemoryStream(byte[] pcm, int sampleRate, int bitsPerSample, int channels)
        {
            // Bytes per sample frame; for example, 2 channels of 16 bits give 4.
            int blockAlign = channels * bitsPerSample / 8;
            MemoryStream ms = new MemoryStream(44 + pcm.Length);
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            // Counts everything after this field: 4 bytes for "WAVE", 24 for the fmt chunk and 8
            // for the data chunk header, then the samples.
            w.Write(36 + pcm.Length);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)channels);
            w.Write(sampleRate);
            w.Write(sampleRate * blockAlign);
            w.Write((short)blockAlign);
            w.Write((short)bitsPerSample);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(pcm.Length);
            w.Write(pcm);
            w.Flush();
            ms.Position = 0;
            _waveStream = ms;
        }
    }
}
