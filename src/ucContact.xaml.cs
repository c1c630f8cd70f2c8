/*
 * Edits one entry of the shared `Contact` array in `_BRASATEC_Struct` through a WPF user control.
 * The constructor first fills the combo boxes and localized captions (`ImpostaLingua`), then
 * copies `Contact[index]` into the controls (`StructToForm`). `ImpostaType` shows, hides, enables
 * and limits controls according to the selected type code, and is reapplied whenever the type
 * combo changes. Event handlers filter keystrokes and normalize text when a field loses focus.
 * `FormToStruct` parses the controls back into the same `Contact[index]`, padding codes and
 * enforcing the minimum supervision window. The type code 200 exists only in the form: in the
 * struct it is type 11 with bit 128 of `SIA_IP2RX` set.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using System.Windows.Resources;
using System.Net;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per ucContact.xaml
    /// </summary>
    public partial class ucContact : UserControl
    {
        /// <summary>
        /// Contact table edited by this control; the constructor replaces this initial instance
        /// with the caller's argument, and `StructToForm` and `FormToStruct` index into its
        /// `Contact` array with `_index`.
        /// </summary>
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        /// <summary>
        /// Zero-based position of the edited entry in `Contact`; shown to the user as `_index + 1`
        /// in `lblNum`.
        /// </summary>
        public Int32 _index = 0;
        /// <summary>
        /// Holds the string tables (`StringheGlobali`) that every caption and combo description is
        /// looked up from; replaced by the constructor argument.
        /// </summary>
        public globaldatatype _DatiGlobali = new globaldatatype();

        /// <summary>
        /// Takes the struct by `ref`, but only keeps what the assignment to `_BRASATEC_Struct`
        /// stores, so later edits go to that field.
        /// </summary>
        public ucContact(ref Brasatec_Struct BRASATEC_Struct, Int32 index, globaldatatype DatiGlobali)
        {

            InitializeComponent();
            _DatiGlobali = DatiGlobali;
            _BRASATEC_Struct = BRASATEC_Struct;
            _index = index;
            // Must run before `StructToForm`: the combos need their rows before `StructToForm` can
            // select values in them, and the voice-message rows read `_BRASATEC_Struct`, which is
            // assigned just above.
            ImpostaLingua();
            StructToForm(_index);
            // Port limits are applied after the stored port has been written to `txtPort`;
            // `FormToStruct` later converts this text to a 16-bit unsigned value.
            txtPort.Maximum = 65535;
            txtPort.Minimum = 0;
         
        }
        /// <summary>
        /// Fills the four combo boxes, then sets each label's caption from string group 400 of
        /// `StringheGlobali` by numeric id. Calling it again rebuilds the combo sources, which
        /// replaces their items.
        /// </summary>
        public void ImpostaLingua()
        {
            //Riempie combo
            RiempiComboType(ref cmbType);
            RiempiComboChannel(ref cmbChannel);
            RiempiComboEncryption(ref cmbEncryption);
            RiempiComboVoiceMsg(ref cmbVoiceMessage);
          
            //Inserisce nuova lingua
            lblLabel.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 105, true);
            lblType.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 106, true);
            lblSupervision.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 113, true);
            lblSupervisionStartTime.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 114, true);
            lblSupervisionStopTime.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 115, true);
            lblVoiceMessage.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 116, true);
            lblEventCode.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 117, true);
            lblNumber.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 118, true);
            lblIp.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 119, true);
            lblPort.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 120, true);
            lblChannel.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 121, true);
            lblSmsBck.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 124, true);
            lblAccountCode.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 125, true);
            lblEncryption.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 126, true);
            lblKey.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 131, true);
            lblHex.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 132, true);
            ckbSIA_EventLabel_Singola.Content = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 133, true);
        }
        /// <summary>
        /// Cancels a text input event when its text contains any character other than the digits
        /// 0–9. Because `e.Handled` is set, the whole input text is dropped, not just the offending
        /// characters.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Allows only digits and dots while typing; it does not check the dotted-quad structure,
        /// which `txtIp_LostFocus` handles by resetting unparsable text.
        /// </summary>
        private void IpValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9.]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Allows digits and the dialing characters `.` `,` `*` `#` `+` in a phone number; any
        /// input text containing another character is rejected whole.
        /// </summary>
        private void TelephoneValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9.,*#+]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// carica la combo dei messaggi vocali
        /// </summary>
        /// <param name="cb"></param>
        public void RiempiComboVoiceMsg(ref ComboBox cb)
        {
            // Builds a one-table `DataSet` in memory; the combo binds to the table's default view
            // and stays attached to it after this method returns.
            System.Data.DataSet ds = new DataSet();
            ds.Tables.Add();
            // Both columns are string typed, so the integer codes put into `Indice` are stored as
            // their text, e.g. 255 becomes "255"; comparisons of `SelectedValue` elsewhere in the
            // file use strings such as "255" and "200".
            System.Data.DataColumn c1 = new System.Data.DataColumn("Indice", Type.GetType("System.String"));
            System.Data.DataColumn c2 = new System.Data.DataColumn("Descrizione", Type.GetType("System.String"));
            ds.Tables[0].Columns.Add(c1);
            ds.Tables[0].Columns.Add(c2);

            System.Data.DataRow row;

            // First row, with code 255, is the entry that `StructToForm` selects when supervision
            // is off, and that `expSupervision_Collapsed` treats as "not edited".
            row = ds.Tables[0].NewRow();
            row[0] = 255;
            row[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 145, true);
            ds.Tables[0].Rows.Add(row);

            // One row per voice message slot 0–99, so `_BRASATEC_Struct.VoiceMsg` must have at
            // least 100 entries. A slot with an empty label gets the fallback text from string
            // group 700, id 100.
            for (int i = 0; i < 100; i++)
            {
                String lb = _BRASATEC_Struct.VoiceMsg[i].Label;
                if (lb == "")
                    lb = StringheFunct.CercaStringa(700, _DatiGlobali.StringheGlobali, 100, true);
                row = ds.Tables[0].NewRow();
                row[0] = i;
                // Shows the slot number one-based while keeping the zero-based index as the value.
                // For example, slot 4 labeled "Door" is displayed as "Door (5)" with value "4".
                row[1] = lb + " (" + Convert.ToString(i + 1)+ ")";
                ds.Tables[0].Rows.Add(row);
            }
            // `DisplayMemberPath` shows `Descrizione` and `SelectedValuePath` exposes `Indice`, so
            // `SelectedValue` yields the code text, not the description.
            cb.ItemsSource = ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = ds.Tables[0].Columns["Indice"].ToString();
        }
        /// <summary>
        /// Offers the contact type codes 0, 1, 7, 11, 13 and 200; `ImpostaType`,
        /// `AccountCodeValidationTextBox` and `expSupervision_Expanded` branch on these same code
        /// strings.
        /// </summary>
        public void RiempiComboType(ref ComboBox cb)
        {
            System.Data.DataSet ds = new DataSet();
            ds.Tables.Add();
            System.Data.DataColumn c1 = new System.Data.DataColumn("Indice", Type.GetType("System.String"));
            System.Data.DataColumn c2 = new System.Data.DataColumn("Descrizione", Type.GetType("System.String"));
            ds.Tables[0].Columns.Add(c1);
            ds.Tables[0].Columns.Add(c2);

            System.Data.DataRow row;

            row = ds.Tables[0].NewRow();
            row[0] = 0;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 107, true);
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row[0] = 1;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 108, true);
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row[0] = 7;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 109, true);
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row[0] = 11;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 110, true);
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row[0] = 13;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 111, true);
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            // Code 200 is a form-only type. `FormToStruct` saves it as `Type` 11 with bit 128 set
            // in `SIA_IP2RX`, and `StructToForm` turns that bit back into this row.
            row[0] = 200;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 112, true);
            ds.Tables[0].Rows.Add(row);


            cb.ItemsSource = ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = ds.Tables[0].Columns["Indice"].ToString();
        }

        /// <summary>
        /// Encryption codes 0–3. `cmbEncryption_SelectionChanged` disables the key for 0 and caps
        /// the key at 16, 24 or 32 characters for 1, 2 or 3. `ckbHex_Checked` relies on these rows
        /// being in this order, because it reads `SelectedIndex` rather than the value.
        /// </summary>
        public void RiempiComboEncryption(ref ComboBox cb)
        {
            System.Data.DataSet ds = new DataSet();
            ds.Tables.Add();
            System.Data.DataColumn c1 = new System.Data.DataColumn("Indice", Type.GetType("System.String"));
            System.Data.DataColumn c2 = new System.Data.DataColumn("Descrizione", Type.GetType("System.String"));
            ds.Tables[0].Columns.Add(c1);
            ds.Tables[0].Columns.Add(c2);

            System.Data.DataRow row;

            row = ds.Tables[0].NewRow();
            row[0] = 0;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 127, true);
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row[0] = 1;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 128, true);
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row[0] = 2;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 129, true);
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row[0] = 3;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 130, true);
            ds.Tables[0].Rows.Add(row);


            cb.ItemsSource = ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = ds.Tables[0].Columns["Indice"].ToString();
        }

        /// <summary>
        /// Channel codes 0 and 1. `ImpostaType` forces 1 and locks the combo for types 13, 11 and
        /// 200.
        /// </summary>
        public void RiempiComboChannel(ref ComboBox cb)
        {
            System.Data.DataSet ds = new DataSet();
            ds.Tables.Add();
            System.Data.DataColumn c1 = new System.Data.DataColumn("Indice", Type.GetType("System.String"));
            System.Data.DataColumn c2 = new System.Data.DataColumn("Descrizione", Type.GetType("System.String"));
            ds.Tables[0].Columns.Add(c1);
            ds.Tables[0].Columns.Add(c2);

            System.Data.DataRow row;

            row = ds.Tables[0].NewRow();
            row[0] = 0;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 122, true);
            ds.Tables[0].Rows.Add(row);

            row = ds.Tables[0].NewRow();
            row[0] = 1;
            row[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 123, true);
            ds.Tables[0].Rows.Add(row);


            cb.ItemsSource = ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = ds.Tables[0].Columns["Indice"].ToString();
        }


        /// <summary>
        /// First puts every type-dependent control back into a base layout, then applies only the
        /// differences for the given type code. This lets a switch from one type to another not
        /// keep the previous type's extra fields. Codes not listed below keep the base layout.
        /// </summary>
        public void ImpostaType(String Type)
        {
             // Base layout: all SIA/IP extras hidden, phone number visible, supervision and
             // channel enabled, and the SIA expander collapsed and disabled.
             ckbSmsBck.Visibility = System.Windows.Visibility.Hidden;
             lblSmsBck.Visibility = System.Windows.Visibility.Hidden; 
             lblAccountCode.Visibility = System.Windows.Visibility.Hidden; 
             txtAccountCode.Visibility = System.Windows.Visibility.Hidden; 
             cnvSiaIp.Visibility = System.Windows.Visibility.Hidden;
             cmbEncryption.Visibility = System.Windows.Visibility.Hidden; 
             lblEncryption.Visibility = System.Windows.Visibility.Hidden; 
             lblKey.Visibility = System.Windows.Visibility.Hidden; 
             txtKey.Visibility = System.Windows.Visibility.Hidden; 
             ckbHex.Visibility = System.Windows.Visibility.Hidden; 
             lblHex.Visibility = System.Windows.Visibility.Hidden; 
             lblSIAflag.Visibility = System.Windows.Visibility.Hidden; 
             cmbSiaIpFlag.Visibility = System.Windows.Visibility.Hidden; 
             imgEdit.Visibility = System.Windows.Visibility.Hidden;
             ckbSIA_EventLabel_Singola.Visibility = System.Windows.Visibility.Hidden;
             
             
             lblNumber.Visibility = System.Windows.Visibility.Visible; 
             txtNumber.Visibility = System.Windows.Visibility.Visible;
             expSia.IsExpanded = false;
             expSia.IsEnabled = false;
             ckbSupervision.IsEnabled = true;

             lblSupervisionStartTime.Visibility = System.Windows.Visibility.Visible;
             txtSupervisionStartTime.Visibility = System.Windows.Visibility.Visible;
             lblSupervisionStopTime.Visibility = System.Windows.Visibility.Visible;
             txtSupervisionStopTime.Visibility = System.Windows.Visibility.Visible;
             
             txtSupervisionPeriod2.IsEnabled = true;
             expSupervision.IsEnabled = true;
             cmbChannel.IsEnabled = true;

        
               // With type 0 the supervision period and its time window are disabled and hidden,
               // though the supervision checkbox itself stays enabled.
               if (Type == "0")//BRASATEC_TEL_NOT_MSG
                {
                    txtSupervisionPeriod2.IsEnabled = false;
                    lblSupervisionStartTime.Visibility = System.Windows.Visibility.Hidden;
                    txtSupervisionStartTime.Visibility = System.Windows.Visibility.Hidden;
                    lblSupervisionStopTime.Visibility = System.Windows.Visibility.Hidden;
                    txtSupervisionStopTime.Visibility = System.Windows.Visibility.Hidden;
                    }
		       else if(Type == "1") //BRASATEC_TEL_TEXT
                {
                    ckbSmsBck.Visibility = System.Windows.Visibility.Visible;
                    lblSmsBck.Visibility = System.Windows.Visibility.Visible;
                }
            
		       else if(Type == "7")//BRASATEC_SIA_IP_DT
			    {
                    expSia.IsExpanded = true;
                    expSupervision.IsEnabled = true;
                   
                    lblAccountCode.Visibility = System.Windows.Visibility.Visible;
                    txtAccountCode.Visibility = System.Windows.Visibility.Visible;
                    // Type 7 account codes are four characters, and the letter `A` is not accepted
                    // for this type (see `AccountCodeValidationTextBox`). Any existing `A` is
                    // therefore turned into `0`, and the text is cut to four characters, e.g.
                    // "12A456" becomes "1204".
                    txtAccountCode.MaxLength = 4;
                    expSia.IsEnabled = true;
                    txtAccountCode.Text = txtAccountCode.Text.Replace('A', '0');
                    if (txtAccountCode.Text.Length > 4)
                        txtAccountCode.Text = txtAccountCode.Text.Substring(0, 4);
                    }
                else if(Type == "13")//BRASATEC_VOICE_MSG_DT
			    {
                    // Type 13 cannot be supervised: the checkbox is cleared and locked, the period
                    // and window fields are disabled, and the channel is fixed to 1.
                    ckbSupervision.IsEnabled = false;
                    ckbSupervision.IsChecked = false;
                    txtSupervisionPeriod2.IsEnabled = false;
                    lblSupervisionStartTime.IsEnabled = false;
                    txtSupervisionStartTime.IsEnabled = false;
                    lblSupervisionStopTime.IsEnabled = false;
                    txtSupervisionStopTime.IsEnabled = false;
                    cmbChannel.IsEnabled = false;
                    cmbChannel.SelectedValue = 1;
                    }
                else if(Type == "11" || Type == "200")//BRASATEC_SIA_IP || BRASATEC_SIA_IP_RX
			     {
                    
                    // SIA over IP types hide the phone number and show the IP canvas,
                    // six-character account code, encryption, key and hex controls. The channel is
                    // fixed to 1.
                    cmbChannel.IsEnabled = false;
                    cmbChannel.SelectedValue = 1;
                    expSia.IsEnabled = true;
                    expSia.IsExpanded = true;
                    expSupervision.IsEnabled = true;
                    cnvSiaIp.Visibility = System.Windows.Visibility.Visible;
                    
                    lblNumber.Visibility = System.Windows.Visibility.Hidden;
                    txtNumber.Visibility = System.Windows.Visibility.Hidden;
                    lblAccountCode.Visibility = System.Windows.Visibility.Visible;
                    txtAccountCode.Visibility = System.Windows.Visibility.Visible;
                    txtAccountCode.MaxLength = 6;
                    cmbEncryption.Visibility = System.Windows.Visibility.Visible;
                    lblEncryption.Visibility = System.Windows.Visibility.Visible;
                    lblKey.Visibility = System.Windows.Visibility.Visible;
                    txtKey.Visibility = System.Windows.Visibility.Visible;
                    ckbHex.Visibility = System.Windows.Visibility.Visible;
                    lblHex.Visibility = System.Windows.Visibility.Visible;

                    ckbSIA_EventLabel_Singola.Visibility = System.Windows.Visibility.Visible;
                    }


               // Runs after the branch chain, so type 200 gets both the SIA IP layout above and
               // the IP2RX box checked; this method never unchecks it.
               if (Type == "200")//SIA in IP2RX
                {
                    ckbSIA_IP2RX.IsChecked = true;
                }
        }
               
            
        /// <summary>
        /// Carica la struttura nel form
        /// </summary>
        /// <param name="index"></param>
        public void StructToForm(Int32 index)
        {
            //Calcola numero 
            lblNum.Content = (index + 1).ToString();
            //Carica TYPE
            ImpostaType(_BRASATEC_Struct.Contact[index].Type.ToString());
            // The type layout is applied once before and once after selecting the type in the
            // combo. The second call uses the stored `Type` byte, so an IP2RX contact ends up with
            // the layout for 11, which matches the one for 200.
            txtLabel.Text = _BRASATEC_Struct.Contact[index].Label;
            // The code is converted to text to match the string `Indice` column. If bit 128 of
            // `SIA_IP2RX` is set, the next statement overrides the selection with the form-only
            // code "200".
            cmbType.SelectedValue = _BRASATEC_Struct.Contact[index].Type.ToString();
            //carica tramite flag
            if ((_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_IP2RX & 128) != 0)
                cmbType.SelectedValue = "200";
            // Reapplied after the combo selection, so the final visibility does not depend on the
            // order in which selection handling ran.
            ImpostaType(_BRASATEC_Struct.Contact[index].Type.ToString());
            //Supervision
            if (_BRASATEC_Struct.Contact[index].SupervisionPeriod != 0xFFFFFFFF && _BRASATEC_Struct.Contact[index].SupervisionPeriod != 0)
            {
                // Supervision is active only when the period in minutes is neither 0 nor
                // 0xFFFFFFFF, the value `FormToStruct` writes when the box is unchecked.
                cmbVoiceMessage.SelectedValue = _BRASATEC_Struct.Contact[index].SupervisionVoiceMsg;
                // `ckbSupervision_Checked` writes the default "00 00:10" when it runs. The box is
                // therefore checked before the real period text is written below, so the stored
                // value is what remains.
                ckbSupervision.IsChecked = true;
                try
                {
                    // `new DateTime()` is midnight of day one, so adding the period leaves the
                    // hours and minutes of the remainder in `Hour` and `Minute`. The whole days
                    // are computed separately.
                    DateTime SuperTime = new DateTime();
                    // SupervisionPeriod is in minutes: whole days, then the hours and minutes left.
                    // For example, 1590 minutes is shown as "01 02:30".
                    SuperTime += TimeSpan.FromMinutes(_BRASATEC_Struct.Contact[index].SupervisionPeriod);
                    if (_BRASATEC_Struct.Contact[index].SupervisionPeriod != 0)
                    {
                        // A period of 100 days or more prints a three-digit day count, because the
                        // "00" format pads but never truncates.
                        uint day = _BRASATEC_Struct.Contact[index].SupervisionPeriod / 1440;
                        txtSupervisionPeriod2.Text = day.ToString("00") + " " + SuperTime.Hour.ToString("00") + ":" + SuperTime.Minute.ToString("00");
                    }
                    else
                        txtSupervisionPeriod2.Text = "00 " + SuperTime.Hour.ToString("00") + ":" + SuperTime.Minute.ToString("00");
                }
                catch (System.Exception)
                {
                    // If building the text throws, supervision is switched off in both the struct
                    // and the form, instead of showing a partial period.
                    _BRASATEC_Struct.Contact[index].SupervisionPeriod = 0xFFFFFFFF;
                    ckbSupervision.IsChecked = false;
                }
            }
            else
            {
                // With supervision off, the voice message combo shows the code-255 row and the box
                // is cleared, whatever `SupervisionVoiceMsg` holds.
                cmbVoiceMessage.SelectedValue = 255;
                ckbSupervision.IsChecked = false;
            }
            // The supervision icon shows "edited" if any supervision detail differs from its
            // neutral value: a voice message other than 255, a nonzero start or stop time, or a
            // non-empty event code. `expSupervision_Collapsed` applies the same rule to the form
            // values.
            if (!((_BRASATEC_Struct.Contact[index].SupervisionVoiceMsg == 255)
                && (_BRASATEC_Struct.Contact[index].SupervisionStartTime == 0)
                && (_BRASATEC_Struct.Contact[index].SupervisionStopTime == 0))
                || _BRASATEC_Struct.Contact[index].SupervisionEventCode != "")
            {
                //Imposta immagine da editato
                imgEditSupervision.Source = new BitmapImage(new Uri(@"/Image/Edit.png", UriKind.Relative));
            }
            else
                //Imposta immagine da NON editato
                imgEditSupervision.Source = new BitmapImage(new Uri(@"/Image/NoEdit.png", UriKind.Relative));

            // Start and stop times are stored as seconds after midnight and displayed as HH:mm
            // with the seconds dropped. For example, 30600 shows as "08:30", and 90000 wraps past
            // a day to "01:00".
            DateTime dfrom = new DateTime();
            dfrom += TimeSpan.FromSeconds(_BRASATEC_Struct.Contact[index].SupervisionStartTime);
            txtSupervisionStartTime.Text = dfrom.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture);

            DateTime dto = new DateTime();
            dto += TimeSpan.FromSeconds(_BRASATEC_Struct.Contact[index].SupervisionStopTime);
            txtSupervisionStopTime.Text = dto.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture);

            //AccountCode
            txtAccountCode.Text = _BRASATEC_Struct.Contact[index].AccountCode;
            txtEventCode.Text = _BRASATEC_Struct.Contact[index].SupervisionEventCode;

            txtIp.Text = new IPAddress(_BRASATEC_Struct.Contact[index].IP).ToString();
            txtNumber.Text = _BRASATEC_Struct.Contact[index].Number.ToString();
            
            txtPort.Text = Convert.ToString(_BRASATEC_Struct.Contact[index].Port);
            //Encryption
            
            cmbEncryption.SelectedValue = _BRASATEC_Struct.Contact[index].Encryption;
            txtKey.Text = _BRASATEC_Struct.Contact[index].Key;
            // `backupSMS` is a numeric byte; any nonzero value checks the box.
            ckbSmsBck.IsChecked = Convert.ToBoolean(_BRASATEC_Struct.Contact[index].Options.backupSMS);

            // Channel is selected after `ImpostaType` ran, so for types 11, 13 and 200 the stored
            // channel overrides the 1 that `ImpostaType` set, even though the combo stays locked.
            cmbChannel.SelectedValue = _BRASATEC_Struct.Contact[index].Options.channel;
            //Flags
            ckbSIA_EventLabel.IsChecked = ((_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_EventLabel & 1) != 0);
            // Each SIA flag field is tested against its own bit (1, 2, 4, 8, 16, 32, 64), not
            // against bit 1; a field holding a value other than its own bit reads as unchecked.
            ckbSIA_PanelLabel.IsChecked = ((_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_PanelLabel & 2) != 0);
            ckbSIA_ZoneLabel.IsChecked = ((_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_ZoneLabel & 4) != 0);
            ckbSIA_PointLabel.IsChecked = ((_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_PointLabel & 8) != 0);
            ckbSIA_PointSet.IsChecked = ((_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_PointSet & 16) != 0);
            ckbSIA_BlockSet.IsChecked = ((_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_BlockSet & 32) != 0);
            ckbSIA_ZoneSet.IsChecked = ((_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_ZoneSet & 64) != 0);
            // The single event-label box mirrors the same bit as `ckbSIA_EventLabel`; it is the
            // only flag box that `FormToStruct` reads back.
            ckbSIA_EventLabel_Singola.IsChecked = ((_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_EventLabel & 1) != 0);
            // The SIA icon shows "edited" when any flag box or the IP2RX box is checked;
            // `cmbSiaIpFlag_DropDownClosed` recomputes it with the same test.
            if (ckbSIA_EventLabel.IsChecked == true ||
                ckbSIA_PanelLabel.IsChecked == true ||
                ckbSIA_ZoneLabel.IsChecked == true ||
                ckbSIA_PointLabel.IsChecked == true ||
                ckbSIA_PointSet.IsChecked == true ||
                ckbSIA_BlockSet.IsChecked == true ||
                ckbSIA_ZoneSet.IsChecked == true ||
                ckbSIA_IP2RX.IsChecked == true)
            {
                
                //Imposta immagine da editato
                imgEdit.Source = new BitmapImage(new Uri(@"/Image/Edit.png", UriKind.Relative));
            }
            else
                //Imposta immagine da NON editato
                imgEdit.Source = new BitmapImage(new Uri(@"/Image/NoEdit.png", UriKind.Relative));
            
        }
        /// <summary>
        /// Carica il form nella struttura
        /// </summary>
        /// <param name="index"></param>
        public void FormToStruct(Int32 index)
        {
           
            //Label
            _BRASATEC_Struct.Contact[index].Label = txtLabel.Text;
            //Type
            //Carica combinazioni SIA_IP2RX
            if (cmbType.SelectedValue.ToString() != "200")
            {
                // Any non-200 type clears the whole `SIA_IP2RX` byte, not just bit 128.
                // `SelectedValue` must be non-null here, or the `ToString` call above throws.
                _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_IP2RX = 0;
                _BRASATEC_Struct.Contact[index].Type = Convert.ToByte(cmbType.SelectedValue);
            }
            else
            {
                // The form-only type 200 is stored as SIA IP type 11 with bit 128 OR-ed into
                // `SIA_IP2RX`. Other bits of that byte are kept.
                _BRASATEC_Struct.Contact[index].Type = 11;
                _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_IP2RX = Convert.ToByte(_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_IP2RX | 128);
            }
            //Supervision
            if (ckbSupervision.IsChecked == false)
                _BRASATEC_Struct.Contact[index].SupervisionPeriod = 0xFFFFFFFF;
            else
            {

                // When supervision is unchecked, only the period is marked off (0xFFFFFFFF); the
                // voice message, times and event code keep their stored values.
                try
                {

                    _BRASATEC_Struct.Contact[index].SupervisionVoiceMsg = Convert.ToByte(cmbVoiceMessage.SelectedValue);
                    // The period text is "DD HH:MM". Text without a space leaves `verdier2` with a
                    // single element, so indexing `verdier2[1]` throws and lands in the empty
                    // catch below.
                    string[] verdier = txtSupervisionPeriod2.Text.Split(' ');
                    string[] verdier2 = new string[1];
                    if (verdier.Length > 1)
                        verdier2 = verdier[1].Split(':');

                    // Example: "01 02:30" gives TimeSpan(1, 2, 30, 0), which is 1590 minutes. A
                    // parse failure at any step is swallowed, leaving fields written before it
                    // (such as the voice message) updated and the rest unchanged.
                    TimeSpan superTime = new TimeSpan(Convert.ToInt32(verdier[0]), Convert.ToInt32(verdier2[0]), Convert.ToInt32(verdier2[1]), 0);
                    _BRASATEC_Struct.Contact[index].SupervisionPeriod = Convert.ToUInt32(superTime.TotalMinutes);
                    // HH:mm text becomes seconds after midnight. For example, "08:30" becomes
                    // 30600.
                    String[] timedeal = txtSupervisionStartTime.Text.Split(':');
                    superTime = new TimeSpan(Convert.ToInt32(timedeal[0]), Convert.ToInt32(timedeal[1]), 0);
                    _BRASATEC_Struct.Contact[index].SupervisionStartTime = Convert.ToUInt32(superTime.TotalSeconds);
                    timedeal = txtSupervisionStopTime.Text.Split(':');
                    superTime = new TimeSpan(Convert.ToInt32(timedeal[0]), Convert.ToInt32(timedeal[1]), 0);
                    _BRASATEC_Struct.Contact[index].SupervisionStopTime = Convert.ToUInt32(superTime.TotalSeconds);
                    // Enforces a supervision window of at least 300 seconds (five minutes) between
                    // start and stop, using the same rule as `txtSupervisionStopTime_LostFocus`
                    // applies on screen.
                    if (_BRASATEC_Struct.Contact[index].SupervisionStopTime >= _BRASATEC_Struct.Contact[index].SupervisionStartTime)
                    {

                        if ((_BRASATEC_Struct.Contact[index].SupervisionStopTime - _BRASATEC_Struct.Contact[index].SupervisionStartTime) < 300)
                        {
                            // Stop moves to start plus five minutes, wrapped to the day. For
                            // example, start 23:58 (86280) and stop 23:59 (86340) differ by 60, so
                            // stop becomes 86580 % 86400 = 180, which is 00:03.
                            _BRASATEC_Struct.Contact[index].SupervisionStopTime = (_BRASATEC_Struct.Contact[index].SupervisionStartTime + 300) % 86400;
                        }
                    }

                    else if (_BRASATEC_Struct.Contact[index].SupervisionStopTime < _BRASATEC_Struct.Contact[index].SupervisionStartTime)
                    {

                        // When stop is earlier than start by under five minutes, start is pushed
                        // later instead, without a wrap. For example, start 10:02 (36120) and stop
                        // 10:00 (36000) give start 36420, which is 10:07.
                        if ((_BRASATEC_Struct.Contact[index].SupervisionStartTime - _BRASATEC_Struct.Contact[index].SupervisionStopTime) < 300)
                        {
                            _BRASATEC_Struct.Contact[index].SupervisionStartTime = _BRASATEC_Struct.Contact[index].SupervisionStartTime + 300;
                        }
                    }
                    _BRASATEC_Struct.Contact[index].SupervisionEventCode = txtEventCode.Text;
                    
                    // Event codes are at least three characters, padded on the right with zeros.
                    // For example, "12" becomes "120" and an empty code becomes "000".
                    if (_BRASATEC_Struct.Contact[index].SupervisionEventCode.Length < 3)
                    {
                        _BRASATEC_Struct.Contact[index].SupervisionEventCode = _BRASATEC_Struct.Contact[index].SupervisionEventCode.PadRight(3, '0');
                        
                    }
                }

                catch (System.Exception)
                {
                }
            }

            //Ip
            try
            {
                // An unparsable address is ignored by the empty catch, so `IP` keeps its previous
                // value.
                Byte[] byteIp = IPAddress.Parse(txtIp.Text).GetAddressBytes();
                _BRASATEC_Struct.Contact[index].IP = ((byteIp[3] * 256u + byteIp[2]) * 256 + byteIp[1]) * 256 + byteIp[0];
            }
            catch (System.Exception)
            {
            }
            _BRASATEC_Struct.Contact[index].Number = txtNumber.Text;
            // The port conversion has no catch: empty or out-of-range text throws out of this
            // method, after the fields above have already been written.
            _BRASATEC_Struct.Contact[index].Port = Convert.ToUInt16(txtPort.Text);
            //Encryption
            _BRASATEC_Struct.Contact[index].Encryption = Convert.ToByte(cmbEncryption.SelectedValue);
            //Decodifica se hex
            if (ckbHex.IsChecked == true)
                ckbHex.IsChecked = false;

            // Unchecking the hex box just above runs the else branch of `ckbHex_Checked`, which
            // turns the hex pairs back into characters. The key is therefore read here in
            // character form, padded with spaces to the length for its encryption type.
            _BRASATEC_Struct.Contact[index].Key = txtKey.Text;
            //Backup
            _BRASATEC_Struct.Contact[index].Options.backupSMS = Convert.ToByte(ckbSmsBck.IsChecked);
            //Channel
            _BRASATEC_Struct.Contact[index].Options.channel = Convert.ToByte(cmbChannel.SelectedValue);
            //Account
            _BRASATEC_Struct.Contact[index].AccountCode = txtAccountCode.Text;
            // Account codes are right-padded with zeros to the type's fixed length. For example,
            // "12" becomes "1200" for type 7 and "120000" for type 11, which also covers form type
            // 200.
            if (_BRASATEC_Struct.Contact[index].Type == 7)
            {
                if(_BRASATEC_Struct.Contact[index].AccountCode.Length <4 )
                _BRASATEC_Struct.Contact[index].AccountCode = _BRASATEC_Struct.Contact[index].AccountCode.PadRight(4, '0');
            }
            else if (_BRASATEC_Struct.Contact[index].Type == 11)
            {
                if (_BRASATEC_Struct.Contact[index].AccountCode.Length < 6)
                    _BRASATEC_Struct.Contact[index].AccountCode = _BRASATEC_Struct.Contact[index].AccountCode.PadRight(6, '0');
            }
            
            //Flags
            _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_EventLabel = 0;
            // All seven label and set flags are zeroed. Only the event-label bit is restored, from
            // the single checkbox, so the other flag boxes shown by `StructToForm` are not read
            // back here.
            _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_PanelLabel = 0;
            _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_ZoneLabel = 0;
            _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_PointLabel = 0;
            _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_PointSet = 0;
            _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_BlockSet = 0;
            _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_ZoneSet = 0;

            if (ckbSIA_EventLabel_Singola.IsChecked == true)
               _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_EventLabel = 
                   Convert.ToByte(_BRASATEC_Struct.Contact[index].SIA_Flags.SIA_EventLabel | 1);

        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        private void txtSupervision_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void ucContactWin_Unloaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// `SelectedValue` can be null while the combo has no selection; the supervision expander
        /// is collapsed first, so its per-type enabling in `expSupervision_Expanded` is redone when
        /// it is next opened.
        /// </summary>
        private void cmbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbType.SelectedValue != null)
            {
                expSupervision.IsExpanded = false;
                ImpostaType(cmbType.SelectedValue.ToString());
            }
        }

        /// <summary>
        /// Encryption 0 disables and clears the key. Codes 1–3 set the key length limits, and
        /// existing text is cut to fit.
        /// </summary>
        private void cmbEncryption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbEncryption.SelectedValue != null)
            {
                if (cmbEncryption.SelectedValue.ToString() == "0")
                {
                    txtKey.IsEnabled = false;
                    ckbHex.IsEnabled = false;
                    txtKey.Text = "";
                }
                else
                {
                    txtKey.IsEnabled = true;
                    ckbHex.IsEnabled = true;
                    // Clearing the hex box runs the conversion back to characters before the
                    // length check below, so truncation counts characters rather than hex text.
                    ckbHex.IsChecked = false;
                    if (cmbEncryption.SelectedValue.ToString() == "1")
                    {
                        txtKey.MaxLength = 16;
                        if ((txtKey.Text.Length) > 16)
                            txtKey.Text = txtKey.Text.Substring(0, 16);
                    }
                    else if (cmbEncryption.SelectedValue.ToString() == "2")
                    {
                        txtKey.MaxLength = 24;
                        if ((txtKey.Text.Length) > 24)
                            txtKey.Text = txtKey.Text.Substring(0, 24);
                    }
                    else if (cmbEncryption.SelectedValue.ToString() == "3")
                    {
                        txtKey.MaxLength = 32;
                        if ((txtKey.Text.Length) > 32)
                            txtKey.Text = txtKey.Text.Substring(0, 32);
                    }
                }
            }
        }

        private void ckbHex_Checked(object sender, RoutedEventArgs e)
        {
            // Length chosen by position: rows 1, 2 and 3 mean 16, 24 and 32 characters, and any
            // other index falls back to 32.
            int len = 32;
            if (cmbEncryption.SelectedIndex == 1)
                len = 16;
            else if (cmbEncryption.SelectedIndex == 2)
                len = 24;
            else if (cmbEncryption.SelectedIndex == 3)
                len = 32;
            // The same handler serves both directions: checked converts the characters to hex
            // text, and unchecked converts hex text back to characters.
            if (ckbHex.IsChecked == true)
            {
                // Pads the key with spaces to exactly `len` characters so that every position
                // yields a byte; a longer key keeps only its first `len` bytes.
                if (txtKey.Text.Length < len)
                {
                    for (int i = txtKey.Text.Length; i < len; i++)
                    {
                        
                        txtKey.Text = txtKey.Text + ' ';
                    }
                }
                // ASCII encoding maps any character outside ASCII to `?` (0x3F) before the
                // conversion.
                Byte[] sb = Encoding.ASCII.GetBytes(txtKey.Text);
                String resultString = "";
                for (int i = 0; i < len; i++)
                {
                    // Each byte is written as uppercase hex followed by a space, without a leading
                    // zero. For example, "AB" with `len` 16 becomes "41 42 " followed by fourteen
                    // "20 ".
                    resultString = resultString + Convert.ToString(sb[i], 16).ToUpper();
                    resultString = resultString + " ";
                }
                txtKey.Text = resultString;
                // Each byte takes up to three characters ("XX "), so the limit becomes three times
                // the key length.
                txtKey.MaxLength = len * 3;
            }
            else
            {
                try
                {
                    // A null separator splits on whitespace, and `RemoveEmptyEntries` drops
                    // repeated spaces, so each token is one hex byte.
                    String[] Array = txtKey.Text.Split((String[])null, StringSplitOptions.RemoveEmptyEntries);
                    txtKey.Text = "";
                    // Rebuilds exactly `len` characters, filling missing tokens with spaces. For
                    // example, "41 42" with `len` 16 gives "AB" plus fourteen spaces. A token that
                    // is not a valid hex byte throws into the empty catch, leaving the characters
                    // converted so far.
                    for (int i = 0; i < len; i++)
                    {
                        if (i < Array.Length)
                            txtKey.Text = txtKey.Text + Char.ConvertFromUtf32(Convert.ToByte(Array[i], 16));
                        else
                            txtKey.Text = txtKey.Text + ' ';
                    }
                    txtKey.MaxLength = len;
                }
                catch (System.Exception)
                {
                }
            }
        }


        private void AccountCodeValidationTextBox(object sender, TextCompositionEventArgs e)
        {

            // Types 11 and 200 accept hex digits in the account code. Type 7 accepts digits and
            // B–F but not A, which matches the A-to-0 replacement in `ImpostaType`. Other types
            // are not filtered.
            if (cmbType.SelectedValue.ToString() == "11" || cmbType.SelectedValue.ToString() == "200")
            {
                Regex regex = new Regex("[^0-9A-Fa-f]+");
                e.Handled = regex.IsMatch(e.Text);
            }
            else if (cmbType.SelectedValue.ToString() == "7")
            {
                Regex regex = new Regex("[^0-9B-Fb-f]+");
                e.Handled = regex.IsMatch(e.Text);
            }
        }

        private void txtAccountCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Re-evaluates the SIA icon once the flag drop-down closes, then resets the combo to its
        /// first item so it shows the same entry again.
        /// </summary>
        private void cmbSiaIpFlag_DropDownClosed(object sender, EventArgs e)
        {
            if (ckbSIA_EventLabel.IsChecked == true ||
                ckbSIA_PanelLabel.IsChecked == true ||
                ckbSIA_ZoneLabel.IsChecked == true ||
                ckbSIA_PointLabel.IsChecked == true ||
                ckbSIA_PointSet.IsChecked == true ||
                ckbSIA_BlockSet.IsChecked == true ||
                ckbSIA_ZoneSet.IsChecked == true ||
                ckbSIA_IP2RX.IsChecked == true)
            {
                //Imposta immagine da editato
                imgEdit.Source = new BitmapImage(new Uri(@"/Image/Edit.png", UriKind.Relative));
            }
            else
                //Imposta immagine da NON editato
                imgEdit.Source = new BitmapImage(new Uri(@"/Image/NoEdit.png", UriKind.Relative));
            
            cmbSiaIpFlag.SelectedIndex = 0;
        }

        /// <summary>
        /// Turning supervision on starts from a ten-minute period ("00 00:10") and shows the
        /// time-window fields.
        /// </summary>
        private void ckbSupervision_Checked(object sender, RoutedEventArgs e)
        {
            txtSupervisionPeriod2.Text = "00 00:10";
            txtSupervisionPeriod2.IsEnabled = true;
            lblSupervisionStartTime.Visibility = System.Windows.Visibility.Visible;
            txtSupervisionStartTime.Visibility = System.Windows.Visibility.Visible;
            lblSupervisionStopTime.Visibility = System.Windows.Visibility.Visible;
            txtSupervisionStopTime.Visibility = System.Windows.Visibility.Visible;
            expSupervision.IsEnabled = true;
        }

        /// <summary>
        /// Turning supervision off zeroes the displayed period and hides the window. `FormToStruct`
        /// does not parse this text, because it saves 0xFFFFFFFF when the box is unchecked.
        /// </summary>
        private void ckbSupervision_Unchecked(object sender, RoutedEventArgs e)
        {
            txtSupervisionPeriod2.Text = "00 00:00";
            txtSupervisionPeriod2.IsEnabled = false;
            lblSupervisionStartTime.Visibility = System.Windows.Visibility.Hidden;
            txtSupervisionStartTime.Visibility = System.Windows.Visibility.Hidden;
            lblSupervisionStopTime.Visibility = System.Windows.Visibility.Hidden;
            txtSupervisionStopTime.Visibility = System.Windows.Visibility.Hidden;
            expSupervision.IsExpanded = false;
            
        }

        /// <summary>
        /// Toggles between the compact height 75 and 150; any other height, such as the 180 set by
        /// the expander, goes to 75.
        /// </summary>
        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            if (this.Height == 75)
                this.Height = 150;
            else
                this.Height = 75;
        }

        /// <summary>
        /// Opening the supervision panel grows the control to 180 and enables fields by type. Type
        /// 1 gets the voice message and time window, type 7 gets only the event code, and every
        /// other type, including 11 and 200, gets none of them.
        /// </summary>
        private void expSupervision_Expanded(object sender, RoutedEventArgs e)
        {
            this.Height = 180;

            if (cmbType.SelectedValue.ToString() == "1")
            {

                lblEventCode.IsEnabled = false;
                txtEventCode.IsEnabled = false;
                lblVoiceMessage.IsEnabled = true;
                cmbVoiceMessage.IsEnabled = true;
                lblSupervisionStartTime.IsEnabled = true;
                txtSupervisionStartTime.IsEnabled = true;
                lblSupervisionStopTime.IsEnabled = true;
                txtSupervisionStopTime.IsEnabled = true;
            }
            else if (cmbType.SelectedValue.ToString() == "7")
            {
                lblVoiceMessage.IsEnabled = false;
                cmbVoiceMessage.IsEnabled = false;
                txtEventCode.IsEnabled = true;
                lblEventCode.IsEnabled = true;
                lblSupervisionStartTime.IsEnabled = false;
                txtSupervisionStartTime.IsEnabled = false;
                lblSupervisionStopTime.IsEnabled = false;
                txtSupervisionStopTime.IsEnabled = false;
            }
            else
            {

                lblEventCode.IsEnabled = false;
                txtEventCode.IsEnabled = false;
                lblVoiceMessage.IsEnabled = false;
                cmbVoiceMessage.IsEnabled = false;
                lblSupervisionStartTime.IsEnabled = false;
                txtSupervisionStartTime.IsEnabled = false;
                lblSupervisionStopTime.IsEnabled = false;
                txtSupervisionStopTime.IsEnabled = false;

            }
        }

        /// <summary>
        /// Collapsing the panel restores the compact height and recomputes the supervision icon
        /// from the form values, with the same neutral values `StructToForm` tests: "255", "00:00",
        /// "00:00" and an empty event code.
        /// </summary>
        private void expSupervision_Collapsed(object sender, RoutedEventArgs e)
        {
            this.Height = 75;
            if (cmbVoiceMessage.SelectedValue.ToString() != "255"
                || txtSupervisionStartTime.Text != "00:00"
                || txtSupervisionStopTime.Text != "00:00"
                || txtEventCode.Text != "")
            {
                //Imposta immagine da editato
                imgEditSupervision.Source = new BitmapImage(new Uri(@"/Image/Edit.png", UriKind.Relative));
            }
            else
                //Imposta immagine da NON editato
                imgEditSupervision.Source = new BitmapImage(new Uri(@"/Image/NoEdit.png", UriKind.Relative));
        }

        /// <summary>
        /// Filters keys for the event code: Backspace and the top-row digit keys pass, letter keys
        /// pass only for B–F, and every other key with a multi-character name is blocked, including
        /// the numeric keypad digits and Delete.
        /// </summary>
        private void txtEventCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            if (e.Key == Key.Back)
            {
                e.Handled = false;

            }

            else if (key >= Key.D0 && key <= Key.D9)
            {
                e.Handled = false;

            }
            else
            {
                // Key names of one character are the letter keys; their name is compared as a
                // character against B–F, and A and the remaining letters are blocked.
                if (e.Key.ToString().Length <= 1)
                {
                    if (!(Char.IsDigit(Convert.ToChar(e.Key.ToString()))))
                    {
                        if (Convert.ToChar(e.Key.ToString()) == 'B')
                            e.Handled = false;
                        else if (Convert.ToChar(e.Key.ToString()) == 'C')
                            e.Handled = false;
                        else if (Convert.ToChar(e.Key.ToString()) == 'D')
                            e.Handled = false;
                        else if (Convert.ToChar(e.Key.ToString()) == 'E')
                            e.Handled = false;
                        else if (Convert.ToChar(e.Key.ToString()) == 'F')
                            e.Handled = false;
                        else
                            e.Handled = true;
                       
                    }
                }
                else
                    e.Handled = true;
            }

        }

        private void txtIp_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                Byte[] byteIp = IPAddress.Parse(txtIp.Text).GetAddressBytes();
            }
            catch (System.Exception)
            {
                txtIp.Text = new IPAddress(0x00000000).ToString();
            }
        }

        /// <summary>
        /// Uppercases the account code and pads it with zeros according to the box's length limit.
        /// </summary>
        private void txtAccountCode_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            txt.Text = txt.Text.ToUpper();
            if (txt.MaxLength == 3)
            {
                if (txt.Text.Length < 3)
                {
                     txt.Text = txt.Text.PadRight(3, '0');
                }
            }
            else if (txt.MaxLength == 4)
            {
                if (txt.Text.Length < 4)
                {
                    txt.Text = txt.Text.PadRight(4, '0');
                }
            }
            else if (txt.MaxLength == 6)
            {
                // With the six-character limit the code is padded only to four. For example, "12"
                // becomes "1200", and `FormToStruct` later extends it to six for type 11.
                if (txt.Text.Length < 4)
                {
                    txt.Text = txt.Text.PadRight(4, '0');
                }
            }
        }

        /// <summary>
        /// Applies the five-minute minimum window as soon as the stop time is left, and rewrites
        /// both fields as HH:mm. Text that cannot be parsed leaves both fields unchanged.
        /// </summary>
        private void txtSupervisionStopTime_LostFocus(object sender, RoutedEventArgs e)
        {

            try
            {

                String[] timedeal = txtSupervisionStartTime.Text.Split(':');
                TimeSpan superTime = new TimeSpan(Convert.ToInt32(timedeal[0]), Convert.ToInt32(timedeal[1]), 0);
                UInt32 superStart = Convert.ToUInt32(superTime.TotalSeconds);
                timedeal = txtSupervisionStopTime.Text.Split(':');
                superTime = new TimeSpan(Convert.ToInt32(timedeal[0]), Convert.ToInt32(timedeal[1]), 0);

                UInt32 superStop = Convert.ToUInt32(superTime.TotalSeconds);
                if (superStop >= superStart)
                {
                    if ((superStop - superStart) < 300)
                    {
                        // Unlike `FormToStruct`, no modulo is applied, but the HH:mm display still
                        // wraps. For example, start 23:58 gives 86580 seconds, which shows as
                        // "00:03".
                        superStop = superStart + 300;
                    }
                }

                else if (superStop < superStart)
                {

                    // When stop is less than five minutes before start, start is moved to stop
                    // plus five minutes. For example, start 10:02 with stop 10:00 becomes start
                    // 10:05.
                    if ((superStart - superStop) < 300)
                    {
                        superStart = superStop + 300;
                    }
                }
                DateTime dfrom = new DateTime();
                dfrom += TimeSpan.FromSeconds(superStart);
                txtSupervisionStartTime.Text = dfrom.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture);

                DateTime dto = new DateTime();
                dto += TimeSpan.FromSeconds(superStop);
                
                txtSupervisionStopTime.Text = dto.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture);

            }

            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Replaces underscores in the period text with zeros. For example, "0_ 1_:3_" becomes "00
        /// 10:30", which `FormToStruct` can then split and convert.
        /// </summary>
        private void txtSupervisionPeriod2_LostFocus(object sender, RoutedEventArgs e)
        {
            
                if (txtSupervisionPeriod2.Text.Contains("_"))
                {
                    txtSupervisionPeriod2.Text = txtSupervisionPeriod2.Text.Replace("_", "0");
                }
        }

        
    }
        
    }
