/*
 * Two designer-facing option groups: one holds a report service address and its security token,
 * the other a stylesheet address for report items. Each expands in a property grid and shows
 * localized categories and descriptions from resources.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Web.Internal;

namespace GrapeCity.ActiveReports.Web
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ReportService
    {
        [Browsable(true)]
        [LocalizedCategory("Categories_WebViewer")]
        [LocalizedDescription("Properties_ReportServiceUrl")]
        [NotifyParentProperty(true)]
        public string Url { get; set; }

        [Browsable(true)]
        [LocalizedCategory("Categories_WebViewer")]
        [LocalizedDescription("Properties_ReportServiceSecurityToken")]
        [NotifyParentProperty(true)]
        public string SecurityToken { get; set; }

        /// <summary>
        /// An empty string keeps the collapsed row of the expandable property blank instead of
        /// showing the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ReportItemsStyles
    {
        [Browsable(true)]
        [LocalizedCategory("Categories_WebViewer")]
        [LocalizedDescription("Properties_ReportItemsStyles_CssUri")]
        [NotifyParentProperty(true)]
        public string CssUri { get; set; }

        public override string ToString()
        {
            return "";
        }
    }
}
