using System.Data;
using System.Data.SQLite;

namespace DBUtility
{
    /// <summary>
    /// SQLite access for the program's data.db3; SQLiteOpenHelper sets connectionString at start.
    /// </summary>
    public static class DbHelperSQLite
    {
        public static string connectionString = "";

        /// <summary>
        /// Runs one statement and returns the number of rows it changed.
        /// </summary>
        public static int ExecuteSql(string SQLString)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand(SQLString, connection))
            {
                connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The connection stays open for the reader and closes with it, so callers must Close it.
        /// </summary>
        public static SQLiteDataReader ExecuteReader(string strSQL)
        {
            SQLiteConnection connection = new SQLiteConnection(connectionString);
            SQLiteCommand cmd = new SQLiteCommand(strSQL, connection);
            try
            {
                connection.Open();
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Close();
                throw;
            }
        }
    }
}
