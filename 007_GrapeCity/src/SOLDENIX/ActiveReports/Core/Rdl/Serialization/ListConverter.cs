using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ListConverter
    {
        /// <summary>
        /// Child items are copied as is into an array; a null collection gives an empty array.
        /// </summary>
        public static GrapeCity.ActiveReports.Rdl.Json.Design.List Convert(GrapeCity.ActiveReports.PageReportModel.List list)
        {
            GrapeCity.ActiveReports.Rdl.Json.Design.List list1 = new GrapeCity.ActiveReports.Rdl.Json.Design.List();
            System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> reportItems = list.ReportItems;
            list1.ReportItems = System.Linq.Enumerable.ToArray(reportItems ?? System.Linq.Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.ReportItem>());
            list1.Group = ReportModelConverter.ConvertGrouping(list.Grouping);
            list1.SortExpressions = ReportModelConverter.ConvertSorting(list.Sorting);
            list1.DataInstanceElementOutput = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.DataElementOutput>(list.DataInstanceElementOutput);
            list1.DataInstanceName = list.DataInstanceName;
            list1.OverflowName = list.OverflowName;
            // The cast makes the fixed size a Length in the design model; the reverse direction
            // treats a zero Length as not set.
            list1.FixedWidth = (GrapeCity.ActiveReports.PageReportModel.Length)list.FixedWidth;
            list1.FixedHeight = (GrapeCity.ActiveReports.PageReportModel.Length)list.FixedHeight;
            list1.ConsumeWhiteSpace = new System.Nullable<bool>(list.ConsumeWhiteSpace);
            list1.RowsOrColumnsCount = new System.Nullable<int>(list.RowsOrColumnsCount);
            list1.GrowDirection = new System.Nullable<GrapeCity.ActiveReports.PageReportModel.GrowDirection>(list.GrowDirection);
            // Report item properties are copied before the data region ones.
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)list1, (GrapeCity.ActiveReports.PageReportModel.ReportItem)list);
            ReportModelConverter.ConvertDataRegion((GrapeCity.ActiveReports.Rdl.Json.Design.DataRegion)list1, (GrapeCity.ActiveReports.PageReportModel.DataRegion)list);
            return list1;
        }

        /// <summary>
        /// Missing values fall back to defaults: RowsOrColumnsCount to 1 and GrowDirection to the
        /// enum's zero value.
        /// </summary>
        public static GrapeCity.ActiveReports.PageReportModel.List Convert(GrapeCity.ActiveReports.Rdl.Json.Design.List list)
        {
            GrapeCity.ActiveReports.PageReportModel.List list1 = new GrapeCity.ActiveReports.PageReportModel.List()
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
            GrapeCity.ActiveReports.PageReportModel.ReportItemCollection reportItems = list1.ReportItems;
            System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> items = list.ReportItems;
            // A null child list is read as no children.
            if (items == null)
                items = System.Linq.Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.ReportItem>();
            reportItems.AddRange(items);
            // SortExpressions is passed without a null check, so ConvertSorting must accept null.
            list1.Sorting.AddRange(ReportModelConverter.ConvertSorting((System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression>)list.SortExpressions));
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.PageReportModel.ReportItem)list1, (GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)list);
            ReportModelConverter.ConvertDataRegion((GrapeCity.ActiveReports.PageReportModel.DataRegion)list1, (GrapeCity.ActiveReports.Rdl.Json.Design.DataRegion)list);
            return list1;
        }
    }
}
