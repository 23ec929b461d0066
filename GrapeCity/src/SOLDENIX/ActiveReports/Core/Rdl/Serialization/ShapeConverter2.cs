/*
 * Converts a shape report item between the JSON design model and the page report model, with one
 * overload per direction. Both overloads copy the accessible description and pass the shared
 * report-item properties to ReportModelConverter.ConvertReportItem. They then set ShapeStyle and
 * RoundingRadius.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.Enterprise.Data.Expressions;
using ReportItem = GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem;
using Shape = GrapeCity.ActiveReports.Rdl.Json.Design.Shape;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ShapeConverter2
    {
        /// <summary>
        /// Null JSON values are replaced: AccessibleDescription by an empty expression, ShapeStyle
        /// by the ChartDefaults shape style, and RoundingRadius by a new RoundingRadius. As a
        /// result, the model shape gets none of these as null.
        /// </summary>
        public static GrapeCity.ActiveReports.PageReportModel.Shape Convert(Shape shape)
        {
            GrapeCity.ActiveReports.PageReportModel.Shape retValue = new GrapeCity.ActiveReports.PageReportModel.Shape
            {
                AccessibleDescription = shape.AccessibleDescription ?? ExpressionInfo.EmptyString
            };
            ReportModelConverter.ConvertReportItem(retValue, shape);
            retValue.ShapeStyle = shape.ShapeStyle ?? ChartDefaults.ShapeStyle;
            retValue.RoundingRadius = shape.RoundingRadius ?? new GrapeCity.ActiveReports.PageReportModel.RoundingRadius();
            return retValue;
        }

        public static Shape Convert(GrapeCity.ActiveReports.PageReportModel.Shape shape)
        {
            Shape retValue = new Shape
            {
                AccessibleDescription = shape.AccessibleDescription
            };
            ReportModelConverter.ConvertReportItem(retValue, shape);
            retValue.ShapeStyle = shape.ShapeStyle;
            // Unlike ShapeStyle just above, the model's rounding radius is not copied as-is but
            // goes through ReportModelConverter.NormalizeRoundingRadius.
            retValue.RoundingRadius = ReportModelConverter.NormalizeRoundingRadius(shape.RoundingRadius);
            return retValue;
        }

    }
}
