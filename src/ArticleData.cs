/*
 * Reads and writes the [Article] table and keeps the derived counters [Category].PostCount and
 * [Statistics].ArtCount in step with it. Each method that touches the database opens its own
 * _DbHelper on the _conn connection string, runs its SQL and closes the helper again. Every write
 * made of more than one statement runs inside a transaction that is rolled back, and the exception
 * rethrown, on any failure. Reads go through ExecutePages with the same 19-column field list and
 * map each row into an ArticleItem by position, turning integer flag columns into booleans. Paged
 * selects return a DataList whose Number holds the count reported by ExecutePages.
 */
using System;
using System.Collections.Generic;
using System.Data;

using privaLor.Data.Entity;

namespace privaLor.Data
{
    /// <summary>
    /// 资源操作类
    ///		当前操作数据表为 [Article]
    /// </summary>
    public class ArticleData
    {
        #region 插入/更新资源
        /// <summary>
        /// 插入资源
        /// </summary>
        /// <param name="value">资源对象</param>
        /// <returns>成功返回 ID, 失败返回零或抛出异常</returns>
        public int InsertArticle(ArticleItem value)
        {
            // Holds the new article's ID; it is assigned only after the insert and both counter
            // increments have run.
            int intId = 0;

            // SQL 参数化
            _DbParameter[] _params = {
                new _DbParameter().Set("@CID", DbType.Int32, value.Category.ID),
                new _DbParameter().Set("@Tags", DbType.String, value.Tags.GetString),
                new _DbParameter().Set("@Local", DbType.String, value.Local),
                new _DbParameter().Set("@Title", DbType.String, value.Title),
                new _DbParameter().Set("@Explain", DbType.String, value.Explain),
                new _DbParameter().Set("@Content", DbType.String, value.Content),
                new _DbParameter().Set("@Author", DbType.String, value.Author),
                new _DbParameter().Set("@Publish", DbType.String, value.Publish.ToString("yyyy-MM-dd HH:mm:ss")),
                new _DbParameter().Set("@Password", DbType.String, value.Password),
                new _DbParameter().Set("@Fine", DbType.Int32, value.Fine ? 1 : 0),
                new _DbParameter().Set("@Vote", DbType.Int32, value.Vote),
                new _DbParameter().Set("@Reader", DbType.Int32, value.Reader),
                new _DbParameter().Set("@PostCount", DbType.Int32, value.PostCount),
                new _DbParameter().Set("@Show", DbType.Int32, value.Show ? 1 : 0),
                new _DbParameter().Set("@SwitchCMT", DbType.Int32, value.SwitchComment ? 1 : 0),
                new _DbParameter().Set("@SwitchTB", DbType.Int32, value.SwitchTrackback ? 1 : 0),
                new _DbParameter().Set("@AVCMT", DbType.Int32, value.AutoVerifyComment ? 1 : 0),
                new _DbParameter().Set("@AVTB", DbType.Int32, value.AutoVerifyTrackback ? 1 : 0)
            };

            // The one parameter array is handed to every statement below; the Category update
            // references only @CID from it.
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();
                // 开始事务
                _DbHandler.BeginTransaction();

                // The insert and both counter increments share one transaction, so they commit or
                // roll back together: a failure after the insert leaves neither the row nor the
                // raised counters.
                try
                {
                    // 插入到数据库
                    _DbHandler.ExecuteNonQuery("INSERT INTO [Article] ([CategoryID], [Tags], [Local], [Title], [Explain], [Content], [Author], [Publish], [Password], [Fine], [Vote], [Reader], [PostCount], [Show], [SwitchCMT], [SwitchTB], [AutoVerifyCMT], [AutoVerifyTB]) VALUES (@CID, @Tags, @Local, @Title, @Explain, @Content, @Author, @Publish, @Password, @Fine, @Vote, @Reader, @PostCount, @Show, @SwitchCMT, @SwitchTB, @AVCMT, @AVTB)", _params);
                    // 更新分类文章数量
                    _DbHandler.ExecuteNonQuery("UPDATE [Category] SET [PostCount] = [PostCount] + 1 WHERE [ID] = @CID", _params);
                    // 更新统计数量
                    _DbHandler.ExecuteNonQuery("UPDATE [Statistics] SET [ArtCount] = [ArtCount] + 1");

                    // 获取 ID
                    intId = Convert.ToInt32(_DbHandler.ExecuteNewField("[Article]", null, null));
                    // 如果 local 为空, 赋值为 ID
                    if (string.IsNullOrEmpty(value.Local))
                    {
                        // When no Local was supplied, the row's own ID becomes its Local value;
                        // this needs intId, so it must follow the ExecuteNewField call. For
                        // example, a new article that gets ID 42 with an empty Local ends up with
                        // Local set from 42.
                        _DbHandler.ExecuteNonQuery(string.Format("UPDATE [Article] SET [Local] = [ID] WHERE [ID] = {0}", intId));
                    }
                    // 提交事务
                    _DbHandler.Commit();
                }
                catch (Exception exp)
                {
                    // 回滚事务
                    _DbHandler.Rollback();
                    // Rollback runs first so none of the statements above persist; the caller then
                    // receives the exception and no ID.
                    throw exp;
                }

                // 关闭连接
                _DbHandler.Close();
            }

            // Reached only after a successful commit; the value is the ID read back inside the
            // transaction.
            return intId;
        }

