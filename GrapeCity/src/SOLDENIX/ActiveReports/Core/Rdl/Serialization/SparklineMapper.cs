/*
 * Converts a sparkline between two forms: the page report model, where it is a custom report item
 * with prefixed custom properties and custom data, and the JSON design Sparkline. Styling settings
 * map one to one onto custom properties named by the constants below. On reading, widths are
 * normalised and visibility flags are parsed against ChartDefaults values. Data binding flows
 * through the item's CustomData: the data set name, parameters and filters, plus a single row
 * grouping. That grouping holds the group, the sort expressions and the series value, which is
 * stored as a grouping-level custom property. ToSparkline and FromSparkline handle the same set of
 * fields in opposite directions.
 */
using G = GrapeCity.ActiveReports;
using GD = GrapeCity.ActiveReports.Rdl.Json.Design;
using GE = GrapeCity.Enterprise.Data.Expressions;
using GM = GrapeCity.ActiveReports.Rdl.Json.Mapper;
using GT = GrapeCity.ActiveReports.Rdl.Tools;

using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Json.Mapper;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class SparklineMapper
    {
        /// <summary>
        /// Property names carry a sparkline: prefix and dotted paths such as ChartStyle.FillColor.
        /// SeriesValueName is stored on the row grouping rather than on the item itself.
        /// </summary>
        internal const string GradientStyleName = "sparkline:ChartStyle.GradientStyle";
        internal const string FillColorName = "sparkline:ChartStyle.FillColor";
        internal const string GradientEndColorName = "sparkline:ChartStyle.GradientEndColor";
        internal const string LineColorName = "sparkline:ChartStyle.LineColor";
        internal const string LineWidthName = "sparkline:ChartStyle.LineWidth";
        internal const string MarkerColorName = "sparkline:Marker.Color";
        internal const string MarkerVisibilityName = "sparkline:Marker.Visibility";
        internal const string MaximumColumnWidthName = "sparkline:MaximumColumnWidth";
        internal const string RangeGradientStyleName = "sparkline:Range.GradientStyle";
        internal const string RangeGradientEndColorName = "sparkline:Range.GradientEndColor";
        internal const string RangeFillColorName = "sparkline:Range.FillColor";
        internal const string RangeLowerBoundName = "sparkline:Range.Min";
        internal const string RangeUpperBoundName = "sparkline:Range.Max";
        internal const string RangeVisibilityName = "sparkline:RangeVisibility";
        internal const string SparklineTypeName = "sparkline:Type";
        internal const string SeriesValueName = "sparkline:Value";
        internal static GD.Sparkline ToSparkline(G.PageReportModel.CustomReportItem crItem)
        {
            var sparkline = new GD.Sparkline();
            sparkline.AccessibleDescription = crItem.AccessibleDescription;

            // Color, gradient, range bound and type values are assigned as given. Only the two
            // widths are normalised as length expressions, and only the two visibility flags are
            // converted to Boolean, each with its ChartDefaults fallback.
            crItem.CustomProperties
            .SetIfNotNullAndRemove(GradientStyleName, by => sparkline.GradientStyle = by)
            .SetIfNotNullAndRemove(FillColorName, by => sparkline.FillColor = by)
            .SetIfNotNullAndRemove(GradientEndColorName, by => sparkline.GradientEndColor = by)
            .SetIfNotNullAndRemove(LineColorName, by => sparkline.LineColor = by)
            .SetIfNotNullAndRemove(LineWidthName, by => sparkline.LineWidth = LengthExpressionNormalizer.NormalizeLengthExpression(by))
            .SetIfNotNullAndRemove(MarkerColorName, by => sparkline.MarkerColor = by)
            .SetIfNotNullAndRemove(MarkerVisibilityName, by => sparkline.MarkerVisibility = by.ToBoolean(ChartDefaults.SparklineMarkerVisibility))
            .SetIfNotNullAndRemove(MaximumColumnWidthName, by => sparkline.MaximumColumnWidth = LengthExpressionNormalizer.NormalizeLengthExpression(by))
            .SetIfNotNullAndRemove(RangeGradientStyleName, by => sparkline.RangeGradientStyle = by)
            .SetIfNotNullAndRemove(RangeGradientEndColorName, by => sparkline.RangeGradientEndColor = by)
            .SetIfNotNullAndRemove(RangeFillColorName, by => sparkline.RangeFillColor = by)
            .SetIfNotNullAndRemove(RangeLowerBoundName, by => sparkline.RangeLowerBound = by)
            .SetIfNotNullAndRemove(RangeUpperBoundName, by => sparkline.RangeUpperBound = by)
            .SetIfNotNullAndRemove(RangeVisibilityName, by => sparkline.RangeVisibility = by.ToBoolean(ChartDefaults.SparklineRangeVisibility))
            .SetIfNotNullAndRemove(SparklineTypeName, by => sparkline.SparklineType = by);

            ReportModelConverter.ConvertReportItem(sparkline, crItem);

            // Only the first row grouping is read, and any further groupings are ignored. With no
            // grouping, SeriesValue, Group and SortExpressions keep whatever values the new
            // Sparkline starts with.
            if(crItem.CustomData.DataRowGroupings.Count > 0)
            {
                var grouping = crItem.CustomData.DataRowGroupings[0];
                // The pattern match skips a missing series value property, so SeriesValue keeps
                // its initial value instead of failing on a null lookup result.
                if(grouping.CustomProperties[SeriesValueName] is { } value)
                    sparkline.SeriesValue = value.Value;
                sparkline.Group = ReportModelConverter.ConvertGrouping(grouping.Grouping);
                sparkline.SortExpressions = ReportModelConverter.ConvertSorting(grouping.Sorting);
            }
            
            sparkline.DataSetName = crItem.CustomData.DataSetName;
            // A null parameter list is treated as empty, so AddRange receives an empty sequence
            // instead of null.
            sparkline.DataSetParameters.AddRange(crItem.CustomData.DataSetParameters ?? Enumerable.Empty<G.PageReportModel.Parameter>());
            sparkline.Filters = ReportModelConverter.ConvertFilters(crItem.CustomData.Filters);

            return sparkline;
        }

        internal static G.PageReportModel.CustomReportItem FromSparkline(GD.Sparkline sparkline)
        {
            // CustomData is created up front because the grouping, data set, parameter and filter
            // steps below all write into it.
            var crItem = new G.PageReportModel.CustomReportItem()
            {
                CustomData = new G.PageReportModel.CustomData()
            };

            // A missing description is stored as an empty string expression rather than null.
            crItem.AccessibleDescription = sparkline.AccessibleDescription ?? GE.ExpressionInfo.EmptyString;
            // Exactly one row grouping is added so that index 0, used below for the series value,
            // group and sorting, exists. This matches ToSparkline, which reads only the first
            // grouping.
            crItem.CustomData.DataRowGroupings.Add(new G.PageReportModel.DataGrouping());

            ReportModelConverter.ConvertReportItem(crItem, sparkline);

            crItem.Type = ReportModelConverter.GetCustomReportItemRomType(sparkline.Type);

            var customProperties = new G.PageReportModel.CustomPropertyDefinitionCollection();
            customProperties.
            AddIfNotNullOrEmpty(GradientStyleName, sparkline.GradientStyle).
            AddIfNotNullOrEmpty(FillColorName, sparkline.FillColor).
            AddIfNotNullOrEmpty(GradientEndColorName, sparkline.GradientEndColor).
            AddIfNotNullOrEmpty(LineColorName, sparkline.LineColor).
            AddIfNotNullOrEmpty(LineWidthName, sparkline.LineWidth).
            AddIfNotNullOrEmpty(MarkerColorName, sparkline.MarkerColor).
            AddIfNotNullOrEmpty(MarkerVisibilityName, (GE.ExpressionInfo)sparkline.MarkerVisibility.ToString()).
            AddIfNotNullOrEmpty(MaximumColumnWidthName, sparkline.MaximumColumnWidth).
            AddIfNotNullOrEmpty(RangeGradientStyleName, sparkline.RangeGradientStyle).
            AddIfNotNullOrEmpty(RangeGradientEndColorName, sparkline.RangeGradientEndColor).
            AddIfNotNullOrEmpty(RangeFillColorName, sparkline.RangeFillColor).
            AddIfNotNullOrEmpty(RangeLowerBoundName, sparkline.RangeLowerBound).
            AddIfNotNullOrEmpty(RangeUpperBoundName, sparkline.RangeUpperBound).
            AddIfNotNullOrEmpty(RangeVisibilityName, (GE.ExpressionInfo)sparkline.RangeVisibility.ToString()).
            AddIfNotNullOrEmpty(SparklineTypeName, sparkline.SparklineType);

            crItem.CustomProperties.AddRange(customProperties);

            // The series value lives on the grouping. A null or empty SeriesValue removes any
            // existing property; otherwise the property is created when absent or has its value
            // replaced, so this step never adds a second sparkline:Value entry.
            var grouping = crItem.CustomData.DataRowGroupings[0];
            var value = grouping.CustomProperties[SeriesValueName];
            if(sparkline.SeriesValue.IsNullOrEmpty())
            {
                if (value != null)
                    crItem.CustomData.DataRowGroupings[0].CustomProperties.Remove(value);
            }
            else
            {
                if (value == null)
                {
                    value = new G.PageReportModel.CustomPropertyDefinition(SeriesValueName, sparkline.SeriesValue);
                    grouping.CustomProperties.Add(value);
                }
                else
                    value.Value = sparkline.SeriesValue;
            }
            
            crItem.CustomData.DataSetName = sparkline.DataSetName;
            // Null parameter and filter collections are replaced by empty sequences, so a
            // Sparkline without them adds nothing instead of passing null.
            crItem.CustomData.DataSetParameters.AddRange(sparkline.DataSetParameters ?? Enumerable.Empty<G.PageReportModel.Parameter>());
            crItem.CustomData.Filters.AddRange(ReportModelConverter.ConvertFilters(sparkline.Filters ?? new GD.Filter[0]));            
            // Group and sort settings are written onto the same single grouping that holds the
            // series value, which is where ToSparkline reads them back.
            grouping.Grouping = ReportModelConverter.ConvertGrouping(sparkline.Group);
            grouping.Sorting.AddRange(ReportModelConverter.ConvertSorting((IEnumerable<GD.SortExpression>)sparkline.SortExpressions));

            return crItem;
        }
    }
}
