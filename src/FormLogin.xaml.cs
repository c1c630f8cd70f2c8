/*
 * Runs the startup login. A timer fades in two images, then tries to sign in with credentials
 * prefilled from the stored users, and shows the login controls only if that attempt fails. The
 * constructor hides the controls, reads the last user id from the data database, and prefills the
 * username and, when it is remembered, the password. CheckPWD checks a username and password
 * against the user record and fills CurrentUser; both the timer and the OK button act on its
 * return codes. A successful login sets log to true and hides the window, while Cancel hides it
 * with log left as it was.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per FormLogin.xaml
    /// </summary>
    public partial class FormLogin : Window
    {
         public Brasatec_Struct _BRASATEC_Struct;
    private DispatcherTimer dispatcherTimer = new DispatcherTimer();
    public bool log = false;
    public globaldatatype _DatiGlobali = new globaldatatype();
    /// <summary>
    /// Stays 0 until the first tick, which then forces the logo fully transparent before its fade
    /// begins.
    /// </summary>
    int show = 0;

    public FormLogin(ref Brasatec_Struct BRASATEC_Struct, globaldatatype DatiGlobali)
    {
        InitializeComponent();

        _BRASATEC_Struct = BRASATEC_Struct;
        _DatiGlobali = DatiGlobali;

        dispatcherTimer = new DispatcherTimer();
        dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
        // Each 100 ms tick raises one image's opacity by 0.1, so each fade takes roughly ten
        // ticks.
        dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
        dispatcherTimer.Start();

        lblPassword.Opacity = 0;
        lblUser.Opacity = 0;

        txtPassword.Opacity = 0;
        txtUser.Opacity = 0;

        btnOk.Opacity = 0;
        btnCancel.Opacity = 0;
        ckbPassRem.Opacity = 0;

        imgStudio.Opacity = 0;

        ImpostaLingua();

        // Stays -1 if the connection cannot be opened or LoadLSTL leaves it unchanged, which sends
        // control to the fallback scan below.
        int NUM_UTENTE = -1;
        System.Data.OleDb.OleDbConnection DBConn = new System.Data.OleDb.OleDbConnection();
        if (Database.ApriChiudiConnessione(ref DBConn,"","", Brasatec_General.PathDataDB(),true))
        {
            Database.LoadLSTL(ref NUM_UTENTE, DBConn);
        }
        DBConn.Close();

            if(NUM_UTENTE >= 0 )
            {
                // Finds the user whose IDUser equals the stored id and copies its username. It
                // also copies the password and checks the remember box when that user's RQP is
                // "1".
                for (int k = 0; k < Brasatec_Struct.MAX_NUM_USER; k++)
                {
                    if (_BRASATEC_Struct.User[k].IDUser == NUM_UTENTE)
                    {
                        txtUser.Text = _BRASATEC_Struct.User[k].Username;
                        if (_BRASATEC_Struct.User[k].RQP == "1")  // RQP = ricorda la password
                        {
                            txtPassword.Password = _BRASATEC_Struct.User[k].Password;
                            ckbPassRem.IsChecked = true;
                        }
                    }
                }
            }
            else
            {
                 // With no stored id, slots from 2 upward are scanned, and each non-empty username
                 // overwrites the one before, so the last filled slot wins.
                 for (int k = 2; k < Brasatec_Struct.MAX_NUM_USER; k++)
                {
                    if (_BRASATEC_Struct.User[k].Username != "")
                    {
                        txtUser.Text=_BRASATEC_Struct.User[k].Username;
                        if(_BRASATEC_Struct.User[k].RQP == "1")  // RQP = ricorda la password
                        {
                            txtPassword.Password = _BRASATEC_Struct.User[k].Password;
                            ckbPassRem.IsChecked = true;
                        }
                    }
                }
            }
    }
     public void ImpostaLingua()
        {
            lblUser.Content = StringheFunct.CercaStringa(219, _DatiGlobali.StringheGlobali, 101,true);
            lblPassword.Content = StringheFunct.CercaStringa(219, _DatiGlobali.StringheGlobali, 102, true);
            ckbPassRem.Content = StringheFunct.CercaStringa(219, _DatiGlobali.StringheGlobali, 103, true);
            btnCancel.Content = StringheFunct.CercaStringa(219, _DatiGlobali.StringheGlobali, 104, true);
            btnOk.Content = StringheFunct.CercaStringa(219, _DatiGlobali.StringheGlobali, 105, true);
        }

    void dispatcherTimer_Tick(object sender, EventArgs e)
    {
        if (show == 0)
        {
            imgLogo.Opacity = 0;
            show = 1;
        }

        // The studio image starts fading only after the logo is fully opaque. Once both are
        // opaque, the timer stops and one automatic login is tried.
        if (imgLogo.Opacity >= 1)
        {
                if (imgStudio.Opacity >= 1)
                {
                    dispatcherTimer.Stop();

                    // Only code 2 counts as success. Any other result, including an exception
                    // caught inside CheckPWD, makes the login controls visible.
                    log = (CheckPWD(txtUser.Text.Trim(), txtPassword.Password.Trim()) == 2);

                    if (log)
                    {
                        Hide();
                    }
                    else
                    {
                        lblPassword.Opacity = 1;
                        lblUser.Opacity = 1;

                        txtPassword.Opacity = 1;
                        txtUser.Opacity = 1;

                        btnOk.Opacity = 1;
                        btnCancel.Opacity = 1;
                        ckbPassRem.Opacity = 1;
                    }

                }
                else
                {

                    imgStudio.Opacity = imgStudio.Opacity + 0.1;
                    ExtensionMethods.Refresh(imgStudio);
                }



        }
        else
        {

            imgLogo.Opacity = imgLogo.Opacity + 0.1;
            ExtensionMethods.Refresh(imgLogo);
        }


    }
    /// <summary>
    /// Returns 0 on any exception, 1 when no user row is found, 2 on a match (and fills
    /// CurrentUser), and 3 on a wrong password or id prefix. Only the first returned row is
    /// checked.
    /// </summary>
    public int CheckPWD(string username,string pwd)
    {
        
        try
        {
            System.Data.DataSet ds = Database.CaricaDatasetUtente(username);
        
            if (ds.Tables[0].Rows.Count > 0)
            {
                 //verifico che corrisponda all'utente
                string wrk = BRASATEC_Function.DecryptString(ds.Tables[0].Rows[0]["PWD"].ToString());
                int i = Convert.ToInt32(ds.Tables[0].Rows[0]["IDUSER"].ToString());
                // The decrypted PWD must start with the user id as three digits, and the rest must
                // equal pwd exactly. For example, IDUSER 7 needs the prefix 007, so 007abc matches
                // the password abc. A decrypted value shorter than three characters throws and
                // ends in code 0.
                if (wrk.Substring(0, 3) == i.ToString("000"))
                {
                    wrk=wrk.Substring(3, wrk.Length - 3);
                    if (wrk == pwd)
                    {
                        // LVLUSER, LEVEL_SW and PIN_PANEL also carry a three-character prefix,
                        // which is dropped here without being checked.
                        wrk = BRASATEC_Function.DecryptString(ds.Tables[0].Rows[0]["LVLUSER"].ToString());
                        wrk = wrk.Substring(3, wrk.Length - 3);
                        _BRASATEC_Struct.CurrentUser.LVLUSER = wrk;
                        wrk = BRASATEC_Function.DecryptString(ds.Tables[0].Rows[0]["LEVEL_SW"].ToString());
                         wrk = wrk.Substring(3, wrk.Length - 3);
                        _BRASATEC_Struct.CurrentUser.Level_SW = wrk;

                         _BRASATEC_Struct.CurrentUser.IDUser = Convert.ToInt32(ds.Tables[0].Rows[0]["IDUSER"].ToString());
                          _BRASATEC_Struct.CurrentUser.Username = ds.Tables[0].Rows[0]["USERNAME"].ToString();
                          _BRASATEC_Struct.CurrentUser.Password = pwd;
                        wrk = BRASATEC_Function.DecryptString(ds.Tables[0].Rows[0]["PIN_PANEL"].ToString());
                        wrk = wrk.Substring(3, wrk.Length - 3);
                          _BRASATEC_Struct.CurrentUser.Pin_Panel= wrk;
                        return 2;
                    }
                    return 3;
                }
                return 3;

            }
            else
            {
                ds.Dispose();
                return 1;
            }
        }
        catch (Exception)
        {
            return 0;

        }
    }
        private void btnOk_Click(object sender, RoutedEventArgs e)
    {

        // An empty username or password is reported before CheckPWD is called. Both fields are
        // trimmed, as in the automatic attempt.
        if (txtUser.Text.Trim() != "")
        {
            if (txtPassword.Password.Trim() != "")
            {
                switch (CheckPWD(txtUser.Text.Trim(),txtPassword.Password.Trim()))
                {
                    case 0:

                        System.Windows.MessageBox.Show(StringheFunct.CercaStringa(219,_DatiGlobali.StringheGlobali,108,true), "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                    case 1:
                        System.Windows.MessageBox.Show(StringheFunct.CercaStringa(219,_DatiGlobali.StringheGlobali, 109,true), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;
                    case 2:
                        log=true;
                        // The remember choice is stored only on success, as RQP "1" or "0" on
                        // CurrentUser.
                        if (ckbPassRem.IsChecked == true)
                            _BRASATEC_Struct.CurrentUser.RQP = "1";
                        else
                            _BRASATEC_Struct.CurrentUser.RQP = "0";
                        this.Hide();
                        break;
                    case 3:
                        System.Windows.MessageBox.Show(StringheFunct.CercaStringa(219, _DatiGlobali.StringheGlobali, 110,true), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        // After a wrong password the box is cleared and the remember box
                        // unchecked, so the user has to type the password again.
                        txtPassword.Password = "";
                        ckbPassRem.IsChecked = false;
                        break;
                }
            }
            else
            {
                System.Windows.MessageBox.Show(StringheFunct.CercaStringa(219,_DatiGlobali.StringheGlobali,107,true), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        else
        {
            System.Windows.MessageBox.Show(StringheFunct.CercaStringa(219,_DatiGlobali.StringheGlobali,106,true), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        this.Hide();
    }

    }
}
