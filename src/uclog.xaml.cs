/*
 * Shows the entries of the logger array held in _BRASATEC_Struct in a read-only DataGrid, with
 * column headers taken from the global string table. StructToForm copies each entry with a
 * non-empty event string into a four-column DataTable, wraps it in a sorted view and makes that
 * view the DataContext; the constructor runs it once and then ImpostaLingua. Clicking a column
 * header goes through GridViewColumnHeaderClickedHandler, which works out the new direction,
 * sorts, moves the arrow template and then rebuilds the table with StructToForm. The sort key and
 * direction live in _sort and _lastDirection, shared by both paths, and a sort on "Data" is
 * carried out on "AbsCount".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per ucLog.xaml
    /// </summary>
    public partial class ucLog : System.Windows.Controls.UserControl
    {
        #region GLOBAL_DATA
        /// <summary>
        /// Source of the log rows; StructToForm reads its Logger array again on every rebuild.
        /// </summary>
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        public int _index = 0;
        public globaldatatype _DatiGlobali = new globaldatatype();

        #endregion

        /// <summary>
        /// InitializeComponent runs first because StructToForm uses dgLogger and Resources, and the
        /// globals are stored before it because the headers come from their string table.
        /// </summary>
        public ucLog(ref Brasatec_Struct BRASATEC_Struct, int index, globaldatatype DatiGlobali)
        {
            this.InitializeComponent();
            _DatiGlobali = DatiGlobali;
            _BRASATEC_Struct = BRASATEC_Struct;
            _index = index;
            StructToForm();
            ImpostaLingua();
        }

        /// <summary>
        /// Relabels the third and fourth columns from the string table; while the grid has no
        /// columns it does nothing, which is why StructToForm and DataGrid_Loaded set the same
        /// headers again.
        /// </summary>
        public void ImpostaLingua()
        {
            if (dgLogger.Columns.Count > 0)
            {
                dgLogger.Columns[2].Header = StringheFunct.CercaStringa(800, _DatiGlobali.StringheGlobali, 101, true);//"Data";
                dgLogger.Columns[3].Header = StringheFunct.CercaStringa(800, _DatiGlobali.StringheGlobali, 102, true);//"Evento";
            }
        }

        public void StructToForm()
        {
            try
            {
                // A new DataSet is built on each call, so a rebuild shows the current logger
                // contents and keeps nothing from the previous table.
                DataSet lDs = new DataSet();
                lDs.Tables.Add();//Data
                DataColumn lDataColumn = new DataColumn("progr", System.Type.GetType("System.Int32"));
                DataColumn lDataColumn1 = new DataColumn("AbsCount", System.Type.GetType("System.Int32"));
                DataColumn lDataColumn2 = new DataColumn("Data", System.Type.GetType("System.DateTime"));
                DataColumn lDataColumn3 = new DataColumn("Evento", System.Type.GetType("System.String"));
                
                lDs.Tables[0].Columns.Add(lDataColumn);
                lDs.Tables[0].Columns.Add(lDataColumn1);
                lDs.Tables[0].Columns.Add(lDataColumn2);
                lDs.Tables[0].Columns.Add(lDataColumn3);
                            
                
                // Slots whose EventString is null or empty are skipped, so they produce no blank
                // rows; the values of each row follow the column order added above.
                for (int I = 0; I < _BRASATEC_Struct.Logger.Length; I++)
                {
                    if (_BRASATEC_Struct.Logger[I].EventString != null)
                        if (_BRASATEC_Struct.Logger[I].EventString != "")
                        {
                            object[] MyRow;
                            MyRow = new object[4];
                            MyRow[0] = _BRASATEC_Struct.Logger[I].prog;
                            MyRow[1] = _BRASATEC_Struct.Logger[I].Abs_Counter;
                            MyRow[2] = _BRASATEC_Struct.Logger[I].DataTime;
                            MyRow[3] = _BRASATEC_Struct.Logger[I].EventString;
                                                        
                            lDs.Tables[0].Rows.Add(MyRow);
                        }
                }
                
                DataView view = lDs.Tables[0].DefaultView;               
                
                System.ComponentModel.ICollectionView groupView =
               System.Windows.Data.CollectionViewSource.GetDefaultView(view);
                groupView.SortDescriptions.Clear();

                // An empty _sort becomes Data and then AbsCount, so both the default and a Data
                // request sort on AbsCount. Example: on first load _sort is empty and
                // _lastDirection is Descending, so rows come out by AbsCount, highest first.
                if (_sort == "")
                    _sort = "Data";
                if (_sort == "Data")
                    _sort = "AbsCount";
                SortDescription startDateSort = new SortDescription(_sort, _lastDirection);
                groupView.SortDescriptions.Add(startDateSort);
                
                groupView.Refresh();
                
                // The DataView's own Sort string is also set to the bare column name, and the
                // DataView rather than the ICollectionView becomes the DataContext.
                view.Sort = _sort;
                this.DataContext = groupView.SourceCollection;

                // The arrow template goes on every column whose SortMemberPath equals the resolved
                // _sort: up for Ascending, down otherwise.
                if (_lastDirection == ListSortDirection.Ascending)
                {
                    foreach (DataGridColumn lDC in dgLogger.Columns)
                    {
                        if (lDC.SortMemberPath == _sort)
                        {
                            lDC.HeaderTemplate =
                         this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                        }
                    }
                }
                else
                    foreach (DataGridColumn lDC in dgLogger.Columns)
                    {
                        if (lDC.SortMemberPath == _sort)
                        {
                            lDC.HeaderTemplate =
                         this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                        }
                    }

                dgLogger.Refresh();
                // Same layout as in DataGrid_Loaded, applied again here so it holds after each
                // rebuild: first two columns hidden, third and fourth sized and labelled.
                if (dgLogger.Columns.Count > 0)
                {
                    dgLogger.Columns[2].Width = 200;
                    dgLogger.Columns[3].Width = 600;                    
                    dgLogger.Columns[0].Visibility = Visibility.Hidden;
                    dgLogger.Columns[1].Visibility = Visibility.Hidden;
                    dgLogger.Columns[2].Header = StringheFunct.CercaStringa(800, _DatiGlobali.StringheGlobali, 101, true);//" Data";
                    dgLogger.Columns[3].Header = StringheFunct.CercaStringa(800, _DatiGlobali.StringheGlobali, 102, true);//" Evento";
                }


            }
            catch (Exception ex)
            {
                // Any failure while building or sorting the table is reported in a message box
                // instead of being thrown to the caller.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs when the grid has loaded; besides applying the column layout it makes the grid
        /// read-only.
        /// </summary>
        private void DataGrid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {            
            dgLogger.IsReadOnly = true;
            if (dgLogger.Columns.Count > 0)
            {
                dgLogger.Columns[2].Width = 200;
                dgLogger.Columns[3].Width = 600;                
                dgLogger.Columns[0].Visibility = Visibility.Hidden;
                dgLogger.Columns[1].Visibility = Visibility.Hidden;
                dgLogger.Columns[2].Header = StringheFunct.CercaStringa(800, _DatiGlobali.StringheGlobali, 101, true);//" Data";
                dgLogger.Columns[3].Header = StringheFunct.CercaStringa(800, _DatiGlobali.StringheGlobali, 102, true);//" Evento";
            }
        }

        /// <summary>
        /// Direction of the current sort, read by StructToForm; it starts as Descending.
        /// </summary>
        private ListSortDirection _lastDirection = ListSortDirection.Descending;
        /// <summary>
        /// Header that last received an arrow, kept so that arrow can be cleared when a different
        /// header is clicked.
        /// </summary>
        private DataGridColumnHeader _lastHeaderClicked = null;
        
        public void GridViewColumnHeaderClickedHandler(object sender,
                                                RoutedEventArgs e)
        {
            ListSortDirection direction;
            string header;
            DataGridColumnHeader headerClicked = e.OriginalSource as DataGridColumnHeader;

            if (headerClicked != null && headerClicked.Column != null)
            {
                // After a Data sort _sort holds AbsCount, so it is mapped back to Data before
                // comparing with the clicked column. Example: after first load (_sort AbsCount,
                // Descending), clicking the Data column toggles to Ascending; clicking Evento also
                // gives Ascending, as a newly chosen column.
                string HeaderByTag = _sort;
                if (_sort == "AbsCount")
                    HeaderByTag = "Data";
                if (headerClicked.Column.SortMemberPath != HeaderByTag)
                    direction = ListSortDirection.Ascending;
                else
                {
                    if (_lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }

                    else direction = ListSortDirection.Ascending;
                }
                // _sort must take the clicked column's path before the rebuild, since StructToForm
                // sorts from it.
                _sort = headerClicked.Column.SortMemberPath;//per ordinamento
                header = headerClicked.Column.SortMemberPath;//per ordinamento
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

                _lastHeaderClicked = headerClicked;
                // Updated before StructToForm, which takes both the sort direction and the arrow
                // choice from this field.
                _lastDirection = direction;

                // The table is rebuilt from _BRASATEC_Struct and the sort reapplied from _sort and
                // _lastDirection. This supersedes what Sort just set on the grid's view, and
                // rewrites "Data" to "AbsCount".
                StructToForm(); //riorganizzo
            }
        }
        /// <summary>
        /// Name of the sort column; empty until the first sort, and StructToForm turns empty or
        /// Data into AbsCount.
        /// </summary>
        private string _sort = "";

        /// <summary>
        /// Replaces any existing sort on the default view of the grid's items with this single key
        /// and refreshes the view.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView =
              CollectionViewSource.GetDefaultView(dgLogger.ItemsSource);

            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

    }
}
