using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BmsApplication.Util
{
    /// <summary>
    /// SQLite access for one row type T over the database file given to Initial. Every call opens
    /// and closes its own connection, so saves and queries may come from different threads.
    /// </summary>
    public static class SQLiteUtil<T>
    {
        private static string _connectionString;

        /// <summary>
        /// Remembers the database file; it must exist (HistoryRecordsDao creates it first).
        /// </summary>
        public static void Initial(string dbPath)
        {
            _connectionString = new SQLiteConnectionStringBuilder { DataSource = dbPath }.ToString();
        }

        private static SQLiteConnection Open()
        {
            var conn = new SQLiteConnection(_connectionString);
            conn.Open();
            return conn;
        }

        public static bool ExistTable(string tableName)
        {
            using (var conn = Open())
            {
                return conn.ExecuteScalar<long>(
                    "select count(*) from sqlite_master where type = 'table' and name = @name",
                    new { name = tableName }) > 0;
            }
        }

        /// <summary>
        /// Runs DDL text, which may hold several statements separated by ';'.
        /// </summary>
        public static void ExecuteDDLSql(string sql)
        {
            using (var conn = Open())
            {
                conn.Execute(sql);
            }
        }

        /// <summary>
        /// Maps each row onto T by column name.
        /// </summary>
        public static List<T> QueryList(string sql)
        {
            using (var conn = Open())
            {
                return conn.Query<T>(sql).ToList();
            }
        }

        /// <summary>
        /// Returns the rows affected, summed over the statements as System.Data.SQLite does (a trailing
        /// VACUUM repeats the count of the statement before it). No transaction is opened around the
        /// SQL, since the delete SQL ends with VACUUM, which SQLite refuses inside a transaction.
        /// </summary>
        public static int ExecuteNonQuerySingleSql(string sql, params SQLiteParameter[] ps)
        {
            using (var conn = Open())
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                cmd.Parameters.AddRange(ps);
                return cmd.ExecuteNonQuery();
            }
        }

        public static DataTable Select(string sql)
        {
            using (var conn = Open())
            using (var adapter = new SQLiteDataAdapter(sql, conn))
            {
                var table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }
    }
}
