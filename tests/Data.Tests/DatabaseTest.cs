/*
 * Gives every test a new database file built from Schema.sql and points DataBase.Conn at it.
 * Dispose deletes the file afterwards. Scalar, AddCategory and AddArticle read and seed that
 * database through DataBase and ArticleData. DataBaseTests also checks the rows seeded when Conn
 * is set, and that ExeSQL returns rows and fails on a missing table.
 */
using System;
using System.Data;
using System.IO;

using privaLor.Data.Entity;
using Xunit;

// DataBase.Conn is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace privaLor.Data.Tests
{
    /// <summary>
    /// Each test gets a new database file made from src/Schema.sql, and DataBase.Conn points at it.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance means no test ever sees another test's rows.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "weblog-test-" + Guid.NewGuid() + ".db");

        protected DatabaseTest()
        {
            string conn = "Data Source=" + _file;
            using (_DbHelper db = new _DbHelper(conn))
            {
                db.Open();
                db.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
                db.Close();
            }
            // Set only after the schema exists, because the seeding done on assignment writes into
            // those tables.
            DataBase.Conn = conn;
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        protected static int Scalar(string sql)
        {
            // Reads the first column of the first row. Convert.ToInt32 also accepts the Int64
            // values the database returns.
            return Convert.ToInt32(new DataBase().ExeSQL(sql).Tables[0].Rows[0][0]);
        }

        protected static int AddCategory()
        {
            new DataBase().ExeSQL("INSERT INTO [Category] ([PostCount]) VALUES (0)");
            // MAX is the row just added, because tests never run in parallel.
            return Scalar("SELECT MAX([ID]) FROM [Category]");
        }

        /// <summary>
        /// Inserts an article through ArticleData; day orders Publish.
        /// </summary>
        protected static int AddArticle(int cid, string local, string tags, bool show, int day = 1, string title = "Title")
        {
            ArticleItem item = new ArticleItem();
            item.Category.ID = cid;
            item.Local = local;
            item.Tags.AddString(tags);
            item.Show = show;
            item.Title = title;
            // day is the day of January, so it must be between 1 and 31.
            item.Publish = new DateTime(2024, 1, day, 8, 30, 0);
            return new ArticleData().InsertArticle(item);
        }
    }

    public class DataBaseTests : DatabaseTest
    {
        [Fact]
        public void ConnSeedsSettingAndStatisticsOnce()
        {
            // Assigning the same value again must not seed a second row, as the counts of 1 below
            // show.
            DataBase.Conn = DataBase.Conn;

            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM [Setting]"));
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM [Statistics]"));
            DataRow setting = new DataBase().ExeSQL("SELECT [Name], [ParArticleNum] FROM [Setting]").Tables[0].Rows[0];
            Assert.Equal("My Weblog", setting["Name"]);
            // Integer columns come back as Int64, so the expected value is 8L.
            Assert.Equal(8L, setting["ParArticleNum"]);
            Assert.Equal(1, Scalar("SELECT [UserCount] FROM [Statistics]"));
        }

        [Fact]
        public void ExeSQLRunsStatementsAndReturnsRows()
        {
            new DataBase().ExeSQL("INSERT INTO [Category] ([PostCount]) VALUES (7)");

            DataSet ds = new DataBase().ExeSQL("SELECT [ID], [PostCount] FROM [Category]");
            Assert.Single(ds.Tables[0].Rows);
            Assert.Equal(7L, ds.Tables[0].Rows[0]["PostCount"]);
            Assert.ThrowsAny<Exception>(() => new DataBase().ExeSQL("SELECT * FROM [Missing]"));
        }
    }
}
