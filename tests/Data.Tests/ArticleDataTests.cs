/*
 * Checks ArticleData against a new database for each test. The tests cover inserting, updating and
 * deleting, the [Category].[PostCount] and [Statistics].[ArtCount] counters, lookups by ID and by
 * Local, tag and keyword filtering, ordering, paging, and the vote and reader counters. Articles
 * are added through the base class helper, and its day argument sets Publish.
 */
using System;
using System.Linq;

using privaLor.Data.Entity;
using Xunit;

namespace privaLor.Data.Tests
{
    public class ArticleDataTests : DatabaseTest
    {
        private readonly ArticleData _data;

        public ArticleDataTests()
        {
            // Made after the base constructor has set DataBase.Conn, which ArticleData reads once.
            _data = new ArticleData();
        }

        /// <summary>
        /// Keeps the list's own order, so each assertion checks order as well as membership.
        /// </summary>
        private static int[] Ids(DataList<ArticleItem> list)
        {
            return list.Select(item => item.ID).ToArray();
        }

        [Fact]
        public void InsertArticleStoresRowAndCounters()
        {
            int cid = AddCategory();
            ArticleItem item = new ArticleItem();
            item.Category.ID = cid;
            item.Tags.AddString("c#, net");
            item.Local = "hello";
            item.Title = "Hello";
            item.Content = "Body";
            item.Publish = new DateTime(2024, 5, 6, 7, 8, 9);
            item.Fine = true;
            item.SwitchComment = true;

            int id = _data.InsertArticle(item);

            ArticleItem read = _data.GetArticle(id);
            Assert.Equal(id, read.ID);
            Assert.Equal(cid, read.Category.ID);
            // The input "c#, net" is expected back as "c#,net": whitespace around each tag is
            // dropped when tags are stored.
            Assert.Equal("c#,net", read.Tags.GetString);
            Assert.Equal("hello", read.Local);
            Assert.Equal("Body", read.Content);
            Assert.Equal(item.Publish, read.Publish);
            Assert.True(read.Fine);
            Assert.True(read.SwitchComment);
            // Show was never set, so the default, false, must survive the round trip.
            Assert.False(read.Show);
            Assert.Equal(1, Scalar("SELECT [PostCount] FROM [Category]"));
            Assert.Equal(1, Scalar("SELECT [ArtCount] FROM [Statistics]"));
        }

        [Fact]
        public void UpdateArticleChangesRowAndMovesCategoryCount()
        {
            int cid = AddCategory();
            int other = AddCategory();
            ArticleItem item = _data.GetArticle(AddArticle(cid, "a", "x", true));
            item.Title = "Changed";
            item.Category.ID = other;
            item.Tags.Clear();
            item.Tags.AddString("y,z");

            // UpdateArticle is expected to return the article's ID.
            Assert.Equal(item.ID, _data.UpdateArticle(item));

            ArticleItem read = _data.GetArticle(item.ID);
            Assert.Equal("Changed", read.Title);
            Assert.Equal(other, read.Category.ID);
            Assert.Equal("y,z", read.Tags.GetString);
            // Moving the article takes cid's PostCount from 1 to 0 and other's from 0 to 1.
            // ArtCount stays at 1 because an update adds no article.
            Assert.Equal(0, Scalar(string.Format("SELECT [PostCount] FROM [Category] WHERE [ID] = {0}", cid)));
            Assert.Equal(1, Scalar(string.Format("SELECT [PostCount] FROM [Category] WHERE [ID] = {0}", other)));
            Assert.Equal(1, Scalar("SELECT [ArtCount] FROM [Statistics]"));
        }

        [Fact]
        public void EmptyLocalFallsBackToId()
        {
            int id = AddArticle(AddCategory(), "", "", true);
            // An empty Local is replaced by the new row's ID, so an article with ID 1 ends up with
            // Local "1".
            Assert.Equal(id.ToString(), _data.GetArticle(id).Local);

            // Category 1 exists because the AddCategory call just above ran first in this fresh
            // file.
            ArticleItem item = _data.GetArticle(AddArticle(1, "named", "", true));
            item.Local = string.Empty;
            _data.UpdateArticle(item);
            // Clearing Local on update falls back to the ID the same way, which makes the article
            // reachable by its ID as a string.
            Assert.Equal(item.ID, _data.GetArticle(item.ID.ToString()).ID);
        }

        [Fact]
        public void FailingInsertLeavesCountersAsTheyWere()
        {
            int cid = AddCategory();
            // The last step of InsertArticle, the Local fallback, is refused after the counters moved.
            new DataBase().ExeSQL("CREATE TRIGGER [Refuse] BEFORE UPDATE OF [Local] ON [Article] BEGIN SELECT RAISE(ABORT, 'refused'); END");

            Assert.ThrowsAny<Exception>(() => AddArticle(cid, "", "", true));

            // All three counts at zero mean the row insert and both counter changes are undone
            // together when the last step fails.
            Assert.Equal(0, Scalar("SELECT COUNT(*) FROM [Article]"));
            Assert.Equal(0, Scalar("SELECT [PostCount] FROM [Category]"));
            Assert.Equal(0, Scalar("SELECT [ArtCount] FROM [Statistics]"));
        }

