using System.Windows;

namespace PRILAVIO {
    /// <summary>
    /// Logica di interazione per App.xaml
    /// </summary>
    public partial class App : Application {
    }
}