        /// <summary>
        /// 更新资源
        /// </summary>
        /// <param name="value">资源对象</param>
        /// <returns>成功返回 ID, 失败返回零或抛出异常</returns>
        public int UpdateArticle(ArticleItem value)
        {
            // When CategoryID differs from the stored value, the old category's PostCount is
            // lowered and the new one's raised. Statistics.ArtCount is not touched.
            int intId = 0;

            // SQL 参数化
            _DbParameter[] _params = {
                new _DbParameter().Set("@ID", DbType.Int32, value.ID),
                new _DbParameter().Set("@CID", DbType.Int32, value.Category.ID),
                new _DbParameter().Set("@Tags", DbType.String, value.Tags.GetString),
                new _DbParameter().Set("@Local", DbType.String, value.Local),
                new _DbParameter().Set("@Title", DbType.String, value.Title),
                new _DbParameter().Set("@Explain", DbType.String, value.Explain),
                new _DbParameter().Set("@Content", DbType.String, value.Content),
                new _DbParameter().Set("@Author", DbType.String, value.Author),
                new _DbParameter().Set("@Publish", DbType.String, value.Publish.ToString("yyyy-MM-dd HH:mm:ss")),
                new _DbParameter().Set("@Password", DbType.String, value.Password),
                new _DbParameter().Set("@Fine", DbType.Int32, value.Fine ? 1 : 0),
                new _DbParameter().Set("@Vote", DbType.Int32, value.Vote),
                new _DbParameter().Set("@Reader", DbType.Int32, value.Reader),
                new _DbParameter().Set("@PostCount", DbType.Int32, value.PostCount),
                new _DbParameter().Set("@Show", DbType.Int32, value.Show ? 1 : 0),
                new _DbParameter().Set("@SwitchCMT", DbType.Int32, value.SwitchComment ? 1 : 0),
                new _DbParameter().Set("@SwitchTB", DbType.Int32, value.SwitchTrackback ? 1 : 0),
                new _DbParameter().Set("@AVCMT", DbType.Int32, value.AutoVerifyComment ? 1 : 0),
                new _DbParameter().Set("@AVTB", DbType.Int32, value.AutoVerifyTrackback ? 1 : 0)
            };

            // As in InsertArticle, one parameter array serves every statement; @ID selects the
            // stored row and @CID is the category being saved.
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();
                // 开始事务
                _DbHandler.BeginTransaction();

                // The two counter updates must run before the Article UPDATE, because both read
                // the row's stored CategoryID; once that row holds @CID the comparison would find
                // no difference and neither count would move.
                try
                {
                    // 更新分类文章数量, 读取的是更新前的分类
                    _DbHandler.ExecuteNonQuery("UPDATE [Category] SET [PostCount] = [PostCount] - 1 WHERE [ID] = (SELECT [CategoryID] FROM [Article] WHERE [ID] = @ID) AND [ID] <> @CID", _params);
                    // Example: article 5 stored in category 2 and saved with category 3. The first
                    // statement lowers category 2 (2 <> 3), and this one raises category 3 because
                    // the stored value 2 still differs from 3. Saving it again with category 3
                    // matches neither statement.
                    _DbHandler.ExecuteNonQuery("UPDATE [Category] SET [PostCount] = [PostCount] + 1 WHERE [ID] = @CID AND EXISTS (SELECT [ID] FROM [Article] WHERE [ID] = @ID AND [CategoryID] <> @CID)", _params);
                    // 更新数据库
                    _DbHandler.ExecuteNonQuery("UPDATE [Article] SET [CategoryID] = @CID, [Tags] = @Tags, [Local] = @Local, [Title] = @Title, [Explain] = @Explain, [Content] = @Content, [Author] = @Author, [Publish] = @Publish, [Password] = @Password, [Fine] = @Fine, [Vote] = @Vote, [Reader] = @Reader, [PostCount] = @PostCount, [Show] = @Show, [SwitchCMT] = @SwitchCMT, [SwitchTB] = @SwitchTB, [AutoVerifyCMT] = @AVCMT, [AutoVerifyTB] = @AVTB WHERE [ID] = @ID", _params);

                    // 返回修改的 ID
                    intId = value.ID;
                    // 如果 local 为空, 赋值为 ID
                    if (string.IsNullOrEmpty(value.Local))
                    {
                        // Same rule as in InsertArticle: an empty Local is replaced by the
                        // article's ID, here taken from value.ID because the row already exists.
                        _DbHandler.ExecuteNonQuery(string.Format("UPDATE [Article] SET [Local] = [ID] WHERE [ID] = {0}", intId));
                    }
                    // 提交事务
                    _DbHandler.Commit();
                }
                catch (Exception exp)
                {
                    // 回滚事务
                    _DbHandler.Rollback();
                    // Rolling back undoes any counter change made above, so the categories keep
                    // their previous counts.
                    throw exp;
                }

                // 关闭连接
                _DbHandler.Close();
            }