        [Fact]
        public void CountArticlePostRecountsComments()
        {
            int first = AddArticle(AddCategory(), "a", "", true);
            int second = AddArticle(1, "b", "", true);
            // Two comments go to the first article, none to the second, and every PostCount is set
            // to 9 so a recount can be seen to overwrite them.
            new DataBase().ExeSQL(string.Format("INSERT INTO [Comment] ([ArticleID]) VALUES ({0}), ({0}); UPDATE [Article] SET [PostCount] = 9", first));

            Assert.Equal(2, _data.CountArticlePost());

            Assert.Equal(2, _data.GetArticle(first).PostCount);
            Assert.Equal(0, _data.GetArticle(second).PostCount);
        }

        [Fact]
        public void GetCloseArticleFindsNextAndPrevious()
        {
            int cid = AddCategory();
            int first = AddArticle(cid, "a", "", true, 1);
            int middle = AddArticle(cid, "b", "", false, 2);
            int last = AddArticle(cid, "c", "", true, 3);

            // The hidden middle article still works as the anchor. Its next is last (day 3), and
            // its previous is first (day 1).
            Assert.Equal(last, _data.GetCloseArticle(middle, true).ID);
            Assert.Equal(first, _data.GetCloseArticle(middle, false).ID);
            // Nothing comes after the newest article, so the lookup gives an unfilled item with ID
            // 0.
            Assert.Equal(0, _data.GetCloseArticle(last, true).ID);
        }

        [Fact]
        public void SelectRelatedArticleSharesAnyTag()
        {
            int cid = AddCategory();
            int self = AddArticle(cid, "a", "net,web", true, 1);
            int byWeb = AddArticle(cid, "b", "web", true, 2);
            int hidden = AddArticle(cid, "c", "net", false, 3);
            AddArticle(cid, "d", "sql", true, 4);

            // Self is left out and the hidden "net" article is excluded by false. "sql" shares no
            // tag, so only byWeb remains, even though "net, web" has a space.
            Assert.Equal(new[] { byWeb }, Ids(_data.SelectRelatedArticle(self, 10, "net, web", false)));
            // With true the hidden article is included and comes first (ID 3 before 2). The empty
            // piece in "net,,web" must not match the "sql" article.
            Assert.Equal(new[] { hidden, byWeb }, Ids(_data.SelectRelatedArticle(self, 10, "net,,web", true)));
        }

        [Fact]
        public void TagsMatchWholeTagsOnly()
        {
            int cid = AddCategory();
            int whole = AddArticle(cid, "a", "net", true);
            int first = AddArticle(cid, "b", "net, web", true);
            int middle = AddArticle(cid, "c", "c#,net,web", true);
            int last = AddArticle(cid, "d", "c# ,net", true);
            AddArticle(cid, "e", "dotnet,network", true);

            // "dotnet,network" does not match "net" because only whole tags count, while "c# ,net"
            // does. All four share day 1, so the order seen is newest ID first.
            Assert.Equal(new[] { last, middle, first, whole }, Ids(_data.SelectArticle(0, "net", null, 1, 10, 1)));
            Assert.Equal(new[] { last, middle, first, whole }, Ids(_data.SelectRelatedArticle(0, 10, "net", false)));
        }

        [Fact]
        public void SelectArticleFiltersAndOrders()
        {
            int cid = AddCategory();
            int other = AddCategory();
            int old = AddArticle(cid, "a", "net", true, 1, "Alpha");
            int hidden = AddArticle(cid, "b", "net", false, 3, "Beta");
            int elsewhere = AddArticle(other, "c", "web", true, 2, "Gamma alpha");
            // One read on elsewhere and one vote on old, so orders 2 and 3 below each have a
            // single leader.
            _data.AddArticleReader(elsewhere);
            _data.AddArticleVote(old);

            // This overload spans only cid and includes hidden articles. Hidden (day 3) comes
            // before old (day 1).
            Assert.Equal(new[] { hidden, old }, Ids(_data.SelectArticle(cid, 1, 10)));
            // False keeps only shown articles, which drops hidden.
            Assert.Equal(new[] { old }, Ids(_data.SelectArticle(cid, null, null, 1, 10, 0, false)));
            Assert.Equal(new[] { hidden, old }, Ids(_data.SelectArticle(0, "net", null, 1, 10)));
            // "lph" is part of both "Alpha" and "Gamma alpha", across all categories because the
            // category is 0.
            Assert.Equal(new[] { elsewhere, old }, Ids(_data.SelectArticle(0, null, "lph", 1, 10)));
            // The IDs are old=1, hidden=2, elsewhere=3. Order 1 yields 3, 2, 1, which is ID
            // descending, not Publish (hidden has the latest day).
            Assert.Equal(new[] { elsewhere, hidden, old }, Ids(_data.SelectArticle(0, null, null, 1, 10, 1)));
            // Order 2 leads with the article that has the most reads.
            Assert.Equal(elsewhere, _data.SelectArticle(0, null, null, 1, 10, 2)[0].ID);
            // Order 3 leads with the article that has the most votes.
            Assert.Equal(old, _data.SelectArticle(0, null, null, 1, 10, 3)[0].ID);
        }

