/*
 * Manages a Jet database file on disk through COM: it creates an empty one, compacts it in place,
 * exports a compacted copy and hands that copy to Database helpers with a solution id, or copies
 * it between two paths. Each method first checks that the path exists (or, for Create, that it
 * does not) and otherwise throws a plain Exception. Compact is the exception to that rule: it
 * catches every error and shows it in a message box instead. The methods share no state, so they
 * can be called in any order.
 */
using System;
using System.IO;
using System.Windows;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using JRO;
using ADOX;

namespace PRILAVIO
{
    public class AccessUtility
    {
        public void Create(string mdbPath) //metodo che crea il file db
        {
            if(File.Exists(mdbPath)) //se già esiste
            {
                throw new Exception(","); //errore
            }
            //creo il file
            mdbPath = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdbPath;
            //istanza di catalog
            Catalog cat = (ADOX.Catalog)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("00000602-0000-0010-8000-00AA006D2EA4")));

            // Catalog.Create takes the full connection string rather than the bare path, which is
            // why mdbPath was rewritten above.
            cat.Create(mdbPath); //creo il file tramite il catalog
        }

        public void Compact(string mdbPath) //metodo che compatta il file db
        {
            try
            {
                if (!File.Exists(mdbPath))
                {
                    throw new Exception(",");
                }

                // The temporary name joins the current year, month, day, hour, minute and second,
                // unpadded, and ends in ".bak".
                string nomeDb = DateTime.Now.Year.ToString();
                nomeDb += DateTime.Now.Month.ToString();
                nomeDb += DateTime.Now.Day.ToString();
                nomeDb += DateTime.Now.Hour.ToString();
                nomeDb += DateTime.Now.Minute.ToString();
                nomeDb += DateTime.Now.Second.ToString() + ".bak";

                // Keeps everything up to and including the last backslash so the temp file sits
                // beside the database; with no backslash LastIndexOf gives -1, the prefix is empty
                // and the file lands in the current directory.
                nomeDb = mdbPath.Substring(0, mdbPath.LastIndexOf("\\") + 1) + nomeDb;

                string destinationConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + nomeDb;
                string sourceConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdbPath;

                JetEngine jro = new JetEngine();
                jro.CompactDatabase(sourceConnectionString, destinationConnectionString);

                // replace the original database with the compacted one
                File.Copy(nomeDb, mdbPath, true);
                // The temp file is removed only after the overwrite succeeds; if Copy throws, the
                // .bak stays behind and the catch reports the error.
                File.Delete(nomeDb);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        public void Export(string mdbPath, string export, int ID_SOLUZIONE) //metodo che esporta il file db
        {
            if (!File.Exists(mdbPath))
            {
                throw new Exception(",");
            }

            string destinationConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + export;
            string sourceConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdbPath;

            JetEngine jro = (JRO.JetEngine)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("DE88C160-FF2C-11D1-BB6F-00C04FAE22DA")));
            // Compacting straight into the export path also makes the copy, so the export file is
            // a compacted duplicate of the source.
            jro.CompactDatabase(sourceConnectionString, destinationConnectionString);

            OleDbConnection con = new OleDbConnection();
            // The connection is opened on the exported file, not the source, so the call with
            // ID_SOLUZIONE that follows acts only on the copy.
            Database.ApriChiudiConnessione(ref con,"","", export, true);
            Database.EliminaTutteSOLUZIONI(ID_SOLUZIONE, con);
            con.Close();
        }

        public void Backup(string mdb1, string mdb2) //metodo che copia il file db
        {
            if (!File.Exists(mdb1)) //se non esiste
            {
                //errore
                throw new Exception ("TheDBFileDoesNotExist");
            }
            try
            {
                // The third argument true lets an existing mdb2 be overwritten.
                File.Copy(mdb1, mdb2, true);
            }
            catch (IOException iox)
            {
                // Any IOException is rethrown as a plain Exception carrying its full ToString
                // text, stack trace included.
                throw new Exception(iox.ToString());
            }
        }

        public void Recover(string mdb1, string mdb2) //metodo che ripristina il file db
        {
            if (!File.Exists(mdb1)) //se non esiste
            {
                //errore
                throw new Exception("TheDBFileDoesNotExist");
            }
            try
            {
                // Same copy as Backup; only the order of the paths the caller passes tells them
                // apart.
                File.Copy(mdb1, mdb2, true);
            }
            catch (IOException iox)
            {
                throw new Exception(iox.ToString());
            }
        }
    }
}
