/*
 * Holds one static connection string shared by every instance. Assigning Conn stores it and
 * immediately runs initConn. initConn opens a connection through _DbHelper and, inside one
 * transaction, inserts a default row into the Setting and Statistics tables when either is empty.
 * ExeSQL runs caller-supplied SQL in its own transaction over that same string and returns the
 * result as a DataSet. Conn must be assigned before ExeSQL is used, because _conn starts out
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace privaLor.Data
{
    /// <summary>
    /// 数据库类
    /// </summary>
    public class DataBase
    {
        #region 字段
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        private static string _conn = string.Empty;
        #endregion

        #region 属性

        /// <summary>
        /// 获取或设置数据库连接字符串
        /// </summary>
        public static string Conn
        {
            get { return _conn; }
            set {
                // The value is stored before initConn runs because initConn reads _conn. If
                // seeding throws, the exception leaves the setter but the new string stays
                // assigned.
                _conn = value;

                // This runs on every assignment. Repeated assignments insert no duplicate rows,
                // because each table is seeded only when it has no rows.
                initConn();
            }           
        }

        #endregion

        /// <summary>
        /// 初始化数据库信息
        /// </summary>
        private static void initConn()
        {
            // The using block disposes the helper on both the success path and the rethrow path.
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                
                _DbHandler.Open();
                // One transaction covers both tables, so the Setting and Statistics seeds are
                // committed together or not at all.
                _DbHandler.BeginTransaction();

                try
                {
                    #region "Setting"表初始化检查
                    // The default row is inserted only when the scalar count converts to 0. A
                    // table that already holds any row is left untouched.
                    if (Convert.ToInt32(_DbHandler.ExecuteScalar("SELECT COUNT([ID]) FROM [Setting]")) == 0)
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        // Text values are wrapped in single quotes here because each value is
                        // pasted directly into the SQL text. Numeric entries are added as plain
                        // ints so they appear unquoted.
                        dic.Add("Name", "'" + "My Weblog" + "'");
                        dic.Add("URL", "'" + "http://127.0.0.1/" + "'");                        
                        dic.Add("ICP", "'" + "京ICP备10000001号" + "'");
                        dic.Add("Language", "'" + "zh-CN" + "'");
                        dic.Add("Theme", "'" + "Amarketer-blue" + "'");
                        dic.Add("Intro", "'" + "我的博客" + "'");                        
                        dic.Add("Keywords", "'" + "博客,日记" + "'");
                        dic.Add("Affiche", "'" + "无" + "'");
                        dic.Add("Filter", "'" + "你妈,我操,日你,贱人,打飞机,干你" + "'");
                        dic.Add("UploadExt", "'" + ".ZIP,.RAR,.PNG,.JPG,.GIF" + "'");
                        // An empty text value still becomes the two-character literal '' in the
                        // statement.
                        dic.Add("Mail", "'" + "" + "'");
                        dic.Add("MailFrom", "'" + "" + "'");
                        dic.Add("MailHost", "'" + "" + "'");
                        dic.Add("MailPort", 0);
                        dic.Add("MailUID", "'" + "" + "'");
                        dic.Add("MailPWD", "'" + "" + "'");
                        dic.Add("BokeCCID", 0);
                        dic.Add("WatermarkSeat", 0);
                        dic.Add("ParArticleNum", 8);
                        dic.Add("ParCommentNum", 10);
                        dic.Add("ParAppendFineArticleNum", 5);
                        dic.Add("ParAppendRandomArticleNum", 5);
                        dic.Add("ParAppendHotArticleNum", 5);
                        dic.Add("ParAppendHotTagNum", 10);
                        dic.Add("ParAppendNewCommentNum", 5);
                        dic.Add("RssNum", 50);
                        dic.Add("RssMode", 0);                        
                        dic.Add("WatermarkPath", "'" + "Common/Images/Watermark.png" + "'");
                        dic.Add("IsPage", 0);
                        dic.Add("PageID", 0);

                        // Column names and values are appended in the same pass, so each column
                        // lines up with its value. For example, Name then URL gives
                        // "[Name],[URL]," and a matching quoted-value list, each with a trailing
                        // comma.
                        string insertField = string.Empty, insertValue = string.Empty;
                        foreach (KeyValuePair<string, object> _curItem in dic)
                        {
                            insertField += string.Format("[{0}],", _curItem.Key);
                            insertValue += string.Format("{0},", _curItem.Value);
                        }
                        // The dictionary is never empty here, so each string ends in a comma,
                        // which these two lines strip off.
                        insertField = insertField.Substring(0, insertField.Length - 1);
                        insertValue = insertValue.Substring(0, insertValue.Length - 1);

                        _DbHandler.ExecuteNonQuery(string.Format("INSERT INTO [Setting] ({0}) VALUES ({1})",
                            insertField, insertValue));
                    }
                    #endregion

                    #region "Statistics"表初始化检查
                    if (Convert.ToInt32(_DbHandler.ExecuteScalar("SELECT COUNT([ID]) FROM [Statistics]")) == 0)
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        dic.Add("TagCount", 0);
                        dic.Add("MyTagCount", 0);
                        dic.Add("CateCount", 0);
                        dic.Add("ArtCount", 0);
                        dic.Add("CMTCount", 0);
                        dic.Add("TBCount", 0);
                        dic.Add("PageCount",0);
                        // UserCount starts at 1 while every other counter starts at 0.
                        dic.Add("UserCount", 1);

                        dic.Add("AttachCount", 0);
                        dic.Add("FellowCount", 0);
                        dic.Add("VisitCount", 0);

                        string insertField = string.Empty, insertValue = string.Empty;
                        foreach (KeyValuePair<string, object> _curItem in dic)
                        {
                            insertField += string.Format("[{0}],", _curItem.Key);
                            insertValue += string.Format("{0},", _curItem.Value);
                        }
                        insertField = insertField.Substring(0, insertField.Length - 1);
                        insertValue = insertValue.Substring(0, insertValue.Length - 1);

                        _DbHandler.ExecuteNonQuery(string.Format("INSERT INTO [Statistics] ({0}) VALUES ({1})",
                            insertField, insertValue));
                    }
                    #endregion

                    // The commit is reached only after both checks and any inserts have succeeded.
                    _DbHandler.Commit();
                }
                catch (Exception ex)
                {
                    // Rolling back undoes a Setting insert if the Statistics step fails, and the
                    // exception is then rethrown to the caller of Conn.
                    _DbHandler.Rollback();
                    throw ex;
                }

                // The connection is closed explicitly only on the success path. After a failure,
                // closing is left to disposal.
                _DbHandler.Close();
            }
           
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>查询数据</returns>
        public DataSet ExeSQL(string sql)
        {
            // This empty DataSet is replaced by the query result on success. A failure rethrows
            // instead, so the empty one is never returned.
            DataSet _ds = new DataSet();

            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                _DbHandler.Open();
                // The statement runs inside a transaction that is committed even for a plain
                // query, and rolled back before rethrowing if it fails.
                _DbHandler.BeginTransaction();

                try
                {
                    _ds = _DbHandler.ExecuteDataSet(sql);

                    _DbHandler.Commit();
                }
                catch (Exception ex)
                {
                    _DbHandler.Rollback();
                    throw ex;
                }

                _DbHandler.Close();
            }

            return _ds;
        }

    }
}
