using System;

using System.IO;
using System.Windows;

namespace PRILAVIO
{
    public class ADPCMencoder
    {
        #region Tables
        /// <summary>
        /// Step index change for each 4-bit code; the sign bit (8) is ignored, so codes 0-3 lower
        /// the step and 4-7 raise it.
        /// </summary>
        private static readonly sbyte[] IndexTable =new sbyte[]  { 
            -1, -1, -1, -1, 2, 4, 6, 8,
            -1, -1, -1, -1, 2, 4, 6, 8
        };

        /// <summary>
        /// 89 quantiser step sizes, valid indexes 0 to 88.
        /// </summary>
        private static readonly ushort[] StepSizeTable = new ushort[] {
            7,8,9,10,11,12,13,14,16,17,						
            19,21,23,25,28,31,34,37,41,45,           		
            50,55,60,66,73,80,88,97,107,118,				
            130,143,157,173,190,209,230,253,279,307,				
            337,371,408,449,494,544,598,658,724,796,				
            876,963,1060,1166,1282,1411,1552,1707,1878,2066,				
            2272,2499,2749,3024,3327,3660,4026,					
            4428,4871,5358,5894,6484,7132,7845,8630,				
            9493,10442,11487,12635,13899,15289,16818,18500,			
            20350,22385,24623,27086,29794,32767 				
	    };
        #endregion

        public short[] rawSamples;//segnale da codificare
        public byte[] encodedSamples;//segnale codificato
        public short prevsample = 0;//ultimo campione decodificato
        public sbyte previndex=0;//ultimo index decodificato

        //coding
        public void Encode()//encode
	    {
		    if (rawSamples.Length<1) return;

		    // Two 4-bit codes per byte; an odd count rounds up, e.g. 5 samples give 3 bytes.
		    encodedSamples = new byte[(rawSamples.Length+1)/2];

		    int i;
		    int difference;

		    int sample = 0;
		    ushort step;
		    
		    // Encoder state always starts at sample 0 and index 0 for each call, independent of
		    // prevsample/previndex.
		    sbyte index = 0;

		    ushort codeword;

		    for (i = 0; i < rawSamples.Length; i++)
		    {		
			    // Step 1 - compute difference with previous value

			    step = StepSizeTable[index];

			    difference = rawSamples[i] - sample;
			    if (difference >= 0)
			    {
				    codeword = 0;
			    }
			    else
			    {
				    codeword = 8;
				    difference = -difference;
			    }

			    // Step 2 - Divide and clamp

			    ushort temp = step;

			    // Successive approximation: compares the difference against step, step/2 and
			    // step/4 to set bits 4, 2 and 1.
			    if (difference >= temp)			
			    {
				    codeword |= 4;
				    difference -= (short)temp;
			    }

			    temp >>= 1;
			    if (difference >= temp)
			    {
				    codeword |= 2;
				    difference -= (short)temp;
			    }

			    temp >>= 1;
			    if (difference >= temp)
			    {
				    codeword |= 1;
			    }

			    // Step 3 - Update previous sample

			    int diffq = step >> 3;	// diffq always positive

			    if ((codeword & 4) != 0)
				    diffq += step;
			    if ((codeword & 2) != 0)
				    diffq += step >> 1;
			    if ((codeword & 1) != 0)
				    diffq += step >> 2;

			    if ((codeword & 8) != 0)
				    sample -= diffq;
			    else
				    sample += diffq;

			    // Keeps the predicted sample within the 16-bit range.
			    if (sample > 32767)
				    sample = 32767;
			    else
			    {
				    if (sample < -32768)
					    sample = -32768;
			    }

			    // Step 4 - Update previous index

                index += IndexTable[codeword];
                // The index is held between 0 and 88.
                if (index < 0)
                    index = 0;

                if (index > 88)
                    index = 88;

			    // Step 5: Pack the sample into the resulting bytestream

			    // This is done by storing the first sample into the least
			    // significative nibble of a byte, then the second sample on top
			    // of it. So the first sample ends up as the low nibble of the
			    // first byte.

			    if ((i & 1) == 0)
				    encodedSamples[i/2] = (byte)(codeword & 0xF);
			    else
				    encodedSamples[i/2] += (byte)((codeword & 0xF) << 4);
		        }
	    }

