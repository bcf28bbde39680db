/*
 * Stores, reads and deletes rows of the [Page] table. Each method opens its own _DbHelper on the
 * shared connection string and closes it before returning. The insert, the update and the delete
 * each run in a transaction that is rolled back and rethrown on any exception. Inserts and deletes
 * also adjust [Statistics].[PageCount] in the same transaction, so the counter moves only when the
 * page change commits.
 */
using System;
using System.Data;
using System.Data.Common;
using privaLor.Data.Entity;

namespace privaLor.Data
{
    public class PageData
    {
        /// <summary>
        /// Read once per instance, so every method of one PageData uses the same connection string.
        /// </summary>
        private string _conn = DataBase.Conn;

        /// <summary>
        /// Returns the ID of the new row, taken from ExecuteNewField inside the transaction.
        /// </summary>
        public int InsertPage(PageItem value)
        {
            int id = 0;

            // Publish is sent as text in "yyyy-MM-dd HH:mm:ss" form, and Show as 1 or 0; the
            // readers below turn these back with GetDateTime and a nonzero test.
            _DbParameter[] parameters = {
                new _DbParameter().Set("@Local", DbType.String, value.Local),
                new _DbParameter().Set("@Title", DbType.String, value.Title),
                new _DbParameter().Set("@Content", DbType.String, value.Content),
                new _DbParameter().Set("@Publish", DbType.String, value.Publish.ToString("yyyy-MM-dd HH:mm:ss")),
                new _DbParameter().Set("@Sorting", DbType.Int32, value.Sorting),
                new _DbParameter().Set("@Show", DbType.Int32, (value.Show ? 1 : 0))
            };

            using (_DbHelper db = new _DbHelper(_conn))
            {
                db.Open();
                db.BeginTransaction();
                try
                {
                    db.ExecuteNonQuery("INSERT INTO [Page] ([Local], [Title], [Content], [Publish], [Sorting], [Show]) VALUES (@Local, @Title, @Content, @Publish, @Sorting, @Show)", parameters);
                    // Runs before the ID is read, so a failure in either statement rolls back both
                    // the new row and the count.
                    db.ExecuteNonQuery("UPDATE [Statistics] SET [PageCount] = [PageCount] + 1");
                    // The ID must be known before the blank-Local step below, which uses it as the
                    // row key.
                    id = Convert.ToInt32(db.ExecuteNewField("[Page]", null, null));
                    // A blank Local is replaced by the row's own ID, so a page saved with no Local
                    // ends up with one; for example, a page given ID 7 gets Local "7".
                    if (String.IsNullOrEmpty(value.Local))
                    {
                        db.ExecuteNonQuery(String.Format("UPDATE [Page] SET [Local] = [ID] WHERE [ID] = {0}", id));
                    }
                    db.Commit();
                }
                catch (Exception ex)
                {
                    // Rolls back before rethrowing, so id stays 0 and nothing from this call is
                    // kept.
                    db.Rollback();
                    throw (ex);
                }
                db.Close();
            }

            return id;
        }

        /// <summary>
        /// Returns value.ID unchanged; the UPDATE matches no row if that ID is unknown.
        /// </summary>
        public int UpdatePage(PageItem value)
        {
            int id = 0;

            _DbParameter[] parameters = {
                new _DbParameter().Set("@ID", DbType.Int32, value.ID),
                new _DbParameter().Set("@Local", DbType.String, value.Local),
                new _DbParameter().Set("@Title", DbType.String, value.Title),
                new _DbParameter().Set("@Content", DbType.String, value.Content),
                new _DbParameter().Set("@Publish", DbType.String, value.Publish.ToString("yyyy-MM-dd HH:mm:ss")),
                new _DbParameter().Set("@Sorting", DbType.Int32, value.Sorting),
                new _DbParameter().Set("@Show", DbType.Int32, (value.Show ? 1 : 0))
            };

            using (_DbHelper db = new _DbHelper(_conn))
            {
                db.Open();
                db.BeginTransaction();
                try
                {
                    db.ExecuteNonQuery("UPDATE [Page] SET [Local] = @Local, [Title] = @Title, [Content] = @Content, [Publish] = @Publish, [Sorting] = @Sorting, [Show] = @Show WHERE [ID] = @ID", parameters);
                    id = value.ID;
                    // Repeats the insert rule: clearing Local on an existing page sets it back to
                    // the page's ID.
                    if (String.IsNullOrEmpty(value.Local))
                    {
                        db.ExecuteNonQuery(String.Format("UPDATE [Page] SET [Local] = [ID] WHERE [ID] = {0}", id));
                    }
                    db.Commit();
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw (ex);
                }
                db.Close();
            }

            return id;
        }

