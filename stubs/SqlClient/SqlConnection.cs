// Stand-in for SQL Server's System.Data.SqlClient (no SQL Server can run here): a SqlConnection
// that opens the program's SQLite database file and turns the T-SQL idioms of the given SQL into SQLite.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : SqliteConnection
    {
        public SqlConnection(string connectionString) : base(connectionString)
        {
        }

        public override SqliteCommand CreateCommand() => new SqlCommand { Connection = this, Transaction = Transaction };
    }

    public class SqlCommand : SqliteCommand
    {
        public override string CommandText
        {
            get => base.CommandText;
            set => base.CommandText = ToSqlite(value);
        }

        public static string ToSqlite(string sql)
        {
            if (sql == null) return null;
            sql = Regex.Replace(sql, @"\[dbo\]\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"DATEADD\(\s*SECOND\s*,\s*(-?\d+)\s*,\s*GETDATE\(\)\s*\)", "datetime('now','localtime','$1 seconds')", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"GETDATE\(\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
        }
    }
}
