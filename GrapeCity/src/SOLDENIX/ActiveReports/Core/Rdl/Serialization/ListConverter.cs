/*
 * Converts a list data region between the page report model and the JSON design model. Each
 * direction copies the list's own layout and data-instance properties and passes grouping and
 * sorting through ReportModelConverter. It then calls ConvertReportItem followed by
 * ConvertDataRegion for the parts shared with other report items and data regions. Child report
 * items are carried across without conversion, and a missing item collection is treated as empty.
 */
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ListConverter
    {
        public static GrapeCity.ActiveReports.Rdl.Json.Design.List Convert(GrapeCity.ActiveReports.PageReportModel.List list)
        {
            GrapeCity.ActiveReports.Rdl.Json.Design.List result = new GrapeCity.ActiveReports.Rdl.Json.Design.List();
            System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> reportItems = list.ReportItems;
            // A null ReportItems sequence becomes an empty array, so the JSON list never holds a
            // null item array.
            result.ReportItems = System.Linq.Enumerable.ToArray(reportItems ?? System.Linq.Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.ReportItem>());
            result.Group = ReportModelConverter.ConvertGrouping(list.Grouping);
            result.SortExpressions = ReportModelConverter.ConvertSorting(list.Sorting);
            result.DataInstanceElementOutput = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.DataElementOutput>(list.DataInstanceElementOutput);
            result.DataInstanceName = list.DataInstanceName;
            result.OverflowName = list.OverflowName;
            // FixedWidth and FixedHeight go through explicit Length casts in this direction. The
            // reverse direction maps a zero length back to a null Length.
            result.FixedWidth = (GrapeCity.ActiveReports.PageReportModel.Length)list.FixedWidth;
            result.FixedHeight = (GrapeCity.ActiveReports.PageReportModel.Length)list.FixedHeight;
            result.ConsumeWhiteSpace = new System.Nullable<bool>(list.ConsumeWhiteSpace);
            result.RowsOrColumnsCount = new System.Nullable<int>(list.RowsOrColumnsCount);
            result.GrowDirection = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.GrowDirection>(list.GrowDirection);
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)result, (GrapeCity.ActiveReports.PageReportModel.ReportItem)list);
            ReportModelConverter.ConvertDataRegion((GrapeCity.ActiveReports.Rdl.Json.Design.DataRegion)result, (GrapeCity.ActiveReports.PageReportModel.DataRegion)list);
            return result;
        }

        public static GrapeCity.ActiveReports.PageReportModel.List Convert(GrapeCity.ActiveReports.Rdl.Json.Design.List list)
        {
            // Missing JSON values take fallbacks. DataInstanceName and OverflowName become
            // string.Empty, ConsumeWhiteSpace and DataInstanceElementOutput take ChartDefaults
            // values, RowsOrColumnsCount becomes 1, and GrowDirection becomes the enum's default
            // value. A zero FixedWidth or FixedHeight becomes a Length built from a null string
            // rather than a Length of zero.
            GrapeCity.ActiveReports.PageReportModel.List result = new GrapeCity.ActiveReports.PageReportModel.List()
            {
                Grouping = ReportModelConverter.ConvertGrouping(list.Group),
                DataInstanceElementOutput = list.DataInstanceElementOutput ?? ChartDefaults.DataInstanceElementOutput,
                DataInstanceName = list.DataInstanceName ?? string.Empty,
                OverflowName = list.OverflowName ?? string.Empty,
                FixedWidth = list.FixedWidth.IsZero ? (GrapeCity.ActiveReports.PageReportModel.Length)(string)null : (GrapeCity.ActiveReports.PageReportModel.Length)list.FixedWidth,
                FixedHeight = list.FixedHeight.IsZero ? (GrapeCity.ActiveReports.PageReportModel.Length)(string)null : (GrapeCity.ActiveReports.PageReportModel.Length)list.FixedHeight,
                ConsumeWhiteSpace = list.ConsumeWhiteSpace ?? ChartDefaults.ConsumeWhiteSpace,
                RowsOrColumnsCount = list.RowsOrColumnsCount.GetValueOrDefault(1),
                GrowDirection = list.GrowDirection.GetValueOrDefault()
            };
            // Child items are appended to the collection owned by the new List. A null source
            // sequence is swapped for an empty one so that AddRange always gets a sequence.
            GrapeCity.ActiveReports.PageReportModel.ReportItemCollection reportItems = result.ReportItems;
            System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> items = list.ReportItems;
            if (items == null)
                items = System.Linq.Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.ReportItem>();
            reportItems.AddRange(items);
            result.Sorting.AddRange(ReportModelConverter.ConvertSorting((System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression>)list.SortExpressions));
            // As in the other direction, ConvertReportItem runs before ConvertDataRegion, and both
            // run after all list-specific values are set.
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.PageReportModel.ReportItem)result, (GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)list);
            ReportModelConverter.ConvertDataRegion((GrapeCity.ActiveReports.PageReportModel.DataRegion)result, (GrapeCity.ActiveReports.Rdl.Json.Design.DataRegion)list);
            return result;
        }
    }
}
