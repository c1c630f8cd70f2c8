/*
 * Chooses the serial port stored in PortaSeriale from a combo box. The list holds a localized
 * first entry followed by the ports reported by SerialPort.GetPortNames. Picking a port whose name
 * contains COM stores it and hides the window at once. The list is rebuilt each time the drop-down
 * opens, and closing the window stores whatever is selected.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per FormSerial.xaml
    /// </summary>
    public partial class FormSerial : Window
    {
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        public int _index = 0;
        public globaldatatype _DatiGlobali = new globaldatatype();

        public FormSerial(ref Brasatec_Struct BRASATEC_Struct,int index,globaldatatype DatiGlobali)
        {
            InitializeComponent();
            _BRASATEC_Struct = BRASATEC_Struct;
            _DatiGlobali = DatiGlobali;
            CaricaCombo( ref cmbSerial, _BRASATEC_Struct.PortaSeriale);
            ImpostaLingua();
        }
        public void ImpostaLingua()
        {
            lblSerial.Content = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 107,true);
        }
        private void CaricaCombo(ref ComboBox cmb, string sel)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add();
            DataColumn Key = new DataColumn("Indice", System.Type.GetType("System.String"));
            DataColumn Descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

            ds.Tables[0].Columns.Add(Key);
            ds.Tables[0].Columns.Add(Descrizione);
            // The first row uses the same localized string as both key and display text, so
            // choosing it stores that text in PortaSeriale.
            ds.Tables[0].Rows.Add(StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 151, true), StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 151, true));
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();
            for (int i = 0; i < ports.Length; i++)
            {
                ds.Tables[0].Rows.Add(ports[i], ports[i]);
            }

            cmb.ItemsSource = ds.Tables[0].DefaultView;


            cmb.DisplayMemberPath = ds.Tables[0].Columns["Descrizione"].ToString();
            cmb.SelectedValuePath = ds.Tables[0].Columns["Indice"].ToString();
            // A saved port that is no longer present leaves nothing selected. Selecting the saved
            // port is not the user's pick, so it does not hide the window.
            if (sel != "")
            {
                cmb.SelectionChanged -= cmbSerial_SelectionChanged;
                cmb.SelectedValue = sel;
                cmb.SelectionChanged += cmbSerial_SelectionChanged;
            }
        }

        private void FormSerialWin_Closed(object sender, EventArgs e)
        {
            if (cmbSerial.SelectedValue != null)
                _BRASATEC_Struct.PortaSeriale = cmbSerial.SelectedValue.ToString();
        }

        /// <summary>
        /// Every selection is written to PortaSeriale, but only values containing COM hide the
        /// window, so the first entry keeps it open unless its text contains COM.
        /// </summary>
        private void cmbSerial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbSerial.SelectedValue != null)
            {
                _BRASATEC_Struct.PortaSeriale = cmbSerial.SelectedValue.ToString();
                if (_BRASATEC_Struct.PortaSeriale.Contains("COM"))
                    this.Hide();
            }
        }

        /// <summary>
        /// Rebuilding on open picks up ports added or removed since the window was shown, and
        /// reselects the current PortaSeriale.
        /// </summary>
        private void cmbSerial_DropDownOpened(object sender, EventArgs e)
        {
            CaricaCombo(ref cmbSerial, _BRASATEC_Struct.PortaSeriale);
        }




    }
}
