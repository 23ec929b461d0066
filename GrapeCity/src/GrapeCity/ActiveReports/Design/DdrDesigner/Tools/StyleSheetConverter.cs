/*
 * Shows a StyleSheetDesigner in the property grid as the text of its value, or as an empty string
 * when that value is an empty expression. Sub-properties can still be expanded through
 * ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Converter for StyleSheet.
    /// </summary>
    internal sealed class StyleSheetConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            // Other destination types and values fall through to the base expandable conversion.
            if (destType != typeof(string) || !(value is StyleSheetDesigner))
                return base.ConvertTo(context, culture, value, destType);

            var sheet = (value as StyleSheetDesigner).Value;
            return (ReportDesignHelpers.IsEmptyExpression(sheet)) ? string.Empty : sheet.ToString();
        }
    }
}
