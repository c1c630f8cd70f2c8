/*
 * A WPF user control that edits one entry of the EventAction array inside a Brasatec_Struct. The
 * constructor stores the struct, the entry index and the global string table. It then fills every
 * combo box with a two-column DataTable view (Indice as the stored value, Descrizione as the shown
 * text) and sets the localized captions. StructToForm copies the entry's fields into the controls,
 * and FormToStruct writes them back, rebuilding the contact bitmask from 32 named checkboxes and
 * padding the alarm codes. The event handlers enable the CID/SIA code boxes according to the
 * chosen contacts' types, filter keystrokes, resize the control as its two expanders open or
 * close, and lock the contact, SMS and advanced sections for event codes 12 and 14.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per ucEventAction.xaml
    /// </summary>
    public partial class ucEventAction : UserControl
    {
        /// <summary>
        /// Configuration the control reads from and writes to; its EventAction, Contact, Sms and
        /// VoiceMsg arrays are indexed directly, so each must be long enough for the loops below
        /// (32 contacts, 32 SMS, 100 voice messages).
        /// </summary>
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        /// <summary>
        /// Position of the edited entry in EventAction; the form shows it one-based in lblNum, so 0
        /// displays as "1".
        /// </summary>
        public int _index = 0;
        /// <summary>
        /// Holds StringheGlobali, the table every CercaStringa lookup in this control reads
        /// captions from.
        /// </summary>
        public globaldatatype _DatiGlobali = new globaldatatype();

        /// <summary>
        /// The fields are assigned before anything else because InitContacts and the combo fillers
        /// read _BRASATEC_Struct, _index and _DatiGlobali. ImpostaLingua runs before StructToForm
        /// so that the combos already hold their items when StructToForm sets SelectedValue on
        /// them.
        /// </summary>
        public ucEventAction(ref Brasatec_Struct BRASATEC_Struct, int index, globaldatatype DatiGlobali)
        {
            InitializeComponent();

            _DatiGlobali = DatiGlobali;
            _BRASATEC_Struct = BRASATEC_Struct;
            _index = index;

            ImpostaLingua();

            StructToForm(_index);
        }

        /// <summary>
        /// Builds a fresh data view for every combo, then sets the label captions from the string
        /// table. Calling it again after StructToForm replaces the combos' item sources with new
        /// views.
        /// </summary>
        public void ImpostaLingua()
        {
            RiempiComboEventi(ref this.cmbEvent);
            RiempiComboOut(ref this.cmbOut);
            RiempiComboWhich(ref this.cmbWhich);
            // The same filler runs four times, and each call builds its own DataSet, so the four
            // voice-message combos do not share one view.
            RiempiComboVoiceMsg(ref this.cmbVoiceMessage1);
            RiempiComboVoiceMsg(ref this.cmbVoiceMessage2);
            RiempiComboVoiceMsg(ref this.cmbVoiceMessage3);
            RiempiComboVoiceMsg(ref this.cmbVoiceMessage4);
            RiempiComboSms(ref this.cmbSms);
            RiempiComboWhere(ref this.cmbWhere);
            RiempiComboWho(ref this.cmbWho);

            this.lblEvent.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 146, true);
            this.lblWhich.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 124, true);
            this.lblOutput.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 129, true);
            this.lblContact.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 135, true);
            // The contact label and the contact combo item use string 135, the same text
            // InitContacts uses when a contact has no label.
            this.cbiContact.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 135, true);
            this.lblSms.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 136, true);

            this.lblCidEvent.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 138, true);
            this.lblSiaAct.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 139, true);
            this.lblSiaRest.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 140, true);
            this.lblWhere.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 141, true);
            this.lblWho.Content = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 142, true);
            this.expVoicemsg.Header = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 143, true);
        }

        /// <summary>
        /// Syncs the 32 checkboxes ckbCon0..ckbCon31, found by name with FindName, to the contacts
        /// and to the entry's MaskContacts. Every one of those names must exist in the XAML,
        /// because a missing one leaves ckbCon null and the next line throws.
        /// </summary>
        public void InitContacts(ref ComboBox cm)
        {
            for (byte i = 0; i < 32; i++)
            {
                CheckBox ckbCon = (CheckBox)this.FindName("ckbCon" + (i).ToString());
                // The box is cleared first, so it is checked only when the mask bit below is set.
                ckbCon.IsChecked = false;

                string sContact = _BRASATEC_Struct.Contact[i].Label;
                // An empty contact label falls back to string 135. The one-based suffix keeps
                // unnamed contacts distinct: index 4 with an empty label shows as "<string 135>
                // (5)".
                if (sContact == "")
                    sContact = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 135, true);

                ckbCon.Content = sContact + " (" + Convert.ToString(i + 1) + ")";

                // Bit i of the 32-bit MaskContacts corresponds to checkbox i, the same mapping
                // FormToStruct uses when it rebuilds the mask.
                if (BRASATEC_Function.IsBitSet32(_BRASATEC_Struct.EventAction[_index].MaskContacts, i))
                    ckbCon.IsChecked = true;
            }
        }

        /// <summary>
        /// Fills the combo with the "none" row 65535 (text 145), then 0..999, where the shown text
        /// equals the value. Both columns are string-typed, so the integers are stored as text, and
        /// FormToStruct parses them back with Convert.ToUInt16; 65535 is the largest value that
        /// fits.
        /// </summary>
        private void RiempiComboWho(ref ComboBox cb)
        {
            DataSet _ds = new DataSet();
            _ds.Tables.Add();

            // Every filler uses string columns, so SelectedValue comes back as a string such as
            // "12". cmbEvent_SelectionChanged relies on this when it compares against "12" and
            // "14".
            DataColumn dcIndice = new DataColumn("Indice", Type.GetType("System.String"));
            DataColumn dcDescrizione = new DataColumn("Descrizione", Type.GetType("System.String"));

            _ds.Tables[0].Columns.Add(dcIndice);
            _ds.Tables[0].Columns.Add(dcDescrizione);

            object[] obj = new object[2];
            obj[0] = 65535;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 145, true);
            _ds.Tables[0].Rows.Add(obj);

            for (Int32 i = 0; i < 1000; i++)
            {
                obj = new object[2];
                obj[0] = i;
                obj[1] = i;
                _ds.Tables[0].Rows.Add(obj);
            }

            cb.ItemsSource = _ds.Tables[0].DefaultView;
            // DataColumn.ToString returns the column name here, so these lines amount to binding
            // by "Descrizione" and "Indice".
            cb.DisplayMemberPath = _ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = _ds.Tables[0].Columns["Indice"].ToString();
        }

        /// <summary>
        /// Same layout as the Who list, but the none row is 255 and the numbers run 0..99, so every
        /// value fits the byte that FormToStruct writes into Where.
        /// </summary>
        private void RiempiComboWhere(ref ComboBox cb)
        {
            DataSet _ds = new DataSet();
            _ds.Tables.Add();

            DataColumn dcIndice = new DataColumn("Indice", Type.GetType("System.String"));
            DataColumn dcDescrizione = new DataColumn("Descrizione", Type.GetType("System.String"));

            _ds.Tables[0].Columns.Add(dcIndice);
            _ds.Tables[0].Columns.Add(dcDescrizione);

            object[] obj = new object[2];
            obj[0] = 255;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 145, true);
            _ds.Tables[0].Rows.Add(obj);

            for (Int32 i = 0; i < 100; i++)
            {
                obj = new object[2];
                obj[0] = i;
                obj[1] = i;
                _ds.Tables[0].Rows.Add(obj);
            }

            cb.ItemsSource = _ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = _ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = _ds.Tables[0].Columns["Indice"].ToString();
        }

        /// <summary>
        /// Lists a none row 255 (text 145), then the 32 SMS slots by label, falling back to string
        /// 136 when a label is empty, each with a one-based suffix. The stored value is the
        /// zero-based slot, so the row showing "(1)" saves IdxSms = 0.
        /// </summary>
        private void RiempiComboSms(ref ComboBox cb)
        {
            DataSet _ds = new DataSet();
            _ds.Tables.Add();

            DataColumn dcIndice = new DataColumn("Indice", Type.GetType("System.String"));
            DataColumn dcDescrizione = new DataColumn("Descrizione", Type.GetType("System.String"));

            _ds.Tables[0].Columns.Add(dcIndice);
            _ds.Tables[0].Columns.Add(dcDescrizione);

            object[] obj = new object[2];
            obj[0] = 255;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 145, true);
            _ds.Tables[0].Rows.Add(obj);

            for (Int32 i = 0; i < 32; i++)
            {
                string sVoiceMessage = _BRASATEC_Struct.Sms[i].Label;
                if (sVoiceMessage == "")
                    sVoiceMessage = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 136, true);

                obj = new object[2];
                obj[0] = i;
                obj[1] = sVoiceMessage + " (" + Convert.ToString(i + 1) + ")";
                _ds.Tables[0].Rows.Add(obj);
            }

            cb.ItemsSource = _ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = _ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = _ds.Tables[0].Columns["Indice"].ToString();
        }

        /// <summary>
        /// Lists a none row 255 (text 101), then the 100 voice messages by label, with string 143
        /// when a label is empty. 255 is also the value StructToForm treats as an empty slot when
        /// deciding whether to open the voice expander.
        /// </summary>
        public void RiempiComboVoiceMsg(ref ComboBox cb)
        {
            DataSet _ds = new DataSet();
            _ds.Tables.Add();

            DataColumn dcIndice = new DataColumn("Indice", Type.GetType("System.String"));
            DataColumn dcDescrizione = new DataColumn("Descrizione", Type.GetType("System.String"));

            _ds.Tables[0].Columns.Add(dcIndice);
            _ds.Tables[0].Columns.Add(dcDescrizione);

            object[] obj = new object[2];
            obj[0] = 255;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 101, true);
            _ds.Tables[0].Rows.Add(obj);

            for (Int32 i = 0; i < 100; i++)
            {
                string sVoiceMessage = _BRASATEC_Struct.VoiceMsg[i].Label;
                if (sVoiceMessage == "")
                    sVoiceMessage = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 143, true);

                obj = new object[2];
                obj[0] = i;
                obj[1] = sVoiceMessage + " (" + Convert.ToString(i + 1) + ")";
                _ds.Tables[0].Rows.Add(obj);
            }

            cb.ItemsSource = _ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = _ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = _ds.Tables[0].Columns["Indice"].ToString();
        }

        /// <summary>
        /// Offers a none row 255 and the three choices 0, 1 and 2, with captions 126 to 128; the
        /// value is stored as a byte in Which.
        /// </summary>
        public void RiempiComboWhich(ref ComboBox cb)
        {
            DataSet _ds = new DataSet();
            _ds.Tables.Add();

            DataColumn dcIndice = new DataColumn("Indice", Type.GetType("System.String"));
            DataColumn dcDescrizione = new DataColumn("Descrizione", Type.GetType("System.String"));

            _ds.Tables[0].Columns.Add(dcIndice);
            _ds.Tables[0].Columns.Add(dcDescrizione);

            object[] obj = new object[2];
            obj[0] = 255;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 101, true);
            _ds.Tables[0].Rows.Add(obj);
            //------------
            obj = new object[2];
            obj[0] = 0;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 126, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 1;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 127, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 2;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 128, true);
            _ds.Tables[0].Rows.Add(obj);

            cb.ItemsSource = _ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = _ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = _ds.Tables[0].Columns["Indice"].ToString();
        }

        /// <summary>
        /// The output choices are the non-contiguous codes 3, 5, 6 and 7 (captions 131 to 134), so
        /// the stored Output is the code itself and not the row position.
        /// </summary>
        public void RiempiComboOut(ref ComboBox cb)
        {
            DataSet _ds = new DataSet();
            _ds.Tables.Add();

            DataColumn dcIndice = new DataColumn("Indice", Type.GetType("System.String"));
            DataColumn dcDescrizione = new DataColumn("Descrizione", Type.GetType("System.String"));

            _ds.Tables[0].Columns.Add(dcIndice);
            _ds.Tables[0].Columns.Add(dcDescrizione);

            object[] obj = new object[2];
            obj[0] = 255;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 101, true);
            _ds.Tables[0].Rows.Add(obj);
            //------------
            obj = new object[2];
            obj[0] = 3;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 131, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 5;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 132, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 6;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 133, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 7;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 134, true);
            _ds.Tables[0].Rows.Add(obj);

            cb.ItemsSource = _ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = _ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = _ds.Tables[0].Columns["Indice"].ToString();
        }

        /// <summary>
        /// Event codes are stored as UInt16, so the none row uses 65535. The codes skip 5, 15, 16
        /// and 18 while the caption ids run consecutively from 102 to 123, so a caption id cannot
        /// be derived from the code: for example, code 17 maps to caption 116.
        /// </summary>
        public void RiempiComboEventi(ref ComboBox cb)
        {
            DataSet _ds = new DataSet();
            _ds.Tables.Add();

            DataColumn dcIndice = new DataColumn("Indice", Type.GetType("System.String"));
            DataColumn dcDescrizione = new DataColumn("Descrizione", Type.GetType("System.String"));

            _ds.Tables[0].Columns.Add(dcIndice);
            _ds.Tables[0].Columns.Add(dcDescrizione);

            object[] obj = new object[2];
            obj[0] = 65535;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 101, true);
            _ds.Tables[0].Rows.Add(obj);
            //----------------------------
            obj = new object[2];
            obj[0] = 0;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 102, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 1;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 103, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 2;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 104, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 3;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 105, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 4;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 106, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 6;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 107, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 7;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 108, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 8;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 109, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 9;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 110, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 10;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 111, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 11;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 112, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 12;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 113, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 13;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 114, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 14;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 115, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 17;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 116, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 19;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 117, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 20;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 118, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 21;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 119, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 22;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 120, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 23;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 121, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 24;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 122, true);
            _ds.Tables[0].Rows.Add(obj);

            obj = new object[2];
            obj[0] = 25;
            obj[1] = StringheFunct.CercaStringa(500, _DatiGlobali.StringheGlobali, 123, true);
            _ds.Tables[0].Rows.Add(obj);

            cb.ItemsSource = _ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = _ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = _ds.Tables[0].Columns["Indice"].ToString();
        }

        /// <summary>
        /// Re-evaluates the checkboxes when the contact list closes, so the result reflects the
        /// current, not yet saved, ticks rather than MaskContacts. A ticked contact of Type 7
        /// enables the CID box, and one of Type 11 enables both SIA boxes.
        /// </summary>
        private void cmbContacts_DropDownClosed(object sender, EventArgs e)
        {
            Boolean bCID = false;
            Boolean bSIA= false;

            Boolean bNoEdit = false;

            CheckBox ckbCon;

            for (int i = 0; i < 32; i++)
            {
                ckbCon = (CheckBox)this.FindName("ckbCon" + (i).ToString());

                if (ckbCon.IsChecked == true)
                {
                    // bNoEdit becomes true as soon as any box is ticked, and it selects the
                    // Edit.png icon below. It is set before the early break, so stopping the scan
                    // once both types are found cannot miss it.
                    bNoEdit = true;

                    if (_BRASATEC_Struct.Contact[i].Type == 7)
                    {
                        bCID = true;
                    }
                    else if (_BRASATEC_Struct.Contact[i].Type == 11)
                    {
                        bSIA = true;
                    }

                    if (bCID && bSIA)
                        break;
                }
            }


            this.cmbCID.IsEnabled = bCID;
            this.cmbSiaAct.IsEnabled = bSIA;
            this.cmbSiaRest.IsEnabled = bSIA;

            if (bNoEdit)
            {
                imgEdit.Source = new BitmapImage(new Uri("/Image/Edit.png", UriKind.Relative));
                imgEdit.Refresh();
            }
            else
            {
                imgEdit.Source = new BitmapImage(new Uri("/Image/NoEdit.png", UriKind.Relative));
                imgEdit.Refresh();
            }
        }

        private void ucEventActionWin_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The parameter shadows the field _index, so the entry read is the one passed in; the
        /// constructor passes the field. InitContacts still reads the field, so the two should
        /// agree.
        /// </summary>
        public void StructToForm(int _index)
        {
            InitContacts(ref cmbContacts);

            this.lblNum.Content = Convert.ToString(_index + 1);
            // Each SelectedValue must match an Indice value from the combo lists. A stored value
            // outside those lists, such as a Who above 999 other than 65535, leaves the combo
            // without a matching row.
            this.cmbEvent.SelectedValue = _BRASATEC_Struct.EventAction[_index].Event;
            this.cmbWhich.SelectedValue = _BRASATEC_Struct.EventAction[_index].Which;
            this.cmbOut.SelectedValue = _BRASATEC_Struct.EventAction[_index].Output;
            this.cmbVoiceMessage1.SelectedValue = _BRASATEC_Struct.EventAction[_index].VoiceMsg[0];
            this.cmbVoiceMessage2.SelectedValue = _BRASATEC_Struct.EventAction[_index].VoiceMsg[1];
            this.cmbVoiceMessage3.SelectedValue = _BRASATEC_Struct.EventAction[_index].VoiceMsg[2];
            this.cmbVoiceMessage4.SelectedValue = _BRASATEC_Struct.EventAction[_index].VoiceMsg[3];
            this.cmbSms.SelectedValue = _BRASATEC_Struct.EventAction[_index].IdxSms;
            this.cmbWhere.SelectedValue = _BRASATEC_Struct.EventAction[_index].Where;
            this.cmbWho.SelectedValue = _BRASATEC_Struct.EventAction[_index].Who;

            // The icon mirrors the saved mask: Edit.png when any contact bit is set, NoEdit.png
            // when the mask is 0.
            if (_BRASATEC_Struct.EventAction[_index].MaskContacts != 0)
            {
                imgEdit.Source = new BitmapImage(new Uri("/Image/Edit.png", UriKind.Relative));
            }
            else
                imgEdit.Source = new BitmapImage(new Uri("/Image/NoEdit.png", UriKind.Relative));

            // Opens the voice section when any of the four slots differs from the none value 255.
            // For example, VoiceMsg {255, 3, 255, 255} opens it, and all four at 255 leaves its
            // state unchanged.
            if (_BRASATEC_Struct.EventAction[_index].VoiceMsg[0] != 255 || _BRASATEC_Struct.EventAction[_index].VoiceMsg[1] != 255 ||
                    _BRASATEC_Struct.EventAction[_index].VoiceMsg[2] != 255 || _BRASATEC_Struct.EventAction[_index].VoiceMsg[3] != 255)
            {
                this.expVoicemsg.IsExpanded = true;
            }

            // The alarm codes go into the combos' Text rather than SelectedValue, so any stored
            // string shows as typed, even one not in a list.
            this.cmbCID.Text = _BRASATEC_Struct.EventAction[_index].CIDeventCode;
            this.cmbSiaAct.Text = _BRASATEC_Struct.EventAction[_index].SIAactEventCode;
            this.cmbSiaRest.Text = _BRASATEC_Struct.EventAction[_index].SIArestEventCode;
        }

        /// <summary>
        /// Writes the controls back into EventAction[_index]. Convert.ToByte and Convert.ToUInt16
        /// parse the string Indice values, and a combo with no selection gives a null
        /// SelectedValue, which Convert turns into 0, not the none value.
        /// </summary>
        public void FormToStruct(int _index)
        {
            _BRASATEC_Struct.EventAction[_index].Event = Convert.ToUInt16(this.cmbEvent.SelectedValue);
            _BRASATEC_Struct.EventAction[_index].Which = Convert.ToByte(this.cmbWhich.SelectedValue);
            _BRASATEC_Struct.EventAction[_index].Output = Convert.ToByte(this.cmbOut.SelectedValue);
            _BRASATEC_Struct.EventAction[_index].VoiceMsg[0] = Convert.ToByte(this.cmbVoiceMessage1.SelectedValue);
            _BRASATEC_Struct.EventAction[_index].VoiceMsg[1] = Convert.ToByte(this.cmbVoiceMessage2.SelectedValue);
            _BRASATEC_Struct.EventAction[_index].VoiceMsg[2] = Convert.ToByte(this.cmbVoiceMessage3.SelectedValue);
            _BRASATEC_Struct.EventAction[_index].VoiceMsg[3] = Convert.ToByte(this.cmbVoiceMessage4.SelectedValue);
            _BRASATEC_Struct.EventAction[_index].IdxSms = Convert.ToByte(this.cmbSms.SelectedValue);
            _BRASATEC_Struct.EventAction[_index].Where = Convert.ToByte(this.cmbWhere.SelectedValue);
            _BRASATEC_Struct.EventAction[_index].Who = Convert.ToUInt16(this.cmbWho.SelectedValue);

            // The mask is zeroed first, so a contact unticked since loading drops out. With
            // ckbCon0 and ckbCon2 ticked, SetBit32 runs for i = 0 and i = 2 only.
            _BRASATEC_Struct.EventAction[_index].MaskContacts = 0;
            for (byte i = 0; i < 32; i++)
            {
                CheckBox ckbCon = (CheckBox)this.FindName("ckbCon" + (i).ToString());
                if (ckbCon.IsChecked == true)
                {
                    _BRASATEC_Struct.EventAction[_index].MaskContacts = BRASATEC_Function.SetBit32(_BRASATEC_Struct.EventAction[_index].MaskContacts, i, true);
                }
            }
            _BRASATEC_Struct.EventAction[_index].CIDeventCode = this.cmbCID.Text;
            _BRASATEC_Struct.EventAction[_index].SIAactEventCode = this.cmbSiaAct.Text;
            _BRASATEC_Struct.EventAction[_index].SIArestEventCode = this.cmbSiaRest.Text;

            // A non-empty CID code shorter than three characters is right-padded with '0', so "3"
            // is saved as "300". An empty code stays empty, and a longer one is kept as is.
            if(_BRASATEC_Struct.EventAction[_index].CIDeventCode.Length > 0 && _BRASATEC_Struct.EventAction[_index].CIDeventCode.Length < 3)
            {
                _BRASATEC_Struct.EventAction[_index].CIDeventCode = _BRASATEC_Struct.EventAction[_index].CIDeventCode.PadRight(3,'0');
            }

            // The SIA codes get the same treatment at width two, so "A" becomes "A0". This matches
            // what cmbCID_LostFocus does, so saving while a code box still has focus gives the
            // same result.
            if (_BRASATEC_Struct.EventAction[_index].SIAactEventCode.Length > 0 && _BRASATEC_Struct.EventAction[_index].SIAactEventCode.Length < 2)
            {
                _BRASATEC_Struct.EventAction[_index].SIAactEventCode = _BRASATEC_Struct.EventAction[_index].SIAactEventCode.PadRight(2, '0');
            }

            if (_BRASATEC_Struct.EventAction[_index].SIArestEventCode.Length > 0 && _BRASATEC_Struct.EventAction[_index].SIArestEventCode.Length < 2)
            {
                _BRASATEC_Struct.EventAction[_index].SIArestEventCode = _BRASATEC_Struct.EventAction[_index].SIArestEventCode.PadRight(2, '0');
            }
        }

        /// <summary>
        /// Blocks text input that contains any character outside 0-9, B-F and b-f. The class also
        /// lists ',', so a comma passes, while 'A' and 'a' fall outside it and are rejected here.
        /// </summary>
        private void AccountCodeValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9,B-F,b-f]+"); //regex that matches disallowed text

            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Accepts only letters A-Z and a-z (the ',' in the class also lets a comma through), so
        /// any digit in the typed text blocks it.
        /// </summary>
        private void SiaCodeValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^A-Z" + ",a-z"+"]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Filters by key rather than by text. Backspace and the top-row digit keys D0-D9 pass. Any
        /// other key whose name is longer than one character is blocked, including NumPad digits,
        /// Delete, Tab, the arrow keys and Space. The only single-character key names are the
        /// letters, so G is blocked, and C passes with or without Shift, because the key name
        /// ignores case.
        /// </summary>
        private void txtAccountCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key;

            key = e.Key;

            if (e.Key == Key.Back)
                e.Handled = false;
            else if (key >= Key.D0 && key <= Key.D9)
            {
                e.Handled = false;
            }
            else if (e.Key.ToString().Length > 1)
            {
                e.Handled = true;
            }
            else if( Char.IsDigit(Convert.ToChar(e.Key.ToString())) == false)
            {
                if (Convert.ToChar(e.Key.ToString()) == 'A')
                    e.Handled = false;
                else if (Convert.ToChar(e.Key.ToString()) == 'B')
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
        /// <summary>
        /// Applies the same key rules as the account-code filter: Backspace, top-row digits and A-F
        /// pass, and every other key is blocked.
        /// </summary>
        private void cmbSiaAct_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key;

            key = e.Key;

            if (e.Key == Key.Back)
                e.Handled = false;
            else if (key >= Key.D0 && key <= Key.D9)
            {
                e.Handled = false;
            }
            else if (e.Key.ToString().Length > 1)
            {
                e.Handled = true;
            }
            else if (Char.IsDigit(Convert.ToChar(e.Key.ToString())) == false)
            {
                if (Convert.ToChar(e.Key.ToString()) == 'A')
                    e.Handled = false;
                else if (Convert.ToChar(e.Key.ToString()) == 'B')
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

        /// <summary>
        /// The advanced section sets the tallest height, 125, whether or not the voice section is
        /// open.
        /// </summary>
        private void expAdv_Expanded(object sender, RoutedEventArgs e)
        {
            this.Height = 125;
        }

        /// <summary>
        /// When the advanced section closes, the height falls back to 100 if the voice section is
        /// still open and to 60 if both are closed.
        /// </summary>
        private void expAdv_Collapsed(object sender, RoutedEventArgs e)
        {
            if(this.expVoicemsg.IsExpanded)
                this.Height = 100;
            else
                this.Height = 60;
        }

        /// <summary>
        /// The height changes only when the advanced section is closed, because its 125 already
        /// covers an open voice section.
        /// </summary>
        private void expVoicemsg_Collapsed(object sender, RoutedEventArgs e)
        {
            if (this.expAdv.IsExpanded == false)
                this.Height = 60;
        }

        /// <summary>
        /// Grows to 100 only while the advanced section is closed, so it never shrinks the taller
        /// 125 layout.
        /// </summary>
        private void expVoicemsg_Expanded(object sender, RoutedEventArgs e)
        {
            if (this.expAdv.IsExpanded == false)
                this.Height = 100;
        }

        /// <summary>
        /// A null selection, for example before a value is set, changes nothing. The comparison is
        /// against strings because Indice is a string column.
        /// </summary>
        private void cmbEvent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbEvent.SelectedValue != null)
            {
                if (cmbEvent.SelectedValue.ToString() == "12" ||
                   cmbEvent.SelectedValue.ToString() == "14")
                {
                    // For events 12 and 14 the mask is cleared in the struct at once, not at the
                    // next FormToStruct, and every checkbox is unticked. The contact, SMS,
                    // advanced and voice sections are then disabled. Choosing any other event
                    // re-enables them but does not restore the cleared contacts.
                    _BRASATEC_Struct.EventAction[_index].MaskContacts = 0;
                    for (byte i = 0; i < 32; i++)
                    {
                        CheckBox ckbCon = (CheckBox)this.FindName("ckbCon" + (i).ToString());
                        ckbCon.IsChecked = false;
                    }

                    // The mask has just been set to 0, so this branch always shows NoEdit.png.
                    if (_BRASATEC_Struct.EventAction[_index].MaskContacts != 0)
                    {
                        imgEdit.Source = new BitmapImage(new Uri("/Image/Edit.png", UriKind.Relative));
                    }
                    else
                        imgEdit.Source = new BitmapImage(new Uri("/Image/NoEdit.png", UriKind.Relative));

                    cmbContacts.IsEnabled = false;
                    cmbSms.IsEnabled = false;
                    expAdv.IsEnabled = false;
                    expVoicemsg.IsEnabled = false;
                }
                else
                {
                    cmbContacts.IsEnabled = true;
                    cmbSms.IsEnabled = true;
                    expAdv.IsEnabled = true;
                    expVoicemsg.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Casts the sender to TextBox, so it must be attached to a TextBox. The text is
        /// upper-cased first, and then a non-empty value shorter than MaxLength is right-padded
        /// with '0'. For example, "a" with MaxLength 2 becomes "A0", and "1b" with MaxLength 3
        /// becomes "1B0". Boxes with any other MaxLength are only upper-cased.
        /// </summary>
        private void cmbCID_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox newText = (TextBox)sender;
            newText.Text = newText.Text.ToUpper();

            if (newText.MaxLength == 3)
            {
                if (newText.Text != "")
                {
                    if (newText.Text.Length < 3)
                    {
                        newText.Text = newText.Text.PadRight(3, '0');
                    }
                }
            }
            else if (newText.MaxLength == 2)
            {
                if (newText.Text != "")
                {
                    if (newText.Text.Length < 2)
                    {
                        newText.Text = newText.Text.PadRight(2, '0');
                    }
                }
            }
        }
    }
}
