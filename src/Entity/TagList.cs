using System.Collections.Generic;

namespace privaLor.Data.Entity
{
    /// <summary>
    /// 标签集合, 保存为以逗号分隔的文本, 如 "c#,net,web"
    /// </summary>
    public class TagList : List<string>
    {
        #region 属性
        /// <summary>
        /// 获取以 "," 连接的标签文本, 不含空格
        /// </summary>
        public string GetString
        {
            get { return string.Join(",", this); }
        }
        #endregion

        /// <summary>
        /// 添加以逗号分隔的标签, 去除首尾空格, 跳过空标签
        /// </summary>
        /// <param name="tags">标签文本</param>
        public void AddString(string tags)
        {
            foreach (string name in tags.Split(','))
            {
                string strTag = name.Trim();
                if (!string.IsNullOrEmpty(strTag))
                {
                    Add(strTag);
                }
            }
        }
    }
}
