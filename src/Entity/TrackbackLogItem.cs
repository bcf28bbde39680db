/*
 * Holds one log entry for a sent trackback: its ID, the target URL, whether sending failed, the
 * result message and the time of the entry. Each property simply reads or writes its private
 * field. A new instance starts with ID 0, no error, and an empty message and URL.
 */
using System;

namespace privaLor.Data.Entity
{
    /// <summary>
    /// TrackBack 发送日志信息
    /// </summary>
    public class TrackbackLogItem
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// 是否发送时出现错误
        /// </summary>
        public bool Error
        {
            get { return _error; }
            set { _error = value; }
        }
        /// <summary>
        /// 运行结果消息
        /// </summary>
        public string Message
        {
            get { return _msg; }
            set { _msg = value; }
        }
        /// <summary>
        /// trackback 地址
        /// </summary>
        public string URL
        {
            get { return _url; }
            set { _url = value; }
        }
        /// <summary>
        /// 发送日志时间
        /// </summary>
        public DateTime Publish
        {
            get { return _publish; }
            set { _publish = value; }
        }

        private int _id = 0;
        private bool _error = false;
        private string _msg = string.Empty;
        private string _url = string.Empty;
        /// <summary>
        /// DateTime.Now gives the local time at which the object is created, not when the entry is
        /// stored.
        /// </summary>
        private DateTime _publish = DateTime.Now;
    }
}