            // The returned ID is value.ID as passed in; it does not confirm that a row with that
            // ID was found.
            return intId;
        }
        #endregion

        #region 更新数量
        /// <summary>
        /// 更新文章回应数
        /// </summary>
        /// <returns>返回总计更新条数</returns>
        public int CountArticlePost()
        {
            // Counts the articles whose PostCount was rewritten, one per row returned by the ID
            // query.
            int intNum = 0;

            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 获取所有文章ID
                using (IDataReader _Reader = _DbHandler.ExecuteReader("SELECT [ID] FROM [Article]"))
                {
                    // 开始事务
                    _DbHandler.BeginTransaction();

                    // The transaction is started after the ID reader is opened and covers all
                    // per-article updates, so on an exception every rewrite made so far is rolled
                    // back.
                    try
                    {
                        // Each article's PostCount is replaced by the number of [Comment] rows
                        // whose ArticleID points at it. For example, an article with ID 7 and
                        // three comments gets PostCount 3 whatever its earlier value was. The ID
                        // comes from the reader as an int and fills both {0} places.
                        while (_Reader.Read())
                        {
                            // 更新回应数
                            _DbHandler.ExecuteNonQuery(string.Format("UPDATE [Article] SET [PostCount] = (SELECT COUNT([ID]) FROM [Comment] WHERE [ArticleID] = {0}) WHERE [ID] = {0}", _Reader.GetInt32(0)));
                            intNum++;
                        }
                        // 提交事务
                        _DbHandler.Commit();
                    }
                    catch (Exception exp)
                    {
                        // 回滚事务
                        _DbHandler.Rollback();
                        throw exp;
                    }
                }

                // 关闭连接
                _DbHandler.Close();
            }

            // Equals the number of articles the ID query returned.
            return intNum;
        }
        #endregion

        #region 选择文章
        /// <summary>
        /// 选择邻居文章
        /// </summary>
        /// <param name="thisId">当前ID</param>
        /// <param name="desc">排序, true = 下一篇, false = 上一篇</param>
        /// <returns></returns>
        public ArticleItem GetCloseArticle(int thisId, bool desc)
        {
            // The comparison operator and the sort direction are chosen together. With desc true
            // the query looks for IDs above thisId ordered by Publish ascending, so the first row
            // is the earliest-published of those articles; with desc false it looks below thisId
            // with Publish descending.
            string[] _newsort = { ">", "ASC" };
            if (!desc)
            {
                _newsort[0] = "<";
                _newsort[1] = "DESC";
            }

            // If no neighbour exists the loop below never runs and this unfilled ArticleItem is
            // returned, so a miss shows in its fields rather than as null.
            ArticleItem _item = new ArticleItem();

            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // Receives the count from ExecutePages; this method does not use it.
                int intNum = 0;
                // Page 1 with a page size of 1 limits the result to the single first row in the
                // chosen order.
                using (IDataReader _Reader = _DbHandler.ExecutePages(
                  "[Article]",
                  "[ID], [CategoryID], [Tags], [Local], [Title], [Explain], [Content], [Author], [Publish], [Password], [Fine], [Vote], [Reader], [PostCount], [Show], [SwitchCMT], [SwitchTB], [AutoVerifyCMT], [AutoVerifyTB]",
                  string.Format("[ID] {0} {1}", _newsort[0], thisId),
                  "[Publish]",
                  _newsort[1],
                  1,
                  1,
                  ref intNum
                  ))
                {
                    while (_Reader.Read())
                    {
                        // Column indexes follow the field list passed to ExecutePages; adding or
                        // reordering a column there means shifting every index here and in the
                        // other readers that share that list.
                        _item.ID = _Reader.GetInt32(0);
                        // Each row makes a separate CategoryData.GetCategory lookup for its
                        // category ID, so the item carries a category object rather than the bare
                        // ID.
                        _item.Category = new CategoryData().GetCategory(_Reader.GetInt32(1));
                        // Tags is filled from the stored comma-separated string through AddString.
                        _item.Tags.AddString(_Reader.GetString(2));
                        _item.Local = _Reader.GetString(3);
                        _item.Title = _Reader.GetString(4);
                        _item.Explain = _Reader.GetString(5);
                        _item.Content = _Reader.GetString(6);
                        _item.Author = _Reader.GetString(7);
                        // Publish is written as a "yyyy-MM-dd HH:mm:ss" string by the insert and
                        // update methods and read back here as a DateTime.
                        _item.Publish = _Reader.GetDateTime(8);
                        _item.Password = _Reader.GetString(9);
                        // Flag columns are written as 1 or 0; any nonzero value reads as true.
                        _item.Fine = _Reader.GetInt32(10) == 0 ? false : true;
                        _item.Vote = _Reader.GetInt32(11);
                        _item.Reader = _Reader.GetInt32(12);
                        _item.PostCount = _Reader.GetInt32(13);
                        _item.Show = _Reader.GetInt32(14) == 0 ? false : true;
                        _item.SwitchComment = _Reader.GetInt32(15) == 0 ? false : true;
                        _item.SwitchTrackback = _Reader.GetInt32(16) == 0 ? false : true;
                        _item.AutoVerifyComment = _Reader.GetInt32(17) == 0 ? false : true;
                        _item.AutoVerifyTrackback = _Reader.GetInt32(18) == 0 ? false : true;
                    }
                }

                // 关闭连接
                _DbHandler.Close();
            }

            return _item;
        }

        /// <summary>
        /// 选择相关推荐
        /// </summary>
        /// <param name="outId">除去 ID</param>
        /// <param name="limit">数量</param>
        /// <param name="tags">标签</param>
        /// <param name="selAll">选择全部 ? true : false</param>
        /// <returns></returns>
        public DataList<ArticleItem> SelectRelatedArticle(int outId, int limit, string tags, bool selAll)
        {
            // SQL 参数化
            List<_DbParameter> _params = new List<_DbParameter>();

            // Items are added only from the single page of at most limit rows requested below.
            DataList<ArticleItem> _dl = new DataList<ArticleItem>();
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // outId is always excluded, so the given article never appears among its own
                // recommendations; selAll true also includes rows whose Show is 0.
                string strWhere = string.Format("([ID] <> {0})", outId);
                strWhere += selAll ? string.Empty : " AND ([Show] <> 0)";
                // Tags SQL filter
                if (!string.IsNullOrEmpty(tags))
                {
                    // Each non-empty tag adds its own parenthesised group and the groups are
                    // joined with OR, so an article qualifies if it shares any one of the tags.
                    strWhere += " AND (";
                    // Example: tags "news,tech" gives two groups, one using @Tag0 to @TagC0 and
                    // one using @Tag1 to @TagC1, joined as " AND ( (...@Tag0...) OR
                    // (...@Tag1...))".
                    string[] _tags = tags.Split(',');
                    bool boolIsOr = false;
                    int intIdx = 0;
                    foreach (string name in _tags)
                    {
                        // Empty pieces from doubled or trailing commas are skipped and do not use
                        // up an index.
                        if (!string.IsNullOrEmpty(name))
                        {
                            // Surrounding whitespace is removed, so "a, b" searches for "a" and
                            // "b".
                            string strTag = name.Trim();
                            // boolIsOr is false only before the first group is written, so no
                            // leading OR appears.
                            strWhere += boolIsOr ? " OR" : string.Empty;
                            // The four tests cover the places a tag can hold in a comma-separated
                            // [Tags] value: the whole value, the first entry, a middle entry or
                            // the last entry. Because entries are matched between commas, tag
                            // "net" does not match a stored "dotnet".
                            strWhere += string.Format(" ([Tags] = @Tag{0} OR [Tags] LIKE @TagA{0} OR [Tags] LIKE @TagB{0} OR [Tags] LIKE @TagC{0})", intIdx);
                            // The index in each parameter name keeps every tag's four values
                            // distinct within the single parameter list.
                            _params.Add(new _DbParameter().Set("@Tag" + intIdx, DbType.String, strTag));
                            _params.Add(new _DbParameter().Set("@TagA" + intIdx, DbType.String, strTag + ",%"));
                            _params.Add(new _DbParameter().Set("@TagB" + intIdx, DbType.String, "%," + strTag + ",%"));
                            _params.Add(new _DbParameter().Set("@TagC" + intIdx, DbType.String, "%," + strTag));
                            intIdx++;
                            boolIsOr = true;
                        }
                    }
                    strWhere += ")";
                }

                int intNum = 0;
                // Newest IDs first, page 1 with a page size of limit, so up to limit matches are
                // returned.
                using (IDataReader _Reader = _DbHandler.ExecutePages(
                  "[Article]",
                  "[ID], [CategoryID], [Tags], [Local], [Title], [Explain], [Content], [Author], [Publish], [Password], [Fine], [Vote], [Reader], [PostCount], [Show], [SwitchCMT], [SwitchTB], [AutoVerifyCMT], [AutoVerifyTB]",
                  strWhere,
                  "[ID]",
                  "DESC",
                  1,
                  limit,
                  _params.ToArray(),
                  ref intNum
                  ))
                {
                    while (_Reader.Read())
                    {
                        ArticleItem _item = new ArticleItem();
                        _item.ID = _Reader.GetInt32(0);
                        _item.Category = new CategoryData().GetCategory(_Reader.GetInt32(1));
                        _item.Tags.AddString(_Reader.GetString(2));
                        _item.Local = _Reader.GetString(3);
                        _item.Title = _Reader.GetString(4);
                        _item.Explain = _Reader.GetString(5);
                        _item.Content = _Reader.GetString(6);
                        _item.Author = _Reader.GetString(7);
                        _item.Publish = _Reader.GetDateTime(8);
                        _item.Password = _Reader.GetString(9);
                        _item.Fine = _Reader.GetInt32(10) == 0 ? false : true;
                        _item.Vote = _Reader.GetInt32(11);
                        _item.Reader = _Reader.GetInt32(12);
                        _item.PostCount = _Reader.GetInt32(13);
                        _item.Show = _Reader.GetInt32(14) == 0 ? false : true;
                        _item.SwitchComment = _Reader.GetInt32(15) == 0 ? false : true;
                        _item.SwitchTrackback = _Reader.GetInt32(16) == 0 ? false : true;
                        _item.AutoVerifyComment = _Reader.GetInt32(17) == 0 ? false : true;
                        _item.AutoVerifyTrackback = _Reader.GetInt32(18) == 0 ? false : true;

                        _dl.Add(_item);
                    }
                }

                // Number holds the count from ExecutePages, not the number of items added above.
                _dl.Number = intNum;

                // 关闭连接
                _DbHandler.Close();
            }
            return _dl;
        }

        /// <summary>
        /// 选择文章
        /// </summary>
        /// <param name="cid">分类ID</param>
        /// <param name="tag">标签过滤</param>
        /// <param name="key">关键字过滤</param>
        /// <param name="intCurPage">当前页</param>
        /// <param name="btePerPage">一页大小</param>
        /// <param name="orderMode">排序模式, 0 = 发布时间, 1 = ID, 2 = 阅读数, 3 = 顶数</param>
        /// <param name="selAll">选择全部 ? true : false</param>
        /// <returns>ArticleInfo</returns>
        public DataList<ArticleItem> SelectArticle(int cid, string tag, string key, int intCurPage, int btePerPage, int orderMode, bool selAll)
        {
            // 排序模式
            string[] orderStr = { "[Publish]", "DESC" };
            // Any orderMode other than 1, 2 or 3, including negative values, keeps the default of
            // Publish; every mode sorts descending.
            switch (orderMode)
            {
                case 1:
                  orderStr[0] = "[ID]";
                  orderStr[1] = "DESC";
                  break;
                case 2:
                  orderStr[0] = "[Reader]";
                  orderStr[1] = "DESC";
                  break;
                case 3:
                  orderStr[0] = "[Vote]";
                  orderStr[1] = "DESC";
                  break;
            }
            // SQL 参数化
            List<_DbParameter> _params = new List<_DbParameter>();
            // Parameters are added only when their filter is used, matching the clauses appended
            // to strWhere below, so every placeholder in the query has a value.
            if (!string.IsNullOrEmpty(tag))
            {
                // The same four-way match as SelectRelatedArticle, but for one tag taken as given,
                // without splitting or trimming.
                _params.Add(new _DbParameter().Set("@Tag", DbType.String, tag));
                _params.Add(new _DbParameter().Set("@TagA", DbType.String, tag + ",%"));
                _params.Add(new _DbParameter().Set("@TagB", DbType.String, "%," + tag + ",%"));
                _params.Add(new _DbParameter().Set("@TagC", DbType.String, "%," + tag));
            }
            if (!string.IsNullOrEmpty(key))
            {
                // The keyword is wrapped in % on both sides, making it a substring match on Title
                // or Content.
                _params.Add(new _DbParameter().Set("@Key", DbType.String, "%" + key + "%"));
            }

            DataList<ArticleItem> _dl = new DataList<ArticleItem>();
            // The WHERE clause starts with "[ID] > 0" so that every optional filter can be
            // appended in the same " AND (...)" form; a cid of 0 means all categories. Example:
            // cid 4, selAll false, a tag and no key gives "[ID] > 0 AND ([CategoryID] = 4) AND
            // ([Show] <> 0) AND ([Tags] = @Tag OR ...)".
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 防止错误
                string strWhere = "[ID] > 0";
                // 是否包含分类
                strWhere += cid == 0 ? string.Empty : string.Format(" AND ([CategoryID] = {0})", cid);
                // 是否选择显示
                strWhere += selAll ? string.Empty : " AND ([Show] <> 0)";
                // Tags SQL filter
                strWhere += string.IsNullOrEmpty(tag) ? string.Empty : " AND ([Tags] = @Tag OR [Tags] LIKE @TagA OR [Tags] LIKE @TagB OR [Tags] LIKE @TagC)";
                // 过滤关键字 Title + Content SQL filter
                strWhere += string.IsNullOrEmpty(key) ? string.Empty : " AND ([Title] LIKE @Key OR [Content] LIKE @Key)";

                int intNum = 0;
                // intCurPage and btePerPage are passed on unchanged; page numbering and page size
                // are handled inside ExecutePages.
                using (IDataReader _Reader = _DbHandler.ExecutePages(
                  "[Article]",
                  "[ID], [CategoryID], [Tags], [Local], [Title], [Explain], [Content], [Author], [Publish], [Password], [Fine], [Vote], [Reader], [PostCount], [Show], [SwitchCMT], [SwitchTB], [AutoVerifyCMT], [AutoVerifyTB]",
                  strWhere,
                  orderStr[0],
                  orderStr[1],
                  intCurPage,
                  btePerPage,
                  _params.ToArray(),
                  ref intNum
                  ))
                {
                    while (_Reader.Read())
                    {
                        ArticleItem _item = new ArticleItem();
                        _item.ID = _Reader.GetInt32(0);
                        _item.Category = new CategoryData().GetCategory(_Reader.GetInt32(1));
                        _item.Tags.AddString(_Reader.GetString(2));
                        _item.Local = _Reader.GetString(3);
                        _item.Title = _Reader.GetString(4);
                        _item.Explain = _Reader.GetString(5);
                        _item.Content = _Reader.GetString(6);
                        _item.Author = _Reader.GetString(7);
                        _item.Publish = _Reader.GetDateTime(8);
                        _item.Password = _Reader.GetString(9);
                        _item.Fine = _Reader.GetInt32(10) == 0 ? false : true;
                        _item.Vote = _Reader.GetInt32(11);
                        _item.Reader = _Reader.GetInt32(12);
                        _item.PostCount = _Reader.GetInt32(13);
                        _item.Show = _Reader.GetInt32(14) == 0 ? false : true;
                        _item.SwitchComment = _Reader.GetInt32(15) == 0 ? false : true;
                        _item.SwitchTrackback = _Reader.GetInt32(16) == 0 ? false : true;
                        _item.AutoVerifyComment = _Reader.GetInt32(17) == 0 ? false : true;
                        _item.AutoVerifyTrackback = _Reader.GetInt32(18) == 0 ? false : true;

                        _dl.Add(_item);
                    }
                }

                // The list holds only the current page, while Number holds the count reported by
                // ExecutePages.
                _dl.Number = intNum;

                // 关闭连接
                _DbHandler.Close();
            }
            return _dl;
        }

        /// <summary>
        /// 选择文章
        /// </summary>
        /// <param name="cid">分类ID</param>
        /// <param name="tag">标签过滤</param>
        /// <param name="key">关键字过滤</param>
        /// <param name="intCurPage">当前页</param>
        /// <param name="btePerPage">一页大小</param>
        /// <param name="orderMode">排序模式, 0 = 发布时间, 1 = ID, 2 = 阅读数, 3 = 顶数</param>
        /// <returns>ArticleInfo</returns>
        public DataList<ArticleItem> SelectArticle(int cid, string tag, string key, int intCurPage, int btePerPage, int orderMode)
        {
            // Same query with selAll true, so articles whose Show flag is 0 are included.
            return SelectArticle(cid, tag, key, intCurPage, btePerPage, orderMode, true);
        }

        /// <summary>
        /// 选择文章
        /// 	<para>排序模式 = 发布时间, 选择 全部文章</para>
        /// </summary>
        /// <param name="cid">分类ID</param>
        /// <param name="tag">标签过滤</param>
        /// <param name="key">关键字过滤</param>
        /// <param name="intCurPage">当前页</param>
        /// <param name="btePerPage">一页大小</param>
        /// <returns>ArticleInfo</returns>
        public DataList<ArticleItem> SelectArticle(int cid, string tag, string key, int intCurPage, int btePerPage)
        {
            // Uses orderMode 0, newest Publish first, and includes all articles.
            return SelectArticle(cid, tag, key, intCurPage, btePerPage, 0, true);
        }

        /// <summary>
        /// 选择文章
        /// 	<para>无标签过滤, 排序以 发布时间, 选择 全部文章</para>
        /// </summary>
        /// <param name="cid">分类ID</param>
        /// <param name="intCurPage">当前页</param>
        /// <param name="btePerPage">一页大小</param>
        /// <returns>ArticleInfo</returns>
        public DataList<ArticleItem> SelectArticle(int cid, int intCurPage, int btePerPage)
        {
            // Passing null for tag and key skips both filters in the full overload.
            return SelectArticle(cid, null, null, intCurPage, btePerPage, 0, true);
        }
        #endregion

        #region 获取文章
        /// <summary>
        /// 获取文章
        /// </summary>
        /// <param name="id">文章ID</param>
        /// <returns>ArticleInfo</returns>
        public ArticleItem GetArticle(int id)
        {
            // Returned as constructed when no article has the requested ID.
            ArticleItem _item = new ArticleItem();
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                int intNum = 0;
                // The ID filter with a page size of 1 yields at most one row; the ID is an int and
                // is formatted directly into the WHERE text.
                using (IDataReader _Reader = _DbHandler.ExecutePages(
                  "[Article]",
                  "[ID], [CategoryID], [Tags], [Local], [Title], [Explain], [Content], [Author], [Publish], [Password], [Fine], [Vote], [Reader], [PostCount], [Show], [SwitchCMT], [SwitchTB], [AutoVerifyCMT], [AutoVerifyTB]",
                  string.Format("[ID] = {0}", id),
                  "[ID]",
                  "DESC",
                  1,
                  1,
                  ref intNum
                  ))
                {
                    while (_Reader.Read())
                    {
                        _item.ID = _Reader.GetInt32(0);
                        _item.Category = new CategoryData().GetCategory(_Reader.GetInt32(1));
                        _item.Tags.AddString(_Reader.GetString(2));
                        _item.Local = _Reader.GetString(3);
                        _item.Title = _Reader.GetString(4);
                        _item.Explain = _Reader.GetString(5);
                        _item.Content = _Reader.GetString(6);
                        _item.Author = _Reader.GetString(7);
                        _item.Publish = _Reader.GetDateTime(8);
                        _item.Password = _Reader.GetString(9);
                        _item.Fine = _Reader.GetInt32(10) == 0 ? false : true;
                        _item.Vote = _Reader.GetInt32(11);
                        _item.Reader = _Reader.GetInt32(12);
                        _item.PostCount = _Reader.GetInt32(13);
                        _item.Show = _Reader.GetInt32(14) == 0 ? false : true;
                        _item.SwitchComment = _Reader.GetInt32(15) == 0 ? false : true;
                        _item.SwitchTrackback = _Reader.GetInt32(16) == 0 ? false : true;
                        _item.AutoVerifyComment = _Reader.GetInt32(17) == 0 ? false : true;
                        _item.AutoVerifyTrackback = _Reader.GetInt32(18) == 0 ? false : true;
                    }
                }

                // 关闭连接
                _DbHandler.Close();
            }
            return _item;
        }

        /// <summary>
        /// 获取文章
        /// </summary>
        /// <param name="local">文章本地路径</param>
        /// <returns>ArticleInfo</returns>
        public ArticleItem GetArticle(string local)
        {
            // SQL 参数化
            _DbParameter[] _params = {
                new _DbParameter().Set("@Local", DbType.String, local),
            };

            // If several rows share the same Local, ID DESC with a page size of 1 picks the
            // highest ID; with no match the unfilled item is returned.
            ArticleItem _item = new ArticleItem();
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                int intNum = 0;
                using (IDataReader _Reader = _DbHandler.ExecutePages(
                  "[Article]",
                  "[ID], [CategoryID], [Tags], [Local], [Title], [Explain], [Content], [Author], [Publish], [Password], [Fine], [Vote], [Reader], [PostCount], [Show], [SwitchCMT], [SwitchTB], [AutoVerifyCMT], [AutoVerifyTB]",
                  "[Local] = @Local",
                  "[ID]",
                  "DESC", 1, 1,
                  _params,
                  ref intNum
                  ))
                {
                    while (_Reader.Read())
                    {
                        _item.ID = _Reader.GetInt32(0);
                        _item.Category = new CategoryData().GetCategory(_Reader.GetInt32(1));
                        _item.Tags.AddString(_Reader.GetString(2));
                        _item.Local = _Reader.GetString(3);
                        _item.Title = _Reader.GetString(4);
                        _item.Explain = _Reader.GetString(5);
                        _item.Content = _Reader.GetString(6);
                        _item.Author = _Reader.GetString(7);
                        _item.Publish = _Reader.GetDateTime(8);
                        _item.Password = _Reader.GetString(9);
                        _item.Fine = _Reader.GetInt32(10) == 0 ? false : true;
                        _item.Vote = _Reader.GetInt32(11);
                        _item.Reader = _Reader.GetInt32(12);
                        _item.PostCount = _Reader.GetInt32(13);
                        _item.Show = _Reader.GetInt32(14) == 0 ? false : true;
                        _item.SwitchComment = _Reader.GetInt32(15) == 0 ? false : true;
                        _item.SwitchTrackback = _Reader.GetInt32(16) == 0 ? false : true;
                        _item.AutoVerifyComment = _Reader.GetInt32(17) == 0 ? false : true;
                        _item.AutoVerifyTrackback = _Reader.GetInt32(18) == 0 ? false : true;
                    }
                }

                // 关闭连接
                _DbHandler.Close();
            }
            return _item;
        }
        #endregion

        #region 删除资源
        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="id">资源ID</param>
        public int DeleteArticle(int id)
        {
            // SQL 参数化
            _DbParameter[] _params = {
                new _DbParameter().Set("@ID", DbType.Int32, id)
            };

            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 开始事务
                _DbHandler.BeginTransaction();

                // Reading the category, deleting the comments and the article, and lowering both
                // counters all happen in one transaction, so a failure leaves the article, its
                // comments and the counters as they were.
                try
                {
                    // Stays 0 when the ID matches nothing, which later skips the category update.
                    int intCateID = 0;

                    // 获取资源分类 ID
                    int intNum = 0;
                    // The CategoryID must be read before the DELETE, since afterwards the row is
                    // gone and its category can no longer be found.
                    using (IDataReader _Reader = _DbHandler.ExecutePages(
                      "[Article]",
                      "[CategoryID]",
                      "[ID] = @ID",
                      null, null,
                      1, 1,
                      _params,
                      ref intNum
                      ))
                    {
                        while (_Reader.Read())
                        {
                            intCateID = _Reader.GetInt32(0);
                        }
                    }

                    // 删除数据库资源以及评论
                    _DbHandler.ExecuteNonQuery("DELETE FROM [Comment] WHERE [ArticleID] = @ID", _params);
                    // Comments are removed first, then the article itself; both statements use the
                    // @ID parameter.
                    _DbHandler.ExecuteNonQuery("DELETE FROM [Article] WHERE [ID] = @ID", _params);

                    // 如果分类大于 0, 更新分类资源数量
                    if (intCateID > 0)
                    {
                        // Example: deleting an article in category 3 lowers category 3's PostCount
                        // by one; a CategoryID of 0 skips this step.
                        _DbHandler.ExecuteNonQuery(string.Format("UPDATE [Category] SET [PostCount] = [PostCount] - 1 WHERE [ID] = {0}", intCateID));
                    }
                    // intNum counts the rows that matched the ID, so an unknown ID lowers nothing.
                    if (intNum > 0)
                    {
                        _DbHandler.ExecuteNonQuery("UPDATE [Statistics] SET [ArtCount] = [ArtCount] - 1");
                    }

                    // 提交事务
                    _DbHandler.Commit();
                }
                catch (Exception exp)
                {
                    // 回滚事务
                    _DbHandler.Rollback();
                    throw exp;
                }

                // 关闭连接
                _DbHandler.Close();
            }

            // Returns the ID passed in, whether or not a row was deleted.
            return id;
        }
        #endregion

        #region 操作操作
        /// <summary>
        /// 操作 支持
        /// </summary>
        /// <param name="id">资源 ID</param>
        public int AddArticleVote(int id)
        {
            int intNum = 0;

            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 开始事务
                _DbHandler.BeginTransaction();

                // The increment and the read-back share one transaction, so the value returned is
                // the count after this increment; a Vote of 9 becomes 10 and 10 is returned.
                try
                {
                    // 添加
                    _DbHandler.ExecuteNonQuery(string.Format("UPDATE [Article] SET [Vote] = [Vote] + 1 WHERE [ID] = {0}", id));
                    // 获取
                    intNum = Convert.ToInt32(_DbHandler.ExecuteScalar(string.Format("SELECT [Vote] FROM [Article] WHERE [ID] = {0}", id)));

                    // 提交事务
                    _DbHandler.Commit();
                }
                catch (Exception exp)
                {
                    // 回滚事务
                    _DbHandler.Rollback();
                    throw exp;
                }

                // 关闭连接
                _DbHandler.Close();
            }

            return intNum;
        }

        /// <summary>
        /// 操作 阅读
        /// </summary>
        /// <param name="id">资源 ID</param>
        public int AddArticleReader(int id)
        {
            // A single UPDATE with no transaction; an ID that matches no row changes nothing.
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 添加
                _DbHandler.ExecuteNonQuery(string.Format("UPDATE [Article] SET [Reader] = [Reader] + 1 WHERE [ID] = {0}", id));

                // 关闭连接
                _DbHandler.Close();
            }

            // Returns the ID passed in, not the new reader count.
            return id;
        }
        #endregion

        #region 存在指定记录
        /// <summary>
        /// 是否存在指定本地路径
        /// </summary>
        /// <param name="local">路径</param>
        /// <param name="ourId">传递 ID 将 WHERE ID 不等于该 ID</param>
        /// <returns></returns>
        public bool ExistsLocal(string local, int ourId)
        {
            bool boolex = false;

            // SQL 参数化
            _DbParameter[] _params = { 
                new _DbParameter().Set("@Local", DbType.String, local),
                new _DbParameter().Set("@OurID", DbType.Int32, ourId),
            };

            // An ourId of 0 checks every article; any other value leaves that article out, so an
            // existing article does not clash with its own stored Local. Example:
            // ExistsLocal("about", 5) is true only when some article other than 5 has Local
            // "about". @OurID is supplied even when the clause is left out.
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 执行查询
                string strWhere = ourId == 0 ? string.Empty : " AND [ID] <> @OurID";
                // Any count above zero means the Local value is already taken.
                if (Convert.ToInt32(_DbHandler.ExecuteScalar(string.Format("SELECT COUNT([ID]) FROM [Article] WHERE [Local] = @Local{0};", strWhere), _params)) > 0)
                {
                    boolex = true;
                }

                // 关闭连接
                _DbHandler.Close();
            }

            return boolex;
        }

        /// <summary>
        /// 是否存在指定文章
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>true = 存在相关记录, false = 不存在相关记录</returns>
        public bool ExistsArticle(int id)
        {
            bool boolex = false;
            // True when at least one article has this ID; the int is formatted directly into the
            // query.
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 执行查询
                if (Convert.ToInt32(_DbHandler.ExecuteScalar(string.Format("SELECT COUNT([ID]) FROM [Article] WHERE [ID] = {0}", id))) > 0)
                {
                    boolex = true;
                }

                // 关闭连接
                _DbHandler.Close();
            }

            return boolex;
        }
        #endregion

        #region 更新加精 / 显示
        /// <summary>
        /// 更新加精 / 显示
        /// </summary>
        /// <param name="id">文章ID</param>
        /// <param name="fine">true : false</param>
        /// <param name="show">true : false</param>
        public void UpdateArticleFineAndShow(int id, bool fine, bool show)
        {
            // SQL 参数化
            _DbParameter[] _params = {
                new _DbParameter().Set("@ID", DbType.Int32, id),
                new _DbParameter().Set("@Fine", DbType.Int32, fine ? 1 : 0),
                new _DbParameter().Set("@Show", DbType.Int32, show ? 1 : 0)
            };

            // Both flags are written as 1 or 0 in one statement, so each call sets them together;
            // changing one means passing the current value of the other.
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 更新数据
                _DbHandler.ExecuteNonQuery("UPDATE [Article] SET [Fine] = @Fine, [Show] = @Show WHERE [ID] = @ID", _params);

                // 关闭连接
                _DbHandler.Close();
            }
        }
        #endregion

        #region 移动文章分类
        /// <summary>
        /// 移动文章分类
        /// </summary>
        /// <param name="oldCid">原分类ID</param>
        /// <param name="newCid">目标分类ID</param>
        /// <returns>返回总计更新条数</returns>
        public int MoveArticle(int oldCid, int newCid)
        {
            // Holds the number of articles moved, as returned by the first ExecuteNonQuery.
            int intNum = 0;

            // SQL 参数化
            _DbParameter[] _params = {
                new _DbParameter().Set("@OCID", DbType.Int32, oldCid),
                new _DbParameter().Set("@NCID", DbType.Int32, newCid)
            };

            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 开始事务
                _DbHandler.BeginTransaction();

                try
                {
                    // Moves every article of oldCid to newCid in one statement.
                    intNum = _DbHandler.ExecuteNonQuery("UPDATE [Article] SET [CategoryID] = @NCID WHERE [CategoryID] = @OCID", _params);
                    // Both categories' PostCount are recomputed from the article rows instead of
                    // being adjusted by intNum, so the result does not depend on their earlier
                    // values. Example: 4 articles move from category 2 into category 3, which held
                    // 1; afterwards category 2 counts 0 and category 3 counts 5.
                    _DbHandler.ExecuteNonQuery("UPDATE [Category] SET [PostCount] = (SELECT COUNT([ID]) FROM [Article] WHERE [CategoryID] = @OCID) WHERE [ID] = @OCID", _params);
                    // Runs after the move so the count includes the articles just reassigned; if
                    // oldCid equals newCid the rows keep their category and the same category is
                    // recounted twice.
                    _DbHandler.ExecuteNonQuery("UPDATE [Category] SET [PostCount] = (SELECT COUNT([ID]) FROM [Article] WHERE [CategoryID] = @NCID) WHERE [ID] = @NCID", _params);

                    // 提交事务
                    _DbHandler.Commit();
                }
                catch (Exception exp)
                {
                    // 回滚事务
                    _DbHandler.Rollback();
                    // Rolling back restores both the article categories and the two counters.
                    throw exp;
                }

                // 关闭连接
                _DbHandler.Close();
            }

            // Returns the number of rows the move statement reported.
            return intNum;
        }
        #endregion

        // 数据库连接
        private string _conn = DataBase.Conn;
    }
}
