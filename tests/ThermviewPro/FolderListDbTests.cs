/*
 * Creates a fresh SQLite file for each test, points DbHelperSQLite's static connection string at
 * it, and makes the Path and Version tables with one Version row. The tests then run the same
 * string-formatted statements as the program, with single quotes escaped by Esc. In the Path
 * table, Type 0 marks a listed folder and Type 1 a removed one. Readers are closed explicitly
 * after use.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using DBUtility;
using Xunit;

namespace Tests.ThermviewPro
{
    /// <summary>
    /// The file browser's saved folders in a real data.db3 through DbHelperSQLite. SQLiteOpenHelper
    /// itself needs WPF, so its file and statements are made here as it makes them; the Path
    /// statements are those of PageMain (add, remove) and MainWindow (start).
    /// </summary>
    public class FolderListDbTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tvp-db-" + Guid.NewGuid().ToString("N"));

        public FolderListDbTests()
        {
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "data.db3");
            // The connection string is static and shared, so it must be set before CreateFile and
            // before any statement.
            DbHelperSQLite.connectionString = string.Format("Data Source={0};Version=3;", file);
            SQLiteConnection.CreateFile(file);
            DbHelperSQLite.ExecuteSql("CREATE TABLE Path (ID INTEGER PRIMARY KEY AUTOINCREMENT,Name Text NOT NULL,Path Text NOT NULL,Type Int NOT NULL,Time DATETIME)");
            DbHelperSQLite.ExecuteSql("CREATE TABLE if not exists Version (ID INTEGER PRIMARY KEY AUTOINCREMENT,Version INT NOT NULL)");
            DbHelperSQLite.ExecuteSql(string.Format("Insert into Version (Version) values ({0})", 1));
        }

        public void Dispose()
        {
            // A failure to delete the folder is ignored, so cleanup cannot fail a test that
            // passed.
            try { Directory.Delete(dir, true); } catch { }
        }

        // PageMain.SqlEscape
        private static string Esc(string value) { return value.Replace("'", "''"); }

        private List<string[]> ListedFolders()
        {
            var list = new List<string[]>();
            SQLiteDataReader sdr = DbHelperSQLite.ExecuteReader("select * from Path where Type = 0");
            while (sdr.Read())
                list.Add(new[] { sdr["Name"].ToString(), sdr["Path"].ToString() });
            sdr.Close();
            return list;
        }

        private bool IsListed(string path)
        {
            bool found = false;
            SQLiteDataReader read = DbHelperSQLite.ExecuteReader(string.Format("select * from Path where Path = '{0}' and Type = 0", Esc(path)));
            // The first matching row is enough, so the loop breaks at once.
            while (read.Read()) { found = true; break; }
            read.Close();
            return found;
        }

        [Fact]
        public void AddedFolderIsListedAtStartUntilRemoved()
        {
            string[] paths = { @"C:\IR\site A", @"C:\IR\O'Brien's" };
            foreach (string path in paths)
                DbHelperSQLite.ExecuteSql(string.Format("insert into Path (Name,Path,Type) values ('{0}','{1}',{2})", Esc(Path.GetFileName(path.Replace('\\', '/'))), Esc(path), 0));

            var listed = ListedFolders();
            Assert.Equal(2, listed.Count);
            // The apostrophe survives the escaped insert in both the name and the path.
            Assert.Equal(new[] { "O'Brien's", @"C:\IR\O'Brien's" }, listed[1]);

            Assert.True(IsListed(paths[1]));
            // Removing a folder updates its Type to 1; the row stays in the table and simply drops
            // out of the Type 0 queries.
            DbHelperSQLite.ExecuteSql(string.Format("UPDATE Path SET Type = 1 WHERE Path = '{0}'", Esc(paths[1])));
            Assert.False(IsListed(paths[1]));
            Assert.Equal(new[] { "site A", @"C:\IR\site A" }, Assert.Single(ListedFolders()));
        }

        [Fact]
        public void VersionReadsBackAsIntAsGetVersionCastsIt()
        {
            // SQLiteOpenHelper.GetVersion: (int)reader["Version"]; a failing cast would append a
            // Version row at every start.
            SQLiteDataReader reader = DbHelperSQLite.ExecuteReader("select * from Version Order by ID desc");
            Assert.True(reader.Read());
            Assert.Equal(1, (int)reader["Version"]);
            reader.Close();
        }
    }
}
