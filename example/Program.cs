/*
 * Builds a fresh database file from Schema.sql, points DataBase.Conn at it, adds one category, two
 * articles and a page, then prints what the query methods return. The schema must be run before
 * DataBase.Conn is set. Every ArticleData and PageData object is created after that, so each one
 * reads the new connection string.
 */
using System;
using System.Data;
using System.IO;

using privaLor.Data;
using privaLor.Data.Entity;

// A new database file made from the schema that ships beside the library.
string file = Path.Combine(Path.GetTempPath(), "weblog-example.db");
// File.Delete does not throw when the file is absent, so the first run works too. Starting from an
// empty file each time makes the category's ID 1, which the articles below rely on.
File.Delete(file);
string conn = "Data Source=" + file;
using (_DbHelper db = new _DbHelper(conn))
{
    db.Open();
    db.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
    db.Close();
}

// Seeds [Setting] and [Statistics].
DataBase.Conn = conn;
// This is the first category row in the fresh file, so its ID is 1.
new DataBase().ExeSQL("INSERT INTO [Category] ([PostCount]) VALUES (0)");

ArticleData articles = new ArticleData();
ArticleItem first = new ArticleItem();
first.Category.ID = 1;
first.Title = "Hello";
first.Local = "hello";
first.Tags.AddString("c#, net");
first.Show = true;
int firstId = articles.InsertArticle(first);

ArticleItem second = new ArticleItem();
second.Category.ID = 1;
second.Title = "Second post";
// This article has no Local. The tests expect the stored Local then to be the article's own ID.
second.Tags.AddString("net,web");
second.Show = true;
articles.InsertArticle(second);

PageItem about = new PageItem();
about.Local = "about";
about.Title = "About";
about.Show = true;
new PageData().InsertPage(about);

Console.WriteLine("SelectArticle:");
foreach (ArticleItem item in articles.SelectArticle(0, 1, 10))
{
    Console.WriteLine("  {0} local={1} title={2} tags={3} category={4}", item.ID, item.Local, item.Title, item.Tags.GetString, item.Category.ID);
}
Console.WriteLine("SelectRelatedArticle to {0} by \"net\":", firstId);
// Both articles carry the tag "net". Passing false leaves hidden articles out, and the tests show
// the article given by ID is never in the result, so only the second post should print.
foreach (ArticleItem item in articles.SelectRelatedArticle(firstId, 5, "net", false))
{
    Console.WriteLine("  {0} {1}", item.ID, item.Title);
}
PageItem page = new PageData().GetPage("about");
Console.WriteLine("GetPage(\"about\"): {0} {1} show={2}", page.ID, page.Title, page.Show);

// Rows[0] needs the single [Statistics] row seeded when DataBase.Conn was set.
DataRow stats = new DataBase().ExeSQL("SELECT * FROM [Statistics]").Tables[0].Rows[0];
Console.WriteLine("Statistics: ArtCount={0} PageCount={1} UserCount={2}", stats["ArtCount"], stats["PageCount"], stats["UserCount"]);
