/*
 * A WPF user control that edits the label and text of one SMS slot, picked by index, in the shared
 * Brasatec_Struct. The constructor stores the struct, index and global data, fills the controls
 * from that slot and then sets the localized captions. Edits reach the struct only through
 * FormToStruct, which runs when the control unloads.
 */
using System;
using System.Linq;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace PRILAVIO {
    /// <summary>
    /// Logica di interazione per ucSms.xaml
    /// </summary>
    public partial class ucSms : UserControl {

        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        public int _index = 0;
        public globaldatatype _DatiGlobali = new globaldatatype();

        public ucSms(ref Brasatec_Struct BRASATEC_Struct, int index, globaldatatype DatiGlobali)
        {
            InitializeComponent();

            _DatiGlobali = DatiGlobali;
            _BRASATEC_Struct = BRASATEC_Struct;
            _index = index;

            StructToForm(_index);
            ImpostaLingua();
        }

        public void ImpostaLingua()
        {
            // Captions come from the global string table, section 600, entries 101 to 103.
            lblLabel.Content = StringheFunct.CercaStringa(600, _DatiGlobali.StringheGlobali, 101);
            lblTesto.Content = StringheFunct.CercaStringa(600, _DatiGlobali.StringheGlobali, 102);
            btnDelete.ToolTip = StringheFunct.CercaStringa(600, _DatiGlobali.StringheGlobali, 103);
        }

        /// <summary>
        /// The parameter hides the _index field; the slot number is shown one-based, so slot 0
        /// appears as 1.
        /// </summary>
        public void StructToForm(int _index)
        {
            // Visualizzo Numero
            lblNum.Content = Convert.ToString(_index + 1);
            // Visualizzo Label
            txtLabel.Text = _BRASATEC_Struct.Sms[_index].Label;
            // Visualizzo Testo
            txtTesto.Text = _BRASATEC_Struct.Sms[_index].Text;
        }

        /// <summary>
        /// Line breaks of any style become single spaces, so "a\r\nb\nc" is stored as "a b c".
        /// </summary>
        public void FormToStruct(int _index)
        {
            // Aggiorno Label
            _BRASATEC_Struct.Sms[_index].Label = txtLabel.Text;
            // Aggiorno Testo
            _BRASATEC_Struct.Sms[_index].Text = txtTesto.Text;
            // Eliminazione CR e LF dal testo
            _BRASATEC_Struct.Sms[_index].Text = String.Join(" ", System.Text.RegularExpressions.Regex.Split(_BRASATEC_Struct.Sms[_index].Text, @"(?:\r\n|\n|\r)"));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.FormToStruct(_index);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only the text boxes are cleared here; the slot itself becomes empty when the unload
            // handler copies them back.
            txtLabel.Text = "";
            txtTesto.Text = "";
        }
    }
}
