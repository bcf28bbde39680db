/*
 * Looks up one category by ID in [Category] with a parameterised scalar query. The returned
 * CategoryItem has its ID filled in only when the row exists. The connection string is copied from
 * DataBase.Conn when the object is constructed, so an instance keeps the connection it was created
 * with.
 */
using System;
using System.Data;

using privaLor.Data.Entity;

namespace privaLor.Data
{
    /// <summary>
    /// 分类操作类
    ///		当前操作数据表为 [Category]
    /// </summary>
    public class CategoryData
    {
        #region 获取分类
        /// <summary>
        /// 获取分类
        /// </summary>
        /// <param name="id">分类ID</param>
        /// <returns>CategoryItem, 不存在时返回未填充的对象</returns>
        public CategoryItem GetCategory(int id)
        {
            // SQL 参数化
            _DbParameter[] _params = {
                new _DbParameter().Set("@ID", DbType.Int32, id)
            };

            CategoryItem _item = new CategoryItem();
            using (_DbHelper _DbHandler = new _DbHelper(_conn))
            {
                // 开始连接
                _DbHandler.Open();

                // 执行查询
                object _id = _DbHandler.ExecuteScalar("SELECT [ID] FROM [Category] WHERE [ID] = @ID", _params);
                // ExecuteScalar gives null when no row matches. A missing category therefore comes
                // back with ID left unset instead of raising an error.
                if (_id != null)
                {
                    _item.ID = Convert.ToInt32(_id);
                }

                // 关闭连接
                _DbHandler.Close();
            }
            return _item;
        }
        #endregion

        // 数据库连接
        private string _conn = DataBase.Conn;
    }
}
