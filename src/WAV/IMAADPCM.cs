using PRILAVIO;

namespace WAV
{
    /// <summary>
    /// Decoder for the 4-bit codes of ADPCMencoder: it rebuilds each sample exactly as the encoder
    /// predicts it, so the codes must be fed in stream order, first sample of a byte (low nibble)
    /// first.
    /// </summary>
    public class IMAADPCM
    {
        /// <summary>
        /// Predicted sample and step index; both start at 0, as the encoder's do.
        /// </summary>
        public struct ADPCMState
        {
            public int valprev;
            public int index;
        }

        /// <summary>
        /// Decodes one code with ADPCMencoder's own decoder, carrying its state in and out.
        /// </summary>
        public static short decodeADPCM(byte code, ref ADPCMState state)
        {
            ADPCMencoder decoder = new ADPCMencoder { prevsample = (short)state.valprev, previndex = (sbyte)state.index };
            short sample = 0;
            decoder.Decode(code, ref sample);
            state.valprev = decoder.prevsample;
            state.index = decoder.previndex;
            return sample;
        }
    }
}
