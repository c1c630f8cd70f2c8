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

        public static short decodeADPCM(byte code, ref ADPCMState state)
        {
            int step = ADPCMencoder.StepSizeTable[state.index];

            int diffq = step >> 3;
            if ((code & 4) != 0)
                diffq += step;
            if ((code & 2) != 0)
                diffq += step >> 1;
            if ((code & 1) != 0)
                diffq += step >> 2;

            if ((code & 8) != 0)
                state.valprev -= diffq;
            else
                state.valprev += diffq;

            if (state.valprev > 32767)
                state.valprev = 32767;
            else if (state.valprev < -32768)
                state.valprev = -32768;

            // Held between 0 and 88, as in the encoder.
            state.index += ADPCMencoder.IndexTable[code & 0xF];
            if (state.index < 0)
                state.index = 0;
            if (state.index > 88)
                state.index = 88;

            return (short)state.valprev;
        }
    }
}
