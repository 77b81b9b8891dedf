/*
 * Locates a per-user SQLite database under the local application data folder, in a subfolder named
 * after the entry assembly. It points the shared DbHelperSQLite connection string at that file and
 * brings the schema up to newVersion. The constructor does all of this in sequence: GetVersion
 * reads the stored version, then OnUpgrade calls OnCreate when that version is 0. A table named
 * Version records the schema number, and setVersion overwrites it.
 */
using System;
using System.IO;

namespace ThermviewPro
{
    public class SQLiteOpenHelper
    {
        private String strFileName;
        private string path;
        private String UserPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private String productName = Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().GetName().Name);
        /// <summary>
        /// Schema version this code targets; OnUpgrade loops up to it and OnCreate writes it into a
        /// new Version table.
        /// </summary>
        private int newVersion = 1;
        private int oldVersion = 0;

        public SQLiteOpenHelper()
        {
            this.UserPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            this.productName = Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().GetName().Name);
            this.strFileName = UserPath + "\\" + this.productName + "\\data.db3";
            this.path = UserPath + "\\" + this.productName;
            // The static connection string must be set before GetVersion and OnCreate run, since
            // both reach the file through DbHelperSQLite.
            DBUtility.DbHelperSQLite.connectionString = string.Format("Data Source={0};Version=3;", this.strFileName);
            oldVersion = GetVersion();
            OnUpgrade(oldVersion);
            System.Diagnostics.Debug.WriteLine(string.Format("oldVersion:{0},newVersion:{1}",oldVersion, newVersion));
        }

        /// <summary>
        /// Returns 0 when the database file does not exist yet, which makes OnUpgrade create it.
        /// Otherwise it returns the Version column of the row with the highest ID. If the query
        /// throws for any reason, the catch block creates the Version table if absent, inserts a
        /// row holding 1 and returns 1.
        /// </summary>
        public int GetVersion()
        {
            //0.如果文件夹不存在则创建文件夹
            int ver = 0;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            //1.如果不存在db3文件则返回0
            if (!File.Exists(this.strFileName))
                return ver;

            try
            {
                //查询表中数据
                string sql = "select * from Version Order by ID desc";
                System.Data.SQLite.SQLiteDataReader reader = DBUtility.DbHelperSQLite.ExecuteReader(sql);
                // With an empty Version table no row is read and ver stays 0.
                if (reader.Read())
                {
                    ver = (int)reader["Version"];
                }
                reader.Close();
            }
            catch
            {
                //说明数据库中没有该表
                //创建表
                string sql = "CREATE TABLE if not exists Version (ID INTEGER PRIMARY KEY AUTOINCREMENT,Version INT NOT NULL)";
                DBUtility.DbHelperSQLite.ExecuteSql(sql);
                //写入数据
                string sql1 = string.Format("Insert into Version (Version) values ({0})", 1);
                DBUtility.DbHelperSQLite.ExecuteSql(sql1);
                ver = 1;
            }
            return ver;
        }

        public void OnCreate()
        {
            try
            {
                if (!File.Exists(this.strFileName))
                {
                    Directory.CreateDirectory(path);

                    System.Data.SQLite.SQLiteConnection.CreateFile(this.strFileName);
                    // A separate connection is opened for the two CREATE TABLE statements and
                    // closed before the version row is inserted through DbHelperSQLite.
                    System.Data.SQLite.SQLiteConnection con = new System.Data.SQLite.SQLiteConnection(string.Format("Data Source={0};Version=3;", this.strFileName));
                    con.Open();
                    //创建表
                    string sql = "CREATE TABLE Path (ID INTEGER PRIMARY KEY AUTOINCREMENT,Name Text NOT NULL,Path Text NOT NULL,Type Int NOT NULL,Time DATETIME)";
                    System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(sql, con);
                    command.ExecuteNonQuery();

                    string sql1 = "CREATE TABLE if not exists Version (ID INTEGER PRIMARY KEY AUTOINCREMENT,Version INT NOT NULL)";
                    System.Data.SQLite.SQLiteCommand command1 = new System.Data.SQLite.SQLiteCommand(sql1, con);
                    command1.ExecuteNonQuery();
                    command.Dispose();
                    command1.Dispose();
                    con.Close();
                    //写入数据
                    string sql2 = string.Format("Insert into Version (Version) values ({0})", newVersion);
                    DBUtility.DbHelperSQLite.ExecuteSql(sql2); 
                }
            }
            catch (Exception ex)
            {
                // Any failure during creation is shown in a message box and not rethrown, so the
                // constructor carries on.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs one step per version from oldVersion up to newVersion - 1, and only step 0 is
        /// handled: it calls OnCreate and sets i to newVersion so the loop ends. With newVersion 1,
        /// oldVersion 0 creates the database and oldVersion 1 skips the loop.
        /// </summary>
        public void OnUpgrade(int oldVersion)
        {
            for (int i = oldVersion; i < newVersion; i++)
            {
                switch (i)
                {
                    case 0:
                        {
                            this.OnCreate();
                            i = newVersion;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The update has no WHERE clause, so every row in Version receives ver.
        /// </summary>
        public void setVersion(int ver)
        {
            string sql = string.Format("update Version Set Version = {0}", ver);
            DBUtility.DbHelperSQLite.ExecuteSql(sql); 
        }
    }
}
