using System.Collections.Generic;

namespace privaLor.Data.Entity
{
    /// <summary>
    /// 集合数据
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public class DataList<T> : List<T>
    {
        #region 字段
        /// <summary>
        /// 总记录数
        /// </summary>
        private int _number = 0;
        #endregion

        #region 属性

        /// <summary>
        /// 获取或设置总记录数
        /// </summary>
        public int Number
        {
            // Number is set independently of Count, so a list may hold 8 items while Number
            // reports 50.
            get { return _number; }
            set { _number = value; }
        }

        #endregion
    }
}