        /// <summary>
        /// Fills one page of results sorted by [Sorting] ascending, and sets the list's Number from
        /// the count that ExecutePages writes into number.
        /// </summary>
        public DataList<PageItem> SelectPage(int intCurPage, int btePerPage, Boolean selAll)
        {
            // 实例化并创建表格
            DataList<PageItem> value = new DataList<PageItem>();

            // 实例化并打开数据库
            using (_DbHelper db = new _DbHelper(_conn))
            {
                db.Open();

                // 读取数据记录
                string where = selAll ? String.Empty : "[Show] <> 0";
                // Passed by ref to ExecutePages, which sets it to the record count stored in
                // value.Number.
                int number = 0;
                // With selAll false, only rows whose [Show] is not 0 are read.
                using (DbDataReader reader = db.ExecutePages("[Page]", "[ID], [Local], [Title], [Content], [Publish], [Sorting], [Show]", where, "[Sorting]", "ASC", intCurPage, btePerPage, ref number))
                {
                    while (reader.Read())
                    {
                        PageItem item = new PageItem();
                        item.ID = reader.GetInt32(0);
                        item.Local = reader.GetString(1);
                        item.Title = reader.GetString(2);
                        item.Content = reader.GetString(3);
                        item.Publish = reader.GetDateTime(4);
                        item.Sorting = reader.GetInt32(5);
                        // Any nonzero stored value reads as shown, not only the 1 that the writers
                        // store.
                        item.Show = (reader.GetInt32(6) == 0 ? false : true);
                        value.Add(item);
                    }
                }
                // 记录总数
                value.Number = number;

                // 关闭数据库
                db.Close();
            }

            return value;
        }

        public DataList<PageItem> SelectPage(Boolean selAll)
        {
            // Requests page 1 with a per-page size of 0.
            return SelectPage(1, 0, selAll);
        }

        /// <summary>
        /// Returns a fresh PageItem with default fields when no row has this ID; callers can test
        /// the returned ID to spot a miss.
        /// </summary>
        public PageItem GetPage(int id)
        {
            PageItem value = new PageItem();

            // 建立需要查询的键和值
            _DbParameter[] parameters = {
                new _DbParameter().Set("@ID", DbType.Int32, id)
            };

            using (_DbHelper db = new _DbHelper(_conn))
            {
                // 打开数据库
                db.Open();

                // 读数据库
                int r = 0;
                // Asks for page 1 with one row per page, with no sort column, so at most one
                // matching row is read.
                using (DbDataReader reader = db.ExecutePages("[Page]", "[ID], [Local], [Title], [Content], [Publish], [Sorting], [Show]", "[ID] = @ID", null, null, 1, 1, parameters, ref r))
                {
                    // If the reader did return more than one row, the fields of the last row would
                    // win.
                    while (reader.Read())
                    {
                        value.ID = reader.GetInt32(0);
                        value.Local = reader.GetString(1);
                        value.Title = reader.GetString(2);
                        value.Content = reader.GetString(3);
                        value.Publish = reader.GetDateTime(4);
                        value.Sorting = reader.GetInt32(5);
                        value.Show = (reader.GetInt32(6) == 0 ? false : true);
                    }
                }
                db.Close();
            }

            return value;
        }

