/*
 * Saves the dialer programming held in an in-memory structure to a Jet database file, reads it
 * back, and also handles users, application settings, schema setup and compaction for that file.
 * SaveProgrammazione and LoadProgrammazione open a connection to the configured file and call
 * per-table steps in a fixed order. The solution row goes first because it may assign the
 * ID_SOLUZIONE that keys every other table. Most save steps delete the solution's existing rows
 * and insert a fixed count of rows indexed from 0, and each load step writes rows back into the
 * structure's arrays by their stored index. Values are spliced into SQL text, with saveLabel
 * doubling single quotes in text literals, and most failures show a message box and return false.
 * The static _DatiGlobali is shared state that both entry points overwrite before they run.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data.OleDb;
using System.Data;
using System.Runtime.InteropServices;
using System.IO;

namespace PRILAVIO
{
    /// <summary>
    /// Classe usata per il salvataggio della programmazione
    /// </summary>
    class Database
    {
        /// <summary>
        /// Ritorna il numero massimo di ID della tabella Tabella relativo alla colonna NomeCampo
        /// </summary>
        public static int GetMaxID(OleDbConnection cn, string Tabella, string NomeCampo)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            // The DataSet is filled by the adapter below, and its first table holds the single
            // aggregate row.
            DataSet dset = new DataSet();
            string strsql = "";
            try
            {
                strsql = "";
                // The result is one past the column's current maximum: with stored IDs 1, 2 and 7
                // the query yields 7 and the method returns 8. Table and column names go into the
                // text as given, so a caller that needs brackets passes them in, as
                // InserisciUtente does with [USERS].
                strsql += " SELECT max(" + NomeCampo + ") AS MAXID FROM " + Tabella;
                mycmd = new OleDbCommand(strsql, cn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                mycmd = null; myda = null;
                // An aggregate query returns one row even on an empty table, with MAXID null.
                // Converting that null throws, and the catch below turns it into 1, so the first
                // ID handed out for an empty table is 1.
                if (dset.Tables[0].Rows.Count == 0) return 1;
                else return Convert.ToInt32(dset.Tables[0].Rows[0]["MAXID"]) + 1;
            }
            catch (Exception )
            {
                // Any failure, such as a missing table or column, also yields 1, so a caller
                // cannot tell an empty table from an error.
                return 1;
            }
        }
        /// <summary>
        /// Ritorna il numero massimo di ID della tabella Tabella relativo alla colonna NomeCampo coadiuvata dai parametri che specificano la Soluzione,il Cluster e il Nodo
        /// </summary>
        public static int GetMaxID(OleDbConnection cn, string Tabella, string NomeCampo,int ID_CLUSTER ,int ID_NODO,int ID_SOLUZIONE)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql = "";
            try
            {
                strsql = "";
                // Works like the overload above but takes the maximum only among rows of one
                // solution, cluster and node. The parameters are declared in the order cluster,
                // node, solution, while the filter lists solution first. For example, solution 2,
                // cluster 0 and node 5 with a stored max of 9 returns 10.
                strsql += " SELECT max(" + NomeCampo + ") AS MAXID FROM " + Tabella +" WHERE ID_SOLUZIONE="+ID_SOLUZIONE+" AND ID_CLUSTER="+ID_CLUSTER+" AND ID_NODO="+ID_NODO;
                mycmd = new OleDbCommand(strsql, cn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                mycmd = null; myda = null;
                // As in the first overload, an empty scope gives a null MAXID, and the catch turns
                // it into 1.
                if (dset.Tables[0].Rows.Count == 0) return 1;
                else return Convert.ToInt32(dset.Tables[0].Rows[0]["MAXID"]) + 1;
            }
            catch (Exception )
            {
                // Failures return 1, the same value as an empty scope.
                return 1;
            }
        }
        /// <summary>
        /// Apre o chiude una connessione su DB usando Microsoft.Jet.OLEDB.4.0;
        /// </summary>
        public static bool ApriChiudiConnessione(ref OleDbConnection miaConn, string userId, string pwd, string DataName, bool c_d)
        {
            // The connection string is built from DataName alone with the Jet 4.0 provider. It is
            // set on every call, before either branch runs.
            miaConn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DataName;
            // c_d true opens the connection and false closes it. The callers in this class always
            // pass true and then close the connection themselves.
            if (c_d)
            {
                try
                {
                    // Open fails if the file is missing or locked. The exception goes to the catch
                    // below rather than out of the method.
                    miaConn.Open();
                }
                catch (Exception ex)
                {
                    // The open error is shown to the user and reported as false. Every caller in
                    // this class skips its database work when it gets false.
                    System.Windows.MessageBox.Show(ex.Message);
                    return false;
                }
                return true;
            }
            // The close branch always reports true.
            miaConn.Close();
            return true;        
        }

        /// <summary>
        /// Legge la versione del database.
        /// </summary>
        private static string DatabaseVersion( OleDbConnection myConn)
        {
            DataSet ds = new DataSet();
            OleDbDataAdapter myle = null;

            // "0" is the result whenever the version cannot be read, so UpdateDatabase sees a
            // fresh or incomplete file as version "0".
            string ret = "0";
            try
            {
                try
                {
                    // Only the settings row with IDAS=1 is read. The version is stored as text in
                    // VersioneDB and compared as text later.
                    myle = new OleDbDataAdapter("SELECT * FROM ApplicationSetting WHERE IDAS=1", myConn);
                    myle.Fill(ds, "ApplicationSetting");
                    // If the IDAS=1 row is missing, Rows[0] throws, and the inner catch turns that
                    // into "0".
                    DataRow dr = ds.Tables["ApplicationSetting"].Rows[0];
                    ret = dr["VersioneDB"].ToString();
                }
                catch (Exception)
                {
                    // A missing ApplicationSetting table or VersioneDB column ends up here as
                    // well.
                    ret = "0";
                }
            }
            catch (Exception)
            {
                ret = "0";
            }
            myle.Dispose();
            return ret;
        }
        /// <summary>
        /// Funzione che aggiorna le impostazioni dell'applicativo
        /// </summary>
        public static bool AggiornaApplicationSetting( OleDbConnection myConn,string val)
        {
            OleDbCommand mycmd = null;
            // ret stays false unless the update command runs without throwing.
            bool ret = false;
            try
            {
                // val is written with its single quotes doubled, so a value such as it's is stored
                // intact. Only the IDAS=1 row is targeted.
                mycmd = new OleDbCommand("UPDATE ApplicationSetting SET SField1 = '" + saveLabel(val) + "' WHERE IDAS=1", myConn);
                // If no IDAS=1 row exists the update affects nothing and ret still becomes true,
                // because the affected-row count is not checked.
                mycmd.ExecuteNonQuery();
                mycmd = null;
                ret = true;
            }
            catch
            {
            }
            return ret;
        }
        /// <summary>
        /// Funzione che legge le impostazioni del'applicativo
        /// </summary>
        public static string ApplicationSetting( OleDbConnection myConn)
        {
            DataSet ds = new DataSet();
            OleDbDataAdapter myle = null;
            // "000" is returned when the row cannot be read or SField1 is null, so on those paths
            // callers get a non-null string rather than an exception.
            string ret = "000";
            try
            {
                try
                {
                    // Same IDAS=1 row that AggiornaApplicationSetting writes.
                    myle = new OleDbDataAdapter("SELECT * FROM ApplicationSetting WHERE IDAS=1", myConn);
                    myle.Fill(ds, "ApplicationSetting");
                    DataRow dr = ds.Tables["ApplicationSetting"].Rows[0];
                    // A database null leaves the "000" fallback in place. Any other value is
                    // returned as its string form.
                    if (dr["SField1"] != System.DBNull.Value)
                        ret = dr["SField1"].ToString();
                }
                catch (Exception)
                {
                    ret = "000";
                } 
            }
            catch (Exception)
            {
                ret = "00";
            }
            myle.Dispose();
            return ret; 
        } 
        /// <summary>
        /// Stores sCurrVer as the VersioneDB text of the IDAS=1 row, with quotes doubled. Errors
        /// are swallowed and reported only as false, and UpdateDatabase ignores that result.
        /// </summary>
        private static bool Aggiorna_Versione_DB( OleDbConnection myConn,string sCurrVer)
        {
            OleDbCommand mycmd = null;
            bool ret = false;
            try
            {
                // This is the value DatabaseVersion reads back on the next start.
                mycmd = new OleDbCommand("UPDATE ApplicationSetting SET VersioneDB = '" + saveLabel(sCurrVer) + "' WHERE IDAS=1", myConn);
                mycmd.ExecuteNonQuery();
                mycmd = null;
                ret = true;
            }
            catch
            {
            }
            return ret;
        }
        /// <summary>
        /// Aggiorna db alla versione corrente
        /// </summary>
        public static void UpdateDatabase(string currentver,OleDbConnection miaConn )
        {
            // DatabaseVersion never throws here; an unreadable version arrives as "0".
            string versione = DatabaseVersion(miaConn);
            // The comparison is on exact strings, so "1.0" and "1.00" count as different versions.
            if (versione != currentver)
            {
                switch (versione)
                {
                    // A stored "1.00" that differs from currentver is left as it is. No statement
                    // runs and the stored version is not rewritten.
                    case "1.00":
                    {
                        break;
                    }
                    // The script below is cut at every ';', and each non-blank piece runs as its
                    // own command. A ';' inside a literal in the script would therefore split that
                    // statement in two. The piece after the final ';' is blank and is skipped.
                    default:
                    {
                        // A new file has no ApplicationSetting (version "0"): create the schema
                        // from Data\DB.sql, one statement at a time.
                        foreach (string istruzione in File.ReadAllText(Path.Combine(Brasatec_General.PathData(), "Data", "DB.sql")).Split(';'))
                            if (istruzione.Trim() != "")
                                new OleDbCommand(istruzione, miaConn).ExecuteNonQuery();
                        // The version is stamped only after every script statement has run. An
                        // exception from any statement leaves this method before the stamp,
                        // because nothing here catches it.
                        Aggiorna_Versione_DB(miaConn, currentver);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Cancella tutte le soluzioni tranne quella con ID specificato
        /// </summary>
        public static bool EliminaTutteSOLUZIONI(int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            // One command variable is reused for all the deletes that follow, all on the caller's
            // open connection.
            OleDbCommand mycmd;
            DataSet dset = new DataSet();
            string strsql;
            try
            {
                //--TABELLA BACNET
                strsql = "";
                // Every DELETE in this method keeps the given solution and removes all others.
                // With ID 3, rows whose ID_SOLUZIONE is 1, 2 or 4 go and rows with 3 stay. Rows
                // with a null ID_SOLUZIONE are kept too, since a comparison with null is never
                // true.
                strsql += "DELETE * FROM [BACNET] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                // The statements run one at a time without a transaction. An error part-way leaves
                // the earlier tables purged and the later ones untouched.
                mycmd.ExecuteNonQuery();

                //--TABELLA FIRMAROM
                strsql = "";
                strsql += "DELETE * FROM [FIRMAROM] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA PRINTERFILTERACCEPTEVENT
                strsql = "";
                strsql += "DELETE * FROM [PRINTERFILTERACCEPTEVENT] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA TELECAMEREONVIF
                strsql = "";
                strsql += "DELETE * FROM [TELECAMEREONVIF] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                strsql = "";
                strsql += "DELETE * FROM [SNAPSHOTINFO] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA MAPROW
                strsql = "";
                strsql += "DELETE * FROM [MAPROW] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA IMGPANEL
                strsql = "";
                strsql += "DELETE * FROM [IMGPANEL] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA ADDRESSBOOK
                strsql = "";
                strsql += "DELETE * FROM [ADDRESSBOOK] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA LAN
                strsql = "";
                strsql += "DELETE * FROM [LAN] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA REMOTELANACTION
                strsql = "";
                strsql += "DELETE * FROM [REMOTELANACTION] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA ACTION
                strsql = "";
                strsql += "DELETE * FROM [ACTION] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA PERIODICACTION
                strsql = "";
                strsql += "DELETE * FROM [PERIODICACTION] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA CANALENODO
                strsql = "";
                strsql += "DELETE * FROM [CANALENODO] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA CANSTATUS
                strsql = "";
                strsql += "DELETE * FROM [CANSTATUS] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA CLUSTER
                strsql = "";
                strsql += "DELETE * FROM [CLUSTER] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA CLUSTERPRG
                strsql = "";
                strsql += "DELETE * FROM [CLUSTERPRG] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA CMDSMS
                strsql = "";
                strsql += "DELETE * FROM [CMDSMS] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA CODE
                strsql = "";
                strsql += "DELETE * FROM [CODE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA COMMONLINE
                strsql = "";
                strsql += "DELETE * FROM [COMMONLINE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA CUSTOMBUTTON
                strsql = "";
                strsql += "DELETE * FROM [CUSTOMBUTTON] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA DEVICE
                strsql = "";
                strsql += "DELETE * FROM [DEVICE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA DIALER
                strsql = "";
                strsql += "DELETE * FROM [DIALER] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA EQUATION
                strsql = "";
                strsql += "DELETE * FROM [EQUATION] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA EQUATIONITEM
                strsql = "";
                strsql += "DELETE * FROM [EQUATIONITEM] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA EXTIN
                strsql = "";
                strsql += "DELETE * FROM [EXTIN] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA EXTINGUISHMODULE
                strsql = "";
                strsql += "DELETE * FROM [EXTINGUISHMODULE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA EXTOUT
                strsql = "";
                strsql += "DELETE * FROM [EXTOUT] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA FESTIVE
                strsql = "";
                strsql += "DELETE * FROM [FESTIVE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA FILTERACCEPTEVENT
                strsql = "";
                strsql += "DELETE * FROM [FILTERACCEPTEVENT] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA GROUP
                strsql = "";
                // GROUP is an SQL reserved word, so the brackets around the table name are
                // required for this statement to parse.
                strsql += "DELETE * FROM [GROUP] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA GROUPLIST
                strsql = "";
                strsql += "DELETE * FROM [GROUPLIST] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA GROUPMATRIX
                strsql = "";
                strsql += "DELETE * FROM [GROUPMATRIX] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA HORNET
                strsql = "";
                strsql += "DELETE * FROM [HORNET] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA IO16MODULE
                strsql = "";
                strsql += "DELETE * FROM [IO16MODULE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA LED
                strsql = "";
                strsql += "DELETE * FROM [LED] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA LEDMODULE
                strsql = "";
                strsql += "DELETE * FROM [LEDMODULE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA LOGGERELEMENT
                strsql = "";
                strsql += "DELETE * FROM [LOGGERELEMENT] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA LOOP
                strsql = "";
                strsql += "DELETE * FROM [LOOP] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA LOOPMODULE
                strsql = "";
                strsql += "DELETE * FROM [LOOPMODULE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA MODULES
                strsql = "";
                strsql += "DELETE * FROM [MODULES] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA MYGROUPLIST
                strsql = "";
                strsql += "DELETE * FROM [MYGROUPLIST] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA MYGROUPLIST_ITEM
                strsql = "";
                strsql += "DELETE * FROM [MYGROUPLIST_ITEM] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA NACMODULE
                strsql = "";
                strsql += "DELETE * FROM [NACMODULE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA NETWORKPRG
                strsql = "";
                strsql += "DELETE * FROM [NETWORKPRG] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA PANELPRG
                strsql = "";
                strsql += "DELETE * FROM [PANELPRG] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA POINTTOEXT
                strsql = "";
                strsql += "DELETE * FROM [POINTTOEXT] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA POINTTOZONEEXT
                strsql = "";
                strsql += "DELETE * FROM [POINTTOZONEEXT] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA PSUMODULE
                strsql = "";
                strsql += "DELETE * FROM [PSUMODULE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA RELEMODULE
                strsql = "";
                strsql += "DELETE * FROM [RELEMODULE] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA REMOTECALLACTION
                strsql = "";
                strsql += "DELETE * FROM [REMOTECALLACTION] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA REMOTENUMTEL
                strsql = "";
                strsql += "DELETE * FROM [REMOTENUMTEL] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA REPEATER
                strsql = "";
                strsql += "DELETE * FROM [REPEATER] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA SOLUZIONI
                strsql = "";
                // The SOLUZIONI rows of other solutions are removed after most of the tables that
                // reference them.
                strsql += "DELETE * FROM [SOLUZIONI] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();


                //--TABELLA TIMER
                strsql = "";
                strsql += "DELETE * FROM [TIMER] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA TRIGGER
                strsql = "";
                strsql += "DELETE * FROM [TRIGGER] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA ZONA
                strsql = "";
                strsql += "DELETE * FROM [ZONA] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA ZONETOEXT
                strsql = "";
                strsql += "DELETE * FROM [ZONETOEXT] WHERE [ID_SOLUZIONE]<>" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();
                // true only when every delete has run. The connection stays open and remains the
                // caller's to close.
                return true;
            }
            catch (Exception ex)
            {
                // The failing table's error is shown. Deletions already done on earlier tables
                // stay in place.
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Legge dal DB gli utenti attivi (UTENTI)
        /// </summary>
        public static DataSet CaricaDatasetUtente(string username)
        {
            try
            {
                // Uses its own connection to the configured database file rather than one from the
                // caller, and closes it before returning.
                OleDbConnection miaConn = new OleDbConnection();
                OleDbDataAdapter myDR;
                DataSet dset = new DataSet();
                string newsearch = "";
                // If the file cannot be opened, the method returns null instead of a DataSet.
                if (ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
                {
                    // An empty username lists all active users. Otherwise only the active user
                    // with exactly that name is returned, with apostrophes in the name doubled. A
                    // null username also takes this branch: saveLabel returns null, which
                    // concatenates as an empty literal, so it matches an empty Username.
                    if (username != "")
                        newsearch = "SELECT  * FROM [USERS] WHERE Username='" + saveLabel(username) + "' AND Attivo=1";
                    else
                        newsearch = "SELECT  * FROM [USERS] WHERE Attivo=1";
                    var myCommand = new OleDbCommand(newsearch, miaConn);
                    myDR = new OleDbDataAdapter(myCommand);
                    // The DataSet can come back with no rows when no active user matches. That
                    // case is distinct from the null returned on failure.
                    myDR.Fill(dset);
                    myCommand = null;
                    myDR = null;
                    miaConn.Close();
                    return dset;
                }
                else
                    return null;
            }
            catch
            {
                // Query errors are not shown, only signalled by the null result.
                return null;
            }
        }

        /// <summary>
        /// Funzione che inserisce utente
        /// </summary>
        public static bool InserisciUtente( string username, string pwd, string LVL, string pin)
        {
            // Opens its own connection; the caller does not supply one.
            OleDbConnection miaConn = new OleDbConnection();
            DataSet dset = new DataSet();
            try
            {
                // A failed open returns false below without inserting anything.
                if (ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
                {
                    string strsql = "";
                    //Quando inserisco un nuovo Utente trovo il numero massimo di ID
                    strsql = "";
                    // Fixed flag string stored in the sixth value, prefixed with the new ID and
                    // encrypted like the other secret fields.
                    string avail = "01111111111111111111111111111111111111111111111111";
                    strsql += "INSERT INTO [USERS] VALUES (";
                    // The new IDUSER is one past the current maximum, formatted with three digits:
                    // a max of 7 gives 8, written "008". The padded text is also the prefix of
                    // every encrypted value, so the password is encrypted as "008" followed by
                    // pwd.
                    string id = GetMaxID(miaConn, "[USERS]", "IDUSER").ToString("000");
                    // No column names are listed, so the values map to the [USERS] columns purely
                    // by position. The table's column order must match this sequence: ID,
                    // username, password, level, bare ID, flag string, pin, then active 1.
                    strsql += id + ", '" + saveLabel(username) + "', '" + BRASATEC_Function.EncryptString(id + pwd) + "', '" + BRASATEC_Function.EncryptString(id + LVL) + "','" + BRASATEC_Function.EncryptString(id) + "', '" + BRASATEC_Function.EncryptString(id + avail) + "','" + BRASATEC_Function.EncryptString(id + pin) + "', 1 )";
                    var mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                    mycmd = null;
                    dset = null;
                    // The connection is closed only on success. On the exception path the catch
                    // returns without closing it.
                    miaConn.Close();
                    miaConn = null;
                    return true;
                }
                // Reached when the database file could not be opened.
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Funzione che salva gli utenti
        /// </summary>
        public static bool SalvaUtente( Brasatec_Struct _BRASATEC_Struct)
        {
            OleDbConnection miaConn = new OleDbConnection();
            try
            {
                DataSet dset = new DataSet();
                string newsearch = "";
                // The whole user table is rewritten from the structure on each save, as the
                // comment inside explains.
                if (ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
                {
                    //Quando salvo cancello tutti gli utenti e li reinserisco
                    newsearch = "";
                    // The delete and the inserts that follow run without a transaction. A failure
                    // part-way leaves the table holding only the users inserted so far.
                    newsearch += "DELETE FROM [USERS] ";
                    var mycmd = new OleDbCommand(newsearch, miaConn);
                    mycmd.ExecuteNonQuery();
                    mycmd = null;

                    // Plain flag string, encrypted per user before it is stored.
                    string avail = "";
                    // Array slot k becomes IDUSER k, so IDs follow slot numbers. Slots whose
                    // isPresent is false are skipped and leave gaps: present slots 0 and 2 give
                    // IDs 0 and 2.
                    for (int k = 0; k < Brasatec_Struct.MAX_NUM_USER; k++)
                    {
                        if (_BRASATEC_Struct.User[k].isPresent)
                        {

                            //Inserisco UTENTE
                            newsearch = "";
                            // Every level other than "AM" and "AD" keeps the all-'0' flag string.
                            // Those two levels switch to all '1'. The check is made on the plain
                            // level text, before encryption.
                            avail = "00000000000000000000000000000000000000000000000000";
                            if (_BRASATEC_Struct.User[k].LVLUSER == "AM"|| _BRASATEC_Struct.User[k].LVLUSER=="AD")
                            {
                                avail = "11111111111111111111111111111111111111111111111111";
                            }
                            // Columns are named here, unlike in InserisciUtente, so this insert
                            // does not depend on the table's column order.
                            newsearch += "INSERT INTO [USERS] ([IDUSER], [USERNAME], [PWD], [PIN_PANEL], [LVLUSER], [LEVEL_SW], [ATTIVO], [RQP]) values (";
                            // Each secret field is encrypted over the three-digit slot number
                            // followed by its value. For slot 3 the password is encrypted as "003"
                            // followed by the password. IDUSER itself is written unpadded, as 3.
                            newsearch += k.ToString() + ", '" + saveLabel(_BRASATEC_Struct.User[k].Username) + "', '" + BRASATEC_Function.EncryptString(k.ToString("000") + _BRASATEC_Struct.User[k].Password) +
                            "', '" + BRASATEC_Function.EncryptString(k.ToString("000") + _BRASATEC_Struct.User[k].Pin_Panel) + "', '" + BRASATEC_Function.EncryptString(k.ToString("000")+_BRASATEC_Struct.User[k].LVLUSER) + "','" + BRASATEC_Function.EncryptString(k.ToString("000")+avail) + "', 1 ";
                            // RQP is encrypted the same way and closes the value list after the
                            // literal 1 for ATTIVO.
                            newsearch += ", '" + BRASATEC_Function.EncryptString(k.ToString("000")+_BRASATEC_Struct.User[k].RQP) + "')";
                            mycmd = new OleDbCommand(newsearch, miaConn);
                            mycmd.ExecuteNonQuery();
                            mycmd = null;
                        }
                    }
                    mycmd = null;
                    miaConn.Close();
                    return true;
                }
                // false when the database file could not be opened.
                return false;
            }
            catch
            {
                // On an error the connection is disposed here rather than closed. Inserts already
                // done stay in the table.
                miaConn.Dispose();
                return false;
            }
        }


        /// <summary>
        /// Funzione che modifica utente
        /// </summary>
        public static bool UpdateUtente( string username, string pwd, string LVL, int iduser )
        {
            OleDbConnection miaConn = new OleDbConnection();
            DataSet dset = new DataSet();
            try
            {
                // Opens its own connection to the configured file.
                if (ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
                {
                    string strsql = "";
                    strsql = "";
                    // Password and level are re-encrypted with the same three-digit ID prefix used
                    // when the user was inserted, so iduser must be the row's IDUSER: 5 gives the
                    // prefix "005".
                    strsql += "UPDATE [USERS] SET PWD='" + BRASATEC_Function.EncryptString(iduser.ToString("000") + pwd) + "', LVLUSER='" + BRASATEC_Function.EncryptString(iduser.ToString("000") + LVL) + "'";
                    // Both the username and the ID must match. A mismatch updates no row but still
                    // returns true, because the affected-row count is not checked.
                    strsql += " WHERE USERNAME='" + saveLabel(username) + "' AND IDUSER=" + iduser.ToString();
                    var mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                    mycmd = null;
                    dset = null;
                    miaConn.Close();
                    miaConn = null;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Funzione che cancella utente
        /// </summary>
        public static bool EliminaUtente( string username, int iduser )
        {
            OleDbConnection miaConn = new OleDbConnection();
            DataSet dset = new DataSet();
            try
            {
                if (ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
                {
                    string strsql = "";
                    strsql = "";
                    strsql += "DELETE FROM [USERS] ";
                    // As in UpdateUtente, both name and ID must match. Deleting a user that does
                    // not exist still reports true.
                    strsql += " WHERE USERNAME='" + saveLabel(username) + "' AND IDUSER=" + iduser.ToString();
                    var mycmd = new OleDbCommand(strsql, miaConn);
                    // Other users' IDs are not renumbered after the delete.
                    mycmd.ExecuteNonQuery();
                    mycmd = null;
                    dset = null;
                    miaConn.Close();
                    miaConn = null;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Cancella Soluzione passata come argomento
        /// </summary>
        public static bool EliminaSOLUZIONE(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            DataSet dset = new DataSet();
            string strsql;
            try
            {

                //-- TABELLA DIALERSMS
                strsql = "";
                // Clears, for one solution, the same nine tables that SaveProgrammazione writes.
                // Tables purged by EliminaTutteSOLUZIONI but absent here are left alone.
                strsql += "DELETE * FROM [DIALERSMS] WHERE [ID_SOLUZIONE]=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                // -- TABELLA PARAM
                strsql = "";
                strsql += "DELETE * FROM [PARAM] WHERE [ID_SOLUZIONE]=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                // -- TABELLA IO
                strsql = "";
                strsql += "DELETE * FROM [IO] WHERE [ID_SOLUZIONE]=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //-- TABELLA EVENT
                strsql = "";
                strsql += "DELETE * FROM [EVENT] WHERE [ID_SOLUZIONE]=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //-- TABELLA DIALER_CONTACT
                strsql = "";
                strsql += "DELETE * FROM [DIALER_CONTACT] WHERE [ID_SOLUZIONE]=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //-- TABELLA DIALERVOICEMSG
                strsql = "";
                strsql += "DELETE * FROM [DIALERVOICEMSG] WHERE [ID_SOLUZIONE]=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //-- TABELLA DAYLIGHTSAVING
                strsql = "";
                strsql += "DELETE * FROM [DAYLIGHTSAVING] WHERE [ID_SOLUZIONE]=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //-- TABELLA DIALER
                strsql = "";
                strsql += "DELETE * FROM [DIALER] WHERE [ID_SOLUZIONE]=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                //--TABELLA SOLUZIONI
                strsql = "";
                // The SOLUZIONI row is removed last, after the per-solution rows in the other
                // tables.
                strsql += "DELETE * FROM [SOLUZIONI] WHERE [ID_SOLUZIONE]=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();

                // The structure passed by ref is not touched. The caller is responsible for
                // clearing it if needed.
                return true;
            }
            catch (Exception ex)
            {
                // As with the other multi-table deletes, tables already cleared before the error
                // stay cleared.
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Cancella la programmazione nel data base Access
        /// </summary>
        public static void EliminaProgrammazione(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE)
        {
            OleDbConnection miaConn = new OleDbConnection();
            // Opens and closes its own connection around the delete.
            if (Database.ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
            {
                // The bool result is dropped, so the caller learns of a failure only through the
                // message box EliminaSOLUZIONE shows.
                Database.EliminaSOLUZIONE(ref _BRASATEC_Struct, ID_SOLUZIONE, miaConn);
                miaConn.Close();
            }
        }
        public static void CompactAndRestore()
        {
            string path = Brasatec_General.PathData();
            string connectionString_1 = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + "\\DB.mdb;Jet OLEDB:Database" ;
            string connectionString_2 = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + "\\test1.mdb;Jet OLEDB:Database" ;
            string sourceFileName = path + "\\DB.mdb";
            string destFile = path + "\\test1.mdb";
        }
        /// <summary>
        /// Funzione che salva la programmazione su database relativa ai comandi 
        /// </summary>
        public static bool SaveProgrammazione(ref Brasatec_Struct _BRASATEC_Struct, globaldatatype DatiGlobali)
        {

            // Stays false if the database cannot be opened, so the caller sees a failed save.
            bool ret = false;
            OleDbConnection miaConn = new OleDbConnection();

            //Apro il file di database access dove salvo offline la configurazione
            if (ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
            {

                // The global data goes into the static _DatiGlobali before any step runs. It is
                // shared state that the latest Save or Load call overwrites.
                _DatiGlobali = DatiGlobali;
                // SalvaSOLUZIONI must run first: when ID_SOLUZIONE is -1 it assigns a new ID
                // through ref, and every later step keys its rows by that ID.
                ret = SalvaSOLUZIONI(ref _BRASATEC_Struct, miaConn);


                // Each later step runs only if all earlier ones succeeded. The first failure stops
                // the chain, and that step's own message box is the only report. Steps already
                // done are not undone, so the file can hold new data in some tables and old data
                // in others.
                if (ret)
                    ret = SaveCONTACT_COMPACT(ref _BRASATEC_Struct, miaConn);

                if (ret)
                    ret = SaveDaylightSavingItem(ref _BRASATEC_Struct, miaConn);

                if (ret)
                    ret = SaveDialerSms(ref _BRASATEC_Struct, miaConn);

                if (ret)
                    ret = SaveDialerVoiceMsg(ref _BRASATEC_Struct, miaConn);

                if (ret)
                    ret = SaveDIALER(ref _BRASATEC_Struct, miaConn);

                if (ret)
                    ret = SaveIO(ref _BRASATEC_Struct, miaConn);

                if (ret)
                    ret = SaveEVENT(ref _BRASATEC_Struct, miaConn);

                // PARAM is last. A true result from the method means all nine tables were written.
                if (ret)
                    ret = SavePARAM(ref _BRASATEC_Struct, miaConn);

            }
            // Close is called even when the open failed. Closing a connection that is not open has
            // no effect.
            miaConn.Close();
            GC.Collect();
            return ret;

        }

        /// <summary>
        /// Funzione che carica la programmazione da database Access relativa ai comandi 
        /// </summary>
        public static void LoadProgrammazione(ref Brasatec_Struct _BRASATEC_Struct, globaldatatype DatiGlobali)
         {
            OleDbConnection miaConn = new OleDbConnection();
            if (ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
            {
                // Same shared-state assignment as in SaveProgrammazione, done before any load
                // step.
                _DatiGlobali = DatiGlobali;
                // The solution ID is read from the structure passed in, so the caller sets
                // Soluzione.ID_SOLUZIONE before calling. LoadSoluzione then overwrites the
                // solution fields with the stored row.
                LoadSoluzione(ref _BRASATEC_Struct ,_BRASATEC_Struct.Soluzione.ID_SOLUZIONE, miaConn );

                // The load steps follow the save order, but each runs regardless of the previous
                // one's result and their bool results are ignored. A failing step shows its own
                // message box and leaves its part of the structure unchanged.
                LoadCONTACT_COMPACT(ref _BRASATEC_Struct, _BRASATEC_Struct.Soluzione.ID_SOLUZIONE, miaConn);

                LoadDAYLIGHTSAVING(ref _BRASATEC_Struct, _BRASATEC_Struct.Soluzione.ID_SOLUZIONE, miaConn);

                LoadDialerSms(ref _BRASATEC_Struct, _BRASATEC_Struct.Soluzione.ID_SOLUZIONE, miaConn);

                LoadDialerVoiceMsg(ref _BRASATEC_Struct, _BRASATEC_Struct.Soluzione.ID_SOLUZIONE, miaConn);

                LoadDialer(ref _BRASATEC_Struct, _BRASATEC_Struct.Soluzione.ID_SOLUZIONE, miaConn);

                LoadIO(ref _BRASATEC_Struct, _BRASATEC_Struct.Soluzione.ID_SOLUZIONE, miaConn);

                LoadEVENT(ref _BRASATEC_Struct, _BRASATEC_Struct.Soluzione.ID_SOLUZIONE, miaConn);

                // Any slot with no stored row keeps the value it had before the load.
                LoadPARAM(ref _BRASATEC_Struct, _BRASATEC_Struct.Soluzione.ID_SOLUZIONE, miaConn);

            }
            // As in the save, Close runs whether or not the open succeeded.
            miaConn.Close();
            GC.Collect();
        }

  
        /// <summary>
        /// Funzione che salva la configurazione della soluzione relativa ai parametri generali
        /// </summary>
        public static bool SalvaSOLUZIONI(ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql;
            bool trovato = false;
            try
            {

                //Verifico se configurazione generale è già presente
                strsql = "";
                strsql += "SELECT * FROM SOLUZIONI ";
                // When ID_SOLUZIONE is still -1 this query matches nothing, so the delete is
                // skipped and a new ID is assigned below.
                strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                // Only the presence of a row matters here. Its contents are not read.
                myda.Fill(dset); if (dset.Tables[0].Rows.Count == 0)
                    trovato = false;
                else
                    trovato = true;
                mycmd = null;
                myda = null;
                if (trovato)
                {
                    //Quando salvo la soluzione riutilizzo l'ID esistente
                    strsql = "";
                    // Deleting the old row and inserting a new one with the same ID replaces every
                    // column, which serves as an update.
                    strsql += "DELETE * FROM SOLUZIONI ";
                    strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }

                // -1 marks a solution not yet stored. It receives one past the highest stored ID,
                // e.g. 4 when IDs 1 to 3 exist, and because the structure comes in by ref the
                // caller sees the new ID.
                if (_BRASATEC_Struct.Soluzione.ID_SOLUZIONE == -1)
                    //Quando inserisco un nuovo Soluzione trovo il numero massimo di ID
                    _BRASATEC_Struct.Soluzione.ID_SOLUZIONE = GetMaxID(miaConn, "SOLUZIONI", "ID_SOLUZIONE");


                strsql = "";
                // Text fields are single-quoted with quotes doubled. MANUALNETWORK goes in as a
                // bare number, matching the integer LoadSoluzione reads back.
                strsql += "INSERT INTO SOLUZIONI ([ID_SOLUZIONE], [NUM_SOLUZIONE], [DESCRIZIONE], [BRAND], [EMAIL], [TELEFONO1], [TELEFONO2], [INDIRIZZO], [NOTE],[MANUALNETWORK]) values (";
                strsql += _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString() + ",";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Soluzione.NUM_SOLUZIONE) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Soluzione.DESCRIZIONE) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Soluzione.BRAND) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Soluzione.EMAIL) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Soluzione.TELEFONO1) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Soluzione.TELEFONO2) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Soluzione.INDIRIZZO) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Soluzione.NOTE) + "',";
                // The closing parenthesis is appended with the last value. A new column needs both
                // a name in the list and a value before this line.
                strsql += _BRASATEC_Struct.Soluzione.ManualNetwork.ToString() + ")";
                mycmd = new OleDbCommand(strsql, miaConn);
                // If this insert fails after the delete above, the solution has no SOLUZIONI row
                // until the next successful save.
                mycmd.ExecuteNonQuery();
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }


        }
        /// <summary>
        /// Funzione che salva DaylightSaving
        /// </summary>
        public static bool SaveDaylightSavingItem(ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql;
            bool trovato = false;
            try
            {

                //Verifico se configurazione generale è già presente
                strsql = "";
                strsql += "SELECT * FROM [DAYLIGHTSAVING] ";
                // The solution ID is concatenated without ToString here; the resulting text is the
                // same as in the other steps.
                strsql += "WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE;
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset); if (dset.Tables[0].Rows.Count == 0)
                    trovato = false;
                else
                    trovato = true;
                mycmd = null;
                myda = null;
                // Existing rows are removed so the loop below can insert the full set again
                // without duplicate ID_DAYLIGHT values.
                if (trovato)
                {

                    strsql = "";
                    strsql += "DELETE * FROM [DAYLIGHTSAVING] ";
                    strsql += "WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE;
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }
                // Exactly 20 rows are written, with ID_DAYLIGHT 0 to 19 taken from the loop index,
                // so DaylightSavingItem must hold at least 20 entries. A shorter array throws
                // after some rows are already inserted, and the save reports false.
                for (int i = 0; i < 20; i++)
                {
                    strsql = "";
                    strsql += "INSERT INTO [DAYLIGHTSAVING] ([ID_SOLUZIONE], [ID_DAYLIGHT], [DATETIME], [OFFSET]) values (";
                    strsql += _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString() + ",";
                    strsql += i + ",";
                    // DateTime and Offset are written as bare numeric literals. LoadDAYLIGHTSAVING
                    // reads them back as UInt32 and Int16, so an offset of -60 is written as -60
                    // and read back as -60.
                    strsql += _BRASATEC_Struct.Options.DaylightSavingItem[i].DateTime + ",";
                    strsql += _BRASATEC_Struct.Options.DaylightSavingItem[i].Offset;
                    strsql += ")";
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }

                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che carica la configurazione del DIALER legata ai DaylightSavingItem
        /// </summary>
        public static bool LoadDAYLIGHTSAVING(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {

                //Carico la configurazione generale
                string strsql = "";
                strsql += "SELECT * FROM [DAYLIGHTSAVING] ";
                // Rows of other solutions are not read.
                strsql += "WHERE ID_SOLUZIONE=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                // Rows are placed by their stored ID_DAYLIGHT, not by row order, so IDs 0 to 19
                // return to the slots they were saved from. Slots with no row keep their current
                // values. An ID beyond the array throws into the catch.
                if (dset.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        // The index comes from the data, so the array must be large enough for
                        // every stored ID_DAYLIGHT.
                        int Index = Convert.ToInt32(dr["ID_DAYLIGHT"]);
                        _BRASATEC_Struct.Options.DaylightSavingItem[Index].DateTime = Convert.ToUInt32(dr["DATETIME"]);
                        // A stored offset outside the Int16 range makes this conversion throw,
                        // which ends the load with a message.
                        _BRASATEC_Struct.Options.DaylightSavingItem[Index].Offset = Convert.ToInt16(dr["OFFSET"]);

                    }
                }
                mycmd = null;
                myda = null;
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che salva la configurazione del DIALER relativo ai comandi
        /// </summary>
        public static bool SaveDIALER (ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql;
            bool trovato = false;
            try
            {
                //Verifico se configurazione generale è già presente
                strsql = "";
                strsql += "SELECT * FROM DIALER ";
                // One dialer row is expected per solution.
                strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE;
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset); if (dset.Tables[0].Rows.Count == 0)
                    trovato = false;
                else
                    trovato = true;
                mycmd = null;
                myda = null;
                if (trovato)
                {
                    //Quando salvo la soluzione riutilizzo l'ID esistente
                    strsql = "";
                    strsql += "DELETE * FROM DIALER ";
                    strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE;
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }
                // The dialer configuration is a single row per solution, always with ID_DIALER 1.
                int index = 1;
                strsql = "";
                // Values must follow this column list in exactly the same order. Each appended
                // line below supplies the next entry, from ID_SOLUZIONE through NUMSMSREDIRECT.
                strsql += "INSERT INTO [DIALER] ([ID_SOLUZIONE], [ID_DIALER], [SERILANUMBER], [SIZE], [LANGUAGE], [SCHEMEVERSION], [PIN0], [PIN1], [PIN2], [IP], [GPRS], [GSM], [PSTN], [CRC], [PROGRAMMINGVERSION],[DELAYMISSINGPSTN], [MAINSFAULTDELAY], [CALLATTEMPTS], [REPEATMESSAGE], [VOLUMEVOCE], [VOLUMEDTMF], [VOLUMETONIINGPSTN], [PSTNPREFIX], [CHECKPSTN], [CHECKGSM], [CALLALLDIGITAL], [CALLALLVOCAL], [VOICEAFTERDIAL], [CONFIRMWITHKEY], [CHECKTONEONDIAL], [PULSEDIAL], [NOSIASTRINGS], [INVERTICID], [JAMMINGENABLED], [BUZZERBEEPANDBOOP], [BUZZERALARMANDFAULT], [LOGSUPERVISIONCALL], [ALARMRESTOREFOLLWINPUT], [BATTERYFAULTENABLE],[APNNAME], [USERAPN], [PASSAPN], [GREETING], [PORT], [DOMAINNAME], [USERNAME], [URLS_CLOUD], [SIAKEY], [SIA_MODEAES], [VOLUMEIN], [VOLUMEOUT], [VOLUMEBALANCE], [NUMSMSFORWARDING], [ADJUSTDATETIME], [CREDITTHRESHOLD], [CREDITCHECKPERIOD], [OPTION], [NUMSMSREDIRECT]) values (";
                strsql += _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString() + ",";
                strsql += index.ToString() + ",";
                // Numeric header fields go in as bare literals, using the default ToString of each
                // value.
                strsql += _BRASATEC_Struct.Header.SerialNumber.ToString() + ",";
                strsql += _BRASATEC_Struct.Header.Size.ToString() + ",";
                strsql += _BRASATEC_Struct.Header.Language.ToString() + ",";
                strsql += _BRASATEC_Struct.Header.SchemeVersion.ToString() + ",";
                // The three PINs are stored as quoted text, so leading zeros such as "0123"
                // survive.
                strsql += "'" + saveLabel(_BRASATEC_Struct.Header.Pin[0]) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Header.Pin[1]) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Header.Pin[2]) + "',";
                strsql += _BRASATEC_Struct.Header.CommChannels.IP.ToString() + ",";
                strsql += _BRASATEC_Struct.Header.CommChannels.GPRS.ToString() + ",";
                strsql += _BRASATEC_Struct.Header.CommChannels.GSM.ToString() + ",";
                strsql += _BRASATEC_Struct.Header.CommChannels.PSTN.ToString() + ",";
                strsql += _BRASATEC_Struct.Header.Crc.ToString() + ",";
                strsql += _BRASATEC_Struct.Header.ProgrammingVersion.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.DelayMissingPSTN.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.MainsFaultDelay.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.CallAttempts.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.RepeatMessage.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.VoiceVolume.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.DTMFVolume.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.PSTNInTonesVolume.ToString() + ",";
                // The PSTN prefix is text and quoted, so a leading '0' or '+' is kept.
                strsql += "'"+saveLabel(_BRASATEC_Struct.Options.PSTNprefix) + "',";
                strsql += _BRASATEC_Struct.Options.Flags.CheckPSTN.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.CheckGSM.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.CallAllDigital.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.CallAllVocal.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.VoiceAfterDial.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.ConfirmWithKey.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.CheckToneOnDial.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.PulseDial.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.NoSIAStrings.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.InvertiCID.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.JammingEnabled.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.BuzzerBeepAndBoop.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.BuzzerAlarmAndFault.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.LogSupervisionCall.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.AlarmRestoreFollowInput.ToString() + ",";
                strsql += _BRASATEC_Struct.Options.Flags.BatteryFaultEnable.ToString() + ",";
                // APN name, user and password are quoted text, with their apostrophes doubled.
                strsql += "'" + saveLabel(_BRASATEC_Struct.Gprs.APN_Name) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Gprs.User_APN) + "',";
                strsql += "'" + saveLabel(_BRASATEC_Struct.Gprs.Pass_APN) + "',";
                // Six empty strings fill GREETING, PORT, DOMAINNAME, USERNAME, URLS_CLOUD and
                // SIAKEY. LoadDialer does not read these six columns.
                strsql += "'',";
                strsql += "'',";
                strsql += "'',";
                strsql += "'',";
                strsql += "'',";
                strsql += "'',";
                // From here on the values are numeric again, in the column order SIA_MODEAES to
                // NUMSMSREDIRECT.
                strsql += _BRASATEC_Struct.Gprs.SIA_ModeAES.ToString()+",";
                strsql += _BRASATEC_Struct.Gsm.VolumeIn.ToString()+",";
                strsql += _BRASATEC_Struct.Gsm.VolumeOut.ToString()+",";
                strsql += _BRASATEC_Struct.Gsm.VolumeBalance.ToString()+",";
                strsql += _BRASATEC_Struct.Gsm.NumSmsForwarding.ToString()+",";
                strsql += _BRASATEC_Struct.Gsm.AdjustDateTime.ToString()+",";
                strsql += _BRASATEC_Struct.CreditCheck.CreditThreshold.ToString() + ",";
                strsql += _BRASATEC_Struct.CreditCheck.CreditCheckPeriod.ToString() + ",";
                strsql += _BRASATEC_Struct.CreditCheck.Option.ToString() + ",";
                // The last value has no trailing comma. Adding a column means appending a ',' here
                // and a matching name to the column list.
                strsql += _BRASATEC_Struct.CreditCheck.NumSmsRedirect.ToString();
                strsql += ")";

                mycmd = new OleDbCommand(strsql, miaConn);
                // The whole row goes in one command, after the old row was already deleted above.
                // A failed insert leaves the solution with no dialer row until the next successful
                // save.
                mycmd.ExecuteNonQuery();

                mycmd = null;
                dset = null;
                return true;
            }
            catch( Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che salva la configurazione del DIALER_CONTACT relativo ai Contact
        /// </summary>
        public static bool SaveCONTACT_COMPACT(ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql;
            bool trovato = false;
            try
            {

                //Verifico se configurazione generale è già presente
                strsql = "";
                strsql += "SELECT * FROM DIALER_CONTACT ";
                strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset); if (dset.Tables[0].Rows.Count == 0)
                    trovato = false;
                else
                    trovato = true;
                mycmd = null;
                myda = null;
                if (trovato)
                {
                    //Quando salvo la soluzione riutilizzo l'ID esistente
                    strsql = "";
                    strsql += "DELETE * FROM DIALER_CONTACT ";
                    strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }
                // All 32 contact rows are written, each slot index becoming ID_DIALER_CONTACT,
                // whether or not the slot is in use. Contact must hold at least 32 entries.
                for (int index = 0; index < 32; index++)
                {
                    strsql = "";
                    strsql += "INSERT INTO [DIALER_CONTACT] ([ID_SOLUZIONE], [ID_DIALER_CONTACT], [LABEL], [SUPERVISIONPERIOD], [SUPERVISIONSTART], [SUPERVISIONSTOP], [CODICECLIENTE], [TIPO], [NUMERO], [VOICEMSG], [CHANNEL], [BACKUPSMS], [IP], [PORT], [ENCRYPTION], [KEY], [SIAFLAGS_EVENTLABEL], [SIAFLAGS_IP2RX]) values (";
                    strsql += _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString() + ",";
                    strsql += index.ToString() + ",";
                    strsql += "'" + saveLabel(_BRASATEC_Struct.Contact[index].Label) + "',";
                    strsql += _BRASATEC_Struct.Contact[index].SupervisionPeriod.ToString() + ",";
                    strsql += _BRASATEC_Struct.Contact[index].SupervisionStartTime.ToString() + ",";
                    strsql += _BRASATEC_Struct.Contact[index].SupervisionStopTime.ToString() + ",";
                    strsql += "'" + saveLabel(_BRASATEC_Struct.Contact[index].AccountCode) + "',";
                    strsql += _BRASATEC_Struct.Contact[index].Type.ToString() + ",";
                    strsql += "'" + saveLabel(_BRASATEC_Struct.Contact[index].Number) + "',";
                    strsql += _BRASATEC_Struct.Contact[index].SupervisionVoiceMsg.ToString() + ",";
                    strsql += _BRASATEC_Struct.Contact[index].Options.channel.ToString() + ",";
                    strsql += _BRASATEC_Struct.Contact[index].Options.backupSMS.ToString() + ",";
                    // IP is written as a bare number and read back by LoadCONTACT_COMPACT with
                    // Convert.ToUInt32.
                    strsql += _BRASATEC_Struct.Contact[index].IP.ToString() + ",";
                    strsql += _BRASATEC_Struct.Contact[index].Port.ToString() + ",";
                    strsql += _BRASATEC_Struct.Contact[index].Encryption.ToString() + ",";
                    // Null characters are stripped from the key before quoting, so a key padded
                    // with '\0' after "ab" is stored as "ab". Replace is called on Key directly,
                    // so a null key throws into the catch.
                    strsql += "'" + saveLabel(_BRASATEC_Struct.Contact[index].Key.Replace("\0","")) + "',";
                    strsql += _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_EventLabel.ToString() + ",";
                    strsql += _BRASATEC_Struct.Contact[index].SIA_Flags.SIA_IP2RX.ToString();
                    strsql += ")";
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }

                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Raddoppia gli apici della stringa per l'uso in un'istruzione SQL
        /// </summary>
        public static string saveLabel(string label)
        {
            string ret="";
                
            try
            {
                // Doubling each single quote keeps the text inside a quoted SQL literal: it's
                // becomes it''s. A null label makes IndexOf throw; the catch leaves ret at null,
                // and callers then concatenate it as an empty literal.
                ret = label;
                if (ret.IndexOf("'") >= 0)
                    ret=ret.Replace("'", "''");
                                
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Funzione che salva la configurazione del DIALER PARAM relativo ai Parametri
        /// </summary>
        public static bool SavePARAM(ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql;
            bool trovato = false;
            try
            {

                //Verifico se configurazione generale è già presente
                strsql = "";
                strsql += "SELECT * FROM PARAM ";
                strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset); if (dset.Tables[0].Rows.Count == 0)
                    trovato = false;
                else
                    trovato = true;
                mycmd = null;
                myda = null;
                if (trovato)
                {
                    //Quando salvo la soluzione riutilizzo l'ID esistente
                    strsql = "";
                    strsql += "DELETE * FROM PARAM ";
                    strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }

                // One command object is reused for every insert, and only its text changes per
                // row.
                mycmd = new OleDbCommand();
                mycmd.Connection = miaConn;
                // Four parameter rows are written, ID_PARAM 0 to 3, so CreditCheck.Param needs at
                // least four entries.
                for (int index = 0; index < 4; index++)
                {
                    strsql = "";
                    strsql += "INSERT INTO [PARAM] ([ID_SOLUZIONE], [ID_PARAM], [REQUESTNUMBER], [REQUESTMESSAGE], [ANSWERNUMBER], [ANSWERMESSAGE], [USECMD], [REQMODESMS], [REPMODESMS], [ENABLED], [REQUESTUSSD], [REQUESTSMS], [REQUESTCALL], [RESPCALLSMS]) values (";
                    strsql += _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString() + ",";
                    strsql += index.ToString() + ",";
                    // The four number and message fields are quoted text. The eight flags that
                    // follow are bare numbers.
                    strsql += "'" + saveLabel(_BRASATEC_Struct.CreditCheck.Param[index].RequestNumber) + "',";
                    strsql += "'" + saveLabel(_BRASATEC_Struct.CreditCheck.Param[index].RequestMessage) + "',";
                    strsql += "'" + saveLabel(_BRASATEC_Struct.CreditCheck.Param[index].AnswerNumber) + "',";
                    strsql += "'" + saveLabel(_BRASATEC_Struct.CreditCheck.Param[index].AnswerMessage) + "',";
                    strsql += _BRASATEC_Struct.CreditCheck.Param[index].Flags.UseCmd.ToString() + ",";
                    strsql += _BRASATEC_Struct.CreditCheck.Param[index].Flags.ReqModeSms.ToString() + ",";
                    strsql += _BRASATEC_Struct.CreditCheck.Param[index].Flags.RepModeSms.ToString() + ",";
                    strsql += _BRASATEC_Struct.CreditCheck.Param[index].Flags.Enabled.ToString() + ",";
                    strsql += _BRASATEC_Struct.CreditCheck.Param[index].Flags.RequestUssd.ToString() + ",";
                    strsql += _BRASATEC_Struct.CreditCheck.Param[index].Flags.RequestSms.ToString() + ",";
                    strsql += _BRASATEC_Struct.CreditCheck.Param[index].Flags.RequestCall.ToString() + ",";
                    strsql += _BRASATEC_Struct.CreditCheck.Param[index].Flags.RespCallSms.ToString();
                    strsql += ")";
                    mycmd.CommandText = strsql;
                    mycmd.ExecuteNonQuery();
                }

                mycmd = null;
                dset = null;

                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che salva la configurazione del DIALER IO relativo ai Parametri
        /// </summary>
        public static bool SaveIO(ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql;
            bool trovato = false;
            try
            {

                //Verifico se configurazione generale è già presente
                strsql = "";
                strsql += "SELECT * FROM [IO] ";
                strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset); if (dset.Tables[0].Rows.Count == 0)
                    trovato = false;
                else
                    trovato = true;
                mycmd = null;
                myda = null;
                if (trovato)
                {
                    //Quando salvo la soluzione riutilizzo l'ID esistente
                    strsql = "";
                    strsql += "DELETE * FROM [IO] ";
                    strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }

                mycmd = new OleDbCommand();
                mycmd.Connection = miaConn;
                // Eight IO rows are written, ID_IO 0 to 7, one per TerminalBlockIO entry.
                for (int index = 0; index < 8; index++)
                {
                    strsql = "";
                    strsql += "INSERT INTO [IO] ([ID_SOLUZIONE], [ID_IO], [DELETEALARMCALL], [DELETEFAULTCALL], [DELETEOTHERCALL], [DISABLEALARMCALL], [DISABLEFAULTCALL], [DISABLEOTHERCALL], [FORCINGCELLULAR], [FORCINGPSTN], [REARM], [UNUSED], [MASKINFUNCT], [THRESHOLDS0],[THRESHOLDS1], [THRESHOLDS2], [MONOSTABLEDURATION], [DIRECTION], [PULLUP], [POLARITY], [SUPERVISION]) values (";
                    strsql += _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString() + ",";
                    strsql += index.ToString()+",";
                    // The separate MaskInFunct fields and the combined MaskInFunct value are each
                    // stored in their own column, and LoadIO restores each from that column
                    // without deriving one from the other.
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.deleteAlarmCalls + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.deleteFaultCalls + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.deleteOtherCalls + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.disableAlarmCalls + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.disableFaultCalls + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.disableOtherCalls + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.forcingCellular + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.forcingPSTN + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.rearm + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.unused + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].MaskInFunct.MaskInFunct + ",";
                    // Three thresholds go to THRESHOLDS0 to THRESHOLDS2, so Config.thresholds
                    // needs at least three entries.
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].Config.thresholds[0] + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].Config.thresholds[1] + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].Config.thresholds[2] + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].Config.monostableDuration + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].Config.attribs.direction + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].Config.attribs.pullup + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].Config.attribs.polarity + ",";
                    strsql += _BRASATEC_Struct.TerminalBlockIO[index].Config.attribs.supervision.ToString();
                    strsql += ")";
                    mycmd.CommandText = strsql;
                    mycmd.ExecuteNonQuery();
                }

                mycmd = null;
                dset = null;

                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che salva la configurazione del DIALER EVENT relativo alle azioni
        /// </summary>
        public static bool SaveEVENT(ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql;
            bool trovato = false;
            try
            {

                //Verifico se configurazione generale è già presente
                strsql = "";
                strsql += "SELECT * FROM [EVENT] ";
                strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset); if (dset.Tables[0].Rows.Count == 0)
                    trovato = false;
                else
                    trovato = true;
                mycmd = null;
                myda = null;
                if (trovato)
                {
                    //Quando salvo la soluzione riutilizzo l'ID esistente
                    strsql = "";
                    strsql += "DELETE * FROM [EVENT] ";
                    strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }

                mycmd = new OleDbCommand();
                mycmd.Connection = miaConn;
                // Thirty-two event rows are written, ID_EVENT 0 to 31.
                for (int index = 0; index < 32; index++)
                {
                    strsql = "";
                    // WHERE is an SQL reserved word, so the bracketed [WHERE] in the column list
                    // is required. LoadEVENT reads the column by the same name.
                    strsql += "INSERT INTO [EVENT] ([ID_SOLUZIONE], [ID_EVENT], [VOICEMSG0], [VOICEMSG1], [VOICEMSG2], [VOICEMSG3], [CIDEVENTCODE], [SIAACTEVENTCODE], [SIARESTEVENTCODE], [MASKCONTACTS], [EVENT], [IDXSMS], [OUTPUT], [WHERE], [WHO], [WHICH]) values (";
                    strsql += _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString() + ",";
                    strsql += index.ToString() + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].VoiceMsg[0] + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].VoiceMsg[1] + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].VoiceMsg[2] + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].VoiceMsg[3] + ",";
                    // The CID and SIA event codes are text and quoted. The rest of the row is
                    // numeric.
                    strsql += "'" + saveLabel(_BRASATEC_Struct.EventAction[index].CIDeventCode) + "',";
                    strsql += "'" + saveLabel(_BRASATEC_Struct.EventAction[index].SIAactEventCode) + "',";
                    strsql += "'" + saveLabel(_BRASATEC_Struct.EventAction[index].SIArestEventCode) + "',";
                    strsql += _BRASATEC_Struct.EventAction[index].MaskContacts + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].Event + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].IdxSms + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].Output + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].Where + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].Who + ",";
                    strsql += _BRASATEC_Struct.EventAction[index].Which ;
                    strsql += ")";
                    mycmd.CommandText = strsql;
                    mycmd.ExecuteNonQuery();
                }

                mycmd = null;
                dset = null;

                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Funzione che salva la configurazione degli SMS del DIALER
        /// </summary>
        public static bool SaveDialerSms(ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql;
            bool trovato = false;
            try
            {

                //Verifico se configurazione generale è già presente
                strsql = "";
                strsql += "SELECT * FROM DIALERSMS ";
                strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset); if (dset.Tables[0].Rows.Count == 0)
                    trovato = false;
                else
                    trovato = true;
                mycmd = null;
                myda = null;
                if (trovato)
                {
                    //Quando salvo la soluzione riutilizzo l'ID esistente
                    strsql = "";
                    strsql += "DELETE * FROM DIALERSMS ";
                    strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }

                mycmd = new OleDbCommand();
                mycmd.Connection = miaConn;
                // Thirty-two SMS rows are written, ID_SMS 0 to 31, including empty ones.
                for (int index = 0; index < 32; index++)
                {
                    strsql = "";
                    strsql += "INSERT INTO [DIALERSMS] ([ID_SOLUZIONE], [ID_SMS], [LABEL], [TESTO]) values (";
                    strsql += _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString() + ",";
                    strsql += index.ToString() + ",";
                    // Label and text are both quoted with apostrophes doubled, so message text may
                    // contain them.
                    strsql += "'" + saveLabel(_BRASATEC_Struct.Sms[index].Label )+ "',";
                    strsql += "'" + saveLabel( _BRASATEC_Struct.Sms[index].Text )+ "'";
                    strsql += ")";
                    mycmd.CommandText = strsql;
                    mycmd.ExecuteNonQuery();
                }

                mycmd = null;
                dset = null;

                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che salva la configurazione dei messaggi vocali del DIALER
        /// </summary>
        public static bool SaveDialerVoiceMsg(ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            string strsql;
            bool trovato = false;
            try
            {

                //Verifico se configurazione generale è già presente
                strsql = "";
                strsql += "SELECT * FROM DIALERVOICEMSG ";
                strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset); if (dset.Tables[0].Rows.Count == 0)
                    trovato = false;
                else
                    trovato = true;
                mycmd = null;
                myda = null;
                if (trovato)
                {
                    //Quando salvo la soluzione riutilizzo l'ID esistente
                    strsql = "";
                    strsql += "DELETE * FROM DIALERVOICEMSG ";
                    strsql += " WHERE ID_SOLUZIONE=" + _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString();
                    mycmd = new OleDbCommand(strsql, miaConn);
                    mycmd.ExecuteNonQuery();
                }

                mycmd = new OleDbCommand();
                mycmd.Connection = miaConn;
                // One hundred voice message rows are written, ID_MSG 0 to 99, so VoiceMsg needs at
                // least 100 entries.
                for (int index = 0; index < 100; index++)
                {
                    strsql = "";
                    strsql += "INSERT INTO [DIALERVOICEMSG] ([ID_SOLUZIONE], [ID_MSG], [LABEL], [ADDR_INIZIO], [ADDR_FINE], [CODIFICA], [MSG]) values (";
                    strsql += _BRASATEC_Struct.Soluzione.ID_SOLUZIONE.ToString() + ",";
                    strsql += index.ToString() + ",";
                    strsql += "'" +saveLabel( _BRASATEC_Struct.VoiceMsg[index].Label )+ "',";
                    // Start, End and Encoding are bare numbers and are read back as UInt32, UInt32
                    // and UInt16.
                    strsql += _BRASATEC_Struct.VoiceMsg[index].Start + ",";
                    strsql += _BRASATEC_Struct.VoiceMsg[index].End + ",";
                    strsql += _BRASATEC_Struct.VoiceMsg[index].Encoding + ",";
                    // Samples are written as a hex binary literal: BitConverter gives "0A-FF-01"
                    // for the bytes 10, 255 and 1, and removing the dashes leaves 0x0AFF01. A null
                    // or empty sample array is stored as 0x00, a single zero byte, which
                    // LoadDialerVoiceMsg turns back into null.
                    if (_BRASATEC_Struct.VoiceMsg[index].Samples != null)
                        if (_BRASATEC_Struct.VoiceMsg[index].Samples.Length != 0)
                            strsql += "0x" + BitConverter.ToString(_BRASATEC_Struct.VoiceMsg[index].Samples).Replace("-", "");
                        else
                            strsql += "0x00";
                    else
                        strsql += "0x00";
                    strsql += ")";
                    mycmd.CommandText = strsql;
                    mycmd.ExecuteNonQuery();
                }

                mycmd = null;
                dset = null;

                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Converte un byte[] in una stringa esadecima
        /// </summary>
        public static string BufferToString(byte[] buffer)
        {
            // Builds a single-quoted text of the bytes, each converted from base 10 to base 16 by
            // ConvertAny2Any and followed by a '-'.
            string mystring = "'";
            foreach (byte myByte in buffer)
            {
                string newstring = BRASATEC_Function.ConvertAny2Any(myByte.ToString(), 10, 16);
                mystring = mystring + newstring + "-";
            }
            // Removes the '-' left after the last byte before the closing quote is added.
            mystring = mystring.Substring(0, mystring.Length - 1);
            mystring += "'";

            return mystring;
        }
        /// <summary>
        /// Convert string esadecimale in un byte[] 
        /// </summary>
        public static byte[] StringToBuffer(string val, int len)
        {
            byte[] pbyte = new byte[len];
            // The reverse of BufferToString, without the quotes: the text is split on '-' and
            // exactly len pieces are parsed from base 16. Fewer pieces than len makes the indexing
            // throw, and pieces beyond len are ignored.
            string[] myDigits = val.Split(new char[] { '-' });
            for (int i = 0; i < len; i++)
            {
                // Each piece must convert to a value from 0 to 255, or Convert.ToByte throws.
                // Nothing here catches it.
                byte a = Convert.ToByte( BRASATEC_Function.ConvertAny2Any(myDigits[i].ToString(), 16, 10));
                pbyte[i] = a;
            }
            return pbyte;
        }

        /// <summary>
        /// Funzione che aggiorna la lingua nel data base
        /// </summary>
        public static bool UpdateLanguage(string lingua, OleDbConnection _miaConn)
        {
            OleDbConnection miaConn =  _miaConn ;

            try
            {
                OleDbCommand mycmd;

                string strsql = "";
                strsql = "";
                // There is no WHERE clause, so every ApplicationSetting row gets the new language.
                // The IDAS=1 updates above target a single row.
                strsql += "UPDATE [ApplicationSetting] SET LINGUA='" + saveLabel(lingua) + "'";

                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();
                mycmd = null;
                return true;

            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Funzione che aggiorna l'ID della lingua nel data base
        /// </summary>
        public static bool UpdateLSTL(int ID, OleDbConnection _miaConn)
        {
            OleDbConnection miaConn = _miaConn;

            try
            {
                OleDbCommand mycmd;

                string strsql = "";
                strsql = "";
                // LSTL is written as a number to every settings row. LoadLSTL reads it back from
                // the first row.
                strsql += "UPDATE [ApplicationSetting] SET LSTL=" + ID.ToString();

                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();
                mycmd = null;
                return true;

            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Schema change on the caller's connection: retypes COMMONLINE.VERIFICATIONCHECKTIME as
        /// INTEGER. Failures are reported only as false.
        /// </summary>
        public static bool UpdateVERIFICATIONCHECKTIME( OleDbConnection _miaConn)
        {
            OleDbConnection miaConn = _miaConn;
            try
            {
                OleDbCommand mycmd;

                string strsql = "";
                strsql = "";
                // Changes the column type in place, so the values in it must convert to INTEGER
                // for the statement to succeed.
                strsql += "ALTER TABLE [COMMONLINE] ALTER COLUMN [VERIFICATIONCHECKTIME] INTEGER" ;

                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();
                mycmd = null;
                return true;

            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Schema change on the caller's connection that adds EXTENDEDDATAINDEX to DEVICE and sets
        /// it to 0 on every existing row.
        /// </summary>
        public static bool UpdateDEVICE(OleDbConnection _miaConn)
        {
            OleDbConnection miaConn = _miaConn;
            try
            {
                OleDbCommand mycmd;

                string strsql = "";
                strsql = "";
                // Adding the column first and then setting it to 0 gives existing devices a
                // defined value. If the column already exists, the ALTER throws, the UPDATE is
                // skipped and false is returned.
                strsql += "ALTER TABLE [DEVICE] ADD [EXTENDEDDATAINDEX] BYTE";
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();
                strsql = "";
                strsql += "UPDATE [DEVICE] SET [EXTENDEDDATAINDEX] = 0";
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();
                mycmd = null;
                return true;

            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Creates DIALER_CONTACT with solution, cluster and node key columns. Any error, including
        /// an existing table, is swallowed and gives false.
        /// </summary>
        private static bool CreateTable_DIALER_CONTACT(OleDbConnection myConn)
        {
            OleDbCommand mycmd = null;
            bool ret = false;
            try
            {
                string strsql = "";

                strsql = "CREATE TABLE [DIALER_CONTACT] (";
                strsql += " [ID_SOLUZIONE] LONG DEFAULT 0,";
                strsql += " [ID_CLUSTER] LONG DEFAULT 0,";
                strsql += " [ID_NODO] LONG DEFAULT 0,";
                strsql += " [ID_DIALER_CONTACT] LONG DEFAULT 0,";
                strsql += " [LABEL] Text(255), ";
                strsql += " [SUPERVISIONTIME] LONG DEFAULT 0,";
                strsql += " [CODICECLIENTE] Text(50),";
                strsql += " [TIPO] BYTE DEFAULT 0,";
                strsql += " [NUMERO] Text(50),";
                strsql += " [ACTIONONRECOGNIZED] BYTE DEFAULT 0,";
                strsql += " [CHANNEL] BYTE DEFAULT 0,";
                strsql += " [BACKUPSMS] BYTE DEFAULT 0,";
                strsql += " [IP] FLOAT DEFAULT 0,";
                strsql += " [PORT] LONG DEFAULT 0,";
                strsql += " [ENCRYPTION] BYTE DEFAULT 0,";
                strsql += " [KEY] Text(50),";
                strsql += " [SIAFLAGS] BYTE DEFAULT 0)";
                mycmd = new OleDbCommand(strsql, myConn);
                mycmd.ExecuteNonQuery();
                mycmd = null;
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Funzione che aggiorna il campo RQP dell'utente nel data base
        /// </summary>
        public static bool UpdateUSER_RQP(string RQP,int ID, OleDbConnection _miaConn)
        {
            OleDbConnection miaConn = _miaConn;

            try
            {
                OleDbCommand mycmd;

                string strsql = "";
                strsql = "";
                // RQP is encrypted over the three-digit ID prefix, the same scheme SalvaUtente
                // uses: ID 12 encrypts "012" followed by RQP. Only the row with that IDUSER
                // changes.
                strsql += "UPDATE [USERS] SET RQP='" + BRASATEC_Function.EncryptString(ID.ToString("000") + RQP)  +"' WHERE IDUSER=" + ID.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                mycmd.ExecuteNonQuery();
                mycmd = null;
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Load il valore ID della lingua.
        /// </summary>
        public static bool LoadLSTL(ref int ID, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";

                strsql += "SELECT * FROM [ApplicationSetting] ";
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                // An empty settings table gives -1, and the method still reports success.
                if (dset.Tables[0].Rows.Count == 0)
                {
                    ID = -1 ;
                }
                else
                {
                    // Only the first row is read. A null LSTL reads as an empty string, which
                    // fails to parse, so the catch shows a message and also sets -1.
                    ID = Convert.ToInt32(dset.Tables[0].Rows[0]["LSTL"].ToString());
                }
                mycmd = null;
                myda = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                ID = -1 ;
                return false;
            }
        
        }
        /// <summary>
        /// Carica l'acronimo della lingua.
        /// </summary>
        public static bool LoadLanguage(ref string Lingua, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";

                strsql += "SELECT * FROM [ApplicationSetting] ";
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                if (dset.Tables[0].Rows.Count == 0)
                {
                    Lingua = "" ;
                }
                else
                {
                    // Only the first row is read. A null LINGUA becomes "", because the string
                    // form of a database null is empty.
                    Lingua = dset.Tables[0].Rows[0]["LINGUA"].ToString() ;
                }
                mycmd = null;
                myda = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                Lingua = "" ;
                return false;
            }
        }

        /// <summary>
        /// Funzione che salva ReportINT su DB Report
        /// </summary>
        public static bool SaveReportInt(ref Brasatec_Struct _BRASATEC_Struct, OleDbConnection miaConn, int ID_SOLUZIONE)
        {
            return true;
        }

        /// <summary>
        /// Funzione che carica la configurazione del DIALER dal datebase REPORT_INT
        /// </summary>
        public static bool LoadReportInt(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            return true;
        }
        /// <summary>
        /// Funzione che carica la soluzione dal datebase SOLUZIONI
        /// </summary>
        public static bool LoadSoluzione(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";
                strsql += "SELECT * FROM SOLUZIONI ";
                strsql += " WHERE ID_SOLUZIONE=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                if (dset.Tables[0].Rows.Count > 0)
                {
                    // The filter is on the key, so normally one row matches. If several do, the
                    // last row's values win. With no row the structure is untouched and the result
                    // is still true.
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        _BRASATEC_Struct.Soluzione.ID_SOLUZIONE = Convert.ToInt32(dr["ID_SOLUZIONE"]);
                        // Convert.ToString turns a database null into "", so empty text columns
                        // load as empty strings.
                        _BRASATEC_Struct.Soluzione.NUM_SOLUZIONE = Convert.ToString(dr["NUM_SOLUZIONE"]);
                        _BRASATEC_Struct.Soluzione.DESCRIZIONE = Convert.ToString(dr["DESCRIZIONE"]);
                        _BRASATEC_Struct.Soluzione.BRAND = Convert.ToString(dr["BRAND"]);
                        _BRASATEC_Struct.Soluzione.EMAIL = Convert.ToString(dr["EMAIL"]);
                        _BRASATEC_Struct.Soluzione.TELEFONO1 = Convert.ToString(dr["TELEFONO1"]);
                        _BRASATEC_Struct.Soluzione.TELEFONO2 = Convert.ToString(dr["TELEFONO2"]);
                        _BRASATEC_Struct.Soluzione.INDIRIZZO = Convert.ToString(dr["INDIRIZZO"]);
                        _BRASATEC_Struct.Soluzione.NOTE = Convert.ToString(dr["NOTE"]);
                        // A null MANUALNETWORK makes Convert.ToInt32 throw, which ends the load
                        // with a message prefixed "LoadSoluzione".
                        _BRASATEC_Struct.Soluzione.ManualNetwork = Convert.ToInt32(dr["MANUALNETWORK"]);
                    }
                }
                mycmd = null;
                myda = null;
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("LoadSoluzione" + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Opens the configured file only to obtain the full connection string, then closes it,
        /// because the compaction takes that string as its source and needs the file closed.
        /// </summary>
        public static void Compatta()
        {
            OleDbConnection miaConn = new OleDbConnection();
            if (Database.ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
            {
                // The string is read while the connection is open, after ApriChiudiConnessione has
                // built it.
                string ConnStr=miaConn.ConnectionString;
                miaConn.Close() ;
                Database.CompactAccessDB(ConnStr, Brasatec_General.PathDataDB());
            }
        }
        public static void CompactAccessDB(string connectionString, string mdwfilename)
        {
            try
            {
                object[] oParams;
                // Creates the JRO JetEngine COM object by ProgID and calls CompactDatabase
                // late-bound through reflection, so no compile-time interop reference is involved.
                object objJRO = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
                // The compacted copy goes to a fixed temporary path, with engine type 5 (the Jet
                // 4.0 format). CompactDatabase fails if that file already exists.
                oParams = new object[] { connectionString, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\tempdb.mdb;Jet OLEDB:Engine Type=5" };
                objJRO.GetType().InvokeMember("CompactDatabase", System.Reflection.BindingFlags.InvokeMethod, null, objJRO, oParams);
                // The original file is deleted and the copy moved into its place. A failure
                // between these two steps leaves only the temporary copy.
                File.Delete(mdwfilename);
                File.Move("C:\\tempdb.mdb", mdwfilename);
                Marshal.ReleaseComObject(objJRO);
                objJRO = null;
            }
            catch (Exception exc)
            {
                // Errors from any step are shown to the user. Nothing is returned to tell the
                // caller.
                System.Windows.MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Shared global data. SaveProgrammazione and LoadProgrammazione replace it with their
        /// argument before running their steps, and it starts as a new instance.
        /// </summary>
        public static globaldatatype _DatiGlobali = new globaldatatype();
        /// <summary>
        /// Funzione che carica la configurazione del DIALER dal datebase DIALER
        /// </summary>
        public static bool LoadDialer(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";
                strsql += "SELECT * FROM DIALER ";
                strsql += " WHERE ID_SOLUZIONE=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                // Values are assigned with narrowing conversions such as Convert.ToByte. A stored
                // number out of range, e.g. 300 for a byte field, throws OverflowException, and
                // the rest of the load is skipped after the message.
                if (dset.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        // The column name SERILANUMBER is spelled the same way in SaveDIALER's
                        // column list, so reading and writing stay in step.
                        _BRASATEC_Struct.Header.SerialNumber = Convert.ToUInt32(dr["SERILANUMBER"]);
                        _BRASATEC_Struct.Header.Language = Convert.ToByte(dr["LANGUAGE"]);
                        _BRASATEC_Struct.Header.Size = Convert.ToUInt32(dr["SIZE"]);
                        _BRASATEC_Struct.Header.ProgrammingVersion = Convert.ToUInt32(dr["PROGRAMMINGVERSION"]);
                        _BRASATEC_Struct.Header.SchemeVersion = Convert.ToByte(dr["SCHEMEVERSION"]);
                        _BRASATEC_Struct.Header.Crc = Convert.ToUInt32(dr["CRC"]);
                        _BRASATEC_Struct.Header.Pin[0] = Convert.ToString(dr["PIN0"]);
                        _BRASATEC_Struct.Header.Pin[1] = Convert.ToString(dr["PIN1"]);
                        _BRASATEC_Struct.Header.Pin[2] = Convert.ToString(dr["PIN2"]);
                        _BRASATEC_Struct.Header.CommChannels.IP = Convert.ToByte(dr["IP"]);
                        _BRASATEC_Struct.Header.CommChannels.GPRS = Convert.ToByte(dr["GPRS"]);
                        _BRASATEC_Struct.Header.CommChannels.GSM = Convert.ToByte(dr["GSM"]);
                        _BRASATEC_Struct.Header.CommChannels.PSTN = Convert.ToByte(dr["PSTN"]);
                        _BRASATEC_Struct.Options.DelayMissingPSTN = Convert.ToUInt16(dr["DELAYMISSINGPSTN"]);
                        _BRASATEC_Struct.Options.MainsFaultDelay = Convert.ToUInt16(dr["MAINSFAULTDELAY"]);
                        _BRASATEC_Struct.Options.CallAttempts = Convert.ToByte(dr["CALLATTEMPTS"]);
                        _BRASATEC_Struct.Options.RepeatMessage = Convert.ToByte(dr["REPEATMESSAGE"]);
                        _BRASATEC_Struct.Options.VoiceVolume = Convert.ToByte(dr["VOLUMEVOCE"]);
                        _BRASATEC_Struct.Options.DTMFVolume = Convert.ToByte(dr["VOLUMEDTMF"]);
                        _BRASATEC_Struct.Options.PSTNInTonesVolume = Convert.ToByte(dr["VOLUMETONIINGPSTN"]);
                        // Convert.ToString gives "" for a null prefix rather than throwing.
                        _BRASATEC_Struct.Options.PSTNprefix = Convert.ToString(dr["PSTNPREFIX"]);
                        _BRASATEC_Struct.Options.Flags.CheckPSTN = Convert.ToByte(dr["CHECKPSTN"]);
                        _BRASATEC_Struct.Options.Flags.CheckGSM = Convert.ToByte(dr["CHECKGSM"]);
                        _BRASATEC_Struct.Options.Flags.CallAllDigital = Convert.ToByte(dr["CALLALLDIGITAL"]);
                        _BRASATEC_Struct.Options.Flags.CallAllVocal = Convert.ToByte(dr["CALLALLVOCAL"]);
                        _BRASATEC_Struct.Options.Flags.VoiceAfterDial = Convert.ToByte(dr["VOICEAFTERDIAL"]);
                        _BRASATEC_Struct.Options.Flags.ConfirmWithKey = Convert.ToByte(dr["CONFIRMWITHKEY"]);
                        _BRASATEC_Struct.Options.Flags.CheckToneOnDial = Convert.ToByte(dr["CHECKTONEONDIAL"]);
                        _BRASATEC_Struct.Options.Flags.PulseDial = Convert.ToByte(dr["PULSEDIAL"]);
                        _BRASATEC_Struct.Options.Flags.NoSIAStrings = Convert.ToByte(dr["NOSIASTRINGS"]);
                        _BRASATEC_Struct.Options.Flags.InvertiCID = Convert.ToByte(dr["INVERTICID"]);
                        _BRASATEC_Struct.Options.Flags.JammingEnabled = Convert.ToByte(dr["JAMMINGENABLED"]);
                        _BRASATEC_Struct.Options.Flags.BuzzerBeepAndBoop = Convert.ToByte(dr["BUZZERBEEPANDBOOP"]);
                        _BRASATEC_Struct.Options.Flags.BuzzerAlarmAndFault = Convert.ToByte(dr["BUZZERALARMANDFAULT"]);
                        _BRASATEC_Struct.Options.Flags.LogSupervisionCall = Convert.ToByte(dr["LOGSUPERVISIONCALL"]);
                        _BRASATEC_Struct.Options.Flags.AlarmRestoreFollowInput = Convert.ToByte(dr["ALARMRESTOREFOLLWINPUT"]);
                        _BRASATEC_Struct.Options.Flags.BatteryFaultEnable = Convert.ToByte(dr["BATTERYFAULTENABLE"]);
                        _BRASATEC_Struct.Gprs.APN_Name = Convert.ToString(dr["APNNAME"]);
                        _BRASATEC_Struct.Gprs.User_APN = Convert.ToString(dr["USERAPN"].ToString());
                        _BRASATEC_Struct.Gprs.Pass_APN = Convert.ToString(dr["PASSAPN"].ToString());
                        _BRASATEC_Struct.Gsm.VolumeIn = Convert.ToByte(dr["VOLUMEIN"]);
                        _BRASATEC_Struct.Gsm.VolumeOut = Convert.ToByte(dr["VOLUMEOUT"]);
                        _BRASATEC_Struct.Gsm.VolumeBalance = Convert.ToByte(dr["VOLUMEBALANCE"]);
                        _BRASATEC_Struct.Gsm.NumSmsForwarding = Convert.ToByte(dr["NUMSMSFORWARDING"]);
                        _BRASATEC_Struct.Gsm.AdjustDateTime = Convert.ToByte(dr["ADJUSTDATETIME"]);
                        _BRASATEC_Struct.CreditCheck.CreditThreshold = Convert.ToByte(dr["CREDITTHRESHOLD"]);
                        _BRASATEC_Struct.CreditCheck.CreditCheckPeriod = Convert.ToByte(dr["CREDITCHECKPERIOD"]);
                        _BRASATEC_Struct.CreditCheck.NumSmsRedirect = Convert.ToByte(dr["NUMSMSREDIRECT"]);
                        // OPTION is read after NUMSMSREDIRECT, but each assignment stands alone,
                        // so the order of these lines does not matter.
                        _BRASATEC_Struct.CreditCheck.Option = Convert.ToByte(dr["OPTION"]);
                    }
                }
                mycmd = null;
                myda = null;
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che carica gli SMS del DIALER dal datebase DIALERSMS
        /// </summary>
        public static bool LoadDialerSms(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";
                strsql += "SELECT * FROM DIALERSMS ";
                strsql += " WHERE ID_SOLUZIONE=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                if (dset.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        // ID_SMS selects the slot, 0 to 31 as written by SaveDialerSms.
                        int Index = Convert.ToInt32(dr["ID_SMS"]);
                        _BRASATEC_Struct.Sms[Index].Label = Convert.ToString(dr["LABEL"]);
                        _BRASATEC_Struct.Sms[Index].Text = Convert.ToString(dr["TESTO"]);

                    }
                }
                mycmd = null;
                myda = null;
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che carica i messaggi vocali del DIALER dal datebase DIALERVOICEMSG
        /// </summary>
        public static bool LoadDialerVoiceMsg(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";
                strsql += "SELECT * FROM DIALERVOICEMSG ";
                strsql += " WHERE ID_SOLUZIONE=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                if (dset.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        // ID_MSG selects one of the 100 voice message slots.
                        int Index = Convert.ToInt32(dr["ID_MSG"]);
                        _BRASATEC_Struct.VoiceMsg[Index].Label = Convert.ToString(dr["LABEL"]);
                        _BRASATEC_Struct.VoiceMsg[Index].Start = Convert.ToUInt32(dr["ADDR_INIZIO"]);
                        _BRASATEC_Struct.VoiceMsg[Index].End = Convert.ToUInt32(dr["ADDR_FINE"]);
                        _BRASATEC_Struct.VoiceMsg[Index].Encoding = Convert.ToUInt16(dr["CODIFICA"]);
                        // A null MSG leaves the slot's previous Samples in place.
                        if (!Convert.IsDBNull(dr["MSG"]))
                            _BRASATEC_Struct.VoiceMsg[Index].Samples = (byte[])dr["MSG"];

                        // A one-byte array is the 0x00 placeholder that SaveDialerVoiceMsg writes
                        // for empty samples, so it is turned back into null.
                        if (_BRASATEC_Struct.VoiceMsg[Index].Samples.Length == 1)
                            _BRASATEC_Struct.VoiceMsg[Index].Samples = null;

                    }
                }
                mycmd = null;
                myda = null;
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Fills EventAction slots from the EVENT rows of one solution, placing each row by its
        /// ID_EVENT. Failures are shown and return false.
        /// </summary>
        public static bool LoadEVENT(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";
                strsql += "SELECT * FROM EVENT ";
                strsql += " WHERE ID_SOLUZIONE=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                if (dset.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        // Slots 0 to 31 match the rows SaveEVENT writes. Slots without a row keep
                        // their values.
                        int Index = Convert.ToInt32(dr["ID_EVENT"]);
                        _BRASATEC_Struct.EventAction[Index].VoiceMsg[0] = Convert.ToByte(dr["VOICEMSG0"]);
                        _BRASATEC_Struct.EventAction[Index].VoiceMsg[1] = Convert.ToByte(dr["VOICEMSG1"]);
                        _BRASATEC_Struct.EventAction[Index].VoiceMsg[2] = Convert.ToByte(dr["VOICEMSG2"]);
                        _BRASATEC_Struct.EventAction[Index].VoiceMsg[3] = Convert.ToByte(dr["VOICEMSG3"]);
                        _BRASATEC_Struct.EventAction[Index].CIDeventCode = Convert.ToString(dr["CIDEVENTCODE"]);
                        _BRASATEC_Struct.EventAction[Index].SIAactEventCode = Convert.ToString(dr["SIAACTEVENTCODE"]);
                        _BRASATEC_Struct.EventAction[Index].SIArestEventCode = Convert.ToString(dr["SIARESTEVENTCODE"]);
                        _BRASATEC_Struct.EventAction[Index].MaskContacts = Convert.ToUInt32(dr["MASKCONTACTS"]);
                        // Event and Who are read as UInt16. The other small fields are bytes, and
                        // MaskContacts is a UInt32.
                        _BRASATEC_Struct.EventAction[Index].Event = Convert.ToUInt16(dr["EVENT"]);
                        _BRASATEC_Struct.EventAction[Index].IdxSms = Convert.ToByte(dr["IDXSMS"]);
                        _BRASATEC_Struct.EventAction[Index].Output = Convert.ToByte(dr["OUTPUT"]);
                        _BRASATEC_Struct.EventAction[Index].Where = Convert.ToByte(dr["WHERE"]);
                        _BRASATEC_Struct.EventAction[Index].Who = Convert.ToUInt16(dr["WHO"]);
                        _BRASATEC_Struct.EventAction[Index].Which = Convert.ToByte(dr["WHICH"]);
                    }
                   
                }
                mycmd = null;
                myda = null;
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
            
        }
        /// <summary>
        /// Funzione che carica la configurazione del DIALER PARAM dal datebase PARAM
        /// </summary>
        public static bool LoadPARAM(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";
                strsql += "SELECT * FROM PARAM ";
                strsql += " WHERE ID_SOLUZIONE=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                if (dset.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        // ID_PARAM, 0 to 3, selects the CreditCheck.Param slot.
                        int Index = Convert.ToInt32(dr["ID_PARAM"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].RequestNumber = Convert.ToString(dr["REQUESTNUMBER"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].RequestMessage = Convert.ToString(dr["REQUESTMESSAGE"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].AnswerNumber = Convert.ToString(dr["ANSWERNUMBER"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].AnswerMessage = Convert.ToString(dr["ANSWERMESSAGE"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].Flags.UseCmd = Convert.ToByte(dr["USECMD"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].Flags.ReqModeSms = Convert.ToByte(dr["REQMODESMS"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].Flags.RepModeSms = Convert.ToByte(dr["REPMODESMS"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].Flags.Enabled = Convert.ToByte(dr["ENABLED"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].Flags.RequestUssd = Convert.ToByte(dr["REQUESTUSSD"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].Flags.RequestSms = Convert.ToByte(dr["REQUESTSMS"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].Flags.RequestCall = Convert.ToByte(dr["REQUESTCALL"]);
                        _BRASATEC_Struct.CreditCheck.Param[Index].Flags.RespCallSms = Convert.ToByte(dr["RESPCALLSMS"]);
                    }
                }
                mycmd = null;
                myda = null;
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che carica la configurazione del DIALER IO dal datebase IO
        /// </summary>
        public static bool LoadIO(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";
                strsql += "SELECT * FROM IO ";
                strsql += " WHERE ID_SOLUZIONE=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                if (dset.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        // ID_IO, 0 to 7, selects the TerminalBlockIO entry that the row's values
                        // go into.
                        int Index = Convert.ToInt32(dr["ID_IO"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.deleteAlarmCalls = Convert.ToByte(dr["DELETEALARMCALL"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.deleteFaultCalls = Convert.ToByte(dr["DELETEFAULTCALL"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.deleteOtherCalls = Convert.ToByte(dr["DELETEOTHERCALL"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.disableAlarmCalls = Convert.ToByte(dr["DISABLEALARMCALL"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.disableFaultCalls = Convert.ToByte(dr["DISABLEFAULTCALL"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.disableOtherCalls = Convert.ToByte(dr["DISABLEOTHERCALL"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.forcingCellular = Convert.ToByte(dr["FORCINGCELLULAR"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.forcingPSTN = Convert.ToByte(dr["FORCINGPSTN"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.rearm = Convert.ToByte(dr["REARM"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.unused = Convert.ToByte(dr["UNUSED"]);
                        // The combined mask is restored from its own column, independently of the
                        // separate fields above.
                        _BRASATEC_Struct.TerminalBlockIO[Index].MaskInFunct.MaskInFunct = Convert.ToUInt16(dr["MASKINFUNCT"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].Config.thresholds[0] = Convert.ToUInt16(dr["THRESHOLDS0"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].Config.thresholds[1] = Convert.ToUInt16(dr["THRESHOLDS1"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].Config.thresholds[2] = Convert.ToUInt16(dr["THRESHOLDS2"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].Config.monostableDuration = Convert.ToUInt16(dr["MONOSTABLEDURATION"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].Config.attribs.direction = Convert.ToByte(dr["DIRECTION"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].Config.attribs.polarity = Convert.ToByte(dr["POLARITY"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].Config.attribs.pullup = Convert.ToByte(dr["PULLUP"]);
                        _BRASATEC_Struct.TerminalBlockIO[Index].Config.attribs.supervision = Convert.ToByte(dr["SUPERVISION"]);
                    }
                }
                mycmd = null;
                myda = null;
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Funzione che carica la configurazione del DIALER Contact da database DIALER_Contact
        /// </summary>
        public static bool LoadCONTACT_COMPACT(ref Brasatec_Struct _BRASATEC_Struct, int ID_SOLUZIONE, OleDbConnection miaConn)
        {
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Carico la configurazione generale
                string strsql = "";
                strsql += "SELECT * FROM [DIALER_CONTACT] ";
                strsql += "WHERE ID_SOLUZIONE=" + ID_SOLUZIONE.ToString();
                mycmd = new OleDbCommand(strsql, miaConn);
                myda = new OleDbDataAdapter(mycmd);
                myda.Fill(dset);
                if (dset.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dset.Tables[0].Rows)
                    {
                        // ID_DIALER_CONTACT, 0 to 31, selects the contact slot.
                        int Index = Convert.ToInt32(dr["ID_DIALER_CONTACT"]);
                        _BRASATEC_Struct.Contact[Index].Label = Convert.ToString(dr["LABEL"]);
                        _BRASATEC_Struct.Contact[Index].SupervisionPeriod = Convert.ToUInt32(dr["SUPERVISIONPERIOD"]);
                        _BRASATEC_Struct.Contact[Index].SupervisionStartTime = Convert.ToUInt32(dr["SUPERVISIONSTART"]);
                        _BRASATEC_Struct.Contact[Index].SupervisionStopTime = Convert.ToUInt32(dr["SUPERVISIONSTOP"]);
                        // CODICECLIENTE, NUMERO and KEY use ToString, so nulls become empty
                        // strings. KEY comes back without the '\0' padding that was stripped when
                        // it was saved.
                        _BRASATEC_Struct.Contact[Index].AccountCode = dr["CODICECLIENTE"].ToString();
                        _BRASATEC_Struct.Contact[Index].Type = Convert.ToByte(dr["TIPO"]);
                        _BRASATEC_Struct.Contact[Index].Number = dr["NUMERO"].ToString();
                        _BRASATEC_Struct.Contact[Index].SupervisionVoiceMsg = Convert.ToByte(dr["VOICEMSG"]);
                        _BRASATEC_Struct.Contact[Index].Options.channel = Convert.ToByte(dr["CHANNEL"]);
                        _BRASATEC_Struct.Contact[Index].Options.backupSMS = Convert.ToByte(dr["BACKUPSMS"]);
                        _BRASATEC_Struct.Contact[Index].IP = Convert.ToUInt32(dr["IP"]);
                        // PORT is read as UInt16, so a stored port above 65535 makes the load
                        // throw.
                        _BRASATEC_Struct.Contact[Index].Port = Convert.ToUInt16(dr["PORT"]);
                        _BRASATEC_Struct.Contact[Index].Encryption = Convert.ToByte(dr["ENCRYPTION"]);
                        _BRASATEC_Struct.Contact[Index].Key = dr["KEY"].ToString();
                        _BRASATEC_Struct.Contact[Index].SIA_Flags.SIA_EventLabel=Convert.ToByte(dr["SIAFLAGS_EVENTLABEL"]);
                        _BRASATEC_Struct.Contact[Index].SIA_Flags.SIA_IP2RX=Convert.ToByte(dr["SIAFLAGS_IP2RX"]);
                    }
                }
                mycmd = null;
                myda = null;
                mycmd = null;
                dset = null;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Decodes LenMax bytes from offset as UTF-8 and returns the text through p.
        /// </summary>
        private static void LeggiStringa(ref string p, byte[] buffer, int offset, int LenMax)
        {
            var enc = (Encoding)Encoding.GetEncoding("utf-8").Clone();
            enc.EncoderFallback = new EncoderReplacementFallback("");
            string s = enc.GetString(buffer, offset, LenMax);
            // Cuts at the first '\0', so the bytes of "AB" followed by zeros give "AB".
            if (s.Contains("\0"))
                s = s.Substring(0, s.IndexOf('\0'));
            p = s;
        }

        /// <summary>
        /// Turns a byte buffer into a digit string, appending each byte's decimal value.
        /// </summary>
        private static void LeggiStringaNumeriTel(ref string p, byte[] buffer, int offset, int LenMax)
        {
            foreach( byte b in buffer)
            {
                // 255 marks the end: the bytes 3, 4, 5, 255 append "345". p is appended to, so it
                // should start empty.
                if (b == 255)
                { 
                    break;
                }
                p += Convert.ToString(b) ;
            }

            if (p.Length > LenMax)
                p=p.Substring(0, LenMax - 1);
        }


        /// <summary>
        /// Writes a digit string into buffer as one byte per digit, with 255 marking the unused
        /// positions.
        /// </summary>
        private static void ScriviStringaNumeriTel(string p, ref byte[] buffer, int LenMax, int offset)
        {
            try
            {
                String pp = "";
                if (p.Length > LenMax)
                    pp = p.Substring(0, LenMax);
                else
                    pp = p;
                int j = 0;
                // The first LenMax bytes are set to 255, the terminator LeggiStringaNumeriTel
                // stops at, before the digits are written.
                for( int i = 0; i < LenMax ; i++)
                    buffer[i] = 255;
                j = 0;
                foreach (var c in p)
                {
                    // Each character is parsed as a number, so "12" becomes the bytes 1 and 2
                    // followed by 255s. A non-digit such as '+' fails to parse; the exception is
                    // swallowed and the digits written so far remain.
                    buffer[j] = Convert.ToByte(Convert.ToString(c));
                    j++;
                }
             
            }
            catch (Exception)
            {


            }
        }


        /// <summary>
        /// Writes up to LenMax characters of p into buffer as UTF-8, starting at offset.
        /// </summary>
        internal static void ScriviStringa(string p, ref byte[] buffer, int LenMax, int offset)
        {
            try
            {
                var enc = (Encoding)Encoding.GetEncoding("utf-8").Clone();
                enc.EncoderFallback = new EncoderReplacementFallback("");
                string s = "";
                // LenMax limits characters, not bytes. 'è' takes two bytes in UTF-8, so ten
                // characters can need more than ten bytes. If they do not fit, GetBytes throws and
                // the catch swallows the error.
                if (p.Length > LenMax)
                    s = p.Substring(0, LenMax);
                else
                    s = p;
                // The bytes after the written text keep whatever the buffer held, so LeggiStringa
                // finds the end only if a '\0' follows.
                if (s.Length > 0)
                    enc.GetBytes(s, 0, s.Length, buffer, offset);
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Funzione carica tutte le soluzioni presenti nel database
        /// </summary>
        public static DataSet LoadSOLUZIONI(Brasatec_Struct _BRASATEC_Struct)
        {
            // Opens its own connection to the configured file and closes it after the query.
            OleDbConnection miaConn = new OleDbConnection();
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Connesione al database Jet.Oledb access nella cartella release
                if (ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
                {
                    string strsql = "";
                    strsql += "SELECT * FROM SOLUZIONI ";
                    mycmd = new OleDbCommand(strsql, miaConn);
                    myda = new OleDbDataAdapter(mycmd);
                    // Returns every stored solution with all its columns.
                    myda.Fill(dset);
                    miaConn.Close();
                    miaConn = null;
                    return dset;
                }
                else
                    return dset;
            }
            catch (Exception )
            {
                // On failure the DataSet comes back empty, never null, unlike the result of
                // CaricaDatasetUtente.
                return dset;
            }
        }

        /// <summary>
        /// Funzione carica tutte le soluzioni presenti nel database
        /// </summary>
        public  static DataSet LoadSOLUZIONI_SMALL(Brasatec_Struct _BRASATEC_Struct)
        {
            OleDbConnection miaConn = new OleDbConnection();
            OleDbCommand mycmd;
            OleDbDataAdapter myda;
            DataSet dset = new DataSet();
            try
            {
                //Connesione al database Jet.Oledb access nella cartella release
                if (ApriChiudiConnessione(ref miaConn, "", "", Brasatec_General.PathDataDB(), true))
                {
                    string strsql = "";
                    // Same as LoadSOLUZIONI but returns only the four columns needed to list
                    // solutions. On failure it likewise returns an empty DataSet.
                    strsql += "SELECT ID_SOLUZIONE, NUM_SOLUZIONE, DESCRIZIONE, NOTE FROM SOLUZIONI ";
                    mycmd = new OleDbCommand(strsql, miaConn);
                    myda = new OleDbDataAdapter(mycmd);
                    myda.Fill(dset);
                    miaConn.Close();
                    miaConn = null;
                    return dset;
                }
                else
                    return dset;
            }
            catch (Exception )
            {
                return dset;
            }
        }
    }
}
