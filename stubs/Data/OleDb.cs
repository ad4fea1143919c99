/*
 * Stands in for System.Data.OleDb with the Jet/ACE provider (Mono has no OleDb, and the provider
 * can't be had here): the members classes.cs and Utils/DB.cs call. Compiled into the add-in, where
 * these types win over System.Data's. The Jet/ACE connection string names the data file by its
 * Data Source; that file is a SQLite database, and the given SQL is handed on to Mono.Data.Sqlite.
 * Only the Access form SQLite can't take is translated: SELECT TOP n becomes a LIMIT.
 */
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();
        private string connectionString;

        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value;
                Inner.ConnectionString = ToSqlite(value);
            }
        }

        public void Open()
        {
            Inner.Open();
        }

        /// <summary>
        /// Keeps only the Data Source of a Jet/ACE connection string; the password has no use here.
        /// </summary>
        internal static string ToSqlite(string oleDbConnectionString)
        {
            DbConnectionStringBuilder oleDb = new DbConnectionStringBuilder { ConnectionString = oleDbConnectionString };
            return new SqliteConnectionStringBuilder { DataSource = (string)oleDb["Data Source"] }.ConnectionString;
        }
    }

    public sealed class OleDbCommand
    {
        internal readonly SqliteCommand Inner;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            Inner = new SqliteCommand(Regex.Replace(cmdText, @"^\s*SELECT\s+TOP\s+(\d+)\s+(.*?)\s*;?\s*$", "SELECT $2 LIMIT $1",
                RegexOptions.IgnoreCase | RegexOptions.Singleline), connection.Inner);
        }
    }

    public sealed class OleDbDataAdapter
    {
        internal readonly SqliteDataAdapter Inner;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            Inner = new SqliteDataAdapter(selectCommand.Inner);
        }

        public bool ContinueUpdateOnError
        {
            get { return Inner.ContinueUpdateOnError; }
            set { Inner.ContinueUpdateOnError = value; }
        }

        public int Fill(DataSet dataSet)
        {
            return Inner.Fill(dataSet);
        }

        public int Fill(DataTable dataTable)
        {
            return Inner.Fill(dataTable);
        }

        public int Update(DataTable dataTable)
        {
            return Inner.Update(dataTable);
        }
    }

    /// <summary>
    /// Like OleDbCommandBuilder, it makes the adapter's INSERT, UPDATE and DELETE from its SELECT
    /// and the table's primary key.
    /// </summary>
    public sealed class OleDbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            // The SQLite builder hooks the adapter's RowUpdating, which keeps it alive.
            new SqliteCommandBuilder(adapter.Inner);
        }
    }
}
