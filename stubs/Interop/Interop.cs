// Stand-in for the Jet COM objects ADOX.Catalog and JRO.JetEngine, working on the SQLite files of the
// OleDb stand-in.
using System.Data.OleDb;
using Microsoft.Data.Sqlite;

namespace ADOX
{
    public class Catalog
    {
        /// <summary>
        /// Creates an empty database file at the connection string's Data Source.
        /// </summary>
        public object Create(string ActiveConnection)
        {
            OleDbConnection conn = new OleDbConnection(ActiveConnection);
            conn.Open();
            conn.Close();
            return conn;
        }
    }
}

namespace JRO
{
    public class JetEngine
    {
        /// <summary>
        /// Writes a compacted copy of the source database to the destination's Data Source.
        /// </summary>
        public void CompactDatabase(string SourceConnection, string Destconnection)
        {
            string origine = new OleDbConnection(SourceConnection).DataSource;
            using (SqliteConnection conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = origine, Pooling = false }.ToString()))
            {
                conn.Open();
                SqliteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "VACUUM INTO $destinazione";
                cmd.Parameters.AddWithValue("$destinazione", new OleDbConnection(Destconnection).DataSource);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
