using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace privaLor.Data
{
    /// <summary>
    /// 数据库操作类
    ///		One SQLiteConnection made from the given connection string. While a transaction is
    ///		open every command joins it.
    /// </summary>
    public class _DbHelper : IDisposable
    {
        #region 字段
        /// <summary>
        /// 数据库连接
        /// </summary>
        private SQLiteConnection _connection = null;
        /// <summary>
        /// 当前事务, 没有时为 null
        /// </summary>
        private SQLiteTransaction _transaction = null;
        #endregion

        /// <summary>
        /// 创建数据库操作类
        /// </summary>
        /// <param name="conn">数据库连接字符串</param>
        public _DbHelper(string conn)
        {
            _connection = new SQLiteConnection(conn);
        }

        #region 连接 / 事务
        /// <summary>
        /// 打开连接
        /// </summary>
        public void Open()
        {
            _connection.Open();
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            _connection.Close();
        }

        /// <summary>
        /// 开始事务
        /// </summary>
        public void BeginTransaction()
        {
            _transaction = _connection.BeginTransaction();
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public void Commit()
        {
            _transaction.Commit();
            _transaction = null;
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public void Rollback()
        {
            _transaction.Rollback();
            _transaction = null;
        }

        /// <summary>
        /// 释放事务及连接
        /// </summary>
        public void Dispose()
        {
            if (_transaction != null)
            {
                _transaction.Dispose();
            }
            _connection.Dispose();
        }
        #endregion

        #region 执行
        /// <summary>
        /// 创建命令, 加入当前事务及参数
        /// </summary>
        private SQLiteCommand CreateCommand(string sql, _DbParameter[] parameters)
        {
            SQLiteCommand _cmd = new SQLiteCommand(sql, _connection, _transaction);
            if (parameters != null)
            {
                foreach (_DbParameter _param in parameters)
                {
                    _cmd.Parameters.Add(_param.Parameter);
                }
            }
            return _cmd;
        }

        /// <summary>
        /// 执行 SQL
        /// </summary>
        /// <returns>更改的行数</returns>
        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, null);
        }

        /// <summary>
        /// 执行参数化 SQL
        /// </summary>
        /// <returns>更改的行数</returns>
        public int ExecuteNonQuery(string sql, _DbParameter[] parameters)
        {
            using (SQLiteCommand _cmd = CreateCommand(sql, parameters))
            {
                return _cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行 SQL, 返回第一行第一列
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            return ExecuteScalar(sql, null);
        }

        /// <summary>
        /// 执行参数化 SQL, 返回第一行第一列
        /// </summary>
        public object ExecuteScalar(string sql, _DbParameter[] parameters)
        {
            using (SQLiteCommand _cmd = CreateCommand(sql, parameters))
            {
                return _cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// 执行 SQL, 返回读取器
        /// </summary>
        public DbDataReader ExecuteReader(string sql)
        {
            return ExecuteReader(sql, null);
        }

        /// <summary>
        /// 执行参数化 SQL, 返回读取器
        /// </summary>
        private DbDataReader ExecuteReader(string sql, _DbParameter[] parameters)
        {
            using (SQLiteCommand _cmd = CreateCommand(sql, parameters))
            {
                return _cmd.ExecuteReader();
            }
        }

        /// <summary>
        /// 执行 SQL, 返回数据集
        /// </summary>
        public DataSet ExecuteDataSet(string sql)
        {
            DataSet _ds = new DataSet();
            using (SQLiteCommand _cmd = CreateCommand(sql, null))
            using (SQLiteDataAdapter _adapter = new SQLiteDataAdapter(_cmd))
            {
                _adapter.Fill(_ds);
            }
            return _ds;
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="fields">字段</param>
        /// <param name="where">条件, 为空时不加 WHERE</param>
        /// <param name="order">排序字段, 为空时不加 ORDER BY</param>
        /// <param name="sort">ASC 或 DESC</param>
        /// <param name="page">当前页, 小于 1 时为第一页</param>
        /// <param name="size">一页大小, 小于 1 时返回全部</param>
        /// <param name="number">符合条件的总记录数</param>
        public DbDataReader ExecutePages(string table, string fields, string where, string order, string sort, int page, int size, ref int number)
        {
            return ExecutePages(table, fields, where, order, sort, page, size, null, ref number);
        }

        /// <summary>
        /// 参数化分页查询
        /// </summary>
        public DbDataReader ExecutePages(string table, string fields, string where, string order, string sort, int page, int size, _DbParameter[] parameters, ref int number)
        {
            string strWhere = string.IsNullOrEmpty(where) ? string.Empty : " WHERE " + where;
            number = Convert.ToInt32(ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0}{1}", table, strWhere), parameters));

            string strSql = string.Format("SELECT {0} FROM {1}{2}", fields, table, strWhere);
            strSql += string.IsNullOrEmpty(order) ? string.Empty : string.Format(" ORDER BY {0} {1}", order, sort);
            if (size < 1)
            {
                return ExecuteReader(strSql, parameters);
            }

            // 页码及大小作为参数. SQLite reads a negative OFFSET as 0, so a page below 1 is the first.
            _DbParameter[] _params = new _DbParameter[(parameters == null ? 0 : parameters.Length) + 2];
            if (parameters != null)
            {
                parameters.CopyTo(_params, 0);
            }
            _params[_params.Length - 2] = new _DbParameter().Set("@PageSize", DbType.Int32, size);
            _params[_params.Length - 1] = new _DbParameter().Set("@PageStart", DbType.Int32, (page - 1) * size);
            return ExecuteReader(strSql + " LIMIT @PageSize OFFSET @PageStart", _params);
        }

        /// <summary>
        /// 获取表中最新的 [ID]
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="where">条件, 为空时不加 WHERE</param>
        /// <param name="parameters">参数</param>
        public object ExecuteNewField(string table, string where, _DbParameter[] parameters)
        {
            return ExecuteScalar(string.Format("SELECT MAX([ID]) FROM {0}{1}", table,
                string.IsNullOrEmpty(where) ? string.Empty : " WHERE " + where), parameters);
        }
        #endregion
    }
}
