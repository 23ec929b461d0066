using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Web.Internal;

namespace GrapeCity.ActiveReports.Web
{
    /// <summary>
    /// Defines a viewing options for a current page in the <see cref="T:GrapeCity.ActiveReports.Web.ReportViewer" />.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PageViewOptions
    {
        /// <summary>
        /// Gets or sets the type of viewing mode for the current page.
        /// </summary>
        /// <value>One of the <see cref="T:GrapeCity.ActiveReports.Web.PageViewMode" /> values. The default value is PageViewMode.Standard.</value>
        [LocalizedDescription("Properties_PageView_ViewMode")]
        [NotifyParentProperty(true)]
        [DefaultValue(PageViewMode.Standard)]
        public PageViewMode ViewMode { get; set; }

        /// <summary>
        /// Gets or sets the horizontal alignment of a page.
        /// </summary>
        /// <value>One of the <see cref="T:GrapeCity.ActiveReports.Web.PageHorizontalAlignment" /> values.
        /// The default value is PageHorizontalAlignment.Center</value>
        [LocalizedDescription("Properties_PageView_HorizontalAlignment")]
        [NotifyParentProperty(true)]
        [DefaultValue(PageHorizontalAlignment.Center)]
        public PageHorizontalAlignment HorizontalAlignment { get; set; } = PageHorizontalAlignment.Center;

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
