using System;
using System.Windows;


namespace PRILAVIO {
    class Brasatec_General {

        // Versione database
        public const string DbVersion = "1.00";

        // *** GESTIONE PURA DEI PERCORSI ***
        // Percorso del database
        public static string PathDataDB()
        {
            // The database is expected in a Data folder under the application folder, not the user
            // profile.
            return (AppDomain.CurrentDomain.BaseDirectory + "\\Data\\DB.mdb");
        }

        // Cartella dati
        public static string PathData()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

    }

}
