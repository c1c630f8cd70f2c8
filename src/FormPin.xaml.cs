/*
 * Edits the installer PIN, which is held in InstallerPIN as ASCII bytes led by the character 2.
 * The constructor loads the stored bytes, minus that first one, into the password box. Typed input
 * is filtered to digits 0 to 3, and OK and Cancel are enabled only when the box holds exactly five
 * characters. OK writes the prefixed bytes back.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per FormPin.xaml
    /// </summary>
    public partial class FormPin : Window
    {
     public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
     public globaldatatype _DatiGlobali = new globaldatatype();

        public FormPin(ref Brasatec_Struct BRASATEC_Struct,globaldatatype DatiGlobali)
        {
            InitializeComponent();
            _BRASATEC_Struct = BRASATEC_Struct;
            _DatiGlobali = DatiGlobali;

            // Each byte is decoded to one character and byte 0 is skipped, undoing the "2" prefix
            // added by btnOk_Click. For example, the bytes of "212301" fill the box with 12301.
            if (_BRASATEC_Struct.InstallerPIN != null)
            {
                System.Text.ASCIIEncoding Obj_chaine_ASCII = new System.Text.ASCIIEncoding();
                String[] strings1 = new String[_BRASATEC_Struct.InstallerPIN.Length]; 
                for (int k = 0; k < _BRASATEC_Struct.InstallerPIN.Length; k++)
                {
                    strings1[k] = Obj_chaine_ASCII.GetString(_BRASATEC_Struct.InstallerPIN, k, 1);
                }
                for (int k = 1; k < strings1.Length; k++)
                     txtPin.Password += strings1[k];
            }

            txtPin.Focus();

            // A stored PIN of exactly five characters enables both buttons at once; otherwise this
            // step leaves them as they are.
            if (txtPin.Password.Length == 5)
            {
                btnOk.IsEnabled = true;
                btnCancel.IsEnabled = true;
            
            }
            lblLen.Content = txtPin.Password.Length.ToString();
            ImpostaLingua();
        }

        public void ImpostaLingua()
        {
            lblPin.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 104, true);
            btnOk.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 104, true);
            btnCancel.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 105, true);
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Any character outside 0 to 3 marks the input handled, so it is rejected.
            Regex regex = new Regex("[^0-3]+");
            e.Handled = regex.IsMatch(e.Text);

            // Button state and the length label follow the box's current length, and txtPin_KeyUp
            // repeats the same check after each key.
            if (txtPin.Password.Length == 5)
            {
                btnOk.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
            else
            {
                btnOk.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }

            lblLen.Content = txtPin.Password.Length.ToString();
        }

        private void FormPinWin_Closed(object sender, EventArgs e)
        {
            
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            System.Text.ASCIIEncoding Obj_chaine_ASCII = new System.Text.ASCIIEncoding();
            // An empty box leaves InstallerPIN unchanged. Otherwise the array is replaced by the
            // ASCII bytes of "2" plus the PIN, so 12301 becomes six bytes for 212301.
            if (txtPin.Password != "")
            {
                byte[] stringaConvertita = Obj_chaine_ASCII.GetBytes("2" + txtPin.Password);
                _BRASATEC_Struct.InstallerPIN = new byte[stringaConvertita.Length];

                Obj_chaine_ASCII.GetBytes("2" + txtPin.Password, 0, stringaConvertita.Length, _BRASATEC_Struct.InstallerPIN, 0);
           }
            this.Close();
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtPin_KeyUp(object sender, KeyEventArgs e)
        {
            if (txtPin.Password.Length == 5)
            {
                btnOk.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
            else
            {
                btnOk.IsEnabled = false;
                btnCancel.IsEnabled = false;
            }

            lblLen.Content = txtPin.Password.Length.ToString();
        }
    }
}
