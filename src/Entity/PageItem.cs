/*
 * Plain data holder for one page record: seven private fields exposed through get/set properties
 * that do no validation. A new instance has ID and Sorting set to 0, empty strings for Local,
 * Title and Content, and Show set to false.
 */
using System;

namespace privaLor.Data.Entity
{
    public class PageItem
    {
        private int _id = 0;
		private string _local = string.Empty;
		private string _title = string.Empty;
		private string _content = string.Empty;
		/// <summary>
		/// DateTime.Now is evaluated separately for each instance when it is constructed, so
		/// Publish defaults to the local creation time.
		/// </summary>
		private DateTime _publish = DateTime.Now;
		private int _sorting = 0;
        private bool _show = false;

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Local
        {
            get { return _local; }
            set { _local = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }

        public DateTime Publish
        {
            get { return _publish; }
            set { _publish = value; }
        }

        public int Sorting
        {
            get { return _sorting; }
            set { _sorting = value; }
        }

        public bool Show
        {
            get { return _show; }
            set { _show = value; }
        }
    }
}
