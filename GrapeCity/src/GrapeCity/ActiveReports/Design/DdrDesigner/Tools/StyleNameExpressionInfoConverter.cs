/*
 * Offers the names of the styles in the report's style sheet as drop-down choices for a style-name
 * expression property, keeping the string expression editing inherited from the base converter.
 * Names come from the IStyleSheetService found through the type descriptor context, in style sheet
 * order. Without that service the list is empty.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Converter for the style name.
    /// </summary>
    internal sealed class StyleNameExpressionInfoConverter : StringExpressionInfoConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IStyleSheetService), context) as IStyleSheetService;
            return (service != null) ?
                new TypeConverter.StandardValuesCollection(service.StyleSheet.Select(item => item.Name).ToArray()) :
                new TypeConverter.StandardValuesCollection(new System.Collections.Specialized.StringCollection());
        }
    }
}
