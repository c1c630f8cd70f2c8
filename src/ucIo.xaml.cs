/*
 * Builds and drives one terminal-block I/O panel. The constructor fills the three two-entry
 * combos, hides controls by slot index with ImpostaTipo, loads slot _index of
 * _BRASATEC_Struct.TerminalBlockIO into the controls with StructToForm, and then sets the
 * captions. StructToForm and FormToStruct map the same fields in opposite directions, so a field
 * added to one needs its mirror in the other. Visibility is set in layers: ImpostaTipo works by
 * index, and SetDirection then works by the direction value and re-applies the index rules for
 * slots 0, 1, 2 and 4 on each direction change. The threshold and wiring buttons copy the form
 * into the struct before opening their dialogs.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per ucIo.xaml
    /// </summary>
    public partial class ucIo : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The instance made by this initializer is replaced by the constructor argument. Every
        /// read and write in this control goes through TerminalBlockIO[_index] of this field.
        /// </summary>
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        /// <summary>
        /// Slot number, from 0 to 7. It picks the caption from TERMINAL_BLOCK_IO_LABEL, the
        /// TerminalBlockIO entry, and the index-based visibility rules in ImpostaTipo and
        /// SetDirection.
        /// </summary>
        public int _index = 0;
        /// <summary>
        /// Source of StringheGlobali, the table that every caption and combo entry is looked up in
        /// with StringheFunct.CercaStringa.
        /// </summary>
        public globaldatatype _DatiGlobali = new globaldatatype();
        /// <summary>
        /// Only used by btnSoglie_Click, which calls scriviProg on it. It is assigned at the end of
        /// the constructor.
        /// </summary>
        public MainWindow _main;
        /// <summary>
        /// Eight captions, one per slot. ImpostaTipo indexes this array directly, so an index
        /// outside 0 to 7 throws there.
        /// </summary>
        public static string[] TERMINAL_BLOCK_IO_LABEL = new string[] { "ALARM CALL", "FAULT CALL", "ALARM ACK", "OUT1", "FAULT", "IO1", "IO2", "IO3"};
        public ucIo(ref Brasatec_Struct BRASATEC_Struct, int index, globaldatatype DatiGlobali, ref MainWindow main)
        {
            // Must run first, because every later step touches the named XAML controls.
            InitializeComponent();

            _DatiGlobali = DatiGlobali;

            _BRASATEC_Struct = BRASATEC_Struct; 
            _index = index;

            // The combos get their items before StructToForm sets their SelectedValue. Otherwise
            // there would be nothing to match the stored values against.
            RiempiComboDirection(ref cmbDirection);
            RiempiComboPolarity(ref cmbPolarity);
            RiempiComboPullUp(ref cmbPullUp);

            // Index-based hiding runs before StructToForm. StructToForm calls SetDirection, which
            // then layers the direction rules on top of these.
            ImpostaTipo(_index);

            // Runs before ImpostaLingua because the monostable caption there depends on the
            // IsChecked state this call sets from monostableDuration.
            StructToForm(_index);

            ImpostaLingua();

            //togliere gli asterischi
            nudTr1.Visibility = Visibility.Hidden;
            // The threshold boxes and their labels are hidden here once more after StructToForm.
            // Both SetDirection branches also hide them, so they stay hidden whatever the
            // direction.
            nudTr2.Visibility = Visibility.Hidden;
            nudTr3.Visibility = Visibility.Hidden;
            lblTre1.Visibility = Visibility.Hidden;
            lblTre2.Visibility = Visibility.Hidden;
            lblTre3.Visibility = Visibility.Hidden;

            _main = main;

        }

        public void ImpostaLingua()
        {
            // Each caption is fetched from StringheGlobali by numeric id. Ids 101 to 123 belong to
            // this panel, and the same ids appear again in the combo fillers and the monostable
            // handlers.
            lblDirection.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 101, true);
            lblPolarity.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 104, true);
            lblPullUp.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 107, true);
            ckbSupervision.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 110, true);
            // The monostable checkbox has two captions, 112 when checked and 111 when not. The
            // Checked and Unchecked handlers switch between the same two ids.
            ckbMonostabile.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, ckbMonostabile.IsChecked == true ? 112 : 111, true);
            cbiOption.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 113, true);
            ckbDeleteAlarm.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 114, true);
            ckbDeleteFault.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 115, true);
            ckbDeleteOther.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 116, true);
            ckbDisableAlarm.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 117, true);
            ckbDisableFault.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 118, true);
            ckbDisableOther.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 119, true);
            ckbForcePstn.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 120, true);
            ckbForce.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 121, true);
            ckbRearm.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 122, true);
            btnSoglie.ToolTip = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 123, true);
        }

        /// <summary>
        /// The parameter shares its name with the field, so the value passed in is the one used.
        /// Trace: slots 0 and 1 get the inward arrow and lose the option, pull-up, direction and
        /// monostable controls. Slots 2 to 4 get the outward arrow and lose the thresholds and
        /// their button. Slots 5 to 7 get the two-way arrow and lose only the monostable controls.
        /// </summary>
        private void ImpostaTipo(int _index)
        {
            lblName.Content = TERMINAL_BLOCK_IO_LABEL[_index];

            // Applies to every slot up to 4, so both inputs and outputs lose the call-handling
            // options and the direction selector here.
            if (_index <= 4)
            {
                cmbOption.Visibility = Visibility.Hidden;
                ckbRearm.Visibility = Visibility.Hidden;
                ckbDeleteAlarm.Visibility = Visibility.Hidden;
                ckbDeleteFault.Visibility = Visibility.Hidden;
                ckbDeleteOther.Visibility = Visibility.Hidden;
                ckbDisableAlarm.Visibility = Visibility.Hidden;
                ckbDisableFault.Visibility = Visibility.Hidden;
                ckbDisableOther.Visibility = Visibility.Hidden;
                ckbForce.Visibility = Visibility.Hidden;
                ckbForcePstn.Visibility = Visibility.Hidden;
                cmbPullUp.Visibility = Visibility.Hidden;
                lblPullUp.Visibility = Visibility.Hidden;
                cmbDirection.Visibility = Visibility.Hidden;
                lblDirection.Visibility = Visibility.Hidden;
                imgEdit.Visibility = Visibility.Hidden;
            }

            if (_index <= 4 && _index >= 2)
            {
                lblTre1.Visibility = Visibility.Hidden;
                lblTre2.Visibility = Visibility.Hidden;
                lblTre3.Visibility = Visibility.Hidden;
                nudTr1.Visibility = Visibility.Hidden;
                nudTr2.Visibility = Visibility.Hidden;
                nudTr3.Visibility = Visibility.Hidden;
                btnSoglie.Visibility = Visibility.Hidden;
            }

            // Together with the rule for 2 and 4 just below, this leaves slot 3 as the only slot
            // whose monostable checkbox and duration stay visible at this stage.
            if ((_index >= 0 && _index < 2) || _index > 4)
            {
                ckbMonostabile.Visibility = Visibility.Hidden;
                nudDuration.Visibility = Visibility.Hidden;
            }

            if (_index == 2 || _index == 4)
            {
                ckbMonostabile.Visibility = Visibility.Hidden;
                nudDuration.Visibility = Visibility.Hidden;
            }

            if (_index <= 4 && _index >= 2)
            {
                imgInOut.Source = new BitmapImage(new Uri("/Image/ArrowOut.png", UriKind.Relative));
            }
            else if (_index < 2)
            {
                imgInOut.Source = new BitmapImage(new Uri("/Image/ArrowIn.png", UriKind.Relative));
            }
            else if (_index > 4)
            {
                imgInOut.Source = new BitmapImage(new Uri("/Image/ArrowInOut.png", UriKind.Relative));
            }

            // Slots 0 and 1 also get these four controls hidden in SetDirection, which runs later
            // and would otherwise make them visible again.
            if (_index == 0 || _index == 1)
            {
                cmbPullUp.Visibility = Visibility.Hidden;
                lblPullUp.Visibility = Visibility.Hidden;
                cmbOption.Visibility = Visibility.Hidden;
                imgEdit.Visibility = Visibility.Hidden;
            }

        }

        //Combo Pull Up
        public void RiempiComboPullUp(ref ComboBox cb)
        {
            // Builds a one-table DataSet with string columns Indice and Descrizione. The integers
            // 0 and 1 are stored as "0" and "1", so SelectedValue reads back as a string.
            DataSet lsDs = new DataSet();

            lsDs.Tables.Add();
            System.Data.DataColumn Indice = new System.Data.DataColumn("Indice", Type.GetType("System.String"));
            System.Data.DataColumn Descrizione = new System.Data.DataColumn("Descrizione", Type.GetType("System.String"));
            lsDs.Tables[0].Columns.Add(Indice);
            lsDs.Tables[0].Columns.Add(Descrizione);

            // Value 0 is shown with string 109 and value 1 with string 108. The ids run in reverse
            // order of the values, as in the polarity combo.
            Object[] objArr = new Object[] { 0, StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 109, true) };
            lsDs.Tables[0].Rows.Add(objArr);
            objArr = new Object[] { 1, StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 108, true) };
            lsDs.Tables[0].Rows.Add(objArr);

            cb.ItemsSource = lsDs.Tables[0].DefaultView;
            // DataColumn.ToString returns the column name here, so the combo shows Descrizione and
            // reports Indice as its value.
            cb.DisplayMemberPath = lsDs.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = lsDs.Tables[0].Columns["Indice"].ToString();
        }


        /// <summary>
        /// Value 0 is shown with string 102 and value 1 with string 103.
        /// cmbDirection_SelectionChanged compares the selected value against the strings "0" and
        /// "1".
        /// </summary>
        public void RiempiComboDirection(ref ComboBox cb)
        {
            DataSet lsDs = new DataSet();

            lsDs.Tables.Add();
            System.Data.DataColumn Indice = new System.Data.DataColumn("Indice", Type.GetType("System.String"));
            System.Data.DataColumn Descrizione = new System.Data.DataColumn("Descrizione", Type.GetType("System.String"));
            lsDs.Tables[0].Columns.Add(Indice);
            lsDs.Tables[0].Columns.Add(Descrizione);

            Object[] objArr = new Object[] { 0, StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 102, true) };
            lsDs.Tables[0].Rows.Add(objArr);
            objArr = new Object[] { 1, StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 103, true) };
            lsDs.Tables[0].Rows.Add(objArr);

            cb.ItemsSource = lsDs.Tables[0].DefaultView;
            cb.DisplayMemberPath = lsDs.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = lsDs.Tables[0].Columns["Indice"].ToString();

        }

        /// <summary>
        /// Value 0 is shown with string 106 and value 1 with string 105.
        /// </summary>
        public void RiempiComboPolarity(ref ComboBox cb)
        {
            DataSet lsDs = new DataSet();

            lsDs.Tables.Add();
            System.Data.DataColumn Indice = new System.Data.DataColumn("Indice", Type.GetType("System.String"));
            System.Data.DataColumn Descrizione = new System.Data.DataColumn("Descrizione", Type.GetType("System.String"));
            lsDs.Tables[0].Columns.Add(Indice);
            lsDs.Tables[0].Columns.Add(Descrizione);

            Object[] objArr = new Object[] { 0, StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 106, true) };
            lsDs.Tables[0].Rows.Add(objArr);
            objArr = new Object[] { 1, StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 105, true) };
            lsDs.Tables[0].Rows.Add(objArr);

            cb.ItemsSource = lsDs.Tables[0].DefaultView;
            cb.DisplayMemberPath = lsDs.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = lsDs.Tables[0].Columns["Indice"].ToString();

        }

        /// <summary>
        /// Copies slot _index from the struct into the controls. It is also called after each
        /// rewrite pass in btnSoglie_Click to reload the whole form.
        /// </summary>
        public void StructToForm(int _index)
        {
            cmbDirection.SelectedValue = _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.direction;
            // SetDirection is called directly with the stored value, so the panel layout matches
            // the struct even when setting the combo value does not raise a selection change.
            SetDirection(_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.direction);
            cmbPolarity.SelectedValue = _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity;
            nudTr1.Value = _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[0];
            nudTr2.Value = _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[1];
            nudTr3.Value = _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[2];
            // The stored duration is ten times the value shown. FormToStruct multiplies by 10
            // again, so a shown 3 is stored as 30 and read back as 3.
            nudDuration.Value = _BRASATEC_Struct.TerminalBlockIO[_index].Config.monostableDuration / 10;
            // A duration of 0 means monostable is off. FormToStruct writes 0 whenever the box is
            // unchecked, which keeps the two in step.
            if (_BRASATEC_Struct.TerminalBlockIO[_index].Config.monostableDuration != 0)
                ckbMonostabile.IsChecked = true;
            else
                ckbMonostabile.IsChecked = false;
            // Each flag is read with IsBitSet at position 0. FormToStruct writes these flags back
            // as 1 or 0 from the checkbox state.
            ckbSupervision.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.supervision, 0);
            cmbPullUp.SelectedValue = _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.pullup;
            
            ckbRearm.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.rearm, 0);
            ckbDeleteAlarm.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.deleteAlarmCalls, 0);
            ckbDeleteFault.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.deleteFaultCalls, 0);            
            ckbDeleteOther.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.deleteOtherCalls, 0);
            ckbDisableAlarm.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.disableAlarmCalls, 0);
            ckbDisableFault.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.disableFaultCalls, 0);            
            ckbDisableOther.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.disableOtherCalls, 0);
            ckbForce.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.forcingCellular, 0);
            ckbForcePstn.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.forcingPSTN, 0);

            // The edit icon shows whether any of the nine call-handling options is set.
            // cmbOption_DropDownClosed repeats the same test after the user changes them.
            if (ckbRearm.IsChecked == true || ckbDeleteAlarm.IsChecked == true || ckbDeleteFault.IsChecked == true ||
                ckbDeleteOther.IsChecked == true || ckbDisableAlarm.IsChecked == true || ckbDisableFault.IsChecked == true || 
                ckbDisableOther.IsChecked == true || ckbForce.IsChecked == true || ckbForcePstn.IsChecked == true)//almeno uno selezionato
                    imgEdit.Source = new BitmapImage(new Uri("/Image/Edit.png", UriKind.Relative));
            else
                imgEdit.Source = new BitmapImage(new Uri("/Image/NoEdit.png", UriKind.Relative));
            
        }

        /// <summary>
        /// Writes the controls back into TerminalBlockIO[_index]. Convert.ToByte turns "0" or "1"
        /// from a combo into 0 or 1, and a checked box into 1. An unset combo value or an unset
        /// checkbox gives 0.
        /// </summary>
        public void FormToStruct(int index)
        {
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.direction = Convert.ToByte(cmbDirection.SelectedValue);
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity = Convert.ToByte(cmbPolarity.SelectedValue);
            // The threshold boxes are hidden, but their values still go through here.
            // btnSoglie_Click reloads them after the threshold dialog, so this write keeps the
            // struct in step with the dialog's result.
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[0] = (UInt16)nudTr1.Value;
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[1] = (UInt16)nudTr2.Value;
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[2] = (UInt16)nudTr3.Value;
            // An unchecked box always stores 0, whatever duration is still shown. Example: checked
            // with 5 stores 50.
            if (ckbMonostabile.IsChecked == true)
                _BRASATEC_Struct.TerminalBlockIO[_index].Config.monostableDuration = Convert.ToUInt16(nudDuration.Value * 10);
            else
                _BRASATEC_Struct.TerminalBlockIO[_index].Config.monostableDuration = 0;
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.supervision = Convert.ToByte(ckbSupervision.IsChecked);
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.pullup = Convert.ToByte(cmbPullUp.SelectedValue);
            _BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.deleteAlarmCalls = Convert.ToByte(ckbDeleteAlarm.IsChecked);
            _BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.deleteFaultCalls = Convert.ToByte(ckbDeleteFault.IsChecked);            
            _BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.deleteOtherCalls = Convert.ToByte(ckbDeleteOther.IsChecked);
            _BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.disableAlarmCalls = Convert.ToByte(ckbDisableAlarm.IsChecked);
            _BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.disableFaultCalls = Convert.ToByte(ckbDisableFault.IsChecked);            
            _BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.disableOtherCalls = Convert.ToByte(ckbDisableOther.IsChecked);
            _BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.forcingCellular = Convert.ToByte(ckbForce.IsChecked);
            _BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.forcingPSTN = Convert.ToByte(ckbForcePstn.IsChecked);            
            _BRASATEC_Struct.TerminalBlockIO[_index].MaskInFunct.rearm = Convert.ToByte(ckbRearm.IsChecked);
        }

        /// <summary>
        /// Enables the duration box. A 0 is raised to 1, because a stored duration of 0 would be
        /// read back by StructToForm as monostable off.
        /// </summary>
        private void ckbMonostabile_Checked(object sender, RoutedEventArgs e)
        {
            nudDuration.IsEnabled = (bool)ckbMonostabile.IsChecked;
            if (nudDuration.Value == 0)
                nudDuration.Value = 1;
            nudDuration.Refresh();
            ckbMonostabile.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 112, true);
            ckbMonostabile.Refresh();
        }

        /// <summary>
        /// Only disables the box and keeps the last duration. FormToStruct stores 0 anyway while
        /// the box is unchecked.
        /// </summary>
        private void ckbMonostabile_Unchecked(object sender, RoutedEventArgs e)
        {
            nudDuration.IsEnabled = (bool)ckbMonostabile.IsChecked;
            nudDuration.Refresh();
            ckbMonostabile.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 111, true);
            ckbMonostabile.Refresh();
        }

        /// <summary>
        /// Recomputes the edit icon with the same nine-flag test as StructToForm once the option
        /// list is closed.
        /// </summary>
        private void cmbOption_DropDownClosed(object sender, EventArgs e)
        {
            if (ckbRearm.IsChecked == true || ckbDeleteAlarm.IsChecked == true || ckbDeleteFault.IsChecked == true ||
                ckbDeleteOther.IsChecked == true || ckbDisableAlarm.IsChecked == true || ckbDisableFault.IsChecked == true ||
                ckbDisableOther.IsChecked == true || ckbForce.IsChecked == true || ckbForcePstn.IsChecked == true)//almeno uno selezionato
                imgEdit.Source = new BitmapImage(new Uri("/Image/Edit.png", UriKind.Relative));
            else
                imgEdit.Source = new BitmapImage(new Uri("/Image/NoEdit.png", UriKind.Relative));
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the form into the struct first, so the dialog starts from what the panel
        /// currently shows. The dialog receives the thresholds, supervision, pull-up and polarity
        /// along with the struct by ref and the slot index.
        /// </summary>
        private void btnSoglie_Click(object sender, RoutedEventArgs e)
        {
            FormToStruct(_index);
            FormSoglie fSoglie = new FormSoglie(_BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds, _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.supervision,
                _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.pullup, _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity, ref _BRASATEC_Struct, _index, _DatiGlobali);
            fSoglie.ShowDialog();

            // After the dialog closes, the four values the dialog deals with are read back from
            // the struct so the panel matches it.
            nudTr1.Value = _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[0];
            nudTr2.Value = _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[1];
            nudTr3.Value = _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[2];

            cmbPolarity.SelectedValue = _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity;
            ckbSupervision.IsChecked = BRASATEC_Function.IsBitSet(_BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.supervision, 0);
            cmbPullUp.SelectedValue = _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.pullup;

            // While the dialog closes with write set to 1, the program is written through
            // _main.scriviProg and the dialog is opened again on freshly saved form values. After
            // each pass the whole form is reloaded with StructToForm. The loop ends once the
            // dialog closes with write set to anything else.
            while (fSoglie.write == 1)
            {
                _main.scriviProg();
                fSoglie.write = 0;



                FormToStruct(_index);
                fSoglie = new FormSoglie(_BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds, _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.supervision,
                    _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.pullup, _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity, ref _BRASATEC_Struct, _index, _DatiGlobali);
                fSoglie.ShowDialog();
                StructToForm(_index);
            }
        }

        /// <summary>
        /// Ignores a null selection and any value other than "0" or "1", so the layout changes only
        /// for a real direction choice.
        /// </summary>
        private void cmbDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbDirection.SelectedValue != null)
            {
                if (cmbDirection.SelectedValue.ToString() == "0")
                {
                    SetDirection(0);
                }

                else if (cmbDirection.SelectedValue.ToString() == "1")
                {
                    SetDirection(1);
                }
            }
            
        }
        /// <summary>
        /// Direction 0 shows the call-handling options, the pull-up selector and the threshold
        /// button. Direction 1 shows only the monostable controls. Any other value leaves
        /// visibility as it is. The threshold boxes stay hidden in both branches.
        /// </summary>
        public void SetDirection(int direction)
        {
            if (direction == 0)
            {
                imgEdit.Visibility = Visibility.Visible;
                cmbOption.Visibility = Visibility.Visible;
                ckbRearm.Visibility = Visibility.Visible;
                ckbDeleteAlarm.Visibility = Visibility.Visible;
                ckbDeleteFault.Visibility = Visibility.Visible;
                ckbDeleteOther.Visibility = Visibility.Visible;
                ckbDisableAlarm.Visibility = Visibility.Visible;
                ckbDisableFault.Visibility = Visibility.Visible;
                ckbDisableOther.Visibility = Visibility.Visible;
                ckbForce.Visibility = Visibility.Visible;
                ckbForcePstn.Visibility = Visibility.Visible;
                cmbPullUp.Visibility = Visibility.Visible;
                lblPullUp.Visibility = Visibility.Visible;
                lblTre1.Visibility = Visibility.Hidden;
                lblTre2.Visibility = Visibility.Hidden;
                lblTre3.Visibility = Visibility.Hidden;
                nudTr1.Visibility = Visibility.Hidden;
                nudTr2.Visibility = Visibility.Hidden;
                nudTr3.Visibility = Visibility.Hidden;
                btnSoglie.Visibility = Visibility.Visible;
                ckbMonostabile.Visibility = Visibility.Hidden;
                nudDuration.Visibility = Visibility.Hidden;
            }
            else if (direction == 1)
            {
                imgEdit.Visibility = Visibility.Hidden;
                cmbOption.Visibility = Visibility.Hidden;
                ckbRearm.Visibility = Visibility.Hidden;
                ckbDeleteAlarm.Visibility = Visibility.Hidden;
                ckbDeleteFault.Visibility = Visibility.Hidden;
                ckbDeleteOther.Visibility = Visibility.Hidden;
                ckbDisableAlarm.Visibility = Visibility.Hidden;
                ckbDisableFault.Visibility = Visibility.Hidden;
                ckbDisableOther.Visibility = Visibility.Hidden;
                ckbForce.Visibility = Visibility.Hidden;
                ckbForcePstn.Visibility = Visibility.Hidden;
                ckbMonostabile.Visibility = Visibility.Visible;
                nudDuration.Visibility = Visibility.Visible;
                cmbPullUp.Visibility = Visibility.Hidden;
                lblPullUp.Visibility = Visibility.Hidden;
                lblTre1.Visibility = Visibility.Hidden;
                lblTre2.Visibility = Visibility.Hidden;
                lblTre3.Visibility = Visibility.Hidden;
                nudTr1.Visibility = Visibility.Hidden;
                nudTr2.Visibility = Visibility.Hidden;
                nudTr3.Visibility = Visibility.Hidden;
                btnSoglie.Visibility = Visibility.Hidden;
            }

            // The index rules are applied after the direction branch so they win. Example: slot 2
            // with direction 1 still hides the monostable controls, while slot 3 shows them.
            if (_index == 2 || _index == 4)
            {
                ckbMonostabile.Visibility = Visibility.Hidden;
                nudDuration.Visibility = Visibility.Hidden;
            }
            // Slots 0 and 1 never show pull-up, options or the edit icon, even under direction 0.
            if (_index == 0 || _index == 1)
            {
                cmbPullUp.Visibility = Visibility.Hidden;
                lblPullUp.Visibility = Visibility.Hidden;
                cmbOption.Visibility = Visibility.Hidden;
                imgEdit.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Checking delete-alarm clears the disable, rearm and both force boxes. This handler
        /// leaves the other two delete boxes untouched.
        /// </summary>
        private void ckbDeleteAlarm_Checked(object sender, RoutedEventArgs e)
        {
            ckbDisableAlarm.IsChecked = false;
            ckbDisableFault.IsChecked = false;
            ckbDisableOther.IsChecked = false;
            ckbRearm.IsChecked = false;
            ckbForce.IsChecked = false;
            ckbForcePstn.IsChecked = false;
        }
        /// <summary>
        /// Checking disable-fault clears every delete box, rearm and both force boxes. This handler
        /// leaves the other two disable boxes untouched.
        /// </summary>
        private void ckbDisableFault_Checked(object sender, RoutedEventArgs e)
        {
            ckbDeleteAlarm.IsChecked = false;
            ckbDeleteFault.IsChecked = false;
            ckbDeleteOther.IsChecked = false;
            ckbRearm.IsChecked = false;
            ckbForce.IsChecked = false;
            ckbForcePstn.IsChecked = false;
        }
        /// <summary>
        /// Cellular forcing clears all eight other options, so it can only be set on its own.
        /// </summary>
        private void ckbForce_Checked(object sender, RoutedEventArgs e)
        {
            ckbDeleteAlarm.IsChecked = false;
            ckbDeleteFault.IsChecked = false;
            ckbDeleteOther.IsChecked = false;
            ckbDisableAlarm.IsChecked = false;
            ckbDisableFault.IsChecked = false;
            ckbDisableOther.IsChecked = false;
            ckbRearm.IsChecked = false;
            ckbForcePstn.IsChecked = false;
        }
        /// <summary>
        /// PSTN forcing clears all eight other options, including cellular forcing.
        /// </summary>
        private void ckbForcePstn_Checked(object sender, RoutedEventArgs e)
        {
            ckbDeleteAlarm.IsChecked = false;
            ckbDeleteFault.IsChecked = false;
            ckbDeleteOther.IsChecked = false;
            ckbDisableAlarm.IsChecked = false;
            ckbDisableFault.IsChecked = false;
            ckbDisableOther.IsChecked = false;
            ckbRearm.IsChecked = false;
            ckbForce.IsChecked = false;
        }
        /// <summary>
        /// Rearm clears all eight other options, so it can only be set on its own.
        /// </summary>
        private void ckbRearm_Checked(object sender, RoutedEventArgs e)
        {
            ckbDeleteAlarm.IsChecked = false;
            ckbDeleteFault.IsChecked = false;
            ckbDeleteOther.IsChecked = false;
            ckbDisableAlarm.IsChecked = false;
            ckbDisableFault.IsChecked = false;
            ckbDisableOther.IsChecked = false;
            ckbForce.IsChecked = false;
            ckbForcePstn.IsChecked = false;
        }

        /// <summary>
        /// Saves the form into the struct so the wiring dialog sees the current values. The panel
        /// is not reloaded after the dialog closes.
        /// </summary>
        private void btnCablaggio_Click(object sender, RoutedEventArgs e)
        {
            FormToStruct(_index);
            FormImg fImg = new FormImg(ref _BRASATEC_Struct, _index, _DatiGlobali);
            fImg.ShowDialog();
        }
    }
}
