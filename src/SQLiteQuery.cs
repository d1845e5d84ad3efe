using System;
using System.Data;
using Mono.Data.Sqlite;

namespace UserManagementTool
{
    /// <summary>
    /// Runs one query string, which may hold several statements, on a SQLite database file; the
    /// file is created when missing. The connection is opened and closed by each Execute.
    /// </summary>
    public class SQLiteQuery
    {
        private String dbPath;

        public String Query { get; set; }

        /// <summary>
        /// The first result set of the last Execute, empty for statements that return no rows; null
        /// after a failure.
        /// </summary>
        public DataTable QueryResult { get; private set; }

        public SQLiteQuery(String dbPath)
        {
            this.dbPath = dbPath;
        }

        public bool Execute()
        {
            QueryResult = null;
            try
            {
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + dbPath))
                {
                    connection.Open();
                    using (SqliteCommand command = new SqliteCommand(Query, connection))
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        DataTable result = new DataTable();
                        result.Load(reader);
                        QueryResult = result;
                    }
                }
            }
            catch (Exception)
            {
                QueryResult = null;
                return false;
            }
            return true;
        }
    }
}
