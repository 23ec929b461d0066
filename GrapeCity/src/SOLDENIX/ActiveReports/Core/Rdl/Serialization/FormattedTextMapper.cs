/*
 * Maps formatted text between the JSON design model and a page report CustomReportItem. Two fixed
 * keys carry the HTML and the encode flag. Every other custom property on the page report side is
 * treated as a mail-merge field. ToCustomReportItem writes the fields out as extra custom
 * properties, and ToFormattedText reads the fixed keys first and collects whatever remains as the
 * field list.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Mapper;
using static GrapeCity.ActiveReports.Rdl.Json.Mapper.CustomReportItemMappersExt;
using System.Linq;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class FormattedTextMapper
    {
        private const string EncodeMailMergeFields = "EncodeMailMergeFields";
        private const string Html = "Html";

        /// <summary>
        /// Converts R2J FormattedText to CustomReportItem
        /// Required for maps from R2J to PageReport.
        /// </summary>
        /// <param name="formattedText">The R2J FormattedText report item.</param>
        /// <returns>Converted CustomReportItem instance.</returns>
        internal static CustomReportItem ToCustomReportItem(GrapeCity.ActiveReports.Rdl.Json.Design.FormattedText formattedText)
        {
            var customReportItem = new CustomReportItem();
            ReportModelConverter.ConvertReportItem(customReportItem, formattedText);
            customReportItem.Type = ReportModelConverter.GetCustomReportItemRomType(formattedText.Type);
            customReportItem.AccessibleDescription = formattedText.AccessibleDescription ?? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;

            var customProperties = new GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinitionCollection();
            customProperties
                .AddIfNotNullOrEmpty(EncodeMailMergeFields, formattedText.EncodeMailMergeFields.ToString())
                .AddIfNotNullOrEmpty(Html, formattedText.Html);
            // Mail-merge fields are added unchanged next to the two fixed keys; a null or empty
            // list adds nothing.
            if(formattedText.MailMergeFields != null && formattedText.MailMergeFields.Any())
            {
                customProperties.AddRange(formattedText.MailMergeFields);
            }
            customReportItem.CustomProperties.AddRange(customProperties);
            return customReportItem;
        }

        /// <summary>
        /// Converts CustomReportItem to FormattedText
        /// Required for maps from PageReport to R2J.
        /// </summary>
        /// <param name="reportItem">The CustomReportItem report item.</param>
        /// <returns>Converted FormattedText instance.</returns>
        internal static GrapeCity.ActiveReports.Rdl.Json.Design.FormattedText ToFormattedText(CustomReportItem reportItem)
        {
            var formattedText = new GrapeCity.ActiveReports.Rdl.Json.Design.FormattedText();
            formattedText.AccessibleDescription = reportItem.AccessibleDescription;

            // The encode flag falls back to ChartDefaults.EncodeMailMergeFields when ToBoolean is
            // given text it uses the fallback for.
            reportItem.CustomProperties.SetIfNotNullAndRemove(EncodeMailMergeFields, it => formattedText.EncodeMailMergeFields = it.ToBoolean(ChartDefaults.EncodeMailMergeFields))
                .SetIfNotNullAndRemove(Html, it => formattedText.Html = it);
            // The name filter keeps both fixed keys out of the field list even if an entry with
            // one of those names is still present. For example, properties EncodeMailMergeFields,
            // Html, A and B give MailMergeFields of A and B. ToArray copies the result before
            // Clear, so clearing the collection does not empty the field list.
            formattedText.MailMergeFields = reportItem.CustomProperties.Where(it => !(it.Name == EncodeMailMergeFields || it.Name == Html)).ToArray();
            // Clearing hands the shared conversion below an empty collection, since every
            // remaining property now lives in MailMergeFields.
            reportItem.CustomProperties.Clear();

            ReportModelConverter.ConvertReportItem(formattedText, reportItem);
            return formattedText; 
        }
    }
}