        [Fact]
        public void NumberCountsEveryMatchingRowWhileListHoldsOnePage()
        {
            int cid = AddCategory();
            for (int day = 1; day <= 5; day++)
            {
                AddArticle(cid, "p" + day, "", true, day);
            }

            DataList<ArticleItem> page = _data.SelectArticle(0, null, null, 2, 2, 1);
            // The IDs are 1 to 5 in order 1, so page 2 with size 2 skips 5 and 4 and returns 3 and
            // 2.
            Assert.Equal(new[] { 3, 2 }, Ids(page));
            Assert.Equal(5, page.Number);
            // Page 0 gives the same rows as page 1.
            Assert.Equal(new[] { 5, 4 }, Ids(_data.SelectArticle(0, null, null, 0, 2, 1)));
        }

        [Fact]
        public void GetArticleByIdAndByLocal()
        {
            int cid = AddCategory();
            int id = AddArticle(cid, "about-me", "", false);
            AddArticle(cid, "other", "", true);

            // Lookup by Local also finds a hidden article.
            Assert.Equal(id, _data.GetArticle("about-me").ID);
            Assert.Equal("about-me", _data.GetArticle(id).Local);
            // Both missing lookups return an unfilled item with ID 0 rather than null.
            Assert.Equal(0, _data.GetArticle(99).ID);
            Assert.Equal(0, _data.GetArticle("missing").ID);
        }

        [Fact]
        public void DeleteArticleRemovesCommentsAndLowersCounters()
        {
            int cid = AddCategory();
            int id = AddArticle(cid, "a", "", true);
            int kept = AddArticle(cid, "b", "", true);
            new DataBase().ExeSQL(string.Format("INSERT INTO [Comment] ([ArticleID]) VALUES ({0}), ({1})", id, kept));

            // DeleteArticle is expected to return the deleted ID. Only that article's comment
            // goes, and both counters fall from 2 to 1.
            Assert.Equal(id, _data.DeleteArticle(id));

            Assert.False(_data.ExistsArticle(id));
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM [Comment]"));
            Assert.Equal(1, Scalar("SELECT [PostCount] FROM [Category]"));
            Assert.Equal(1, Scalar("SELECT [ArtCount] FROM [Statistics]"));
        }

        [Fact]
        public void AddArticleVoteReturnsNewCount()
        {
            int id = AddArticle(AddCategory(), "a", "", true);

            // Each call returns the vote total after adding one: 1, then 2.
            Assert.Equal(1, _data.AddArticleVote(id));
            Assert.Equal(2, _data.AddArticleVote(id));
        }

        [Fact]
        public void AddArticleReaderCountsARead()
        {
            int id = AddArticle(AddCategory(), "a", "", true);

            // Unlike the vote, this call returns the article ID; the read count itself shows up in
            // Reader.
            Assert.Equal(id, _data.AddArticleReader(id));
            Assert.Equal(1, _data.GetArticle(id).Reader);
        }

        [Fact]
        public void ExistsArticleTellsWhetherTheIdIsStored()
        {
            int id = AddArticle(AddCategory(), "a", "", true);

            Assert.True(_data.ExistsArticle(id));
            // The ID after the only inserted article has no row.
            Assert.False(_data.ExistsArticle(id + 1));
        }

        [Fact]
        public void UpdateArticleFineAndShowSetsBothFlags()
        {
            int id = AddArticle(AddCategory(), "a", "", false);

            _data.UpdateArticleFineAndShow(id, true, true);

            ArticleItem read = _data.GetArticle(id);
            Assert.True(read.Fine);
            Assert.True(read.Show);
        }

        [Fact]
        public void ExistsLocalLeavesOutTheArticleItself()
        {
            int cid = AddCategory();
            int id = AddArticle(cid, "taken", "", true);
            int other = AddArticle(cid, "free", "", true);

            // An exclude ID of 0 matches no article, so any use of "taken" counts. Passing the
            // owner's own ID, as when saving it, gives false.
            Assert.True(_data.ExistsLocal("taken", 0));
            Assert.True(_data.ExistsLocal("taken", other));
            Assert.False(_data.ExistsLocal("taken", id));
        }

        [Fact]
        public void MoveArticleReturnsMovedCountAndRecountsCategories()
        {
            int from = AddCategory();
            int to = AddCategory();
            AddArticle(from, "a", "", true);
            AddArticle(from, "b", "", true);
            AddArticle(to, "c", "", true);

            // Two articles move. The counts are recomputed: from goes to 0, and to becomes 1 + 2 =
            // 3.
            Assert.Equal(2, _data.MoveArticle(from, to));

            Assert.Equal(0, Scalar(string.Format("SELECT [PostCount] FROM [Category] WHERE [ID] = {0}", from)));
            Assert.Equal(3, Scalar(string.Format("SELECT [PostCount] FROM [Category] WHERE [ID] = {0}", to)));
        }
    }
}
