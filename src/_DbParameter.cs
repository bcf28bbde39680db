using System.Data;
using System.Data.SQLite;

namespace privaLor.Data
{
    /// <summary>
    /// SQL 参数
    /// </summary>
    public class _DbParameter
    {
        #region 字段
        /// <summary>
        /// SQLite 参数
        /// </summary>
        private SQLiteParameter _parameter = new SQLiteParameter();
        #endregion

        #region 属性
        /// <summary>
        /// 获取 SQLite 参数, 由 _DbHelper 加入命令
        /// </summary>
        internal SQLiteParameter Parameter
        {
            get { return _parameter; }
        }
        #endregion

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="name">参数名, 如 @ID</param>
        /// <param name="type">类型</param>
        /// <param name="value">值</param>
        /// <returns>参数自身</returns>
        public _DbParameter Set(string name, DbType type, object value)
        {
            _parameter.ParameterName = name;
            _parameter.DbType = type;
            _parameter.Value = value;
            return this;
        }
    }
}
