/*
 * Runs the program's main window. At start it opens the database, updates it and reads the stored
 * language name, loads the string table and the users, and shows the login window; if login fails,
 * the application shuts down. It then builds one control for each contact, SMS, event action,
 * voice message and terminal block, and gives each one the shared struct and its index. Edits stay
 * in the controls until FormToStruct copies them into the struct, and StructToForm shows the
 * struct again. Saving, writing to the device and changing language all call FormToStruct first,
 * so none of them loses unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.IO.Ports;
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
        /// <summary>
        /// The loaded string table. CaricaLingua fills it, and every CercaStringa call in this
        /// window and in its controls reads from it.
        /// </summary>
        public globaldatatype _DatiGlobali = new globaldatatype();

        /// <summary>
        /// List index i matches array index i in the struct. Each control also gets i at
        /// construction and again in StructToForm and FormToStruct.
        /// </summary>
        private List<ucContact> lstContatti = new List<ucContact>();
        private List<ucSms> lstSms = new List<ucSms>();
        private List<ucEventAction> lstEventi = new List<ucEventAction>();
        private List<ucVoiceMsg> lstMessaggi = new List<ucVoiceMsg>();
        private List<ucIo> lstIo = new List<ucIo>();
        private ucSetting ucImpostazioni;
        private ucLog ucRegistro;

        /// <summary>
        /// The language and the users are loaded before the login window, so both are in place when
        /// that window receives the struct and the string table.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            OleDbConnection DBConn = new OleDbConnection();
            // The connection is closed after each use, whether or not it opened.
            if (Database.ApriChiudiConnessione(ref DBConn, "", "", Brasatec_General.PathDataDB(), true))
            {
                Database.UpdateDatabase(Brasatec_General.DbVersion, DBConn);
                Database.LoadLanguage(ref _BRASATEC_Struct.Language, DBConn);
            }
            DBConn.Close();
            CaricaLingua();
            CaricaUtenti();

            FormLogin frmLogin = new FormLogin(ref _BRASATEC_Struct, _DatiGlobali);
            frmLogin.ShowDialog();
            // The login window hides instead of closing.
            frmLogin.Close();
            // Shutdown does not end the constructor, so the return is what stops the controls from
            // being built.
            if (!frmLogin.log)
            {
                Application.Current.Shutdown();
                return;
            }
            if (Database.ApriChiudiConnessione(ref DBConn, "", "", Brasatec_General.PathDataDB(), true))
            {
                Database.UpdateLSTL(_BRASATEC_Struct.CurrentUser.IDUser, DBConn);
                // RQP is set only by OK; after the automatic login the stored value stays.
                if (_BRASATEC_Struct.CurrentUser.RQP != null)
                    Database.UpdateUSER_RQP(_BRASATEC_Struct.CurrentUser.RQP, _BRASATEC_Struct.CurrentUser.IDUser, DBConn);
            }
            DBConn.Close();

            // The bounds 32, 100 and 8 must match the lengths of the struct's Contact, Sms,
            // EventAction, VoiceMsg and TerminalBlockIO arrays.
            for (int i = 0; i < 32; i++)
            {
                lstContatti.Add(new ucContact(ref _BRASATEC_Struct, i, _DatiGlobali));
                pnlContatti.Children.Add(lstContatti[i]);
                lstSms.Add(new ucSms(ref _BRASATEC_Struct, i, _DatiGlobali));
                pnlSms.Children.Add(lstSms[i]);
                lstEventi.Add(new ucEventAction(ref _BRASATEC_Struct, i, _DatiGlobali));
                pnlEventi.Children.Add(lstEventi[i]);
            }
            for (int i = 0; i < 100; i++)
            {
                lstMessaggi.Add(new ucVoiceMsg(ref _BRASATEC_Struct, i, _DatiGlobali));
                pnlMessaggi.Children.Add(lstMessaggi[i]);
            }
            // A local is needed because this cannot be passed by ref.
            MainWindow principale = this;
            for (int i = 0; i < 8; i++)
            {
                lstIo.Add(new ucIo(ref _BRASATEC_Struct, i, _DatiGlobali, ref principale));
                pnlIo.Children.Add(lstIo[i]);
            }
            ucImpostazioni = new ucSetting(ref _BRASATEC_Struct, 0, _DatiGlobali);
            tabImpostazioni.Content = ucImpostazioni;
            ucRegistro = new ucLog(ref _BRASATEC_Struct, 0, _DatiGlobali);
            tabLog.Content = ucRegistro;
            // Runs last because it calls into ucRegistro, ucImpostazioni and every list, which
            // would be null or empty before this point.
            ImpostaLingua();
        }

        /// <summary>
        /// Loads the string table of S.Language, or of en.str when none is set or its file is
        /// missing.
        /// </summary>
        private void CaricaLingua()
        {
            string cartella = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
            // The fallback is also written back to Language, so the name that is stored later is
            // one that exists.
            if (_BRASATEC_Struct.Language == "" || !File.Exists(Path.Combine(cartella, _BRASATEC_Struct.Language)))
                _BRASATEC_Struct.Language = "en.str";
            StringheFunct.CaricaStringhe(Path.Combine(cartella, _BRASATEC_Struct.Language), _DatiGlobali.StringheGlobali);
        }

        /// <summary>
        /// Fills S.User from the active users of the database; the slot is IDUSER and each
        /// encrypted field loses its three-digit ID prefix.
        /// </summary>
        private void CaricaUtenti()
        {
            DataSet ds = Database.CaricaDatasetUtente("");
            if (ds == null)
                return;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // The row's IDUSER is both the slot and the ID, so it must fall within 0 to
                // MAX_NUM_USER−1. Each decrypted field must have at least three characters for
                // Substring(3).
                int k = Convert.ToInt32(dr["IDUSER"]);
                _BRASATEC_Struct.User[k].isPresent = true;
                _BRASATEC_Struct.User[k].IDUser = k;
                _BRASATEC_Struct.User[k].Username = dr["USERNAME"].ToString();
                _BRASATEC_Struct.User[k].Password = BRASATEC_Function.DecryptString(dr["PWD"].ToString()).Substring(3);
                _BRASATEC_Struct.User[k].LVLUSER = BRASATEC_Function.DecryptString(dr["LVLUSER"].ToString()).Substring(3);
                _BRASATEC_Struct.User[k].Pin_Panel = BRASATEC_Function.DecryptString(dr["PIN_PANEL"].ToString()).Substring(3);
                _BRASATEC_Struct.User[k].RQP = BRASATEC_Function.DecryptString(dr["RQP"].ToString()).Substring(3);
            }
        }

        /// <summary>
        /// Reads every menu and tab caption from the loaded table, then has each child control do
        /// the same. It runs at start and after each language change.
        /// </summary>
        public void ImpostaLingua()
        {
            mnuFile.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 101, true);
            mnuApri.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 102, true);
            mnuSalva.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 103, true);
            mnuEsci.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 104, true);
            mnuCentrale.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 105, true);
            mnuPin.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 106, true);
            mnuSeriale.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 107, true);
            mnuLingua.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 108, true);
            mnuScrivi.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 109, true);
            mnuLeggiLog.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 110, true);
            tabImpostazioni.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 111, true);
            tabContatti.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 112, true);
            tabSms.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 113, true);
            tabMessaggi.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 114, true);
            tabIo.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 115, true);
            tabEventi.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 116, true);
            tabLog.Header = StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 117, true);
            ucRegistro.ImpostaLingua();
            ucImpostazioni.ImpostaLingua();
            foreach (ucIo uc in lstIo)
                uc.ImpostaLingua();
            foreach (ucVoiceMsg uc in lstMessaggi)
                uc.ImpostaLingua();
            // The contacts, SMS and events are all 32 long, so they share one loop.
            for (int i = 0; i < 32; i++)
            {
                lstSms[i].ImpostaLingua();
                // These two refill their combos, so the stored values are shown again. The
                // supervision section is closed first, while its combo still has a value.
                lstContatti[i].expSupervision.IsExpanded = false;
                lstContatti[i].ImpostaLingua();
                lstContatti[i].StructToForm(i);
                lstEventi[i].ImpostaLingua();
                lstEventi[i].StructToForm(i);
            }
        }

        private void mnuLingua_Click(object sender, RoutedEventArgs e)
        {
            // The controls are shown again from the struct after the change, so edits go there first.
            FormToStruct();
            FormLanguage frm = new FormLanguage(ref _BRASATEC_Struct, _DatiGlobali) { Owner = this };
            frm.ShowDialog();
            OleDbConnection DBConn = new OleDbConnection();
            // The choice is stored in the database, so the next start's LoadLanguage returns it.
            if (Database.ApriChiudiConnessione(ref DBConn, "", "", Brasatec_General.PathDataDB(), true))
                Database.UpdateLanguage(_BRASATEC_Struct.Language, DBConn);
            DBConn.Close();
            // The table must be reloaded before ImpostaLingua reads captions from it.
            CaricaLingua();
            ImpostaLingua();
        }

        /// <summary>
        /// Loads the chosen solution into the struct and shows it in every control.
        /// </summary>
        private void mnuApri_Click(object sender, RoutedEventArgs e)
        {
            FormSolution frm = new FormSolution(ref _BRASATEC_Struct, _DatiGlobali, 0) { Owner = this };
            frm.ShowDialog();
            // -1 means no solution was chosen, and the struct and controls are left as they were.
            if (frm.ID_SOLUZIONE == -1)
                return;
            _BRASATEC_Struct.Soluzione.ID_SOLUZIONE = frm.ID_SOLUZIONE;
            // LoadProgrammazione reads by ID_SOLUZIONE, so that ID is set on the line before.
            Database.LoadProgrammazione(ref _BRASATEC_Struct, _DatiGlobali);
            // Every control is refreshed, because the load replaced the whole programming.
            for (int i = 0; i < 32; i++)
            {
                lstContatti[i].StructToForm(i);
                lstSms[i].StructToForm(i);
                lstEventi[i].StructToForm(i);
            }
            for (int i = 0; i < 100; i++)
                lstMessaggi[i].StructToForm(i);
            for (int i = 0; i < 8; i++)
                lstIo[i].StructToForm(i);
            ucImpostazioni.StructToForm();
        }

        /// <summary>
        /// Copies every control into the struct; the solution window then saves it.
        /// </summary>
        private void mnuSalva_Click(object sender, RoutedEventArgs e)
        {
            // The solution window saves the struct, not the controls, so the edits are copied into
            // it first.
            FormToStruct();
            new FormSolution(ref _BRASATEC_Struct, _DatiGlobali, 1) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Copies every control into the struct. Save, write and language change each depend on
        /// this step running first.
        /// </summary>
        private void FormToStruct()
        {
            for (int i = 0; i < 32; i++)
            {
                lstContatti[i].FormToStruct(i);
                lstSms[i].FormToStruct(i);
                lstEventi[i].FormToStruct(i);
            }
            for (int i = 0; i < 100; i++)
                lstMessaggi[i].FormToStruct(i);
            for (int i = 0; i < 8; i++)
                lstIo[i].FormToStruct(i);
            ucImpostazioni.FormToStruct();
        }

        /// <summary>
        /// The serial port as the program uses it: 115200 baud, 8E1, DTR on, 100 ms per read.
        /// </summary>
        private SerialPort NuovaPorta()
        {
            // The port is not opened here; the first exchange in BRASATEC_Comm opens it.
            SerialPort port = new SerialPort(_BRASATEC_Struct.PortaSeriale);
            port.Parity = Parity.Even;
            port.DataBits = 8;
            port.StopBits = StopBits.One;
            port.BaudRate = 115200;
            port.DtrEnable = true;
            // Each Read waits up to 100 ms, and Leggi keeps retrying until its 2 s deadline.
            port.ReadTimeout = 100;
            return port;
        }

        /// <summary>
        /// Sends the whole programming to the device: the image, then the voice messages at the
        /// addresses CompattaIndirizziVoiceMsg gives them.
        /// </summary>
        public void scriviProg()
        {
            // The struct is brought up to date before the port is checked, so the image reflects
            // the current edits.
            FormToStruct();
            if (!BRASATEC_Function.CheckSeriale(ref _BRASATEC_Struct, _DatiGlobali))
                return;
            // Must run before CreaImmagine, which copies each message's Start and End into the
            // image; the samples are then sent to those same Start addresses.
            lstMessaggi[0].CompattaIndirizziVoiceMsg();
            bool ok = false;
            // Any exception here, such as a parse error in CreaImmagine or a port that will not
            // open, leaves ok false and shows the failure message.
            try
            {
                SerialPort port = NuovaPorta();
                ok = BRASATEC_Comm.WriteProgOptionsToCommunicator(ref port, BRASATEC_Comm.CreaImmagine(_BRASATEC_Struct), ref _BRASATEC_Struct);
                port.Close();
            }
            catch (Exception)
            {
            }
            if (ok)
                MessageBox.Show(StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 118, true), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            else
                MessageBox.Show(StringheFunct.CercaStringa(100, _DatiGlobali.StringheGlobali, 119, true), "", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void mnuScrivi_Click(object sender, RoutedEventArgs e)
        {
            scriviProg();
        }

        /// <summary>
        /// Reads the device log into S.Logger and shows it.
        /// </summary>
        private void mnuLeggiLog_Click(object sender, RoutedEventArgs e)
        {
            if (!BRASATEC_Function.CheckSeriale(ref _BRASATEC_Struct, _DatiGlobali))
                return;
            SerialPort port = NuovaPorta();
            bool ok = BRASATEC_Comm.ReadLogFromCommunicator(ref port, ref _BRASATEC_Struct);
            port.Close();
            if (ok)
                ucRegistro.StructToForm();
            else
                MessageBox.Show(StringheFunct.CercaStringa(221, _DatiGlobali.StringheGlobali, 100, true), "", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void mnuSeriale_Click(object sender, RoutedEventArgs e)
        {
            // FormSerial writes the chosen port into PortaSeriale, which NuovaPorta reads on the
            // next exchange.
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
            // Closing the main window ends the application.
            Close();
        }
    }
}
