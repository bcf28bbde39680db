/*
 * Checks PageData against a new database for each test. The tests cover inserting, updating and
 * deleting pages, the [Statistics].[PageCount] counter, lookup by ID and by Local, the fallback of
 * an empty Local to the ID, sorting and paging by Sorting, and the two-flag update. Every page is
 * added through AddPage, which fixes Publish so round trips can compare it.
 */
using System;
using System.Linq;

using privaLor.Data.Entity;
using Xunit;

namespace privaLor.Data.Tests
{
    public class PageDataTests : DatabaseTest
    {
        private readonly PageData _data;

        public PageDataTests()
        {
            // Made after the base constructor has set DataBase.Conn, which PageData reads once.
            _data = new PageData();
        }

        private int AddPage(string local, int sorting, bool show)
        {
            PageItem item = new PageItem();
            item.Local = local;
            item.Title = "Page " + local;
            item.Sorting = sorting;
            item.Show = show;
            item.Publish = new DateTime(2024, 2, 3, 4, 5, 6);
            // Returns the new page's ID, as the tests then use it for lookups.
            return _data.InsertPage(item);
        }

        [Fact]
        public void InsertPageStoresRowAndCounter()
        {
            int id = AddPage("about", 2, true);

            PageItem read = _data.GetPage(id);
            Assert.Equal("about", read.Local);
            Assert.Equal("Page about", read.Title);
            Assert.Equal(new DateTime(2024, 2, 3, 4, 5, 6), read.Publish);
            Assert.Equal(2, read.Sorting);
            Assert.True(read.Show);
            // One insert raises PageCount from 0 to 1.
            Assert.Equal(1, Scalar("SELECT [PageCount] FROM [Statistics]"));
        }

        [Fact]
        public void UpdatePageChangesRowAndFallsBackToId()
        {
            int id = AddPage("about", 1, true);
            PageItem item = _data.GetPage(id);
            item.Title = "Changed";
            item.Local = string.Empty;

            Assert.Equal(id, _data.UpdatePage(item));

            // The cleared Local becomes the ID, so the page is found by its ID as a string.
            PageItem read = _data.GetPage(id.ToString());
            Assert.Equal(id, read.ID);
            Assert.Equal("Changed", read.Title);
        }

        [Fact]
        public void SelectPageSortsPagesAndCountsAll()
        {
            int second = AddPage("b", 2, true);
            int hidden = AddPage("h", 3, false);
            int first = AddPage("a", 1, true);

            // Sorted by Sorting: first(1), second(2), hidden(3). Page 2 with size 1 is second.
            // Number is 3 because true counts hidden too.
            DataList<PageItem> page = _data.SelectPage(2, 1, true);
            Assert.Equal(new[] { second }, page.Select(item => item.ID).ToArray());
            Assert.Equal(3, page.Number);
            Assert.Equal(new[] { first, second, hidden }, _data.SelectPage(true).Select(item => item.ID).ToArray());
            // False drops the hidden page.
            Assert.Equal(new[] { first, second }, _data.SelectPage(false).Select(item => item.ID).ToArray());
        }

        [Fact]
        public void GetPageByIdAndByLocal()
        {
            int id = AddPage("about", 0, false);
            AddPage("other", 0, true);

            Assert.Equal("about", _data.GetPage(id).Local);
            Assert.Equal(id, _data.GetPage("about").ID);
            // Missing pages come back with ID 0, not null.
            Assert.Equal(0, _data.GetPage(99).ID);
            Assert.Equal(0, _data.GetPage("missing").ID);
        }

        [Fact]
        public void DeletePageRemovesRowAndLowersCounter()
        {
            int id = AddPage("about", 0, true);
            AddPage("other", 0, true);

            Assert.Equal(id, _data.DeletePage(id));

            Assert.Equal(0, _data.GetPage(id).ID);
            // Two inserts and one delete leave PageCount at 1.
            Assert.Equal(1, Scalar("SELECT [PageCount] FROM [Statistics]"));
        }

        [Fact]
        public void ExistsLocalLeavesOutThePageItself()
        {
            int id = AddPage("taken", 0, true);
            int other = AddPage("free", 0, true);

            Assert.True(_data.ExistsLocal("taken", 0));
            Assert.True(_data.ExistsLocal("taken", other));
            // Leaving out the page's own ID lets it keep its Local when it is saved again.
            Assert.False(_data.ExistsLocal("taken", id));
        }

        [Fact]
        public void UpdatePageSortingAndShowSetsBoth()
        {
            int id = AddPage("about", 0, false);

            // Both values start at 0 and false, so each change is visible.
            _data.UpdatePageSortingAndShow(id, 5, true);

            PageItem read = _data.GetPage(id);
            Assert.Equal(5, read.Sorting);
            Assert.True(read.Show);
        }
    }
}
