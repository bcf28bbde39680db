using System;

namespace privaLor.Data.Entity
{
    /// <summary>
    /// 文章信息. A new instance takes the current time for Publish, false for the flags, 0 for
    /// the numbers and empty strings for the text; Category and Tags start empty, not null.
    /// </summary>
    public class ArticleItem
    {
        #region 字段
        private int _id = 0;
        private CategoryItem _category = new CategoryItem();
        private TagList _tags = new TagList();
        private string _local = string.Empty;
        private string _title = string.Empty;
        private string _explain = string.Empty;
        private string _content = string.Empty;
        private string _author = string.Empty;
        private DateTime _publish = DateTime.Now;
        private string _password = string.Empty;
        private bool _fine = false;
        private int _vote = 0;
        private int _reader = 0;
        private int _postCount = 0;
        private bool _show = false;
        private bool _switchComment = false;
        private bool _switchTrackback = false;
        private bool _autoVerifyComment = false;
        private bool _autoVerifyTrackback = false;
        #endregion

        #region 属性
        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// 分类
        /// </summary>
        public CategoryItem Category
        {
            get { return _category; }
            set { _category = value; }
        }
        /// <summary>
        /// 标签
        /// </summary>
        public TagList Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }
        /// <summary>
        /// 本地路径
        /// </summary>
        public string Local
        {
            get { return _local; }
            set { _local = value; }
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain
        {
            get { return _explain; }
            set { _explain = value; }
        }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }
        /// <summary>
        /// 作者
        /// </summary>
        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }
        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime Publish
        {
            get { return _publish; }
            set { _publish = value; }
        }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        /// <summary>
        /// 是否加精
        /// </summary>
        public bool Fine
        {
            get { return _fine; }
            set { _fine = value; }
        }
        /// <summary>
        /// 顶数
        /// </summary>
        public int Vote
        {
            get { return _vote; }
            set { _vote = value; }
        }
        /// <summary>
        /// 阅读数
        /// </summary>
        public int Reader
        {
            get { return _reader; }
            set { _reader = value; }
        }
        /// <summary>
        /// 回应数
        /// </summary>
        public int PostCount
        {
            get { return _postCount; }
            set { _postCount = value; }
        }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool Show
        {
            get { return _show; }
            set { _show = value; }
        }
        /// <summary>
        /// 是否允许评论
        /// </summary>
        public bool SwitchComment
        {
            get { return _switchComment; }
            set { _switchComment = value; }
        }
        /// <summary>
        /// 是否允许 TrackBack
        /// </summary>
        public bool SwitchTrackback
        {
            get { return _switchTrackback; }
            set { _switchTrackback = value; }
        }
        /// <summary>
        /// 是否自动审核评论
        /// </summary>
        public bool AutoVerifyComment
        {
            get { return _autoVerifyComment; }
            set { _autoVerifyComment = value; }
        }
        /// <summary>
        /// 是否自动审核 TrackBack
        /// </summary>
        public bool AutoVerifyTrackback
        {
            get { return _autoVerifyTrackback; }
            set { _autoVerifyTrackback = value; }
        }
        #endregion
    }
}
