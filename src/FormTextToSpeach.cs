/*
 * Turns typed text into a voice message for slot _index of _BRASATEC_Struct.VoiceMsg. The combo
 * lists the installed System.Speech voices. OK speaks the text with the chosen voice into an 8
 * kHz, 8-bit mono VoiceMessage<index>.wav in the application base directory. ADPCMencoder then
 * reads that file, and its encoded bytes replace the slot's Samples. Success sets DialogResult to
 * true; any exception shows its message and leaves the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Speech.Synthesis;
using System.Speech.AudioFormat;
using System.IO;
using System.ComponentModel;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per FormTextToSpeach.xaml
    /// </summary>
    public partial class FormTextToSpeach : Window
    {
        public SpeechSynthesizer speaker = new SpeechSynthesizer();
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        public int _index = 0;
        public globaldatatype _DatiGlobali = new globaldatatype();

        public FormTextToSpeach(ref Brasatec_Struct BRASATEC_Struct, int index, globaldatatype DatiGlobali)
        {
            InitializeComponent();
            _BRASATEC_Struct = BRASATEC_Struct;
            _index = index;
            _DatiGlobali = DatiGlobali;
            RiempiComboLingua(ref cmbVoice, "");
            ImpostaLingua();
        }
        public void ImpostaLingua()
        {
            btnOk.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 117, true);
            btnCancel.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 118, true);
            
            lblLanguage.Content = StringheFunct.CercaStringa(219, _DatiGlobali.StringheGlobali, 112, true);
        }
        /// <summary>
        /// Indice holds the voice name used as SelectedValue, and Descrizione shows the name plus
        /// culture. The first row is a "&lt;select&gt;" placeholder, and a non-empty sel preselects
        /// the voice with that name.
        /// </summary>
        public void RiempiComboLingua(ref ComboBox cmb, String sel)
        {
            DataSet DS = new DataSet();
            DS.Tables.Add();
            DataColumn DC1 = new DataColumn("Indice", System.Type.GetType("System.String"));
            DataColumn DC2 = new DataColumn("Descrizione", System.Type.GetType("System.String"));
            DS.Tables[0].Columns.Add(DC1);
            DS.Tables[0].Columns.Add(DC2);
            Object[] objRow = new Object[2];

            objRow[0] = "<select>";
            objRow[1] = "<select>";
            DS.Tables[0].Rows.Add(objRow);

            String linguadefault = ""; //Inizializza lingua di lavoro
            foreach (InstalledVoice voice in speaker.GetInstalledVoices())
            {
                VoiceInfo info = voice.VoiceInfo;
                objRow = new Object[2];
                objRow[0] = info.Name;
                objRow[1] = info.Name + " " + info.Culture;
                DS.Tables[0].Rows.Add(objRow);
                if (info.Culture.DisplayName == System.Globalization.CultureInfo.CurrentCulture.DisplayName) linguadefault = info.Name;
            }
            cmb.ItemsSource = DS.Tables[0].DefaultView;
            cmb.DisplayMemberPath = DS.Tables[0].Columns["Descrizione"].ToString();
            cmb.SelectedValuePath = DS.Tables[0].Columns["Indice"].ToString();
            if (sel != "")
            {
                cmb.SelectedValue = sel;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String filename = AppDomain.CurrentDomain.BaseDirectory + "\\VoiceMessage" + _index.ToString() + ".wav";
                // The old wave file is deleted before the voice check, so picking "<select>" still
                // removes it and then returns without writing. With no item chosen, SelectedValue
                // is null and ToString throws into the catch.
                if (File.Exists(filename)) File.Delete(filename);
                if (cmbVoice.SelectedValue.ToString() != "<select>")
                {
                    // The synthesizer is disposed and rebuilt before SelectVoice, which throws if
                    // the name is not an installed voice.
                    speaker.Dispose();
                    speaker = new SpeechSynthesizer();
                    speaker.SelectVoice(cmbVoice.SelectedValue.ToString());
                }
                else return;
                // Rate 0 is normal speed on the -10 to 10 scale, and Volume 100 is the top of 0 to
                // 100.
                speaker.Rate = 0;
                speaker.Volume = 100;
                SpeechAudioFormatInfo info = new SpeechAudioFormatInfo(8000, AudioBitsPerSample.Eight, AudioChannel.Mono);
                speaker.SetOutputToWaveFile(filename, info);
                // Speak blocks until the file is written; disposing right after closes the file so
                // the encoder can open it.
                speaker.Speak(txtText.Text);
                speaker.Dispose();
                EncodeMessage(_index, filename);
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                // Disposing also closes the wave file if Speak failed.
                speaker.Dispose();
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Returns false and leaves Samples untouched when OpenWavFile fails; otherwise it sizes
        /// Samples to the encoded length and copies the bytes into slot _index.
        /// </summary>
        public bool EncodeMessage(int index, string Filename)
        {
            bool res = false;
            ADPCMencoder msgEncoder = new ADPCMencoder();
            if (msgEncoder.OpenWavFile(Filename))
            {
                msgEncoder.Encode();
                _BRASATEC_Struct.VoiceMsg[_index].Samples = new byte[msgEncoder.encodedSamples.Length];
                msgEncoder.encodedSamples.CopyTo(_BRASATEC_Struct.VoiceMsg[_index].Samples, 0);
                res = true;
            }
            return res;
        }
    }
}
