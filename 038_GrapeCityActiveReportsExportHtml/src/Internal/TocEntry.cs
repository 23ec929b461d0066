using System;
using System.Text;

using GrapeCity.ActiveReports.Export.Html.Section;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>
	/// Table of Content link.
	/// </summary>
	internal class TocEntry
	{
		private  PageItem linkedPageItem;
		private int uniqueId;
		private string pageName;
		private string caption;
        
        public TocEntry(PageItem linkedPageItem, string caption)
        {
            this.linkedPageItem = linkedPageItem;
            this.caption = caption;
            this.uniqueId = -1;
            this.pageName = "";
            // The anchor is derived from the caption once; changing Caption later does not change
            // AnchorName.
            AnchorName = GetTocAnchorName(caption);
        }

        /// <summary>
        /// Returns a name of a uri fragment for Table of Content references.
        /// </summary>
        internal static string GetTocAnchorName(string label)
        {
            // Base64 of the UTF-8 bytes, so any caption gives an ASCII anchor and equal captions
            // give equal anchors. "A" becomes "QQ==".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(label));
        }

        /// <summary>
        /// Gets unique Id (used like "dynamicpagename" when need to generate dynamic name)
        /// </summary>
        public int UniqueId
        {
            get
            {
                return uniqueId; 
            }
        }

        /// <summary>
        /// Gets LinkedPageItem field
        /// </summary>
        public PageItem LinkedPageItem
        {
            get { return linkedPageItem; }
            set { linkedPageItem = value; }
        }

        /// <summary>
        /// Gets or sets AnchorName field.
        /// </summary>
        public string AnchorName { get; private set; }

        /// <summary>
        /// Gets and sets PageName field
        /// </summary>
        public string PageName
        {
            get { return pageName; }
            set { pageName = value; }
        }
        
		public string AnchorFullName
		{
			get
			{
				// With the default empty PageName this yields just "#anchor", a link within the
				// current page.
				return pageName + "#" + AnchorName;
			}
		}

        /// <summary>
        /// Gets and sets caption text field.
        /// </summary>
		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}
	}
}
