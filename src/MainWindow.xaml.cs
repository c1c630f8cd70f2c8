using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // The programming and the string tables that every window and control shares.
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        public globaldatatype _DatiGlobali = new globaldatatype();

        private List<ucContact> lstContatti = new List<ucContact>();
        private List<ucSms> lstSms = new List<ucSms>();
        private List<ucEventAction> lstEventi = new List<ucEventAction>();
        private ucLog ucRegistro;

        public MainWindow()
        {
            InitializeComponent();
            CaricaLingua();

            for (int i = 0; i < 32; i++)
            {
                lstContatti.Add(new ucContact(ref _BRASATEC_Struct, i, _DatiGlobali));
                pnlContatti.Children.Add(lstContatti[i]);
                lstSms.Add(new ucSms(ref _BRASATEC_Struct, i, _DatiGlobali));
                pnlSms.Children.Add(lstSms[i]);
                lstEventi.Add(new ucEventAction(ref _BRASATEC_Struct, i, _DatiGlobali));
                pnlEventi.Children.Add(lstEventi[i]);
            }
            ucRegistro = new ucLog(ref _BRASATEC_Struct, 0, _DatiGlobali);
            tabLog.Content = ucRegistro;
            ImpostaLingua();
        }

        /// <summary>
        /// Loads the string table of S.Language, or of en.str when none is set or its file is
        /// missing.
        /// </summary>
        private void CaricaLingua()
        {
            string cartella = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
            if (_BRASATEC_Struct.Language == "" || !File.Exists(Path.Combine(cartella, _BRASATEC_Struct.Language)))
                _BRASATEC_Struct.Language = "en.str";
            StringheFunct.CaricaStringhe(Path.Combine(cartella, _BRASATEC_Struct.Language), _DatiGlobali.StringheGlobali);
        }

        public void ImpostaLingua()
        {
            mnuFile.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 101, true);
            mnuEsci.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 104, true);
            mnuCentrale.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 105, true);
            mnuPin.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 106, true);
            mnuSeriale.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 107, true);
            mnuLingua.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 108, true);
            tabContatti.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 112, true);
            tabSms.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 113, true);
            tabEventi.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 116, true);
            tabLog.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 117, true);
            ucRegistro.ImpostaLingua();
            for (int i = 0; i < 32; i++)
            {
                lstSms[i].ImpostaLingua();
                // These two refill their combos, so the stored values are shown again.
                lstContatti[i].ImpostaLingua();
                lstContatti[i].StructToForm(i);
                lstEventi[i].ImpostaLingua();
                lstEventi[i].StructToForm(i);
            }
        }

        private void mnuLingua_Click(object sender, RoutedEventArgs e)
        {
            FormLanguage frm = new FormLanguage(ref _BRASATEC_Struct, _DatiGlobali) { Owner = this };
            frm.ShowDialog();
            CaricaLingua();
            ImpostaLingua();
        }

        private void mnuSeriale_Click(object sender, RoutedEventArgs e)
        {
            FormSerial frm = new FormSerial(ref _BRASATEC_Struct, 0, _DatiGlobali) { Owner = this };
            frm.ShowDialog();
            frm.Close();
        }

        private void mnuPin_Click(object sender, RoutedEventArgs e)
        {
            new FormPin(ref _BRASATEC_Struct, _DatiGlobali) { Owner = this }.ShowDialog();
        }

        private void mnuEsci_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
