/*
 * Converts an image report item between the page report model and the JSON design model. Each
 * direction copies the image-specific properties into a new object. It then passes that object and
 * the source to ReportModelConverter.ConvertReportItem for the properties every report item
 * shares.
 */
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ImageConverter
    {
        public static GrapeCity.ActiveReports.Rdl.Json.Design.Image Convert(GrapeCity.ActiveReports.PageReportModel.Image image)
        {
            // Sizing and Source are wrapped as nullable, so the JSON image always states them
            // explicitly. The remaining values are copied as they stand.
            GrapeCity.ActiveReports.Rdl.Json.Design.Image result = new GrapeCity.ActiveReports.Rdl.Json.Design.Image()
            {
                AccessibleDescription = image.AccessibleDescription,
                HorizontalAlignment = image.HorizontalAlignment,
                VerticalAlignment = image.VerticalAlignment,
                MIMEType = image.MIMEType,
                Sizing = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.ImageSizing>(image.Sizing),
                Source = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.ImageSource>(image.Source),
                Value = image.Value
            };
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)result, (GrapeCity.ActiveReports.PageReportModel.ReportItem)image);
            return result;
        }

        public static GrapeCity.ActiveReports.PageReportModel.Image Convert(GrapeCity.ActiveReports.Rdl.Json.Design.Image image)
        {
            // Every property missing on the JSON side gets a fallback. Text-like values become
            // ExpressionInfo.EmptyString, and alignment, sizing and source take their
            // ChartDefaults values. For example, a JSON image with no Sizing gets
            // ChartDefaults.Sizing.
            GrapeCity.ActiveReports.PageReportModel.Image result = new GrapeCity.ActiveReports.PageReportModel.Image()
            {
                AccessibleDescription = image.AccessibleDescription ?? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
                HorizontalAlignment = image.HorizontalAlignment ?? ChartDefaults.HorizontalAlignment,
                VerticalAlignment = image.VerticalAlignment ?? ChartDefaults.VerticalAlignment,
                MIMEType = image.MIMEType ?? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
                Sizing = image.Sizing ?? ChartDefaults.Sizing,
                Source = image.Source ?? ChartDefaults.Source,
                Value = image.Value ?? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString
            };
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.PageReportModel.ReportItem)result, (GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)image);
            return result;
        }
    }
}
