/*
 * Lets the user pick an interface language from the .str files found in the Language folder beside
 * the executable. The constructor fills the combo box with those files, preselects the current
 * Language value and sets the label text. The chosen file name is written back to Language only
 * when the window closes.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per FormLanguage.xaml
    /// </summary>
    public partial class FormLanguage : Window
    {

        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        public globaldatatype _DatiGlobali = new globaldatatype();
        public FormLanguage(ref Brasatec_Struct BRASATEC_Struct, globaldatatype DatiGlobali)
        {
            InitializeComponent();
            _BRASATEC_Struct = BRASATEC_Struct;
            _DatiGlobali = DatiGlobali;
            RiempiComboLingua(ref cmbLanguage, BRASATEC_Struct.Language);
            ImpostaLingua();
        }
        public void ImpostaLingua()
        {
            lblLanguage.Content = StringheFunct.CercaStringa(219, _DatiGlobali.StringheGlobali, 112,true);
        }

        /// <summary>
        /// Builds a one-table DataSet where Indice holds the file name with its extension and
        /// Descrizione holds the upper-cased name without it. For example, italiano.str is stored
        /// as italiano.str and shown as ITALIANO. Directory.GetFiles throws if the Language folder
        /// does not exist.
        /// </summary>
        public void RiempiComboLingua(ref ComboBox cmb, string sel)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add();
            DataColumn Key = new DataColumn("Indice", System.Type.GetType("System.String"));
            DataColumn Descrizione = new DataColumn("Descrizione", System.Type.GetType("System.String"));

            ds.Tables[0].Columns.Add(Key);
            ds.Tables[0].Columns.Add(Descrizione);


           string[] files  = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + @"\Language\", "*.str");
            foreach (string file in files)
            {
                string fileName = System.IO.Path.GetFileNameWithoutExtension(file);
                string file1 = System.IO.Path.GetFileName(file);
                ds.Tables[0].Rows.Add(file1, fileName.ToUpper());
            }

            cmb.ItemsSource = ds.Tables[0].DefaultView;


            cmb.DisplayMemberPath = ds.Tables[0].Columns["Descrizione"].ToString();
            cmb.SelectedValuePath = ds.Tables[0].Columns["Indice"].ToString();
            // An empty sel leaves nothing selected, and so does a value that matches no listed
            // file.
            if (sel != "")
            {
                cmb.SelectedValue = sel;
            }
        }

        /// <summary>
        /// Closing with nothing selected keeps the previous Language value.
        /// </summary>
        private void FormlanguageWin_Closed(object sender, EventArgs e)
        {
            if (cmbLanguage.SelectedValue != null)
                _BRASATEC_Struct.Language = cmbLanguage.SelectedValue.ToString();
        }

    }
}
