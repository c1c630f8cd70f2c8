using System.Windows;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // The programming and the string tables that every window and control shares.
        public Brasatec_Struct _BRASATEC_Struct = new Brasatec_Struct();
        public globaldatatype _DatiGlobali = new globaldatatype();

        public MainWindow()
        {
            InitializeComponent();
        }

        private void mnuEsci_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
