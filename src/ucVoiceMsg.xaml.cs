/*
 * A WPF user control that edits one voice-message slot of the shared Brasatec_Struct. It shows the
 * slot's label and whether it holds audio, and fills the slot's Samples from a WAV file through
 * the ADPCM encoder or from the text-to-speech dialog. Playback decodes the stored 4-bit IMA ADPCM
 * codes into 16-bit mono PCM at 8000 Hz. Delete clears the slot. The label is written back only on
 * unload. CompattaIndirizziVoiceMsg packs the Start and End addresses of the filled slots one
 * after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

using Microsoft.Win32;

namespace PRILAVIO {
    /// <summary>
    /// Logica di interazione per ucVoiceMsg.xaml
    /// </summary>
    /// 
    public partial class ucVoiceMsg : UserControl {

        public Brasatec_Struct _BRASATEC_Struct;

        public int _index = 0;

        string Filename = "";

        public globaldatatype _DatiGlobali = new globaldatatype();

        /*** CHIAMATA DLL "MESSAGGI.DLL" ***/
        [DllImport("Messaggi.DLL", EntryPoint = "play_message", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern bool play_message( byte[] bufmsg, int length, int NMess,[In, Out, MarshalAs(UnmanagedType.AnsiBStr)] string Canale);

        public ucVoiceMsg(ref Brasatec_Struct BRASATEC_Struct, int index, globaldatatype DatiGlobali)
        {
            InitializeComponent();

            _DatiGlobali = DatiGlobali;
            _BRASATEC_Struct = BRASATEC_Struct;
            _index = index;

            StructToForm(_index);
            ImpostaLingua();
        }

        private void ucVoiceMsg_Initialized(object sender, EventArgs e)
        {

        }

        private void ucVoiceMsgWin_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        public void ImpostaLingua()
        {
            // Captions come from section 700 of the global string table, entries 101 to 105.
            lblLabel.Content = StringheFunct.CercaStringa(700, _DatiGlobali.StringheGlobali, 101);
            btnLoad.ToolTip = StringheFunct.CercaStringa(700, _DatiGlobali.StringheGlobali, 102);
            btnTextSpeach.ToolTip = StringheFunct.CercaStringa(700, _DatiGlobali.StringheGlobali, 103);
            btnPlay.ToolTip = StringheFunct.CercaStringa(700, _DatiGlobali.StringheGlobali, 104);
            btnDelete.ToolTip = StringheFunct.CercaStringa(700, _DatiGlobali.StringheGlobali, 105);
        }

        public void StructToForm(int _index)
        {
            // Visualizzo Numero
            lblNum.Content = Convert.ToString(_index + 1);
            // Visualizzo Label
            txtLabel.Text = _BRASATEC_Struct.VoiceMsg[_index].Label;

            // Messaggio Presente
            if ((_BRASATEC_Struct.VoiceMsg[_index].Samples != null)) {
                // Play is enabled and the edit icon shown only when the slot already holds
                // samples; otherwise both stay as the XAML sets them.
                imgEdit.Source = new BitmapImage(new Uri("/Image/Edit.png", UriKind.Relative));
                btnPlay.IsEnabled = true;
                btnPlay.Refresh();
            }

            // Slots 0 to 5, shown as 1 to 6, have delete, load, text-to-speech and label editing
            // disabled, so their audio and label cannot be changed here.
            if (_index < 6) {
                btnDelete.IsEnabled = false;
                btnTextSpeach.IsEnabled = false;
                btnLoad.IsEnabled = false;
                txtLabel.IsEnabled = false;
            }
        }

        public void FormToStruct(int _index)
        {
            // Aggiorno Label
            _BRASATEC_Struct.VoiceMsg[_index].Label = txtLabel.Text;
        }

        private void UserControl_Unloaded(object sender,RoutedEventArgs e)
        {
            // Aggiornamento label
            this.FormToStruct(_index);
        }

        /// <summary>
        /// Gestione click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // With no samples CompattaIndirizziVoiceMsg skips the slot; Start and End go to 0 as
            // well.
            _BRASATEC_Struct.VoiceMsg[_index].Samples = null;
            _BRASATEC_Struct.VoiceMsg[_index].Start = 0;
            _BRASATEC_Struct.VoiceMsg[_index].End = 0;
            _BRASATEC_Struct.VoiceMsg[_index].Label = "";
            txtLabel.Text = "";

            // The icon and play button go back to the empty-slot look. Play must stay disabled
            // here because btnPlay_Click reads Samples without a null check.
            imgEdit.Source = new BitmapImage(new Uri("/Image/NoEdit.png", UriKind.Relative));
            btnPlay.IsEnabled = false;
            btnPlay.Refresh();
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            // Generazione dell'albero dei path
            OpenFileDialog of = new OpenFileDialog();
            of.Filter = "Wav files (*.wav)|*.wav";

            if (of.ShowDialog() == true) {

                // Estraggo Filename
                Filename = of.FileName;
                // If encoding fails, the slot keeps its previous samples and the buttons are left
                // as they were.
                if (EncodeMessage(_index, Filename) == true)
                {
                    btnPlay.IsEnabled = true;
                    btnPlay.Refresh();
                    imgEdit.Source = new BitmapImage(new Uri("/Image/Edit.png", UriKind.Relative));
                }
            }
        }
        
        /// <summary>
        /// Returns false without touching the slot when OpenWavFile fails. Otherwise Encode runs
        /// and its output is copied into a new array in the slot chosen by the _index field.
        /// </summary>
        public bool EncodeMessage(int index, string Filename){
            
            bool EncodeRes = false;
            
            ADPCMencoder encoder = new ADPCMencoder();

            if (encoder.OpenWavFile(Filename)==true)
            {
                encoder.Encode();

                _BRASATEC_Struct.VoiceMsg[_index].Samples = new byte[encoder.encodedSamples.Length];
                encoder.encodedSamples.CopyTo(_BRASATEC_Struct.VoiceMsg[_index].Samples, 0);
                EncodeRes = true;
            }
            return(EncodeRes);
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Each stored byte carries two 4-bit codes, so the PCM buffer holds twice as many
            // samples as there are bytes. For example, 4000 bytes give 8000 samples, which is one
            // second at the 8000 Hz rate used below.
            short[] pcm = new short[_BRASATEC_Struct.VoiceMsg[_index].Samples.Length * 2];
            // The decoder state starts fresh on every click and is carried from one code to the
            // next through ref.
            global::WAV.IMAADPCM.ADPCMState state = new global::WAV.IMAADPCM.ADPCMState();

            for (int i = 0; i < _BRASATEC_Struct.VoiceMsg[_index].Samples.Length; i++)
            {
                // The low nibble holds the earlier sample, so it is decoded first into the even
                // slot, then the high nibble into the odd slot: the shared state sees the codes in
                // the encoder's order.
                byte codice = Convert.ToByte((_BRASATEC_Struct.VoiceMsg[_index].Samples[i] & 0x0F));
                pcm[i * 2] = global::WAV.IMAADPCM.decodeADPCM(codice, ref state);

                codice = Convert.ToByte((_BRASATEC_Struct.VoiceMsg[_index].Samples[i] & 0xF0));
                codice = Convert.ToByte(codice >> 4);
                pcm[i * 2 + 1] = global::WAV.IMAADPCM.decodeADPCM(codice, ref state);
            }

            // Each 16-bit sample becomes two bytes in the machine's byte order, and the buffer is
            // then wrapped as mono audio at 8000 Hz.
            byte[] buffBytePCM = pcm.SelectMany(v => BitConverter.GetBytes(v)).ToArray();
            
            WAV.WaveMemoryStream waveStream = new WAV.WaveMemoryStream(buffBytePCM, 8000, 16, 1);
            System.Media.SoundPlayer sp = new System.Media.SoundPlayer(waveStream._waveStream);
            // SoundPlayer.Play returns at once and plays on another thread, so the handler does
            // not wait for the message to end.
            sp.Play();
        }

        private void btnTextSpeach_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the struct and slot index. Only a true DialogResult switches on play
            // and the edit icon.
            FormTextToSpeach frmTTS = new FormTextToSpeach(ref _BRASATEC_Struct, _index, _DatiGlobali); 
            frmTTS.ShowDialog();
            
            if (frmTTS.DialogResult.Value == true) 
            { 
                btnPlay.IsEnabled = true;
                btnPlay.Refresh();
                imgEdit.Source = new BitmapImage(new Uri("/Image/Edit.png", UriKind.Relative));
            }
        }

        // Funzione di compattazione degli indirizzi dei messaggi
        // Generico
        public void CompattaIndirizziVoiceMsg()
        {
            // Slot 0 is not moved: its End is the base, and filled slots 1 to 99 are packed after
            // it in order, each starting one past the previous End. With VoiceMsg[0].End = 100, a
            // 50-byte slot 1 gets Start 101 and End 151. An empty slot 2 is skipped and keeps its
            // own addresses. A 20-byte slot 3 then gets Start 152 and End 172.
            uint iStartPos = _BRASATEC_Struct.VoiceMsg[0].End;

            for (int i = 1; i < 100; i++)
            {
                // Every slot with samples gets its address, new ones included.
                if (_BRASATEC_Struct.VoiceMsg[i].Samples != null)
                {
                    _BRASATEC_Struct.VoiceMsg[i].Start = 1 + iStartPos;
                    _BRASATEC_Struct.VoiceMsg[i].End = 1 + iStartPos + Convert.ToUInt32(_BRASATEC_Struct.VoiceMsg[i].Samples.Length);
                    iStartPos = _BRASATEC_Struct.VoiceMsg[i].End;
                }
            }
        }   
    }
}
