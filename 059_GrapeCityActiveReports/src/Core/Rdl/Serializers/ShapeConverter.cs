/*
 * Converts shape report items both ways between the JSON design Shape and the page report model
 * Shape. ReportItemConverter.ConvertReportItem copies the shared report item properties, and only
 * the shape-specific ones are set here.
 */
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class ShapeConverter
    {
        public static PageReportModel.Shape Convert( Shape shape )
        {
            var result = new PageReportModel.Shape
            {
                AccessibleDescription = shape.AccessibleDescription ?? ExpressionInfo.EmptyString
            };

            ReportItemConverter.ConvertReportItem( result, shape );

            // Going to the model, a missing style takes the ReportDefaults2 value and a missing
            // radius gets a new RoundingRadius. Going back, the style is copied as is and the
            // radius goes through NormalizeRoundingRadius.
            result.ShapeStyle = shape.ShapeStyle ?? ReportDefaults2.ShapeStyle;
            result.RoundingRadius = shape.RoundingRadius ?? new PageReportModel.RoundingRadius();

            return result;
        }

        public static Shape Convert( PageReportModel.Shape shape )
        {
            var result = new Shape
            {
                AccessibleDescription = shape.AccessibleDescription
            };

            ReportItemConverter.ConvertReportItem( result, shape );

            result.ShapeStyle = shape.ShapeStyle;
            result.RoundingRadius = ReportItemConverter.NormalizeRoundingRadius( shape.RoundingRadius );

            return result;
        }
    }
}
