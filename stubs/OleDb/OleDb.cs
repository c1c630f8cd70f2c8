// Stand-in for the Jet OLE DB provider (System.Data.OleDb): only what the program calls. It hands on
// to SQLite: "Provider=...;Data Source=PATH" opens the SQLite file PATH, with '\' turned into '/'
// (SQLite creates a missing file). Two Jet forms SQLite lacks are translated: "DELETE * FROM" and the
// binary literal 0x0A1B... (which becomes X'0A1B...').
using System;
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        internal SqliteConnection Sqlite;

        public string ConnectionString { get; set; } = "";

        public OleDbConnection() { }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// The file named by "Data Source", with '\' turned into '/'.
        /// </summary>
        public string DataSource
        {
            get
            {
                foreach (string parte in ConnectionString.Split(';'))
                {
                    string[] kv = parte.Split(new char[] { '=' }, 2);
                    if (kv.Length == 2 && kv[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                        return kv[1].Trim().Replace('\\', '/');
                }
                return "";
            }
        }

        public void Open()
        {
            Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DataSource, Pooling = false }.ToString());
            Sqlite.Open();
        }

        public void Close()
        {
            if (Sqlite != null)
                Sqlite.Dispose();
            Sqlite = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public sealed class OleDbCommand
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; } = "";

        public OleDbCommand() { }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = Crea())
                return cmd.ExecuteNonQuery();
        }

        internal SqliteCommand Crea()
        {
            if (Connection == null || Connection.Sqlite == null)
                throw new InvalidOperationException("The connection is not open.");
            SqliteCommand cmd = Connection.Sqlite.CreateCommand();
            cmd.CommandText = Traduci(CommandText);
            return cmd;
        }

        /// <summary>
        /// Rewrites the Jet forms outside string literals; splitting on the quote leaves the
        /// literals at the odd places, doubled quotes included.
        /// </summary>
        internal static string Traduci(string sql)
        {
            string[] parti = sql.Split('\'');
            for (int i = 0; i < parti.Length; i += 2)
            {
                parti[i] = Regex.Replace(parti[i], @"\bDELETE\s+\*\s+FROM\b", "DELETE FROM", RegexOptions.IgnoreCase);
                parti[i] = Regex.Replace(parti[i], @"\b0x([0-9A-Fa-f]+)\b", "X'$1'");
            }
            return string.Join("'", parti);
        }
    }

    public sealed class OleDbDataAdapter : IDisposable
    {
        private readonly OleDbCommand _comando;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            _comando = selectCommand;
        }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            _comando = new OleDbCommand(selectCommandText, selectConnection);
        }

        public int Fill(DataSet dataSet)
        {
            return Fill(dataSet, "Table");
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable tabella = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            using (SqliteCommand cmd = _comando.Crea())
            using (SqliteDataReader reader = cmd.ExecuteReader())
                tabella.Load(reader);
            return tabella.Rows.Count;
        }

        public void Dispose() { }
    }
}
