/*
 * Stands in for ADODB.Connection (Microsoft ActiveX Data Objects, COM): Open, Execute and Close as
 * classes.cs calls them. Compiled into the add-in. The Jet/ACE connection string is mapped to the
 * SQLite file at its Data Source, and the given SQL is handed on to Mono.Data.Sqlite.
 */
using Mono.Data.Sqlite;

namespace ADODB
{
    public class Connection
    {
        private SqliteConnection conn;

        public void Open(string ConnectionString, string UserID, string Password, int Options)
        {
            conn = new SqliteConnection(System.Data.OleDb.OleDbConnection.ToSqlite(ConnectionString));
            conn.Open();
        }

        public void Execute(string CommandText, out object RecordsAffected, int Options)
        {
            using (SqliteCommand cmd = new SqliteCommand(CommandText, conn))
            {
                RecordsAffected = cmd.ExecuteNonQuery();
            }
        }

        public void Close()
        {
            conn.Close();
        }
    }
}