        //decoding
        public void Decode(byte[] codeArr, ref short[] Decode)
	    {
		    int sample = 0;	// can accomodate also a negative value
		    sbyte index = 0;

		    int codes = codeArr.Length * 2;
		    Decode = new short[codes];

		    int outputindex=0;

		    int vpdiff;
		    int step;

		    // Two codes per byte, the low nibble first, as Encode packs them; the Decode array is
		    // made here with one sample per code.
		    while(outputindex < codes)
		    {	
			    short codeword = (short)((codeArr[outputindex / 2] >> ((outputindex & 1) * 4)) & 0xF);

			    // Decode the nibble
                step = StepSizeTable[index];

			    // The same difference as Encode's step 3.
			    vpdiff = step >> 3;
			    if ((codeword & 4) != 0)
				vpdiff += step;
			    if ((codeword & 2) != 0)
				vpdiff += step >> 1;
			    if ((codeword & 1) != 0)
				vpdiff += step >> 2;
    
			    // add or subtract to the sample decoded so far
			    if ((codeword & 8) != 0)
				    sample -= vpdiff;
			    else
				    sample += vpdiff;

			    // clamp if needed
			    if (sample > 32767)
				    sample = 32767;
			    else
			    {
				    if (sample < -32768)
					    sample = -32768;
			    }

			    // decode the next index
			    index= Convert.ToSByte(index + IndexTable[codeword]);
			    // Convert.ToSByte throws OverflowException if the sum leaves the sbyte range; the
			    // clamps below keep it within 0 to 88.
			    if (index < 0)
				    index = 0;

			    if (index > 88)
				    index = 88;
			    
			    // store 
	            Decode[outputindex]=Convert.ToInt16(sample); 
			    outputindex++;
		    }
	    }

        //storing
        public void Decode(byte code, ref short Decode)
	    {
            // Decodes one code using the state left by the previous call, so codes must be fed in
            // stream order.
            int sample = prevsample;
            sbyte index = previndex;	

            ushort step;

            // compute next estimate
            step = StepSizeTable[index];	

            // The same difference as Encode's step 3.
            int vpdiff = step >> 3;

            if ((code & 4) != 0) vpdiff += step;
            if ((code & 2) != 0) vpdiff += step >> 1;
            if ((code & 1) != 0) vpdiff += step >> 2;

                        
            // add or subtract to the sample decoded so far
            if ((code & 8) != 0)
                sample -= vpdiff;
            else
                sample += vpdiff;


            // clamp if needed
            if (sample > 32767)
                sample = 32767;
            else
            {
                if (sample < -32768)
                    sample = -32768;
            }

            // decode the next index
            index= Convert.ToSByte(index + IndexTable[code]);
         
            if (index < 0)
                index = 0;

            if (index > 88)
                index = 88;

            // Saves the state for the next call; resetting prevsample and previndex starts a new
            // stream.
            prevsample=(short)sample;
            previndex=index;

            Decode=(short)sample;

	    }