        /// <summary>
        /// Looks a page up by its Local value instead of its ID, with the same empty-result rule as
        /// the ID lookup.
        /// </summary>
        public PageItem GetPage(string local)
        {
            PageItem value = new PageItem();

            // 建立需要查询的键和值
            _DbParameter[] parameters = {
                new _DbParameter().Set("@Local", DbType.String, local)
            };

            using (_DbHelper db = new _DbHelper(_conn))
            {
                // 打开数据库
                db.Open();

                // 读数据库
                int r = 0;
                // Local is matched exactly through a parameter; whether pages can share a Local
                // depends on callers checking ExistsLocal before saving.
                using (DbDataReader reader = db.ExecutePages("[Page]", "[ID], [Local], [Title], [Content], [Publish], [Sorting], [Show]", "[Local] = @Local", null, null, 1, 1, parameters, ref r))
                {
                    while (reader.Read())
                    {
                        value.ID = reader.GetInt32(0);
                        value.Local = reader.GetString(1);
                        value.Title = reader.GetString(2);
                        value.Content = reader.GetString(3);
                        value.Publish = reader.GetDateTime(4);
                        value.Sorting = reader.GetInt32(5);
                        value.Show = (reader.GetInt32(6) == 0 ? false : true);
                    }
                }
                db.Close();
            }

            return value;
        }

        /// <summary>
        /// Returns the requested ID whether or not a row was deleted.
        /// </summary>
        public int DeletePage(int id)
        {
            using (_DbHelper db = new _DbHelper(_conn))
            {
                db.Open();
                db.BeginTransaction();
                try
                {
                    // The delete and the counter decrement commit or roll back together; an
                    // unknown ID deletes no row and lowers nothing.
                    if (db.ExecuteNonQuery(String.Format("DELETE FROM [Page] WHERE [ID] = {0}", id)) > 0)
                    {
                        db.ExecuteNonQuery("UPDATE [Statistics] SET [PageCount] = [PageCount] - 1");
                    }
                    db.Commit();
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw (ex);
                }
                db.Close();
            }

            return id;
        }

        /// <summary>
        /// Reports whether another page already uses this Local. Pass ourId 0 for a page not yet
        /// saved, or the page's own ID so that it does not count against itself.
        /// </summary>
        public Boolean ExistsLocal(string local, int ourId)
        {
            Boolean value = false;

            _DbParameter[] parameters = {
                new _DbParameter().Set("@OurID", DbType.Int32, ourId),
                new _DbParameter().Set("@Local", DbType.String, local)
            };

            using (_DbHelper db = new _DbHelper(_conn))
            {
                db.Open();
                // The ID filter is added only when ourId is nonzero. For Local "about" and ourId
                // 5, rows with ID 5 are ignored, and any other row with "about" makes the result
                // true.
                if(Convert.ToInt32(db.ExecuteScalar(String.Format("SELECT COUNT([ID]) FROM [Page] WHERE [Local] = @Local{0}", ourId == 0 ? String.Empty : " AND [ID] <> @OurID"), parameters)) > 0)
                {
                    value = true;
                }
                db.Close();
            }

            return value;
        }

        /// <summary>
        /// Changes only the order and visibility of one page. There is no transaction and no
        /// counter update, and an unknown ID changes nothing.
        /// </summary>
        public void UpdatePageSortingAndShow(int id, int sorting, Boolean show)
        {
            _DbParameter[] parameters = {
                new _DbParameter().Set("@ID", DbType.Int32, id),
                new _DbParameter().Set("@Sorting", DbType.Int32, sorting),
                new _DbParameter().Set("@Show", DbType.Int32, (show ? 1 : 0))
            };

            using (_DbHelper db = new _DbHelper(_conn))
            {
                db.Open();
                // Show is written as 1 or 0, the same encoding the insert and update use.
                db.ExecuteNonQuery("UPDATE [Page] SET [Sorting] = @Sorting, [Show] = @Show WHERE [ID] = @ID", parameters);
                db.Close();
            }
        }
    }
}
