/*
 * Maps a content placeholder between the JSON design model and the page report model. On the page
 * report side it is a CustomReportItem holding child report items and two custom properties, Text
 * and ConsumeWhiteSpace. The two Convert overloads are inverses, chosen by argument type, and both
 * use the same key constants.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using static GrapeCity.ActiveReports.Rdl.Json.Mapper.CustomReportItemMappersExt;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ContentPlaceHolderMapper
    {
        internal const string Text = "Text";
        internal const string ConsumeWhiteSpace = "ConsumeWhiteSpace";

        /// <summary>
        /// Converts CustomReportItem to ContentPlaceHolder
        /// Required for maps from PageReport to R2J.
        /// </summary>
        /// <param name="reportItem">The CustomReportItem report item.</param>
        /// <returns>Converted ContentPlaceHolder instance.</returns>
        public static GrapeCity.ActiveReports.Rdl.Json.Design.ContentPlaceHolder Convert(CustomReportItem reportItem)
        {
            // A null ReportItems on the source becomes an empty array, so the result never carries
            // null children.
            var contentPlaceHolder = new GrapeCity.ActiveReports.Rdl.Json.Design.ContentPlaceHolder()
            {
                ReportItems = reportItem.ReportItems?.ToArray() ?? Enumerable.Empty<ReportItem>().ToArray(),
            };

            // Text is cast to string, and ConsumeWhiteSpace is parsed with ToBoolean using false
            // as the fallback. Both keys are taken out before the shared conversion below runs.
            reportItem.CustomProperties
                .SetIfNotNullAndRemove(Text, it => contentPlaceHolder.Text = (string)it)
                .SetIfNotNullAndRemove(ConsumeWhiteSpace, it => contentPlaceHolder.ConsumeWhiteSpace = it.ToBoolean(false));

            ReportModelConverter.ConvertReportItem(contentPlaceHolder, reportItem);
            return contentPlaceHolder;
        }

        /// <summary>
        /// Converts R2J ContentPlaceHolder to CustomReportItem
        /// Required for maps from R2J to PageReport.
        /// </summary>
        /// <param name="contentPlaceHolder">The R2J ContentPlaceHolder report item.</param>
        /// <returns>Converted CustomReportItem instance.</returns>
        public static CustomReportItem Convert(GrapeCity.ActiveReports.Rdl.Json.Design.ContentPlaceHolder contentPlaceHolder)
        {
            var customReportItem = new CustomReportItem();
            ReportModelConverter.ConvertReportItem(customReportItem, contentPlaceHolder);
            customReportItem.Type = ReportModelConverter.GetCustomReportItemRomType(contentPlaceHolder.Type);

            // A null child list adds nothing instead of failing.
            customReportItem.ReportItems.AddRange(contentPlaceHolder.ReportItems ?? Enumerable.Empty<ReportItem>());

            var customProperties = new CustomPropertyDefinitionCollection();
            customProperties.AddIfNotNullOrEmpty(Text, contentPlaceHolder.Text);
            // The flag is stored as its text form, such as False, which the other Convert overload
            // parses back.
            customProperties.AddIfNotNullOrEmpty(ConsumeWhiteSpace, contentPlaceHolder.ConsumeWhiteSpace.ToString());
            customReportItem.CustomProperties.AddRange(customProperties);
            return customReportItem;
        }
    }
}
