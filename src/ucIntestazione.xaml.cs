using System.Windows;
using System.Windows.Controls;

namespace PRILAVIO
{
    /// <summary>
    /// Logica di interazione per ucIntestazione.xaml
    /// </summary>
    public partial class ucIntestazione : UserControl
    {
        public ucIntestazione()
        {
            // The class name must match the markup's x:Class, or this call won't compile.
            InitializeComponent();
        }
    }
}
