namespace privaLor.Data.Entity
{
    /// <summary>
    /// 分类信息
    /// </summary>
    public class CategoryItem
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private int _id = 0;
    }
}
