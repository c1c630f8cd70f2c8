/*
 * Edits the three ADC thresholds, supervision, pull-up and polarity of one terminal-block channel
 * chosen by index, and can show that channel's live reading over a serial port. The constructor
 * loads the passed values into sliders and numeric fields, fills the two combos, lays out the
 * bands with ImpostaFinestra and UpdateSoglie, then loads the option map from an embedded XML
 * resource. Value-change handlers route edits through UpdateSoglie, which keeps sliders and
 * numeric fields in step and shows each threshold in volts or ohms; inLoad keeps those handlers
 * idle until construction ends. A 200 ms timer calls Leggi(3) and moves a marker to a five-sample
 * average. OK copies the edited values into the device struct through FormToStruct and then
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Xml.Linq;
using System.Windows.Threading;
using System.Xml.Serialization;


namespace PRILAVIO
{
    /// <summary>
    /// Interaction logic for FormSoglie.xaml
    /// </summary>
    public partial class FormSoglie : Window
    {
        /// <summary>
        /// Byte offset in rtData where the per-channel 16-bit ADC readings start; channel _index is
        /// read at 8 + 2 * _index, so index 5 reads bytes 18 and 19.
        /// </summary>
        const int OFFSET_TBIO_ADC_VALUE = 8;

        /// <summary>
        /// Option name to layout entry, rebuilt by LoadProgOptions; Leggi(0) looks up
        /// "TerminalBlockIO" here to find the channel records inside progOptionsData.
        /// </summary>
        public Dictionary<string, OptionMapping> optionMapping;
        /// <summary>
        /// Static, so all windows share it; each LoadProgOptions call reallocates it to
        /// ProgOptionsSize bytes and Leggi(0) fills it from the device.
        /// </summary>
        private static byte[] progOptionsData;
        /// <summary>
        /// Minimum gap in ADC counts between neighbouring thresholds, used by UpdateSoglie for
        /// ordering and limits and by FormToStruct for the fixed outer thresholds when supervision
        /// is off.
        /// </summary>
        public ushort offset = 2780;
        /// <summary>
        /// Device state given to the constructor; Leggi takes the serial port name from it and
        /// FormToStruct writes the edited channel into its TerminalBlockIO entry.
        /// </summary>
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();

        public Color Orange = Color.FromRgb(255, 192, 0);
        /// <summary>
        /// Red and Green colour the band labels in ImpostaFinestra; which label gets which depends
        /// on whether polarity and pull-up are equal.
        /// </summary>
        public Color Red = Color.FromRgb(255, 0, 0);
        public Color Green = Color.FromRgb(146, 208, 80);

        /// <summary>
        /// Raw ADC counts, low, middle and high in that order; the constructor keeps the caller's
        /// array.
        /// </summary>
        public ushort[] _thresholds = new ushort[3];
        /// <summary>
        /// Supervision, pull-up and polarity are 0/1 flags; the combo and checkbox handlers update
        /// them and ImpostaFinestra reads them.
        /// </summary>
        public byte _supervision = 0;
        public byte _pullup = 0;
        public byte _polarity = 0;
        /// <summary>
        /// Channel number: 0..4 use one conversion family and hide the pull-up combo, above 4 use
        /// the other and get an " I/On" title suffix.
        /// </summary>
        public int _index = 0;

        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// Slider values from the previous UpdateSoglie pass; comparing against them tells which
        /// slider moved up so it can push the next one.
        /// </summary>
        double Pre0 = 0, Pre1 = 0, Pre2 = 0;
        /// <summary>
        /// Up to five recent raw readings for the moving average in dispatcherTimer_Tick; cleared
        /// whenever polling stops.
        /// </summary>
        public List<double> listaVal = new List<double>();

        /// <summary>
        /// Set from the optionsSize element; if that element is absent it stays 0 and the options
        /// buffer is empty.
        /// </summary>
        uint ProgOptionsSize = 0;
 
        /// <summary>
        /// True during construction so the ValueChanged handlers return early and UpdateSoglie does
        /// not set Minimum/Maximum limits before all three values are in place.
        /// </summary>
        public bool inLoad = true;
        public globaldatatype _DatiGlobali = new globaldatatype();
        public int write = 0;
        /// <summary>
        /// Filled by ReadRealTimeStatus on every successful tick and read at OFFSET_TBIO_ADC_VALUE.
        /// </summary>
        public byte[] rtData = new byte[200];
        /// <summary>
        /// txtVolt1_TextChanged and btnVolt1_Click convert typed text back to a threshold only
        /// while this is true; both clear it when parsing fails, and btnVolt1_Click clears it after
        /// every click.
        /// </summary>
        public bool Manual1 = false;

        public FormSoglie(ushort[] thresholds, byte supervision, byte pullup, byte polarity, ref Brasatec_Struct BRASATEC_Struct, int index, globaldatatype DatiGlobali)
        {
            // Must run first so every named control exists before the fields below are pushed into
            // them.
            this.InitializeComponent();
            _DatiGlobali = DatiGlobali;

            _BRASATEC_Struct = BRASATEC_Struct;
            _index = index;
            _thresholds = thresholds; 
            _supervision = supervision;
            _pullup = pullup;
            _polarity = polarity;

            // inLoad is still true, so these assignments raise no UpdateSoglie calls from the
            // slider handlers.
            sld0.Value = _thresholds[0];
            sld1.Value = _thresholds[1];
            sld2.Value = _thresholds[2];

            // Seeding Pre with the starting values means the first UpdateSoglie(1) sees no slider
            // as moved up and only applies the downward ordering checks.
            Pre0 = _thresholds[0];
            Pre1 = _thresholds[1];
            Pre2 = _thresholds[2];

            // Combos are filled before their SelectedValue is set so the value can match a row.
            RiempiComboPolarity(ref cmbPolarity);
            RiempiComboPullUp(ref cmbPullUp);

            // These assignments can raise the selection and Checked handlers, which update the
            // flag fields and re-run ImpostaFinestra.
            cmbPolarity.SelectedValue = _polarity;
            cmbPullUp.SelectedValue = _pullup;
            ckbSupervision.IsChecked = Convert.ToBoolean(_supervision);
            // Called directly as well, because setting a property to its current value raises no
            // change event, so the layout would otherwise stay unset.
            ImpostaFinestra();

            // Reads the sliders, enforces ordering, fills the numeric fields and unit texts;
            // limits are skipped because inLoad is still true.
            UpdateSoglie(1);

            inLoad = false;

            // Channels 0..4 have no pull-up choice, so its combo and label are hidden.
            if (_index <= 4)
            {
                cmbPullUp.Visibility = Visibility.Hidden;
                lblPullUp.Visibility = Visibility.Hidden;
            }

            //Timer risposte
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // The timer is only configured here; btnRealtimeRead_Click starts it.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);

            // Title comes from group 301, entry 100, with a suffix by channel: index 5 gives "
            // I/O1", 0 and 1 get call labels, and 2..4 get none.
            Title = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 100, true);
            if (_index > 4)
            {
                Title = Title + " I/O" + Convert.ToString(_index - 4);
            }
            else if(_index == 0)
            {
                Title = Title + " ALLARM CALL";
            }
            else if (_index == 1)
            {
                Title = Title + " FAULT CALL";
            }


            // Builds the option map and buffer that Leggi(0) needs before any real-time read.
            LoadProgOptions();
            ImpostaLingua();


        }


        /// <summary>
        /// Sets the captions from string groups 300 and 301; lblRealTime gets entry 115, the same
        /// text the timer restores when polling stops.
        /// </summary>
        public void ImpostaLingua()
        {

           
            rdbVolt.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 101, true);
            rdbOhm.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 102, true);
            lblPullUp.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 107, true);
            ckbSupervision.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 110, true);
            lblRealTime.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 115, true);
            btnOk.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 117, true);
            btnCancel.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 118, true);
            lblPolarity.Content = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 104, true);
        }

        //************************************      Funzioni generiche    ****************************************  
        public static Stream GenerateStreamFromString(string s)
        {
            // StreamWriter is not disposed because disposing it would close the underlying stream;
            // Flush pushes the text in and Position = 0 rewinds it so the reader starts at the
            // beginning.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        public void LoadProgOptions()
        {
            // Replaced on every call, so reloading does not hit duplicate-key errors from the
            // previous load.
            optionMapping = new Dictionary<string, OptionMapping>();
            using (Stream stream = GenerateStreamFromString(Resource.ProgrOptionsMapping))
            using (StreamReader srReadFile = new StreamReader(stream))
            {
                // The whole resource is parsed in one go; only direct children of the root are
                // examined.
                XElement root = XElement.Parse(srReadFile.ReadToEnd());

                foreach (XElement element in root.Elements())
                {
                    // An option element needs name, format, size, repetition, bit, address and
                    // extra attributes; a missing one throws on .Value, and a repeated name throws
                    // from Add.
                    if (element.Name.LocalName == "option")
                    {
                        // address is parsed as hexadecimal, so "1A0" becomes 416; format must
                        // match a Format member name or Enum.Parse throws.
                        optionMapping.Add(
                        element.Attribute("name").Value,
                        new OptionMapping((Format)Enum.Parse(typeof(Format), element.Attribute("format").Value),
                        uint.Parse(element.Attribute("size").Value),
                        int.Parse(element.Attribute("repetition").Value),
                        int.Parse(element.Attribute("bit").Value),
                        uint.Parse(element.Attribute("address").Value, System.Globalization.NumberStyles.HexNumber),
                        element.Attribute("extra").Value));
                    }
                    else if (element.Name.LocalName == "optionsSize")
                    {
                        // Total size of the options image in bytes, used to size progOptionsData.
                        ProgOptionsSize = uint.Parse(element.Value);
                    }
                }
            }
            // Allocated after parsing so the size from optionsSize is known; any earlier contents
            // are discarded.
            progOptionsData = new byte[ProgOptionsSize];
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {


            this.Cursor = Cursors.Wait;

            // Stopped for the duration of the blocking serial read so ticks cannot pile up; it is
            // restarted only on success, further down.
            dispatcherTimer.Stop();

            // On failure Leggi has already shown a message; the UI returns to the idle state, as
            // in btnRealtimeRead_Click, and the timer stays stopped.
            if (!Leggi(3))
            {
                imgRealTime.Visibility = Visibility.Hidden;
                dispatcherTimer.Stop();
                this.Cursor = Cursors.Arrow;
                lblVal.Visibility = Visibility.Hidden;
                lblRealTime.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 115, true);
                imgButtonRealtime.Source = new BitmapImage(new Uri(@"/Image/play_green.png", UriKind.Relative));
                listaVal.Clear();
                cmbPullUp.IsEnabled = true;
            }
            else
            {
                // Little-endian 16-bit reading for this channel, two bytes per channel.
                ushort v = BitConverter.ToUInt16(rtData, OFFSET_TBIO_ADC_VALUE + _index * 2);

                double convVal = v;
                //convert for vertical position
                double val = 400 * (convVal / 65535);

                imgRealTime.Margin = new Thickness(imgRealTime.Margin.Left, 0, 0, val + 85);
                imgRealTime.Visibility = Visibility.Visible;
                imgRealTime.Refresh();

                // The first five readings are shown as they come; from the sixth on, the oldest is
                // dropped and the average of the last five is used. After readings 100, 200, 300,
                // 400, 500, a reading of 600 leaves 200..600 with an average of 400.
                if (listaVal.Count < 5)
                {
                    listaVal.Add(convVal);
                }
                else
                {
                    listaVal.RemoveAt(0);
                    listaVal.Add(convVal);
                    double somma = 0;
                    foreach (var item in listaVal)
                        somma += item;
                    convVal = somma / listaVal.Count;

                    val = 400 * (convVal / 65535);
                    imgRealTime.Margin = new Thickness(imgRealTime.Margin.Left, 0, 0, val + 85);
                    imgRealTime.Visibility = Visibility.Visible;
                    imgRealTime.Refresh();
                }

                //*****  Conversioni  al volo  *********

                lblVal.Tag = convVal;
                convVal = ConvertiValore(convVal);

                // Zero or negative results show "0"; in ohms, values above 10000 show an
                // out-of-range text instead of the number.
                if (convVal > 0)
                    if (rdbVolt.IsChecked == true)
                    {
                        lblVal.Content = convVal.ToString();
                    }
                    else
                    {
                        if (convVal <= 10000)
                            lblVal.Content = convVal.ToString();
                        else
                        {
                            lblVal.Content = "_Out of range";
                        }
                    }
                else
                    lblVal.Content = "0";

                // The value label follows the marker to the same height.
                lblVal.Margin = new Thickness(lblVal.Margin.Left, 0, 0, val + 85);

                dispatcherTimer.Start();
                // Asks WPF to re-evaluate command CanExecute states after the update.
                CommandManager.InvalidateRequerySuggested();



                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Converts a raw ADC value to the unit currently selected. Inputs 0..4 and inputs above 4
        /// use different circuits and so different formulas. The same formulas are repeated in
        /// UpdateSoglie, and their inverses in txtVolt1_TextChanged and btnVolt1_Click, so a change
        /// here must be made in all of them.
        /// </summary>
        public double ConvertiValore(double startVal)
        {
            double convVal = 0;

            if (rdbOhm.IsChecked == true)
            {
                // Ohms for channels 0..4: a count of 30000 gives 470 * (5361.95 - 30000) / (30000
                // - 65535) ≈ 325.9, rounded to 326. At 65535 the denominator is zero and the
                // double result is negative infinity, which the tick shows as "0".
                if (_index <= 4)
                {
                    convVal = ((5361.954545454545 * 470) - (startVal * 470)) / (startVal - 65535);
                    convVal = Math.Round(convVal, 0);
                }
                else
                {
                    // Ohms for channels above 4: 30000 gives 15000000 / 31650 ≈ 473.9, rounded to
                    // 474. At 61650 the divisor is zero, and above it the result turns negative.
                    convVal = (startVal * 500) / (61650 - startVal);
                    convVal = Math.Round(convVal, 0);
                }

            }
            else
            {
                if (_index <= 4)
                {
                    // Volts for channels 0..4: 30000 gives (5361.95 - 30000) / -19362.61 ≈ 1.27;
                    // counts below about 5362 come out negative.
                    convVal = (5361.9545 - (startVal)) / (-19362.61364);
                    convVal = Math.Round(convVal, 2);
                }
                else
                {
                    // Volts for channels above 4 are proportional to the count: 30000 / 19660.5 ≈
                    // 1.53.
                    convVal = (startVal) / 19660.5;
                    convVal = Math.Round(convVal, 2);
                }

            }
            return convVal;
        }



        //********************************* FUNZIONI  C O M B O  ***********************************

        public void RiempiComboPullUp(ref System.Windows.Controls.ComboBox cb)
        {
            // Builds a two-row table (0 and 1, group 300 entries 109 and 108) and binds the combo
            // to it, with Indice as the selected value.
            DataSet ds = new DataSet();
            ds.Tables.Add();

            // Columns are typed String, so the integers 0 and 1 are stored as "0" and "1";
            // cmbPullUp_SelectionChanged converts them back with Convert.ToByte.
            DataColumn indice = new DataColumn("Indice", System.Type.GetType("System.String"));
            DataColumn descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

            ds.Tables[0].Columns.Add(indice);
            ds.Tables[0].Columns.Add(descrizione);

            object[] dataRow = new object[2];

            dataRow[0] = 0;
            dataRow[1] = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 109, true); 
            ds.Tables[0].Rows.Add(dataRow);  
            dataRow = new object[2];

            dataRow[0] = 1;
            dataRow[1] = StringheFunct.CercaStringa(300, _DatiGlobali.StringheGlobali, 108, true); 
            ds.Tables[0].Rows.Add(dataRow);
    

            cb.ItemsSource = ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = ds.Tables[0].Columns["Indice"].ToString();
        }

        public void RiempiComboPolarity(ref System.Windows.Controls.ComboBox cb)
        {
            // Same shape as the pull-up combo; row 0 uses group 301 entry 114 and row 1 uses entry
            // 113.
            DataSet ds = new DataSet();
            ds.Tables.Add();

            DataColumn indice = new DataColumn("Indice", System.Type.GetType("System.String"));
            DataColumn descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

            ds.Tables[0].Columns.Add(indice);
            ds.Tables[0].Columns.Add(descrizione);

            object[] dataRow = new object[2];

            dataRow[0] = 0;
            dataRow[1] = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 114, true); 
            ds.Tables[0].Rows.Add(dataRow);  

            dataRow = new object[2];
            dataRow[0] = 1;
            dataRow[1] = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 113, true); 
            ds.Tables[0].Rows.Add(dataRow); 

            cb.ItemsSource = ds.Tables[0].DefaultView;
            cb.DisplayMemberPath = ds.Tables[0].Columns["Descrizione"].ToString();
            cb.SelectedValuePath = ds.Tables[0].Columns["Indice"].ToString();
        }

        //************************************   Funzioni  grafiche  ***************************************
        private void ImpostaFinestra()
        {

            // With supervision, all three sliders, fields and texts are shown, and the outer bands
            // are labelled in orange; without it, bands 0 and 2 are hidden and only lbl1 and lbl3
            // carry the states.
            if (_supervision == 1)
            {
                lbl0.Visibility = Visibility.Visible;
                nudThr0.Visibility = Visibility.Visible;
                sld0.Visibility = Visibility.Visible;

                lbl2.Visibility = Visibility.Visible;
                nudThr2.Visibility = Visibility.Visible;
                sld2.Visibility = Visibility.Visible;

                lbl3.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 106, true);
                lbl0.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 109, true);

                lbl3.Background = new SolidColorBrush(Color.FromRgb(255, 192, 0));
                lbl0.Background = new SolidColorBrush(Color.FromRgb(255, 192, 0));

                lblDesc0.Visibility = Visibility.Visible;
                lblDesc2.Visibility = Visibility.Visible;
                lblDesc0.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 105, true);


                txtVolt0.Visibility = Visibility.Visible;
                txtVolt2.Visibility = Visibility.Visible;


                // When polarity equals pull-up, lbl1 gets the red entry 108; when they differ, the
                // colours swap. Values other than 0 or 1 match neither branch and leave the labels
                // unchanged.
                if ((_polarity == 1 && _pullup == 1) || (_polarity == 0 && _pullup == 0))
                {
                    lbl1.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 108, true);
                    lblDesc1.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 104, true);
                    lbl2.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 107, true);
                    lblDesc2.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 103, true);

                    lbl1.Background = new SolidColorBrush(Red);
                    lbl2.Background = new SolidColorBrush(Green);
                }
                else if ((_polarity == 0 && _pullup == 1) || (_polarity == 1 && _pullup == 0))
                {
                    lbl2.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 108, true);
                    lblDesc2.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 103, true);
                    lbl1.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 107, true);
                    lblDesc1.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 104, true);

                    lbl2.Background = new SolidColorBrush(Red);
                    lbl1.Background = new SolidColorBrush(Green);

                }
            }
            else
            {
                lbl0.Visibility = Visibility.Hidden;
                nudThr0.Visibility = Visibility.Hidden;
                sld0.Visibility = Visibility.Hidden;

                lbl2.Visibility = Visibility.Hidden;
                nudThr2.Visibility = Visibility.Hidden;
                sld2.Visibility = Visibility.Hidden;


                lblDesc0.Visibility = Visibility.Hidden;
                lblDesc2.Visibility = Visibility.Hidden;

                txtVolt0.Visibility = Visibility.Hidden;
                txtVolt2.Visibility = Visibility.Hidden;


                if ((_polarity == 1 && _pullup == 1) || (_polarity == 0 && _pullup == 0))
                {
                    lblDesc1.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 104, true);
                    lbl1.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 108, true);
                    lbl3.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 107, true);
                    lbl1.Background = new SolidColorBrush(Red);
                    lbl3.Background = new SolidColorBrush(Green);
                }
                else if ((_polarity == 0 && _pullup == 1) || (_polarity == 1 && _pullup == 0))
                {
                    lbl3.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 108, true);
                    lbl1.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 107, true);
                    lblDesc1.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 104, true);
                    lbl3.Background = new SolidColorBrush(Red);
                    lbl1.Background = new SolidColorBrush(Green);
                }

            }
            // Channels above 4 with no pull-up can only show volts, so volts is forced on, which
            // can raise rdbVolt_Checked, and the ohm choice is hidden.
            if (_index > 4)
            {
                if (_pullup == 0)
                {
                    rdbVolt.IsChecked = true;
                    rdbOhm.Visibility = Visibility.Hidden;
                }
                else
                    rdbOhm.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Keeps the three thresholds ordered as v0 &lt; v1 &lt; v2, each at least offset (2780)
        /// apart, then redraws the bands and numeric text. origine 0 reads the values from the
        /// numeric fields and origine 1 reads them from the sliders. Each source writes the other,
        /// and once the window has loaded the resulting ValueChanged events re-enter this method.
        /// </summary>
        public void UpdateSoglie(int origine)
        {

            // v2 is clamped to this when the ohm result for channels above 4 is not positive; it
            // is one count below the 61650 pole in that formula.
            int max = 61649;

            try
            {
                double v0 = 0;
                double v1 = 0;
                double v2 = 0;


                if (origine == 0)
                {
                    v0 = Convert.ToDouble(nudThr0.Value);
                    v1 = Convert.ToDouble(nudThr1.Value);
                    v2 = Convert.ToDouble(nudThr2.Value);
                }
                else if (origine == 1)
                {
                    v0 = sld0.Value;
                    v1 = sld1.Value;
                    v2 = sld2.Value;

                    // When slider 0 rose to within offset of slider 1, the pair moves together: v0
                    // raised from 10000 to 20000 with v1 at 21000 gives v1 = 20000 and v0 = 17220.
                    if (Pre0 < v0)
                    {
                        if (v0 + offset > v1)
                        {
                            v1 = v0;
                            v0 = v0 - offset;

                        }
                    }

                    // Same push for slider 1 against slider 2.
                    if (Pre1 < v1)
                    {

                        if (v1 + offset > v2)
                        {
                            v2 = v1;
                            v1 = v1 - offset;

                        }
                    }

                    // Downward pass: a lowered upper value drags the lower ones down so each gap
                    // stays at least offset, checked from the top.
                    if(v2 < v1 + offset)
                    {
                       v1 = v2 - offset;                   
                    }
                    if (v1 < v0 + offset)
                    {
                         v0 = v1 - offset;
                    }


                }

                // Band heights use the same 0..400 scale as the marker, since 65535 * 100 /
                // 16383.75 = 400.
                double height0 = v0 * 100 / 16383.75;
                lbl0.Height = height0;
                height0 = v1 * 100 / 16383.75;
                lbl1.Height = height0;
                height0 = v2 * 100 / 16383.75;
                lbl2.Height = height0;

                if (origine == 1)
                {
                    // After load, these writes raise the numeric-field handlers, which call
                    // UpdateSoglie(0) and write the sliders back; the exchange ends once the
                    // values stop changing.
                    nudThr0.Value = Convert.ToDecimal(Math.Round(v0, 0));
                    nudThr1.Value = Convert.ToDecimal(Math.Round(v1, 0));
                    nudThr2.Value = Convert.ToDecimal(Math.Round(v2, 0));

                    if (!inLoad)
                    {
                        // Limits keep each field between its neighbours: with v1 = 30000,
                        // nudThr0.Maximum becomes 27220.
                        nudThr0.Maximum = nudThr1.Value - offset;

                        nudThr1.Minimum = nudThr0.Value + offset;
                        nudThr1.Maximum = nudThr2.Value - offset;

                        nudThr2.Minimum = nudThr1.Value + offset;
                    }

                }
                else if (origine == 0)
                {
                    sld0.Value = v0;
                    sld1.Value = v1;
                    sld2.Value = v2;

                    if (!inLoad)
                    {
                        sld0.Maximum = sld1.Value - offset;
                        sld1.Minimum = sld0.Value + offset;
                        sld1.Maximum = sld2.Value - offset;
                        sld2.Minimum = sld1.Value + offset;
                    }
                }

                // Stored after clamping so the next pass compares with what is shown.
                Pre0 = v0;
                Pre1 = v1;
                Pre2 = v2;

                // Same formulas as ConvertiValore, applied to all three thresholds for the text
                // boxes.
                if (rdbOhm.IsChecked == true)
                {
                    if (_index <= 4)
                    {
                        double RC = (5361.954545454545 * 470 - (v0 * 470)) / (v0 - 65535);
                        double RU = (5361.954545454545 * 470 - (v1 * 470)) / (v1 - 65535);
                        double RP = (5361.954545454545 * 470 - (v2 * 470)) / (v2 - 65535);

                        txtVolt0.Text = Math.Round(RC, 0).ToString();
                        txtVolt1.Text = Math.Round(RU, 0).ToString();
                        txtVolt2.Text = Math.Round(RP, 0).ToString();
                    }
                    else
                    {
                        double R0 = (v0 * 500 * -1) / (v0 - 61650);
                        double R1 = (v1 * 500 * -1) / (v1 - 61650);
                        double R2 = (v2 * 500 * -1) / (v2 - 61650);

                        // A non-positive resistance means v2 reached 61650 or more; v2 is clamped
                        // to 61649, which gives 61649 * 500 = 30824500 ohms.
                        if (R2 <= 0)
                        {
                            nudThr2.Maximum = max;
                            nudThr2.Value = max;
                            v2 = max;
                            R2 = (v2 * 500 * -1) / (v2 - 61650);
                        }

                        txtVolt0.Text = Math.Round(R0, 0).ToString();
                        txtVolt1.Text = Math.Round(R1, 0).ToString();
                        txtVolt2.Text = Math.Round(R2, 0).ToString();
                    }

                }
                else
                {
                    if (_index <= 4)
                    {
                        double RCv = (5361.954545454545 - (v0)) / (-19362.613636363636);
                        double RUv = (5361.954545454545 - (v1)) / (-19362.613636363636);
                        double RPv = (5361.954545454545 - (v2)) / (-19362.613636363636);

                        txtVolt0.Text = Math.Round(RCv, 2).ToString();
                        txtVolt1.Text = Math.Round(RUv, 2).ToString();
                        txtVolt2.Text = Math.Round(RPv, 2).ToString();
                    }
                    else
                    {

                        double R0v = (v0) / 19660.5;
                        double R1v = (v1) / 19660.5;
                        double R2v = (v2) / 19660.5;

                        txtVolt0.Text = Math.Round(R0v, 2).ToString();
                        txtVolt1.Text = Math.Round(R1v, 2).ToString();
                        txtVolt2.Text = Math.Round(R2v, 2).ToString();
                    }
                }

                // The empty catch below means any exception abandons the rest of the update
                // without a message, leaving controls as far as they were set.
                lbl0.Refresh(); lbl1.Refresh(); lbl2.Refresh();
            }
            catch (Exception)
            { }

        }


        #region Eventi
        private void nudThr2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Numeric-field edits use origine 0, so the sliders follow the fields.
            if (inLoad) return;
            UpdateSoglie(0);
        }

        private void nudThr1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (inLoad) return;
            UpdateSoglie(0);
        }

        private void nudThr0_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (inLoad) return;
            UpdateSoglie(0);
        }

        private void sld2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider edits use origine 1, so the fields follow the sliders.
            if (inLoad) return;
            UpdateSoglie(1);
        }

        private void btnRealtime_Click(object sender, RoutedEventArgs e)
        {
            // Shows a random count from 0 to 65534, since the upper bound of Random.Next is
            // exclusive, using the marker scale of the timer; no serial access is made.
            double v = 0;

            Random rand = new Random();

            v = rand.Next(0, 65535);

            double val = 400 * (v / 65535);

            imgRealTime.Margin = new Thickness(imgRealTime.Margin.Left, 0, 0, val + 85);

            imgRealTime.Visibility = Visibility.Visible;
            imgRealTime.Refresh();

            lblVal.Content = v.ToString();
        }

        private void ckbSupervision_Unchecked(object sender, RoutedEventArgs e)
        {
            // Only the layout is refreshed; the threshold values stay unchanged until FormToStruct
            // replaces the outer ones.
            _supervision = 0;
            ImpostaFinestra();
        }

        private void ckbSupervision_Checked(object sender, RoutedEventArgs e)
        {
            _supervision = 1;
            ImpostaFinestra();
        }

        private void cmbPullUp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null when no row is selected; the layout is refreshed either way.
            if (cmbPullUp.SelectedValue != null)
                _pullup = Convert.ToByte(cmbPullUp.SelectedValue);

            ImpostaFinestra();
        }

        private void cmbPolarity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbPolarity.SelectedValue != null)
                _polarity = Convert.ToByte(cmbPolarity.SelectedValue);

            ImpostaFinestra();
        }


        public bool Leggi(int type)
        {
            // If the serial check fails, false is returned here with no message of its own.
            if (!BRASATEC_Function.CheckSeriale(ref _BRASATEC_Struct, _DatiGlobali))
            {
                return false;
            }
            else
            {
                // type 0 reads the options image and checks pull-up, type 3 reads real-time
                // status; any other type leaves this false and reaches the error message.
                bool Risposta = false;

                try
                {

                    // 115200 baud, 8 data bits, even parity, one stop bit, DTR on and a 100 ms
                    // read timeout.
                    SerialPort port = new System.IO.Ports.SerialPort(_BRASATEC_Struct.PortaSeriale);
                    port.Parity = Parity.Even;
                    port.DataBits = 8;
                    port.StopBits = StopBits.One;
                    port.BaudRate = 115200;
                    port.DtrEnable = true;
                    port.ReadTimeout = 100;

                    if (type == 0) //leggo Config
                    {
                        Risposta = BRASATEC_Comm.ReadProgOptionsFromCommunicator(ref port, ref progOptionsData, _DatiGlobali, ref _BRASATEC_Struct);
                    }
                    else if (type == 3)
                    {
                        if (BRASATEC_Comm.ReadRealTimeStatus(ref port, ref rtData) > 0)
                            Risposta = true;
                    }



                    if (Risposta == false)
                    {
                        // A failed read also clears the stored port name in the struct field.
                        System.Windows.MessageBox.Show(StringheFunct.CercaStringa(221, _DatiGlobali.StringheGlobali, 100, true), "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        _BRASATEC_Struct.PortaSeriale = "";

                    }
                    else
                    {
                        if (type == 0)
                        {
                            OptionMapping opt;



                            // Eight channel records, each starting at Address + Size * i: three
                            // thresholds, monostableDuration, an attribute byte at record offset 8
                            // and mask bytes at offsets 10 and 11.
                            Brasatec_Struct.T_TerminalBlockIO[] Tbio = new Brasatec_Struct.T_TerminalBlockIO[8];

                            // If the mapping is missing, Tbio keeps default values, so the pull-up
                            // compared below is 0.
                            if (optionMapping.TryGetValue("TerminalBlockIO", out opt))
                            {
                                uint index = opt.Address;
                                for (uint i = 0; i < 8; i++)
                                {
                                    for (int k = 0; k < 3; k++)
                                    {

                                        Tbio[i].Config.thresholds = new ushort[3];
                                        // Low byte first: bytes 0x10 and 0x27 give 16 + 39 * 256 =
                                        // 10000.
                                        Tbio[i].Config.thresholds[k] = Convert.ToUInt16(progOptionsData[index] + progOptionsData[index + 1] * 256);
                                        index += 2;

                                    }

                                    Tbio[i].Config.monostableDuration = Convert.ToUInt16(progOptionsData[index] + progOptionsData[index + 1] * 256);


                                    // Attribute bits 0..3 of that byte are direction, pull-up,
                                    // polarity and supervision.
                                    Tbio[i].Config.attribs.direction = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 2], 0));
                                    Tbio[i].Config.attribs.pullup = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 2], 1));
                                    Tbio[i].Config.attribs.polarity = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 2], 2));
                                    Tbio[i].Config.attribs.supervision = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 2], 3));
                                    Tbio[i].MaskInFunct.deleteAlarmCalls = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 4], 0));
                                    Tbio[i].MaskInFunct.deleteFaultCalls = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 4], 1));
                                    Tbio[i].MaskInFunct.deleteOtherCalls = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 4], 2));
                                    Tbio[i].MaskInFunct.disableAlarmCalls = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 4], 3));
                                    Tbio[i].MaskInFunct.disableFaultCalls = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 4], 4));
                                    Tbio[i].MaskInFunct.disableOtherCalls = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 4], 5));
                                    Tbio[i].MaskInFunct.forcingCellular = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 4], 6));
                                    Tbio[i].MaskInFunct.forcingPSTN = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 4], 7));
                                    Tbio[i].MaskInFunct.rearm = Convert.ToByte(BRASATEC_Function.IsBitSet(progOptionsData[index + 5], 0));

                                    
                                    // Recomputed from Address and Size rather than advanced, so
                                    // any record bytes after offset 11 are skipped.
                                    index = opt.Address + (opt.Size * (i + 1));
                                }
                            }
                            // A device pull-up that differs from the window's makes the read count
                            // as failed, which stops btnRealtimeRead_Click from starting the poll.
                            // An _index of 8 or more throws here and reaches the catch.
                            if (Tbio[_index].Config.attribs.pullup != _pullup)
                            {
                                System.Windows.MessageBox.Show(StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 119, true), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                Risposta = false;
                            }
                        }
                    }
                    port.Close();
                }



                catch
                {
                    // Any exception from port setup, the reads or the decoding shows the same
                    // communication message and returns false.
                    System.Windows.MessageBox.Show(StringheFunct.CercaStringa(221, _DatiGlobali.StringheGlobali, 100, true), "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Risposta = false;
                }


                return Risposta;
            }
        }

        private void btnRealtimeRead_Click(object sender, RoutedEventArgs e)
        {
            // One button toggles polling: start when the timer is idle, stop otherwise.
            if (dispatcherTimer.IsEnabled == false)
            {

                // Channels above 4 first read the options image so the device's pull-up can be
                // checked against the window's before polling.
                if (_index > 4)
                {
                    if (!Leggi(0))
                        return;
                }
                dispatcherTimer.Start();
                imgRealTime.Visibility = Visibility.Visible;
                lblVal.Visibility = Visibility.Visible;
                lblRealTime.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 116, true);
                imgButtonRealtime.Source = new BitmapImage(new Uri(@"/Image/Stop.png", UriKind.Relative));

                // The pull-up choice is locked while polling because the check above was made
                // against the current value.
                cmbPullUp.IsEnabled = false;
            }
            else
            {
                this.Cursor = Cursors.Arrow;
                dispatcherTimer.Stop();
                imgRealTime.Visibility = Visibility.Hidden;
                lblVal.Visibility = Visibility.Hidden;
                lblRealTime.Content = StringheFunct.CercaStringa(301, _DatiGlobali.StringheGlobali, 115, true);
                imgButtonRealtime.Source = new BitmapImage(new Uri(@"/Image/play_green.png", UriKind.Relative));
                listaVal.Clear();
                cmbPullUp.IsEnabled = true;
            }
        }


        // Close timer
        private void FormSoglieWin_Closed(object sender, EventArgs e)
        {
            // Stops the timer so no serial reads run after the window is gone.
            this.Cursor = Cursors.Arrow;
            dispatcherTimer.Stop();
        }

        private void rdbVolt_Checked(object sender, RoutedEventArgs e)
        {
            // Both Checked and Unchecked re-run the conversions, so switching to ohms or volts
            // updates the threshold texts and the live value.
            UpdateSoglie(1);
            AggiornaRealTime();
        }

        private void rdbVolt_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateSoglie(1);
            AggiornaRealTime();
        }

        public void AggiornaRealTime()
        {
            // Works only while polling and a raw value has been stored in the Tag. The number is
            // set directly, without the tick's zero and out-of-range handling, which the next tick
            // applies again.
            if (dispatcherTimer.IsEnabled)
            {
                if (lblVal.Tag != null)
                {
                    if (lblVal.Tag.ToString() != "")
                    {
                        double convVal = Convert.ToDouble(lblVal.Tag.ToString());
                        convVal = ConvertiValore(convVal);

                        lblVal.Content = convVal;


                    }
                }


            }
        }

        /// <summary>
        /// Converts a typed value back to a threshold with the inverse of ConvertiValore's formulas.
        /// It runs only while Manual1 is set, and a parse error clears Manual1.
        /// </summary>
        private void txtVolt1_TextChanged(object sender, TextChangedEventArgs e)
        {
            double vol = 0;
            TextBox txtBox = (TextBox)sender;

            try
            {
                // Text written by UpdateSoglie also raises this event, but with Manual1 false it
                // is only parsed, not converted back.
                vol = Convert.ToDouble(txtBox.Text);
                if (Manual1)
                {
                    double valoRed = 0;
                    if (rdbOhm.IsChecked == true)
                    {

                        if (_index <= 4)
                        {
                            // Inverse of the ohm formula for channels 0..4: 326 gives (2520118.6 +
                            // 326 * 65535) / 796 ≈ 30006, close to the 30000 it came from after
                            // rounding.
                            valoRed = (5361.954545454545 * 470 + vol * 65535) / (vol + 470);
                            valoRed = Math.Round(valoRed, 0);
                        }
                        else
                        {
                            valoRed = (vol * 61650) / (vol + 500);
                            valoRed = Math.Round(valoRed, 0);
                        }


                    }
                    else
                    {
                        if (_index <= 4)
                        {
                            // Inverse of the volt formula for channels 0..4; for channels above 4,
                            // 1.53 gives 1.53 * 19660.5 ≈ 30081.
                            valoRed = 5361.9545 + vol * 19362.61364;
                            valoRed = Math.Round(valoRed, 0);
                        }
                        else
                        {
                            valoRed = (vol) * 19660.5;
                            valoRed = Math.Round(valoRed, 0);
                        }
                    }

                    // The box's Tag picks the field; setting it raises that field's handler and so
                    // UpdateSoglie(0).
                    if (txtBox.Tag.ToString() == "0")
                        nudThr0.Value = Convert.ToDecimal(valoRed);
                    else if (txtBox.Tag.ToString() == "1")
                        nudThr1.Value = Convert.ToDecimal(valoRed);
                    else if (txtBox.Tag.ToString() == "2")
                        nudThr2.Value = Convert.ToDecimal(valoRed);

                }

            }
            catch (Exception)
            {
                Manual1 = false;
            }


        }

        private void txtVolt1_KeyDown(object sender, KeyEventArgs e)
        {
        }

        public void FormToStruct()
        {
            // Decimal values are cast to ushort, so the fields must stay within 0..65535.
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[0] = (ushort)(nudThr0.Value);
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[1] = (ushort)(nudThr1.Value);
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[2] = (ushort)(nudThr2.Value);

            // Without supervision the outer thresholds are fixed at offset + 1 = 2781 and 65535 -
            // offset - 1 = 62754.
            if (_supervision == 0)
            {
                _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[0] = Convert.ToUInt16(offset + 1);
                _BRASATEC_Struct.TerminalBlockIO[_index].Config.thresholds[2] = Convert.ToUInt16(65535 - offset - 1);
            }

            _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.supervision = _supervision;
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.pullup = _pullup;
            _BRASATEC_Struct.TerminalBlockIO[_index].Config.attribs.polarity = _polarity;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Cancel skips this, so only OK writes the edits into the struct.
            FormToStruct();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion Eventi

        /// <summary>
        /// Walks this element and every visual descendant and pushes each data-bound local value to
        /// its source with UpdateSource.
        /// </summary>
        private void EndEdit(DependencyObject parent)
        {
            // Iterate through the values that have been set on this element.
            LocalValueEnumerator localValues = parent.GetLocalValueEnumerator();
            while (localValues.MoveNext())
            {
                LocalValueEntry entry = localValues.Current;

                // If this value is data-bound
                if (BindingOperations.IsDataBound(parent, entry.Property))
                {
                    BindingExpression binding = BindingOperations.GetBindingExpression(parent, entry.Property);

                    if (binding != null)
                    {
                        binding.UpdateSource();
                    }

                }
            }

            // Recursively traverse the entire tree of children.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                EndEdit(child);
            }

        }

        protected void EndEdit()
        {
            // Starts the walk at the window, so every binding in it is committed.
            EndEdit(this);
        }

        private void txtVolt0_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void btnVolt1_Click(object sender, RoutedEventArgs e)
        {
            double vol = 0;
            // Placeholder for a Tag that matches no box; its empty text fails to parse and only
            // clears Manual1.
            TextBox txtBox00 = new TextBox();
            Button btn = (Button)sender;
            if (btn.Tag.ToString() == "0")
                txtBox00 = txtVolt0;
            else if (btn.Tag.ToString() == "1")
                txtBox00 = txtVolt1;
            else if (btn.Tag.ToString() == "2")
                txtBox00 = txtVolt2;

            try
            {

                vol = Convert.ToDouble(txtBox00.Text);


                // Same inverse formulas as txtVolt1_TextChanged, applied to the box selected by
                // the button's Tag.
                if (Manual1)
                {

                    double valoRed = 0;
                    if (rdbOhm.IsChecked == true)
                    {
                        if (_index <= 4)
                        {
                            valoRed = (5361.954545454545 * 470 + vol * 65535) / (vol + 470);
                            valoRed = Math.Round(valoRed, 0);
                        }
                        else
                        {
                            valoRed = (vol * 61650) / (vol + 500);
                            valoRed = Math.Round(valoRed, 0);
                        }
                    }
                    else
                    {
                        if (_index <= 4)
                        {
                            valoRed = 5361.9545 + vol * 19362.61364;
                            valoRed = Math.Round(valoRed, 0);
                        }
                        else
                        {
                            valoRed = (vol) * 19660.5;
                            valoRed = Math.Round(valoRed, 0);
                        }

                    }

                    if (txtBox00.Tag.ToString() == "0")
                        nudThr0.Value = Convert.ToDecimal(valoRed);
                    else if (txtBox00.Tag.ToString() == "1")
                        nudThr1.Value = Convert.ToDecimal(valoRed);
                    else if (txtBox00.Tag.ToString() == "2")
                        nudThr2.Value = Convert.ToDecimal(valoRed);

                }

                // Cleared after every click, so each manual entry needs Manual1 set again.
                Manual1 = false;
            }
            catch (Exception)
            {
                Manual1 = false;
            }

            // The button is hidden whether or not the conversion succeeded.
            if (btn.Tag.ToString() == "0")
                btnVolt0.Visibility = Visibility.Hidden;
            else if (btn.Tag.ToString() == "1")
                btnVolt1.Visibility = Visibility.Hidden;
            else if (btn.Tag.ToString() == "2")
                btnVolt2.Visibility = Visibility.Hidden;
        }

        private void txtVolt0_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

    }




}
