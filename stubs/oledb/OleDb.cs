// Stand-in for System.Data.OleDb (Mono: "OleDb is not implemented"), compiled into ObdaRa when the
// build is not on Windows. Only the members ObdaRa.Utils.DBConnection calls; the Access file is
// opened as an SQLite database (Mono.Data.Sqlite) and gets the tables Users, Messages and History
// when they are absent. Jet-only SQL forms are put into SQLite's form before they run.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal enum OleDbType { BSTR = 8 }

    internal class OleDbConnection
    {
        private const string accessTables =
            "CREATE TABLE IF NOT EXISTS Users (User_ID TEXT PRIMARY KEY, [Password] TEXT);" +
            "CREATE TABLE IF NOT EXISTS Messages (User_ID TEXT, Partner_ID TEXT, Messages TEXT, [Date] TEXT, IsIncomming BIT);" +
            "CREATE TABLE IF NOT EXISTS History (History_ID INTEGER PRIMARY KEY AUTOINCREMENT, Partner_ID TEXT, IsHistory BIT);";

        internal readonly SqliteConnection sqlite;

        public OleDbConnection(string connectionString)
        {
            // Of the Jet connection string only the file is used.
            sqlite = new SqliteConnection("Data Source=" + Regex.Match(connectionString, "Data Source=([^;]*)").Groups[1].Value);
        }

        public void Open()
        {
            sqlite.Open();
            using (SqliteCommand cmd = new SqliteCommand(accessTables, sqlite))
                cmd.ExecuteNonQuery();
        }

        public DataTable GetSchema(string collectionName)
        {
            return sqlite.GetSchema(collectionName);
        }

        public void Close()
        {
            sqlite.Close();
        }
    }

    internal class OleDbParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
        public DbType DbType { get; set; }
        public string SourceColumn { get; set; }
    }

    internal class OleDbParameterCollection : List<OleDbParameter>
    {
        public OleDbParameter Add(string parameterName, object value)
        {
            OleDbParameter p = new OleDbParameter { ParameterName = parameterName, Value = value };
            Add(p);
            return p;
        }

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            return Add(parameterName, value);
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size, string sourceColumn)
        {
            OleDbParameter p = new OleDbParameter { ParameterName = parameterName, SourceColumn = sourceColumn };
            Add(p);
            return p;
        }
    }

    internal class OleDbCommand
    {
        private readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            this.connection = connection;
        }

        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = ToSqlite(null))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Jet's "DELETE columns FROM" and "SET Table.column" lose the parts SQLite rejects. A
        /// parameter bound to a source column takes its value from the row.
        /// </summary>
        internal SqliteCommand ToSqlite(DataRow row)
        {
            string sql = Regex.Replace(CommandText, @"^DELETE\s.*?\bFROM\b", "DELETE FROM", RegexOptions.Singleline);
            sql = Regex.Replace(sql, @"\bSET\s+\w+\.", "SET ");

            SqliteCommand cmd = new SqliteCommand(sql, connection.sqlite);
            foreach (OleDbParameter p in Parameters)
                cmd.Parameters.Add(new SqliteParameter(p.ParameterName, p.SourceColumn != null ? row[p.SourceColumn] : p.Value));
            return cmd;
        }
    }

    internal class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }
        public OleDbCommand InsertCommand { get; set; }
        public OleDbCommand UpdateCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            using (SqliteCommand cmd = SelectCommand.ToSqlite(null))
                return new SqliteDataAdapter(cmd).Fill(dataTable);
        }

        /// <summary>
        /// Added rows go through InsertCommand, modified ones through UpdateCommand.
        /// </summary>
        public int Update(DataTable dataTable)
        {
            int count = 0;
            foreach (DataRow row in dataTable.Rows)
            {
                OleDbCommand command = row.RowState == DataRowState.Added ? InsertCommand
                    : row.RowState == DataRowState.Modified ? UpdateCommand : null;
                if (command == null)
                    continue;
                using (SqliteCommand cmd = command.ToSqlite(row))
                    count += cmd.ExecuteNonQuery();
                row.AcceptChanges();
            }
            return count;
        }
    }
}