        #region load .wav file with 16 bit and 8 bit format
        /// <summary>
        /// Metodo che carica un file wav di input
        /// </summary>
        /// <param name="inputFilename">file wav di input</param>
        public bool OpenWavFile(string inputFilename)
        {
            bool result = false;
            try
            {
                using (FileStream fout = File.Open(inputFilename, FileMode.Open))
                {
                    // Assumes the fmt chunk comes right after the RIFF header and the data chunk
                    // right after fmt; no chunk IDs are checked.
                    BinaryReader binRfile = new BinaryReader(fout);

                    #region reading infos from wav file
                    //Header of Wave
                    int magicNumber = binRfile.ReadInt32();//RIFF
                    int fileSize = binRfile.ReadInt32();
                    int fileType = binRfile.ReadInt32();

                    //Format section
                    int FormatId = binRfile.ReadInt32();
                    int FormatSize = binRfile.ReadInt32();//Lenght of Format Data
                    int FormatCodes = binRfile.ReadInt16();
                    int FormatChannels = binRfile.ReadInt16();
                    int FormatSampleRate = binRfile.ReadInt32();
                    int FormatAverageBPS = binRfile.ReadInt32();
                    int FormatBlockAlign = binRfile.ReadInt16();
                    int FormatBitsPerSample = binRfile.ReadInt16();

                    //Miscellenious extension area
                    if (FormatSize == 18)
                    {
                        int FormatExtensionSize = binRfile.ReadInt16();
                        byte[] tempBytes = binRfile.ReadBytes(FormatExtensionSize);
                    }

                    //Data Section
                    int dataID = binRfile.ReadInt32();
                    int dataSize = binRfile.ReadInt32();
                    #endregion

                    //are read just wav files with this format
                    if (FormatSampleRate == 8000 && (FormatBitsPerSample == 16 || FormatBitsPerSample == 8))
                    {
                        int bps = FormatBitsPerSample / 8;
                        // Counts values over all channels, e.g. 16000 data bytes at 16 bits give
                        // 8000 values.
                        int numberOfSamples = dataSize / bps;

                        #region reading bits depending on number of format channels
                        switch (FormatChannels)
                        {
                            case 1:
                                {
                                    rawSamples = new short[numberOfSamples];
                                    if (FormatBitsPerSample == 16)
                                    {
                                        for (int i = 0; i < numberOfSamples; i++)
                                        {
                                            rawSamples[i] = binRfile.ReadInt16();
                                        }
                                    }
                                    else //8bits
                                    {
                                        for (int i = 0; i < numberOfSamples; i++)
                                        {

                                            // 8-bit WAV is unsigned with 128 as silence; e.g. byte
                                            // 255 becomes 127 and then 32767, byte 0 becomes -128
                                            // and then -32768.
                                            rawSamples[i] = (short)(binRfile.ReadByte() - 128);
                                            if (rawSamples[i] > 0)
                                            {
                                                rawSamples[i] = (short)(rawSamples[i] * 32767 / 127);
                                            }
                                            else
                                            {
                                                rawSamples[i] = (short)(rawSamples[i] * 256);
                                            }
                                        }
                                    }
                                    break;
                                }
                            default:
                                {
                                    rawSamples = new short[numberOfSamples / 2];
                                    if (FormatBitsPerSample == 16)
                                    {
                                        // Averages each left/right pair into one mono value.
                                        for (int i = 0; i < numberOfSamples; i += 2)
                                        {
                                            rawSamples[i / 2] = (short)((binRfile.ReadInt16() + binRfile.ReadInt16()) / 2);
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < numberOfSamples; i += 2)
                                        {

                                            // Unsigned bytes with 128 as silence, as in the mono branch.
                                            rawSamples[i / 2] = (short)((binRfile.ReadByte() - 128 + binRfile.ReadByte() - 128) / 2);

                                            if (rawSamples[i / 2] > 0)
                                            {
                                                rawSamples[i / 2] = (short)(rawSamples[i / 2] * 32767f / 127f);
                                            }
                                            else
                                            {
                                                rawSamples[i / 2] = (short)(rawSamples[i / 2] * 256);
                                            }
                                        }
                                    }
                                    break;
                                }
                        }

                        #endregion
                        result = true; //wav file correctly opened

                    }
                    else
                    {
                        MessageBox.Show("Error opening " + inputFilename +":\nOnly 8KHz and 8 / 16bit wav files are supported!",
                            "",MessageBoxButton.OK,MessageBoxImage.Hand);

                    }
                    return result;
                }
            }
            catch
            {
                MessageBox.Show("Error opening " + inputFilename +":\nIt's not possible to read the input file!",
                            "", MessageBoxButton.OK, MessageBoxImage.Hand);
                
                return false;
            }

        }
        #endregion
    }
}
