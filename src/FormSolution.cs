/*
 * Lists, picks, edits, deletes, backs up and restores saved solutions kept in the .mdb database at
 * Brasatec_General.PathDataDB, in one window whose mode (_type) decides which controls show. In
 * list mode StructToForm loads rows through Database.LoadSOLUZIONI_SMALL into a sorted DataView.
 * Header clicks change the shared _sort and _lastDirection and then reload the list, and OK hands
 * the chosen row's first column back through ID_SOLUZIONE. In edit mode the text boxes fill the
 * Soluzione part of _BRASATEC_Struct, and Database.SaveProgrammazione stores it. The grid-loading
 * and sorting methods swallow every exception, so a failure there leaves the grid as it was with
 * no message.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Data.OleDb;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using Primitives = System.Windows.Controls.Primitives;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per FormSolution.xaml
    /// </summary>
    public partial class FormSolution : Window
    {
        /// <summary>
        /// Supplies the Soluzione fields shown in edit mode, and is the object that
        /// LoadSOLUZIONI_SMALL, SaveProgrammazione and EliminaProgrammazione receive.
        /// </summary>
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        /// <summary>
        /// Window mode set by the constructor; btnOk_Click reads a selection only when it is 0.
        /// </summary>
        public int _type = 0;
        public globaldatatype _DatiGlobali = new globaldatatype();

        /// <summary>
        /// Result for the caller: -1 until OK picks a row in mode 0, and set back to -1 by Cancel.
        /// </summary>
        public int ID_SOLUZIONE = -1;

        /// <summary>
        /// Starting at Descending makes the first StructToForm list NUM_SOLUZIONE from highest to
        /// lowest, and the first click on that header flip it to ascending.
        /// </summary>
        private ListSortDirection _lastDirection = ListSortDirection.Descending;
        /// <summary>
        /// Header that last got an arrow template, kept so a later click on another header can
        /// clear its arrow.
        /// </summary>
        Primitives.DataGridColumnHeader _lastHeaderClicked = null;

        /// <summary>
        /// Stays empty until StructToForm defaults it to NUM_SOLUZIONE.
        /// </summary>
        private String _sort = "";

        /// <summary>
        /// Mode 0 picks or deletes a saved solution from the list; mode 1 edits and saves the one
        /// in BRASATEC_Struct. Any other value hides nothing and loads nothing.
        /// </summary>
        public FormSolution(ref Brasatec_Struct BRASATEC_Struct,globaldatatype DatiGlobali,int type)
        {
            InitializeComponent();
            _BRASATEC_Struct = BRASATEC_Struct;
            _DatiGlobali = DatiGlobali;
            _type = type;
            if (_type == 0)
            {
                pnlNew.Visibility = Visibility.Collapsed;
                btnSave.Visibility = Visibility.Collapsed;
                btnSaveAs.Visibility = Visibility.Collapsed;
                StructToForm();
            }
            else if (_type == 1)
            {
                btnOk.Visibility = Visibility.Collapsed;
                dgSolution.Visibility = Visibility.Collapsed;
                btnDelete.Visibility = Visibility.Collapsed;
                btnRestore.Visibility = Visibility.Collapsed;
                btnBackUp.Visibility = Visibility.Collapsed;

                // -1 marks a solution not yet saved, so a number is proposed instead of copying
                // stored fields into the boxes.
                if (_BRASATEC_Struct.Soluzione.ID_SOLUZIONE == -1)
                {
                    newSolution();
                }
                else
                {
                    txtNUM_SOLUZIONE.Text = _BRASATEC_Struct.Soluzione.NUM_SOLUZIONE;
                    txtDESCRIZIONE.Text = _BRASATEC_Struct.Soluzione.DESCRIZIONE;
                    txtNote.Text = _BRASATEC_Struct.Soluzione.NOTE;
                }
            }
            // Captions are set in every mode, after the mode-specific setup.
            ImpostaLingua();
        }
        public void ImpostaLingua()
        {
            // Every caption comes from string group 220 by id; the labels and the grid headers
            // reuse ids 107 to 109, so they read the same.
            btnSave.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 101, true);
            btnSaveAs.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 102, true);
            btnDelete.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 103, true);
            btnOk.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 104, true);
            btnAnnulla.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 105, true);
            lblNUM_SOLUZIONE.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 107, true);
            lblDESCRIZIONE.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 108, true);
            lblNote.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 109, true);
            btnBackUp.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 112, true);
            btnRestore.Content = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 113, true);
        }

        /// <summary>
        /// Makes the grid read-only, sizes and captions columns 1 to 3 and hides column 0, which
        /// holds the ID that OK and Delete read.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                dgSolution.IsReadOnly = true;
                // The count check only guards against an empty grid; with fewer than four columns
                // an index throws, and the empty catch absorbs it.
                if (dgSolution.Columns.Count > 0)
                {
                    dgSolution.Columns[1].Width = 50;
                    dgSolution.Columns[2].Width = 100;
                    dgSolution.Columns[3].Width = 100;
                    dgSolution.Columns[0].Visibility = System.Windows.Visibility.Hidden;
                    dgSolution.Columns[0].Visibility = System.Windows.Visibility.Hidden;

                    dgSolution.Columns[1].Header = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 107, true);
                    dgSolution.Columns[2].Header = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 108, true);
                    dgSolution.Columns[3].Header = StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 109, true);
                }
                // No row starts selected, so OK pressed without a click leaves ID_SOLUZIONE at -1.
                dgSolution.UnselectAllCells();
                dgSolution.Items.Refresh();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A new column starts ascending and the same column flips direction. Example: with _sort
        /// at NUM_SOLUZIONE and _lastDirection Descending, clicking that header gives Ascending;
        /// clicking DESCRIZIONE next gives Ascending again, because the path differs.
        /// </summary>
        public void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction;
                // A source that is not a column header makes this cast throw, and the catch below
                // ends the handler silently.
                Primitives.DataGridColumnHeader headerClicked = (Primitives.DataGridColumnHeader)e.OriginalSource;
                if (headerClicked != null)
                {
                    if (headerClicked.Column.SortMemberPath != _sort)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }
                    var header = headerClicked.Column.SortMemberPath;
                    _sort = header;
                    // The current view is sorted first, then StructToForm reloads from the
                    // database and reapplies _sort and the direction, so these saved fields are
                    // what keep the order.
                    Sort(header, direction);
                    if (direction == ListSortDirection.Ascending)
                    {
                        headerClicked.Column.HeaderTemplate =
                          Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    }
                    else
                    {
                        headerClicked.Column.HeaderTemplate =
                          Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    }

                    // Remove arrow from previously sorted header
                    if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                    {
                        if (_lastHeaderClicked.Column != null) _lastHeaderClicked.Column.HeaderTemplate = null;
                    }
                    // Stored after the arrow swap so the next click compares against this header.
                    _lastHeaderClicked = headerClicked;
                    _lastDirection = direction;
                    StructToForm();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Opens a connection, fetches the rows, sorts a collection view over them and publishes
        /// its source as DataContext, then redraws arrows and column widths. If the connection does
        /// not open, DS has no tables and DS.Tables[0] throws, leaving the grid as it was.
        /// </summary>
        public void StructToForm()
        {
            try
            {
                DataSet DS = new DataSet();

                OleDbConnection Con = new OleDbConnection();
                if (Database.ApriChiudiConnessione(ref Con, "", "", Brasatec_General.PathDataDB(), true))
                {
                    // LoadSOLUZIONI_SMALL is given only the struct, not Con; the connection is
                    // opened and closed around the call.
                    DS = Database.LoadSOLUZIONI_SMALL(_BRASATEC_Struct);
                    Con.Close();
                }
                DataView DV = DS.Tables[0].DefaultView;
                ICollectionView cv = CollectionViewSource.GetDefaultView(DV);
                cv.SortDescriptions.Clear();
                // Default key on first load, paired with the initial Descending direction.
                if (_sort == "") _sort = "NUM_SOLUZIONE";
                SortDescription s3 = new SortDescription(_sort, _lastDirection);
                cv.SortDescriptions.Add(s3);
                cv.Refresh();

                // The DataView also gets the bare column name as its own Sort.
                DV.Sort = _sort;
                // DataContext receives DV itself, the collection behind cv.
                this.DataContext = cv.SourceCollection;

                // Only the header whose SortMemberPath matches _sort gets an arrow; the others
                // keep their current template.
                if (_lastDirection == ListSortDirection.Ascending)
                {
                    foreach (var column in dgSolution.Columns)
                    {
                        if (column.SortMemberPath == _sort)
                        {
                            column.HeaderTemplate =
                              Resources["HeaderTemplateArrowUp"] as DataTemplate;
                        }
                    }
                }
                else
                {
                    foreach (var column in dgSolution.Columns)
                    {
                        if (column.SortMemberPath == _sort)
                        {
                            column.HeaderTemplate =
                              Resources["HeaderTemplateArrowDown"] as DataTemplate;
                        }
                    }
                }
                dgSolution.Refresh();
                if (dgSolution.Columns.Count > 0)
                {
                    dgSolution.Columns[0].Width = 50;
                    dgSolution.Columns[1].Width = 80;

                    // Column 0 holds the ID used by OK and Delete, and columns 4 to 9 are hidden
                    // too, leaving columns 1 to 3 visible. With fewer than ten columns an index
                    // throws into the catch after the widths above are already set.
                    dgSolution.Columns[0].Visibility = System.Windows.Visibility.Hidden;

                    dgSolution.Columns[4].Visibility = System.Windows.Visibility.Hidden;
                    dgSolution.Columns[5].Visibility = System.Windows.Visibility.Hidden;
                    dgSolution.Columns[6].Visibility = System.Windows.Visibility.Hidden;
                    dgSolution.Columns[7].Visibility = System.Windows.Visibility.Hidden;
                    dgSolution.Columns[8].Visibility = System.Windows.Visibility.Hidden;
                    dgSolution.Columns[9].Visibility = System.Windows.Visibility.Hidden;


                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Replaces any sort on the grid's current items view with this single key and direction,
        /// then refreshes the view.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView =
              CollectionViewSource.GetDefaultView(dgSolution.ItemsSource);

            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (_type == 0)
            {
                // Column 0 of the selected row is parsed as the ID; with no row selected,
                // ID_SOLUZIONE keeps its prior value, -1 in a fresh window.
                DataRowView row = (DataRowView)dgSolution.SelectedItem;
                int indice = 0;
                if (row != null)
                {
                    String idx = row.Row.ItemArray[indice].ToString();
                    ID_SOLUZIONE = Convert.ToInt32(idx);
                }
            }
            Close();
        }

        private void btnAnnulla_Click(object sender, RoutedEventArgs e)
        {
            // -1 tells the caller nothing was chosen, even if a row is selected.
            ID_SOLUZIONE = -1;
            Close();
        }
        /// <summary>
        /// Puts GetMaxID's value for ID_SOLUZIONE in SOLUZIONI into the number box, padded to three
        /// digits: 7 becomes "007", 1234 stays "1234". If the connection fails, the box keeps its
        /// text.
        /// </summary>
        public void newSolution()
        {
            OleDbConnection Con = new OleDbConnection();
            if (Database.ApriChiudiConnessione(ref Con, "", "", Brasatec_General.PathDataDB(), true))
            {
                txtNUM_SOLUZIONE.Text = Database.GetMaxID(Con, "SOLUZIONI", "ID_SOLUZIONE").ToString("000");
                Con.Close();
            }
        }
        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Resets the ID to -1, the value the constructor treats as unsaved, and proposes a new
            // number; nothing is written until Save is pressed.
            _BRASATEC_Struct.Soluzione.ID_SOLUZIONE = -1;
            newSolution();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty description makes Save do nothing, with no message.
            if (txtDESCRIZIONE.Text != "")
            {
                _BRASATEC_Struct.Soluzione.NUM_SOLUZIONE = txtNUM_SOLUZIONE.Text;
                _BRASATEC_Struct.Soluzione.DESCRIZIONE = txtDESCRIZIONE.Text;
                _BRASATEC_Struct.Soluzione.NOTE = txtNote.Text;
                // On success the window closes after message 110; on failure message 111 shows and
                // the form stays open for another try.
                if (Database.SaveProgrammazione(ref _BRASATEC_Struct, _DatiGlobali))
                {
                    MessageBox.Show(StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 110, true), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    Close();
                }
                else
                {
                    MessageBox.Show(StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 111, true), "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation comes first; with no row selected, the answer is then ignored.
            MessageBoxResult result = MessageBox.Show(StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 106, true), "", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DataRowView row = (DataRowView)dgSolution.SelectedItem;
                if (row == null) return;
                int indice = 0;
                String idx = row.Row.ItemArray[indice].ToString();
                // The ID is read from column 0, as OK does; the list is reloaded afterwards so the
                // deleted row disappears.
                Database.EliminaProgrammazione(ref _BRASATEC_Struct, Convert.ToInt32(idx));
                try
                {
                    StructToForm();
                }
                catch (System.Exception) { }
            }
            
        }
        private void btnBackUp_Click(object sender, RoutedEventArgs e)
        {
            BackUpDB();
        }

        public void BackUpDB()
        {
            // Asks for a .bdk target and deletes any file already there, then AccessUtility backs
            // up the live database to it and compacts the copy. The dialog result is not checked;
            // an empty FileName, as after Cancel, skips the work.
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "Export Files (*.bdk)|*.bdk";
            dialog.ShowDialog();
            if (dialog.FileName != "")
            {
                string oldname = dialog.FileName;
                if (File.Exists(oldname)) File.Delete(oldname);

                AccessUtility a = new AccessUtility();
                a.Backup(Brasatec_General.PathDataDB(), dialog.FileName);
                a.Compact(dialog.FileName);
            }
        }
        public void RestoreDB()
        {
            // After confirmation 114 and a file pick, the chosen file replaces the live database
            // at PathDataDB.
            if (MessageBoxResult.Yes == MessageBox.Show(StringheFunct.CercaStringa(220, _DatiGlobali.StringheGlobali, 114, true), "", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                OpenFileDialog theDialog = new OpenFileDialog();
                theDialog.ShowDialog();
                if (theDialog.FileName != "")
                {
                    string oldname = theDialog.FileName;
                    if (File.Exists(oldname))
                    {
                        AccessUtility a = new AccessUtility();
                        string dbname = "";
                        dbname = Brasatec_General.PathDataDB();

                        // The picked file is first copied into the database folder as RenameDB
                        // followed by year, month, day, hour, minute and second, appended without
                        // padding; for example hour 9, minute 5 and second 30 give "9530".
                        string fileName = Path.GetDirectoryName(dbname);
                        fileName = fileName + "\\RenameDB" + DateTime.Now.Year.ToString();
                        fileName = fileName + DateTime.Now.Month.ToString();
                        fileName = fileName + DateTime.Now.Day.ToString();
                        fileName = fileName + DateTime.Now.Hour.ToString();
                        fileName = fileName + DateTime.Now.Minute.ToString();
                        fileName = fileName + DateTime.Now.Second.ToString() + ".mdb";
                        File.Copy(theDialog.FileName, fileName, true);

                        string fileNameCorrente = Path.GetDirectoryName(dbname);
                        fileNameCorrente = fileNameCorrente + "\\RenameDB_2" + DateTime.Now.Year.ToString();
                        fileNameCorrente = fileNameCorrente + DateTime.Now.Month.ToString();
                        fileNameCorrente = fileNameCorrente + DateTime.Now.Day.ToString();
                        fileNameCorrente = fileNameCorrente + DateTime.Now.Hour.ToString();
                        fileNameCorrente = fileNameCorrente + DateTime.Now.Minute.ToString();
                        fileNameCorrente = fileNameCorrente + DateTime.Now.Second.ToString() + ".mdb";
                        // The live file is moved aside first because File.Move throws when the
                        // target exists; then the copy takes its name and the moved-aside file is
                        // deleted.
                        File.Move(Brasatec_General.PathDataDB(), fileNameCorrente);
                        File.Move(fileName, Brasatec_General.PathDataDB());
                        File.Delete(fileNameCorrente);
                    }
                }
            }
        }
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // The list is reloaded after a restore, also when the user cancelled, so it shows the
            // rows of the database now in place.
            RestoreDB();
            StructToForm();
        }
    }
}
