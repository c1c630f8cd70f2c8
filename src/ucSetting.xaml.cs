/*
 * Shows a configuration object (_BRASATEC_Struct) in a WPF settings panel and copies edits back
 * into it. The constructor fills the combo boxes, loads the values with StructToForm and starts a
 * one-second clock; FormToStruct later writes the controls back into the same object. Each combo
 * box is bound to a one-table DataSet whose Indice column is the selected value and whose
 * Descrizione column is the shown text. ImpostaListaDate builds daylight-saving periods from the
 * system time-zone rules and keeps them in list; FormToStruct stores them as start/end slot pairs
 * holding seconds since 1970 and a signed offset. The remaining handlers run an accordion of
 * expanders, enable credit-check fields by mode, filter typed characters, and send the PC clock
 * through BRASATEC_Comm.SetDateTime over a serial port once CheckSeriale has accepted a port name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Data;
using System.Timers;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using System.Globalization;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Threading;

namespace PRILAVIO
{
  public partial class ucSetting : System.Windows.Controls.UserControl 
  {
      /// <summary>
      /// Read by StructToForm and written by FormToStruct. CheckSeriale passes it by ref to
      /// FormSerial and then re-reads PortaSeriale, so the dialog's port choice is seen here.
      /// </summary>
      public Brasatec_Struct _BRASATEC_Struct;
      public System.Timers.Timer timer;
      /// <summary>
      /// Rows of {TimeSpan delta, DateTime start, DateTime end}. ImpostaListaDate rebuilds them,
      /// one per year that has a matching rule, and FormToStruct reads them back when daylight
      /// saving is checked. The rows are shared with the grid's DataTable rows, so their element
      /// types must stay TimeSpan, DateTime, DateTime.
      /// </summary>
      public List<object[]> list = new List<object[]> { };
      public int _index = 0;
      /// <summary>
      /// Runs on the UI thread, so the tick handler can write to controls directly. The constructor
      /// replaces this instance, and the spinner, mouse-enter and unload handlers stop it.
      /// </summary>
      private DispatcherTimer dispatcherTimer = new DispatcherTimer();
      public globaldatatype _DatiGlobali = new globaldatatype();
      public ucSetting(ref Brasatec_Struct BRASATEC_Struct, int index,globaldatatype DatiGlobali )
      {
          // Any exception during set-up is swallowed, so the control still appears, but every step
          // after the failing one is skipped; for example, the clock timer never starts if
          // StructToForm throws.
          try
          {
              InitializeComponent();
              // _DatiGlobali must be set before the Riempi calls, because they read their display
              // strings from StringheGlobali.
              _DatiGlobali = DatiGlobali;
              _BRASATEC_Struct = BRASATEC_Struct;
              _index = index;
              // The combo boxes are filled before StructToForm so that its SelectedValue
              // assignments can find matching items; otherwise nothing would be selected.
              RiempiYear(ref cmbYear);
              RiempiTimeZone(ref cmbTimeZone);
              RiempiLanguage(ref cmbLanguage);
              RiempiComboVolume(ref cmbVolumeBalance);
              RiempiComboContact(ref cmbNumSmsForwarding);

              StructToForm();

              // Subtracting a zero TimeSpan leaves the time of day unchanged, so tpsTime shows,
              // e.g., 14:05:09 for 14:05:09 local time; the same step runs on each tick.
              TimeSpan now = new TimeSpan(0, 0, 0);
              TimeSpan dayToNow = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
              tpsTime.Value = (dayToNow - now);
              txtData.Text = DateTime.Now.ToShortDateString() + " " + tpsTime.Value.ToString();

              dispatcherTimer = new DispatcherTimer();
              dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
              // A one-second interval keeps the displayed seconds current.
              dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
              dispatcherTimer.Start();
              // Labels are localised last; combo item texts were already fetched by the Riempi
              // methods above, so this call does not refresh them.
              this.ImpostaLingua();
          }
          catch (Exception) { }
        }
        /// <summary>
        /// Sets each caption by looking up a numeric string id in StringheGlobali with CercaStringa
        /// under the first argument 200. Calling it again re-applies the captions from the current
        /// strings, but it leaves combo box items and message box texts untouched.
        /// </summary>
        public void ImpostaLingua()
        {
            

            lblLanguage.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 101, true);
            lblPinInstaller.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 104, true);
            lblSerialNumber.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 105, true);
            grbComm.Header = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 106, true);
            ckbPstn.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 107, true);
            ckbGsm.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 108, true);
            ckbGprs.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 109, true);
            expCreditCheck.Header = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 121, true);
            lblVolumeIn.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 111, true);
            lblVolumeOut.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 112, true);
            lblVolumeBalance.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 113, true);
            lblNumSmsForwarding.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 117, true);
            lblApn.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 118, true);
            lblUser.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 119, true);
            lblPassword.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 120, true);
            rdbDisabled.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 122, true);
            rdbAuto.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 123, true);
            rdbManuale.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 124, true);
            lblThreshold.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 125, true);
            lblPeriod.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 126, true);
            ckbRequestUssd.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 127, true);
            ckbRequestCall.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 128, true);
            ckbRequestSms.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 129, true);
            lblRequestNumber.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 130, true);
            lblRequestMessage.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 131, true);
            lblAnswerNumber.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 132, true);
            lblAnswerMessage.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 133, true);
            btnImpostaOra.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 134, true);
            lblDelayMissingPSTN.Text = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 135, true);
            lblCallAttempts.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 136, true);
            lblMainsFaultDelay.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 137, true);
            lblRepeatMessage.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 138, true);
            ckbVoiceAfterDial.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 139, true);
            ckbConfirmWithKey.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 140, true);
            ckbBuzzerBeepAndBoop.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 141, true);
            ckbBuzzerAlarmAndFault.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 142, true);
            ckbDayLightSaving.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 143, true);
            ckbBatteryFaultEnable.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 144, true);
            ckbAlarmRestoreFollowInput.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 145, true);
            lblYear.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 146, true);
            lblTimeZone.Content = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 147, true);
            // Headers are assigned by column position, so reordering the grid columns changes
            // which header each one gets.
            grvDate.Columns[0].Header = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 148, true);
            grvDate.Columns[1].Header = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 149, true);
            grvDate.Columns[2].Header = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 150, true);
            lblPstnPrefix.Text = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 154, true); 
        }
        #region Validazioni Textbox
        /// <summary>
        /// Cancels typed input that contains any character other than a digit, comma, '*' or '#'.
        /// For example, "5" and "#" pass, while "A" or "+" is blocked.
        /// </summary>
        private void TelephoneValidationTextBox(object sender, TextCompositionEventArgs e)
      {
          Regex regex = new Regex("[^0-9,*#]");
          e.Handled = regex.IsMatch(e.Text);
      }
        #endregion
        
        /// <summary>
        /// Refreshes the clock fields each second with the local time of day and today's short
        /// date, overwriting any value the user typed there until the timer is stopped.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan now = new TimeSpan(0, 0, 0);
            TimeSpan dayToNow = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            tpsTime.Value = (dayToNow - now);
            txtData.Text = DateTime.Now.ToShortDateString() + " " + tpsTime.Value.ToString();
            // Forces WPF commands to re-run their CanExecute checks each second, so command-bound
            // buttons update without user input.
            CommandManager.InvalidateRequerySuggested();
        }
     

      /// <summary>
      /// Binds three fixed rows, with values 0, 1 and 2 and texts taken from string ids 114 to 116.
      /// The values are stored in a String column, so SelectedValue comes back as "0", "1" or "2".
      /// </summary>
      public void RiempiComboVolume(ref System.Windows.Controls.ComboBox cb)
      {
          DataSet table = new DataSet();
          table.Tables.Add();
          DataColumn indice = new DataColumn("Indice", System.Type.GetType("System.String"));
          DataColumn descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

          table.Tables[0].Columns.Add(indice);
          table.Tables[0].Columns.Add(descrizione);

          object[] dataRow = new object[2];

          dataRow[0] = 0;
          dataRow[1] = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 114, true);
          table.Tables[0].Rows.Add(dataRow);

          dataRow = new object[2];
          dataRow[0] = 1;
          dataRow[1] = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 115, true);
          table.Tables[0].Rows.Add(dataRow);

          dataRow = new object[2];
          dataRow[0] = 2;
          dataRow[1] = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 116, true);
          table.Tables[0].Rows.Add(dataRow);

          // DisplayMemberPath and SelectedValuePath take the column names "Descrizione" and
          // "Indice". All the Riempi methods share this binding pattern.
          cb.ItemsSource = table.Tables[0].DefaultView;
          cb.DisplayMemberPath = table.Tables[0].Columns["Descrizione"].ToString();
          cb.SelectedValuePath = table.Tables[0].Columns["Indice"].ToString();
      }

        /// <summary>
        /// Copies the object into the controls. The combo boxes must already be filled, and
        /// ImpostaListaDate may be called from here to show the daylight periods of the stored
        /// year.
        /// </summary>
        public void StructToForm()
      {
          sldVolumeIn.Value = _BRASATEC_Struct.Gsm.VolumeIn;
          sldVolumeOut.Value = _BRASATEC_Struct.Gsm.VolumeOut;
          // Only values 0 to 2 match an item; any other value leaves the box empty, and
          // FormToStruct's null check then keeps the stored value.
          cmbVolumeBalance.SelectedValue = _BRASATEC_Struct.Gsm.VolumeBalance;
          cmbNumSmsForwarding.SelectedValue = _BRASATEC_Struct.Gsm.NumSmsForwarding;      
          txtApn.Text = _BRASATEC_Struct.Gprs.APN_Name;
          txtUser.Text = _BRASATEC_Struct.Gprs.User_APN;
          txtPassword.Text = _BRASATEC_Struct.Gprs.Pass_APN;
          // Matches the "1" or "0" rows built by RiempiLanguage.
          cmbLanguage.SelectedValue = _BRASATEC_Struct.Header.Language;
          txtPinNormal.Text = _BRASATEC_Struct.Header.Pin[0];
          txtPinAdv.Text    = _BRASATEC_Struct.Header.Pin[1];
        
          try
          {
              // The stored installer PIN carries one leading character that is not shown: "212345"
              // displays as "12345". Only five characters after it are kept, so a longer stored
              // PIN is cut to five here.
              txtPinInstaller.Password = _BRASATEC_Struct.Header.Pin[2].Substring(1, 5);
          }
            catch (Exception)
          {
              // Substring(1, 5) throws when the stored text has fewer than six characters; in that
              // case the box falls back to "22222", which FormToStruct stores again as "222222".
              if (_BRASATEC_Struct.Header.Pin[2].Length < 6)
              {
                  txtPinInstaller.Password = "22222";
              }
          }
          // The serial number's decimal text goes to ConvertAny2Any with 10 and 16, and the result
          // is zero-padded on the left to eight characters.
          lblSnValue.Content = BRASATEC_Function.ConvertAny2Any(_BRASATEC_Struct.Header.SerialNumber.ToString(), 10, 16).PadLeft(8, '0');
          // Each checkbox shows IsBitSet at position 0 of its field, and FormToStruct writes it
          // back with SetBit at the same position, so the two must stay paired.
          ckbGprs.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.Header.CommChannels.GPRS, 0);
          ckbGsm.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.Header.CommChannels.GSM, 0);
          ckbPstn.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.Header.CommChannels.PSTN, 0);

          // The GPRS and GSM expander buttons start enabled only when their channel is checked.
          // The ckbGsm/ckbGprs handlers keep this rule for later changes.
          btnGPRS.IsEnabled = ckbGprs.IsChecked.Value;
          btnGsm.IsEnabled = ckbGsm.IsChecked.Value;
          // These IntegerUpDown values are read back with .Value.Value in FormToStruct, after
          // empty text has been reset to Minimum.
          nudDelayMissingPSTN.Value = _BRASATEC_Struct.Options.DelayMissingPSTN;
          nudMainsFaultDelay.Value = _BRASATEC_Struct.Options.MainsFaultDelay;
          nudCallAttempts.Value = _BRASATEC_Struct.Options.CallAttempts;
          nudRepeatMessage.Value = _BRASATEC_Struct.Options.RepeatMessage;
        
          ckbVoiceAfterDial.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.Options.Flags.VoiceAfterDial, 0);
          ckbConfirmWithKey.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.Options.Flags.ConfirmWithKey, 0);
          ckbBuzzerBeepAndBoop.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.Options.Flags.BuzzerBeepAndBoop, 0);
          ckbBuzzerAlarmAndFault.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.Options.Flags.BuzzerAlarmAndFault, 0);
          ckbBatteryFaultEnable.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.Options.Flags.BatteryFaultEnable, 0);
          ckbAlarmRestoreFollowInput.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.Options.Flags.AlarmRestoreFollowInput, 0);
         
          // Daylight saving counts as active only if none of the first 20 slots has a zero offset.
          // FormToStruct's disable path writes zero offsets to all 20 slots, so that state reloads
          // as unchecked.
          Boolean isDayLightActive = true;
                    for (int i = 0; i < 20; i++)
          {
              if (_BRASATEC_Struct.Options.DaylightSavingItem[i].Offset == 0)
              {
                  isDayLightActive = false;
                  break;
              }
          }
          if (isDayLightActive)
          {
              ckbDayLightSaving.IsChecked = true;
              // UInt32.MaxValue marks a slot with no date, as written by FormToStruct's clearing
              // loops.
              if (_BRASATEC_Struct.Options.DaylightSavingItem[0].DateTime != UInt32.MaxValue)
              {
                  DateTime startDate = new DateTime(1970, 01, 01, 00, 00, 00, DateTimeKind.Utc);
                  // Slot 0 holds seconds since 1970-01-01 00:00 UTC; for example, 1711850400 gives
                  // 2024-03-31 02:00, so year 2024 is selected.
                  startDate = startDate + TimeSpan.FromSeconds(_BRASATEC_Struct.Options.DaylightSavingItem[0].DateTime);
                  // The year combo's values are strings, so the year is passed as text. If this
                  // assignment raises cmbYear_SelectionChanged, the call on the next line still
                  // runs after it, so the final list uses the local zone passed through the empty
                  // string.
                  cmbYear.SelectedValue = startDate.Year.ToString();
                  ImpostaListaDate(startDate.Year,"");
              }
          }
          else
              ckbDayLightSaving.IsChecked = false; 
          // Option 255 means disabled, 1 manual and 0 auto. Any other value leaves all three
          // radios unchecked, and FormToStruct then keeps the stored value.
          if (_BRASATEC_Struct.CreditCheck.Option == 255)
              rdbDisabled.IsChecked = true;
          else if (_BRASATEC_Struct.CreditCheck.Option == 1)
              rdbManuale.IsChecked = true;
          else if (_BRASATEC_Struct.CreditCheck.Option == 0)
              rdbAuto.IsChecked = true;

          nudPeriod.Value = _BRASATEC_Struct.CreditCheck.CreditCheckPeriod;
          nudThreshold.Value = _BRASATEC_Struct.CreditCheck.CreditThreshold;
          
            // Only Param[0] is shown and edited. Convert.ToBoolean turns any non-zero flag byte
            // into checked.
            ckbRequestUssd.IsChecked = Convert.ToBoolean(_BRASATEC_Struct.CreditCheck.Param[0].Flags.RequestUssd);
            ckbRequestSms.IsChecked = Convert.ToBoolean(_BRASATEC_Struct.CreditCheck.Param[0].Flags.RequestSms);
            ckbRequestCall.IsChecked = Convert.ToBoolean(_BRASATEC_Struct.CreditCheck.Param[0].Flags.RequestCall);
            txtRequestNumber.Text = _BRASATEC_Struct.CreditCheck.Param[0].RequestNumber;
            txtRequestMessage.Text = _BRASATEC_Struct.CreditCheck.Param[0].RequestMessage;
            txtAnswerNumber.Text = _BRASATEC_Struct.CreditCheck.Param[0].AnswerNumber;
            txtAnswerMessage.Text = _BRASATEC_Struct.CreditCheck.Param[0].AnswerMessage;

            txtPstnPrefix.Text = _BRASATEC_Struct.Options.PSTNprefix;
      }
      #region Validazioni Textbox
      /// <summary>
      /// Accepts only the digits 0 to 3; for example, "2" passes and "7" is cancelled.
      /// </summary>
      private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
      {
          Regex regex = new Regex("[^0-3]+");
          e.Handled = regex.IsMatch(e.Text);
      }

      /// <summary>
      /// The class covers U+0000 to U+00FE, plus listed characters that already fall inside that
      /// range. In effect only characters above U+00FE are cancelled: "é" passes, while "€" is
      /// blocked.
      /// </summary>
      private void AsciiValidation2(object sender, TextCompositionEventArgs e)
      {
          Regex regex = new Regex("[^\\x00-\\xFE,!,\",£,$,%,&,/,#,]");
          e.Handled = regex.IsMatch(e.Text);
      }

      /// <summary>
      /// Cancels any character outside U+0000 to U+007F; for example, "a" passes and "é" is
      /// blocked.
      /// </summary>
      private void AsciiValidation(object sender, TextCompositionEventArgs e)
      {

          Regex regex = new Regex("[^\0-\u007F]");
          e.Handled = regex.IsMatch(e.Text);
      }

      /// <summary>
      /// Besides letters and digits the class holds '.', ',' and the range ',' to '.', so comma,
      /// hyphen and period pass; "_" or a space is cancelled.
      /// </summary>
      private void ApnValidationTextBox(object sender, TextCompositionEventArgs e)
      {
          Regex regex = new Regex("[^0-9.,-.,a-z,A-Z]+");
          e.Handled = regex.IsMatch(e.Text);
      }
      #endregion
        private void txtRequestMessage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// Writes the controls back into _BRASATEC_Struct in order. Any exception shows its message
        /// and skips every assignment after the failing one, so a partial update is possible.
        /// </summary>
        public void FormToStruct()
      {
          try
          {
              // An empty IntegerUpDown has a null Value; it is reset to Minimum first so that the
              // .Value.Value reads below do not throw.
              if (nudDelayMissingPSTN.Text == "")
              {

                  nudDelayMissingPSTN.Value = nudDelayMissingPSTN.Minimum;
              }

              if (nudMainsFaultDelay.Text == "")
              {
                  nudMainsFaultDelay.Value = nudMainsFaultDelay.Minimum;
              }
              if (nudCallAttempts.Text == "")
              {
                  nudCallAttempts.Value = nudCallAttempts.Minimum;
              }
              if (nudRepeatMessage.Text == "")
              {
                  nudRepeatMessage.Value = nudRepeatMessage.Minimum;
              }

              // The byte casts drop any fraction of the slider value; for example, 7.8 becomes 7.
              _BRASATEC_Struct.Gsm.VolumeIn = (byte)sldVolumeIn.Value;
              _BRASATEC_Struct.Gsm.VolumeOut = (byte)sldVolumeOut.Value;
              // A stored balance outside 0..2 selects nothing and is kept.
              if (cmbVolumeBalance.SelectedValue != null)
                  _BRASATEC_Struct.Gsm.VolumeBalance = Convert.ToByte(cmbVolumeBalance.SelectedValue.ToString());
              _BRASATEC_Struct.Gsm.NumSmsForwarding = Convert.ToByte(cmbNumSmsForwarding.SelectedValue.ToString());
              _BRASATEC_Struct.Gprs.APN_Name = txtApn.Text;
              _BRASATEC_Struct.Gprs.User_APN = txtUser.Text;
              _BRASATEC_Struct.Gprs.Pass_APN = txtPassword.Text;
              // SelectedValue is the "1" or "0" string of the Indice column, which Convert.ToByte
              // parses; with no selection it yields 0.
              _BRASATEC_Struct.Header.Language = Convert.ToByte(cmbLanguage.SelectedValue);
              _BRASATEC_Struct.Header.Pin[0] = txtPinNormal.Text;
              _BRASATEC_Struct.Header.Pin[1] = txtPinAdv.Text;
              // The leading "2" added here is the character StructToForm strips. For example,
              // "12345" is stored as "212345". A password shorter than five characters gives fewer
              // than six, so "22222" is forced, matching the red warning set in
              // txtPinInstaller_LostFocus.
              _BRASATEC_Struct.Header.Pin[2] = "2" + txtPinInstaller.Password;
              if (_BRASATEC_Struct.Header.Pin[2].Length < 6)
              {
                  txtPinInstaller.Password = "22222";
                  _BRASATEC_Struct.Header.Pin[2] = "2" + txtPinInstaller.Password;
              }

              // SetBit rewrites only position 0 of each existing field value, so other content of
              // the field is passed through as SetBit returns it.
              _BRASATEC_Struct.Header.CommChannels.GPRS = BRASATEC_Function.SetBit(_BRASATEC_Struct.Header.CommChannels.GPRS, 0, ckbGprs.IsChecked.Value);
              _BRASATEC_Struct.Header.CommChannels.GSM = BRASATEC_Function.SetBit(_BRASATEC_Struct.Header.CommChannels.GSM, 0, ckbGsm.IsChecked.Value);
              _BRASATEC_Struct.Header.CommChannels.PSTN = BRASATEC_Function.SetBit(_BRASATEC_Struct.Header.CommChannels.PSTN, 0, ckbPstn.IsChecked.Value);


              _BRASATEC_Struct.Options.DelayMissingPSTN = (ushort)nudDelayMissingPSTN.Value.Value;
              _BRASATEC_Struct.Options.MainsFaultDelay = (ushort)nudMainsFaultDelay.Value.Value;
              _BRASATEC_Struct.Options.CallAttempts = (byte)nudCallAttempts.Value.Value;
              _BRASATEC_Struct.Options.RepeatMessage = (byte)nudRepeatMessage.Value.Value;

              _BRASATEC_Struct.Options.Flags.VoiceAfterDial = BRASATEC_Function.SetBit(_BRASATEC_Struct.Options.Flags.VoiceAfterDial, 0, ckbVoiceAfterDial.IsChecked.Value);
              _BRASATEC_Struct.Options.Flags.ConfirmWithKey = BRASATEC_Function.SetBit(_BRASATEC_Struct.Options.Flags.ConfirmWithKey, 0, ckbConfirmWithKey.IsChecked.Value);
              _BRASATEC_Struct.Options.Flags.BuzzerBeepAndBoop = BRASATEC_Function.SetBit(_BRASATEC_Struct.Options.Flags.BuzzerBeepAndBoop, 0, ckbBuzzerBeepAndBoop.IsChecked.Value);
              _BRASATEC_Struct.Options.Flags.BuzzerAlarmAndFault = BRASATEC_Function.SetBit(_BRASATEC_Struct.Options.Flags.BuzzerAlarmAndFault, 0, ckbBuzzerAlarmAndFault.IsChecked.Value);
              _BRASATEC_Struct.Options.Flags.AlarmRestoreFollowInput = BRASATEC_Function.SetBit(_BRASATEC_Struct.Options.Flags.AlarmRestoreFollowInput, 0, ckbAlarmRestoreFollowInput.IsChecked.Value);
              _BRASATEC_Struct.Options.Flags.BatteryFaultEnable = BRASATEC_Function.SetBit(_BRASATEC_Struct.Options.Flags.BatteryFaultEnable, 0, ckbBatteryFaultEnable.IsChecked.Value);
              // Each list row fills two consecutive slots, start at i*2 and end at i*2+1, so ten
              // rows cover slots 0 to 19.
              if (ckbDayLightSaving.IsChecked.Value)
              {
                  for (int i = 0; i < 10; i++)
                  {
                      // Slots past the last list row keep their values.
                      if (i < list.Count)
                      {
                          object[] row = list[i];
                          TimeSpan offset = (TimeSpan)row[0];
                          // Convert.ToInt16 limits the delta to 32767 seconds; a larger delta
                          // throws OverflowException and lands in the message box handler. A
                          // one-hour delta gives 3600.
                          short offsetInSeconds = Convert.ToInt16(offset.TotalSeconds);
                          DateTime startDate = new DateTime(1970, 01, 01, 00, 00, 00, DateTimeKind.Utc);
                          // The row dates come from GetFloatingDateRuleDate with Kind Unspecified,
                          // and DateTime subtraction ignores Kind. So 2024-03-31 02:00 gives
                          // 1711850400 seconds, counted from the rule's own clock time.
                          DateTime start = Convert.ToDateTime(row[1]);
                          TimeSpan diff = start - startDate;
                          uint startInSeconds = (uint)diff.TotalSeconds;


                          _BRASATEC_Struct.Options.DaylightSavingItem[i * 2].DateTime = startInSeconds;
                          _BRASATEC_Struct.Options.DaylightSavingItem[i * 2].Offset = offsetInSeconds;

                          DateTime end = Convert.ToDateTime(row[2]);
                          TimeSpan diffEnd = end - startDate;
                          uint endInSeconds = (uint)diffEnd.TotalSeconds;
                          _BRASATEC_Struct.Options.DaylightSavingItem[i * 2 + 1].DateTime = endInSeconds;
                          // The end slot gets the negated offset; for example, start +3600 and end
                          // -3600.
                          _BRASATEC_Struct.Options.DaylightSavingItem[i * 2 + 1].Offset = Convert.ToInt16(offsetInSeconds * -1);
                      }
                  }
                  // When the chosen year produced no rows, all 20 slots are cleared even though
                  // the checkbox is on, so the object reloads with daylight saving unchecked.
                  if (list.Count <= 0)
                  {

                      for (int i = 0; i < 10; i++)
                      {
                          _BRASATEC_Struct.Options.DaylightSavingItem[i * 2].Offset = 0;
                          _BRASATEC_Struct.Options.DaylightSavingItem[i * 2 + 1].Offset = 0;
                          _BRASATEC_Struct.Options.DaylightSavingItem[i * 2].DateTime = UInt32.MaxValue;
                          _BRASATEC_Struct.Options.DaylightSavingItem[i * 2 + 1].DateTime = UInt32.MaxValue;

                      }
                  }
              }
              else
              {
                  // Clearing writes zero offsets and the UInt32.MaxValue date marker; StructToForm
                  // reads both as "no daylight saving".
                  for (int i = 0; i < 10; i++)
                  {
                      _BRASATEC_Struct.Options.DaylightSavingItem[i * 2].Offset = 0;
                      _BRASATEC_Struct.Options.DaylightSavingItem[i * 2 + 1].Offset = 0;
                      _BRASATEC_Struct.Options.DaylightSavingItem[i * 2].DateTime = UInt32.MaxValue;
                      _BRASATEC_Struct.Options.DaylightSavingItem[i * 2 + 1].DateTime = UInt32.MaxValue;

                  }
              }
              // This is the reverse of the 255/1/0 mapping in StructToForm. With no radio checked,
              // Option keeps its stored value.
              if (rdbDisabled.IsChecked == true)
                  _BRASATEC_Struct.CreditCheck.Option = 255;
              else if (rdbManuale.IsChecked == true)
                  _BRASATEC_Struct.CreditCheck.Option = 1;
              else if (rdbAuto.IsChecked == true)
                  _BRASATEC_Struct.CreditCheck.Option = 0;

              // Convert.ToByte gives 0 for a null value and throws OverflowException above 255,
              // which the handler below reports.
              _BRASATEC_Struct.CreditCheck.CreditCheckPeriod = Convert.ToByte(nudPeriod.Value);
              _BRASATEC_Struct.CreditCheck.CreditThreshold = Convert.ToByte(nudThreshold.Value);
              // Convert.ToByte on the boxed nullable bool gives 1 for checked and 0 for unchecked
              // or null.
              _BRASATEC_Struct.CreditCheck.Param[0].Flags.RequestUssd = Convert.ToByte(ckbRequestUssd.IsChecked);
              _BRASATEC_Struct.CreditCheck.Param[0].Flags.RequestCall = Convert.ToByte(ckbRequestCall.IsChecked);
              _BRASATEC_Struct.CreditCheck.Param[0].Flags.RequestSms = Convert.ToByte(ckbRequestSms.IsChecked);
              _BRASATEC_Struct.CreditCheck.Param[0].RequestNumber = txtRequestNumber.Text;
              _BRASATEC_Struct.CreditCheck.Param[0].RequestMessage = txtRequestMessage.Text;
              _BRASATEC_Struct.CreditCheck.Param[0].AnswerNumber = txtAnswerNumber.Text;
              _BRASATEC_Struct.CreditCheck.Param[0].AnswerMessage = txtAnswerMessage.Text;

              _BRASATEC_Struct.Options.PSTNprefix = txtPstnPrefix.Text;

          }
          catch (Exception err)
          {
              // Only the exception text is shown, and the method returns normally, so callers
              // cannot tell that the write stopped partway.
              System.Windows.MessageBox.Show(err.Message);
          }

      }

      /// <summary>
      /// Builds a first "N/D" row with value 255, then one row for each of the 32 Sms entries with
      /// values 0 to 31. All values are stored as strings in the Indice column.
      /// </summary>
      private void RiempiComboSms(ref ComboBox cb)
      {

          DataSet table = new DataSet();
          table.Tables.Add();
          DataColumn indice = new DataColumn("Indice", System.Type.GetType("System.String"));
          DataColumn descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

          table.Tables[0].Columns.Add(indice);
          table.Tables[0].Columns.Add(descrizione);

          object[] dataRow = new object[2];

          dataRow[0] = (Byte)255;
          dataRow[1] = "N/D";
          table.Tables[0].Rows.Add(dataRow);

          string Label = "";
          for (int i = 0; i < 32; i++)
          {


              Label = _BRASATEC_Struct.Sms[i].Label;
              // An empty label falls back to "_Sms". The one-based number is appended, so entry 0
              // with label "Alarm" shows as "Alarm (1)".
              if (Label == "")
                  Label = "_Sms";

              dataRow = new object[2];
              dataRow[0] = i;
              dataRow[1] = Label + " (" + Convert.ToString(i + 1) + ")"; ;
              table.Tables[0].Rows.Add(dataRow);

          }
          cb.ItemsSource = table.Tables[0].DefaultView;
          cb.DisplayMemberPath = table.Tables[0].Columns["Descrizione"].ToString();
          cb.SelectedValuePath = table.Tables[0].Columns["Indice"].ToString();
      }

      /// <summary>
      /// Builds a leading row with value 255, whose text is id 107 looked up under 400 rather than
      /// 200, then one row per contact with values 0 to 31. StructToForm matches NumSmsForwarding
      /// against these values.
      /// </summary>
      private void RiempiComboContact(ref ComboBox cb)
      {

          DataSet table = new DataSet();
          table.Tables.Add();
          DataColumn indice = new DataColumn("Indice", System.Type.GetType("System.String"));
          DataColumn descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

          table.Tables[0].Columns.Add(indice);
          table.Tables[0].Columns.Add(descrizione);

          object[] dataRow = new object[2];

          dataRow[0] = (Byte)255;
          dataRow[1] = StringheFunct.CercaStringa(400, _DatiGlobali.StringheGlobali, 107, true);
          table.Tables[0].Rows.Add(dataRow);

          string Label = "";
          for (int i = 0; i < 32; i++)
          {

              Label = _BRASATEC_Struct.Contact[i].Label;
              // Contacts without a label use string id 152. Each text ends with the one-based
              // position, e.g. "(32)" for index 31.
              if (Label == "")
                  Label = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 152, true);

              dataRow = new object[2];
              dataRow[0] = i;
              dataRow[1] = Label + " (" + Convert.ToString(i + 1) + ")"; ;
              table.Tables[0].Rows.Add(dataRow);

          }
          cb.ItemsSource = table.Tables[0].DefaultView;
          cb.DisplayMemberPath = table.Tables[0].Columns["Descrizione"].ToString();
          cb.SelectedValuePath = table.Tables[0].Columns["Indice"].ToString();
      }

      /// <summary>
      /// Binds two rows, value "1" with string 102 and value "0" with string 103, in that order.
      /// Header.Language is matched against and parsed from these values.
      /// </summary>
      public void RiempiLanguage(ref ComboBox cb)
      {

          DataSet table = new DataSet();
          table.Tables.Add();
          DataColumn indice = new DataColumn("Indice", System.Type.GetType("System.String"));
          DataColumn descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

          table.Tables[0].Columns.Add(indice);
          table.Tables[0].Columns.Add(descrizione);

          object[] dataRow = new     object[2];
          dataRow[0] = "1";
          dataRow[1] = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 102, true);
          table.Tables[0].Rows.Add(dataRow);

          dataRow = new object[2];
          dataRow[0] = "0";
          dataRow[1] = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 103, true);
          table.Tables[0].Rows.Add(dataRow);
    
          cb.ItemsSource = table.Tables[0].DefaultView;
          cb.DisplayMemberPath = table.Tables[0].Columns["Descrizione"].ToString();
          cb.SelectedValuePath = table.Tables[0].Columns["Indice"].ToString();
      }
      /// <summary>
      /// Binds four fixed rows with values "0" to "3" and literal texts. Nothing in this class
      /// calls it.
      /// </summary>
      public void RiempiParam(ref ComboBox cb)
      {

          DataSet table = new DataSet();
          table.Tables.Add();
          DataColumn indice = new DataColumn("Indice", System.Type.GetType("System.String"));
          DataColumn descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

          table.Tables[0].Columns.Add(indice);
          table.Tables[0].Columns.Add(descrizione);

          object[] dataRow = new object[2];
          dataRow[0] = "0";
          dataRow[1] = "_Opzioni programmabili";
          table.Tables[0].Rows.Add(dataRow);

          dataRow = new object[2];
          dataRow[0] = "1";
          dataRow[1] = "_TIM";
          table.Tables[0].Rows.Add(dataRow);

          dataRow = new object[2];
          dataRow[0] = "2";
          dataRow[1] = "_VODAFONE";
          table.Tables[0].Rows.Add(dataRow);

          dataRow = new object[2];
          dataRow[0] = "3";
          dataRow[1] = "_WIND";
          table.Tables[0].Rows.Add(dataRow);

          cb.ItemsSource = table.Tables[0].DefaultView;
          cb.DisplayMemberPath = table.Tables[0].Columns["Descrizione"].ToString();
          cb.SelectedValuePath = table.Tables[0].Columns["Indice"].ToString();
      }
      /// <summary>
      /// Builds a leading "255" row with string 151, then years 2019 to 2050 inclusive (32 rows),
      /// where value and text are the same number. cmbYear_SelectionChanged parses the value back
      /// to an int.
      /// </summary>
      public void RiempiYear(ref ComboBox cb)
      {

          DataSet table = new DataSet();
          table.Tables.Add();
          DataColumn indice = new DataColumn("Indice", System.Type.GetType("System.String"));
          DataColumn descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

          table.Tables[0].Columns.Add(indice);
          table.Tables[0].Columns.Add(descrizione);

          object[] dataRow = new object[2];

          dataRow[0] = "255";
          dataRow[1] = StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 151, true); ;
          table.Tables[0].Rows.Add(dataRow);

          for (int i = 2019; i < 2051; i++)
          {
              dataRow = new object[2];
              dataRow[0] = i;
              dataRow[1] = i;
              table.Tables[0].Rows.Add(dataRow);
          }
          cb.ItemsSource = table.Tables[0].DefaultView;
          cb.DisplayMemberPath = table.Tables[0].Columns["Descrizione"].ToString();
          cb.SelectedValuePath = table.Tables[0].Columns["Indice"].ToString();
      }
      /// <summary>
      /// Lists every system time zone with its Id as the value and its StandardName as the text. It
      /// then selects the zone whose StandardName equals the current zone's; if several match, the
      /// last one is selected.
      /// </summary>
      public void RiempiTimeZone(ref ComboBox cb)
      {

          DataSet table = new DataSet();
          table.Tables.Add();

          DataColumn indice = new DataColumn("Indice", System.Type.GetType("System.String"));
          DataColumn descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

          table.Tables[0].Columns.Add(indice);
          table.Tables[0].Columns.Add(descrizione);

          object[] dataRow = new object[2];

          string timezone = "";
          foreach (TimeZoneInfo timezones in TimeZoneInfo.GetSystemTimeZones())
          {
              dataRow = new object[2];
              dataRow[0] = timezones.Id;
              dataRow[1] = timezones.StandardName;

              if (TimeZone.CurrentTimeZone.StandardName == timezones.StandardName)
                  timezone = timezones.Id;
              table.Tables[0].Rows.Add(dataRow);
          }
          cb.ItemsSource = table.Tables[0].DefaultView;
          cb.DisplayMemberPath = table.Tables[0].Columns["Descrizione"].ToString();
          cb.SelectedValuePath = table.Tables[0].Columns["Indice"].ToString();
          if (timezone != "")
              cb.SelectedValue= timezone;
      }
      /// <summary>
      /// Works out the actual date of a floating transition rule ("week N of month, day of week").
      /// For example, week 5 with Sunday in March 2024: day = 29, March 1st is a Friday (5), so
      /// changeDay = 29 + (7 - 5 + 0) = 31. If a week-5 date runs past the end of the month, one
      /// week is taken off. A fixed-date rule gives its own month and day.
      /// </summary>
      private static DateTime GetFloatingDateRuleDate(TimeZoneInfo.TransitionTime transitionTime, int year)
      {
          if (transitionTime.IsFixedDateRule)
              return new DateTime(year, transitionTime.Month, transitionTime.Day, transitionTime.TimeOfDay.Hour, transitionTime.TimeOfDay.Minute, transitionTime.TimeOfDay.Second, DateTimeKind.Unspecified);
          System.Globalization.Calendar c = CultureInfo.CurrentCulture.Calendar;
          // This is the first day of week N: week 1 gives 1, week 2 gives 8, week 5 gives 29.
          // DayOfWeek numbers run from Sunday = 0 to Saturday = 6.
          int day = (transitionTime.Week * 7) - 6;
          int firstDayOfWeek = (int)c.GetDayOfWeek(new DateTime(year, transitionTime.Month, 1));
          int changeDay;
          int requestedDOW = (int)transitionTime.DayOfWeek;

          // For example, week 2, Sunday, March 2024: day = 8, and March 1st is a Friday (5) > 0,
          // so changeDay = 8 + (7 - 5 + 0) = 10, i.e. 10 March.
          if (firstDayOfWeek <= requestedDOW)
              changeDay = day + (requestedDOW - firstDayOfWeek);
          else
              changeDay = day + ((7 - firstDayOfWeek) + requestedDOW);

          // Week 5 stands for "last" in a month without a fifth occurrence. For Sunday in February
          // 2023: day = 29, Feb 1st is a Wednesday (3), so changeDay = 29 + 4 = 33 > 28, which
          // becomes 26.
          if (changeDay > c.GetDaysInMonth(year, transitionTime.Month))
              changeDay -= 7;

          // Only hours, minutes and seconds of TimeOfDay are copied, so any milliseconds are
          // dropped.
          return new DateTime(year, transitionTime.Month, changeDay, transitionTime.TimeOfDay.Hour, transitionTime.TimeOfDay.Minute, transitionTime.TimeOfDay.Second, DateTimeKind.Unspecified);
      }

      /// <summary>
      /// Rebuilds the daylight list for the chosen year and zone. A missing selection in either
      /// combo throws, and the exception is swallowed, leaving the previous list in place. Choosing
      /// the leading "255" row passes 255 as the year.
      /// </summary>
      private void cmbYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
          try
          {
              ImpostaListaDate(Convert.ToInt32(cmbYear.SelectedValue.ToString()), cmbTimeZone.SelectedValue.ToString());
          }
          catch (Exception) { }
      }


      /// <summary>
      /// Clears list, then fills it with one row per year from Year to Year+9 that has a covering
      /// adjustment rule, and binds a copy of the rows to lswDate. An empty TimeZoneString means
      /// the local zone.
      /// </summary>
      public void ImpostaListaDate(int Year, string TimeZoneString)
      {
          TimeZone zona = TimeZone.CurrentTimeZone;
          list.Clear();
          
          string timezone = TimeZone.CurrentTimeZone.StandardName;
          // The local zone's Id is found by matching StandardName. If nothing matches, the
          // StandardName text itself is kept and then used as the Id to look up.
          foreach (TimeZoneInfo timezones in TimeZoneInfo.GetSystemTimeZones())
          {
              if (zona.StandardName == timezones.StandardName)
                  timezone = timezones.Id;

          }
          if (TimeZoneString != "")
              timezone = TimeZoneString;
          else
              TimeZoneString = timezone;

          // If the zone lookup fails, FusoOrario stays null and GetAdjustmentRules throws to the
          // caller.
          TimeZoneInfo FusoOrario = null;
          try
          {
              FusoOrario = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneString);
          }
          catch (Exception) { }
          TimeZoneInfo.AdjustmentRule[] adjustmentRules = FusoOrario.GetAdjustmentRules();
          // Ten years are scanned, matching the ten start/end pairs FormToStruct can store. Years
          // without a rule are skipped, so row positions need not equal year offsets.
          for (int i = 0; i < 10; i++)
          {
              // FirstOrDefault takes the first rule whose year span covers the year, so when rules
              // overlap, the earlier one in the array wins.
              TimeZoneInfo.AdjustmentRule adjustmentRule = adjustmentRules.FirstOrDefault(rule => rule.DateStart.Year <= Year + i && (rule.DateEnd.Year >= Year + i));
              if (adjustmentRule != null)
              {
                  object[] dataRow = new object[3];
                  dataRow[0] = adjustmentRule.DaylightDelta;
                  // Both transitions use that same year, so each row describes one season within
                  // one calendar year.
                  DateTime tempo = GetFloatingDateRuleDate((adjustmentRule.DaylightTransitionStart), Year + i);
                  dataRow[1] = tempo;
                  tempo = GetFloatingDateRuleDate((adjustmentRule.DaylightTransitionEnd), Year + i);
                  dataRow[2] = tempo;

                  list.Add(dataRow);
              }
          }

          // The column types match the row element types in list: TimeSpan, then DateTime,
          // DateTime. Adding a row of other types would throw here.
          DataSet table = new DataSet();
          table.Tables.Add();
          DataColumn indice = new DataColumn("Delta", System.Type.GetType("System.TimeSpan"));
          DataColumn descrizione = new DataColumn("Start", System.Type.GetType("System.DateTime"));
          DataColumn descrizione1 = new DataColumn("End", System.Type.GetType("System.DateTime"));

          table.Tables[0].Columns.Add(indice);
          table.Tables[0].Columns.Add(descrizione);
          table.Tables[0].Columns.Add(descrizione1);
          for (int i = 0; i < list.Count; i++)
          {

              object[] dataRow = list[i];
              table.Tables[0].Rows.Add(dataRow);

          }
          DataView dv = table.Tables[0].DefaultView;
          // The view is given through DataContext, so lswDate must bind to its context to show the
          // rows.
          lswDate.DataContext = dv;
          lswDate.Refresh();

            
          
      }
      /// <summary>
      /// The Checked and Unchecked handlers have the same body; each sets the daylight controls'
      /// enabled state from the checkbox's current value.
      /// </summary>
      private void ckbDayLightSaving_Checked(object sender, RoutedEventArgs e)
      {
          lblTimeZone.IsEnabled = ckbDayLightSaving.IsChecked.Value;
          cmbYear.IsEnabled = ckbDayLightSaving.IsChecked.Value;
          lblYear.IsEnabled = ckbDayLightSaving.IsChecked.Value;
          cmbTimeZone.IsEnabled = ckbDayLightSaving.IsChecked.Value;
          lswDate.IsEnabled = ckbDayLightSaving.IsChecked.Value;
      }

      private void ckbDayLightSaving_Unchecked(object sender, RoutedEventArgs e)
      {
          lblTimeZone.IsEnabled = ckbDayLightSaving.IsChecked.Value;
          cmbYear.IsEnabled = ckbDayLightSaving.IsChecked.Value;
          lblYear.IsEnabled = ckbDayLightSaving.IsChecked.Value;
          cmbTimeZone.IsEnabled = ckbDayLightSaving.IsChecked.Value;
          lswDate.IsEnabled = ckbDayLightSaving.IsChecked.Value;
      }

      /// <summary>
      /// Stops the clock, so ticks stop writing to the controls of the unloaded panel.
      /// </summary>
      private void ucSettingWin_Unloaded(object sender, RoutedEventArgs e)
      {
          dispatcherTimer.Stop();
          dispatcherTimer.IsEnabled = false;
      }

        /// <summary>
        /// Returns true only when PortaSeriale is non-empty and contains "COM". Otherwise
        /// FormSerial is shown modally to choose a port; if the value still fails the test
        /// afterwards, string 153 is shown as a warning and false is returned.
        /// </summary>
        public bool CheckSeriale()
        {
            bool outP = false;
            if (_BRASATEC_Struct.PortaSeriale == "" || _BRASATEC_Struct.PortaSeriale.Contains("COM") == false)
         {
         
             FormSerial frm1 = new FormSerial(ref _BRASATEC_Struct, 0, _DatiGlobali);
             frm1.ShowDialog();
             if (_BRASATEC_Struct.PortaSeriale == "" || _BRASATEC_Struct.PortaSeriale.Contains("COM") == false)
             {
                 System.Windows.MessageBox.Show(StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 153, true), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
             else
                 outP = true;
         }
            else
             outP = true;
            return outP;
        }

        /// <summary>
        /// Sends the PC's current time to the device over the configured port. It returns early
        /// when CheckSeriale fails; on success it shows string 155, and on any exception string
        /// 156.
        /// </summary>
        private void btnImpostaOra_Click(object sender, RoutedEventArgs e)
      {
          if (CheckSeriale() == false)
              return;

          Boolean val = false;
          try
          {
              // The port is fixed at 115200 baud, 8 data bits, even parity and one stop bit, with
              // DTR on and a 100 ms read timeout; SetDateTime relies on these settings.
              System.IO.Ports.SerialPort _serialPort = new System.IO.Ports.SerialPort(_BRASATEC_Struct.PortaSeriale);
              _serialPort.Parity = System.IO.Ports.Parity.Even;
              _serialPort.DataBits = 8;
              _serialPort.StopBits = System.IO.Ports.StopBits.One;
              _serialPort.BaudRate = 115200;
              _serialPort.DtrEnable = true;
              _serialPort.ReadTimeout = 100;

              uint seconds;
              DateTime BaseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
              // DateTime.Now has local Kind and BaseDate UTC Kind, but subtraction ignores Kind,
              // so the count is local clock time since 1970-01-01 00:00. For example, 12:00 local
              // on that day gives 43200 in any zone. Values outside the uint range become 0.
              if (DateTime.Now < BaseDate || (DateTime.Now - BaseDate).TotalSeconds > UInt32.MaxValue)
                  seconds = 0;
              else
                  seconds = (uint)(DateTime.Now - BaseDate).TotalSeconds;

              val = BRASATEC_Comm.SetDateTime(ref _serialPort, seconds, _DatiGlobali);
              // Close is skipped when SetDateTime throws, because control jumps straight to the
              // catch.
              _serialPort.Close();

              // A false result from SetDateTime shows no message at all; only success and
              // exceptions are reported.
              if (val)
              {
                  System.Windows.MessageBox.Show(StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 155, true), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
              }
          }
          catch
          {
              System.Windows.MessageBox.Show(StringheFunct.CercaStringa(200, _DatiGlobali.StringheGlobali, 156, true), "", MessageBoxButton.OK, MessageBoxImage.Hand);
              val = false;
          }

       }

      /// <summary>
      /// The timer is stopped so that the next tick does not overwrite the time being edited.
      /// Nothing in this class restarts it.
      /// </summary>
      private void tpsTime_Spinned(object sender, Xceed.Wpf.Toolkit.SpinEventArgs e)
      {
          dispatcherTimer.Stop();
      }

      /// <summary>
      /// Stops the clock as soon as the pointer enters the date field, for the same reason as the
      /// spinner.
      /// </summary>
      private void txtData_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
      {
          dispatcherTimer.Stop();
      }

        private void sldVolumeOut_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void sldVolumeIn_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// Collapsing PSTN brings back the credit-check expander and its button, which
        /// expPstn_Expanded hid.
        /// </summary>
        private void expPstn_Collapsed(object sender, RoutedEventArgs e)
        {
            expCreditCheck.Visibility= System.Windows.Visibility.Visible ;
            btnCreditCheck.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The channel expanders work as an accordion: opening PSTN closes GPRS and GSM and hides
        /// credit check.
        /// </summary>
        private void expPstn_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (expGprs.IsExpanded == true)
                    expGprs.IsExpanded = false;
                if (expGsm.IsExpanded == true)
                    expGsm.IsExpanded = false;
                expCreditCheck.IsExpanded = false;
                expCreditCheck.Visibility = System.Windows.Visibility.Hidden;
                btnCreditCheck.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception)
            {
            }
        }

        private void expGprs_Collapsed(object sender, RoutedEventArgs e)
        {
            expCreditCheck.Visibility = System.Windows.Visibility.Visible;
        }

        #region Button
        /// <summary>
        /// The channel buttons each make their expander visible if it was hidden, then toggle it;
        /// the Expanded handlers then close the other sections.
        /// </summary>
        private void btnPstn_Click(object sender, RoutedEventArgs e)
      {
          if (expPstn.Visibility == System.Windows.Visibility.Hidden)
              expPstn.Visibility = System.Windows.Visibility.Visible;

          if (expPstn.IsExpanded)
              expPstn.IsExpanded = false;
          else
              expPstn.IsExpanded = true;
        }

      private void btnGPRS_Click(object sender, RoutedEventArgs e)
      {
          if (expGprs.Visibility == System.Windows.Visibility.Hidden)
              expGprs.Visibility = System.Windows.Visibility.Visible;

          if(expGprs.IsExpanded)
              expGprs.IsExpanded=false;
          else
           expGprs.IsExpanded = true;
      }

      private void btnGsm_Click(object sender, RoutedEventArgs e)
      {
          if (expGsm.Visibility == System.Windows.Visibility.Hidden)
              expGsm.Visibility = System.Windows.Visibility.Visible;

          if (expGsm.IsExpanded)
              expGsm.IsExpanded = false;
          else
              expGsm.IsExpanded = true;
      }

      private void btnCreditCheck_Click(object sender, RoutedEventArgs e)
      {
          if (expCreditCheck.Visibility == System.Windows.Visibility.Hidden)
              expCreditCheck.Visibility = System.Windows.Visibility.Visible;

          if (expCreditCheck.IsExpanded)
              expCreditCheck.IsExpanded = false;
          else
              expCreditCheck.IsExpanded = true;
      }

      #endregion

      /// <summary>
      /// The GSM and GPRS Expanded handlers collapse the other channels and hide credit check,
      /// leaving one channel section open at a time.
      /// </summary>
      private void expGsm_Expanded(object sender, RoutedEventArgs e)
      {
          if (expGprs.IsExpanded == true)
              expGprs.IsExpanded = false;
          if (expPstn.IsExpanded == true)
              expPstn.IsExpanded = false;
          expCreditCheck.IsExpanded = false;
          expCreditCheck.Visibility = System.Windows.Visibility.Hidden;
      }

      private void expGprs_Expanded(object sender, RoutedEventArgs e)
      {
          if (expGsm.IsExpanded == true)
              expGsm.IsExpanded = false;
          if (expPstn.IsExpanded == true)
              expPstn.IsExpanded = false;
          expCreditCheck.IsExpanded = false;
          expCreditCheck.Visibility = System.Windows.Visibility.Hidden;
      }

      private void expGsm_Collapsed(object sender, RoutedEventArgs e)
      {
          expCreditCheck.Visibility = System.Windows.Visibility.Visible;
      }

      /// <summary>
      /// Credit check and the GSM/GPRS sections exclude each other: opening credit check collapses
      /// and hides both, and collapsing it shows them again.
      /// </summary>
      private void expCreditCheck_Expanded(object sender, RoutedEventArgs e)
      {
          if (expGprs.IsExpanded == true)
              expGprs.IsExpanded = false;
          if (expGsm.IsExpanded == true)
              expGsm.IsExpanded = false;
          expGsm.Visibility = System.Windows.Visibility.Hidden;
          expGprs.Visibility = System.Windows.Visibility.Hidden;
      }

      private void expCreditCheck_Collapsed(object sender, RoutedEventArgs e)
      {
          expGsm.Visibility = System.Windows.Visibility.Visible;
          expGprs.Visibility = System.Windows.Visibility.Visible;
      }

      /// <summary>
      /// Any checked mobile channel enables credit check. The Unchecked handlers disable and
      /// collapse it only when both GSM and GPRS are off.
      /// </summary>
      private void ckbGsm_Checked(object sender, RoutedEventArgs e)
      {
          expGsm.IsEnabled = ckbGsm.IsChecked.Value;
          btnGsm.IsEnabled = ckbGsm.IsChecked.Value;
          expCreditCheck.IsEnabled = true;
      }

      private void ckbGsm_Unchecked(object sender, RoutedEventArgs e)
      {
          expGsm.IsEnabled = ckbGsm.IsChecked.Value;
          btnGsm.IsEnabled = ckbGsm.IsChecked.Value;
          expGsm.IsExpanded = false;
          if (ckbGprs.IsChecked == false && ckbGsm.IsChecked == false)
          {
              expCreditCheck.IsEnabled = false;
              expCreditCheck.IsExpanded = false;
          }
      }

      private void ckbGprs_Unchecked(object sender, RoutedEventArgs e)
      {
          expGprs.IsEnabled = ckbGprs.IsChecked.Value;
          btnGPRS.IsEnabled = ckbGprs.IsChecked.Value;
          expGprs.IsExpanded = false;
          if (ckbGprs.IsChecked == false && ckbGsm.IsChecked == false)
          {
              expCreditCheck.IsEnabled = false;
              expCreditCheck.IsExpanded = false;
          }
      }

      /// <summary>
      /// Unlike the GSM handler, this one also collapses the GPRS expander when the channel is
      /// turned on.
      /// </summary>
      private void ckbGprs_Checked(object sender, RoutedEventArgs e)
      {
          expGprs.IsEnabled = ckbGprs.IsChecked.Value;
          btnGPRS.IsEnabled = ckbGprs.IsChecked.Value;
          expGprs.IsExpanded = false;
          expCreditCheck.IsEnabled = true;
      }

      /// <summary>
      /// Disabled mode greys out every credit-check field. Auto enables only threshold and period,
      /// and Manuale enables all of them; the values are kept in each mode.
      /// </summary>
      private void rdbDisabled_Checked(object sender, RoutedEventArgs e)
      {
          lblThreshold.IsEnabled = false;
          nudThreshold.IsEnabled = false;
          lblPeriod.IsEnabled = false;
          nudPeriod.IsEnabled = false;
          ckbRequestUssd.IsEnabled = false;
          lblParam.IsEnabled = false;
          cmbParam.IsEnabled = false;
          lblRequestNumber.IsEnabled = false;
          txtRequestNumber.IsEnabled = false;
          lblRequestMessage.IsEnabled = false;
          txtRequestMessage.IsEnabled = false;
          lblAnswerNumber.IsEnabled = false;
          txtAnswerNumber.IsEnabled = false;
          lblAnswerMessage.IsEnabled = false;
          txtAnswerMessage.IsEnabled = false;
          ckbRequestCall.IsEnabled = false;
          ckbRequestSms.IsEnabled = false;
      }

      private void rdbAuto_Checked(object sender, RoutedEventArgs e)
      {
          lblThreshold.IsEnabled = true;
          nudThreshold.IsEnabled = true;
          lblPeriod.IsEnabled = true;
          nudPeriod.IsEnabled = true;
          ckbRequestUssd.IsEnabled = false;
          lblParam.IsEnabled = false;
          cmbParam.IsEnabled = false;
          lblRequestNumber.IsEnabled = false;
          txtRequestNumber.IsEnabled = false;
          lblRequestMessage.IsEnabled = false;
          txtRequestMessage.IsEnabled = false;
          lblAnswerNumber.IsEnabled = false;
          txtAnswerNumber.IsEnabled = false;
          lblAnswerMessage.IsEnabled = false;
          txtAnswerMessage.IsEnabled = false;
          ckbRequestCall.IsEnabled = false;
          ckbRequestSms.IsEnabled = false;
          
      }

      private void rdbManuale_Checked(object sender, RoutedEventArgs e)
      {
          lblThreshold.IsEnabled = true;
          nudThreshold.IsEnabled = true;
          lblPeriod.IsEnabled = true;
          nudPeriod.IsEnabled = true;
          ckbRequestUssd.IsEnabled = true;
          lblParam.IsEnabled = true;
          cmbParam.IsEnabled = true;
          lblRequestNumber.IsEnabled = true;
          txtRequestNumber.IsEnabled = true;
          lblRequestMessage.IsEnabled = true;
          txtRequestMessage.IsEnabled = true;
          lblAnswerNumber.IsEnabled = true;
          txtAnswerNumber.IsEnabled = true;
          lblAnswerMessage.IsEnabled = true;
          txtAnswerMessage.IsEnabled = true;
          ckbRequestCall.IsEnabled = true;
          ckbRequestSms.IsEnabled = true;
      }

      private void ckbRequestCall_Unchecked(object sender, RoutedEventArgs e)
      {
      }

      /// <summary>
      /// With the Call and Ussd handlers below, checking one of the three request options clears
      /// the other two, so at most one remains checked; all three may be unchecked.
      /// </summary>
      private void ckbRequestSms_Checked(object sender, RoutedEventArgs e)
      {
          ckbRequestCall.IsChecked = false;
          ckbRequestUssd.IsChecked = false;
      }

      private void ckbRequestCall_Checked(object sender, RoutedEventArgs e)
      {
          ckbRequestSms.IsChecked = false;
          ckbRequestUssd.IsChecked = false;
      }

      private void ckbRequestUssd_Checked(object sender, RoutedEventArgs e)
      {
          ckbRequestCall.IsChecked = false;
          ckbRequestSms.IsChecked = false;
      }

      /// <summary>
      /// Uses sender, so it can serve any IntegerUpDown. Empty text is reset to Minimum, the same
      /// rule FormToStruct applies before reading Value.
      /// </summary>
      private void nudDelayMissingPSTN_LostFocus(object sender, RoutedEventArgs e)
      {
          Xceed.Wpf.Toolkit.IntegerUpDown ctrl = (Xceed.Wpf.Toolkit.IntegerUpDown)sender;
          if (ctrl.Text == "")
          {

              ctrl.Value = ctrl.Minimum;
          }


      }

      /// <summary>
      /// Fewer than five characters turns the box red. FormToStruct would replace such a PIN with
      /// "22222".
      /// </summary>
      private void txtPinInstaller_LostFocus(object sender, RoutedEventArgs e)
      {
          if (txtPinInstaller.Password.Length < 5)
          {
              txtPinInstaller.Background = new SolidColorBrush(Colors.Red);
          }
          else
              txtPinInstaller.Background = new SolidColorBrush(Colors.White);

      }

      /// <summary>
      /// The space key is blocked here at key level, because WPF text boxes do not report a typed
      /// space through text-input events that a regex handler could check.
      /// </summary>
      private void txtRequestNumber_PreviewKeyDown(object sender, KeyEventArgs e)
      {
          if (e.Key == Key.Space)
              e.Handled = true;

      }

    
 }
}
