/*
 * Converts subreport items both ways between the page report model Subreport and the JSON design
 * SubReport. Each direction maps the subreport-specific fields, converts the parameters with
 * ReportItemConverter.ConvertParameter, and hands the common report item properties to
 * ReportItemConverter.ConvertReportItem. The property names differ across the two sides: NoRows on
 * the model pairs with NoRowsMessage in JSON.
 */
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class SubReportConverter
    {
        public static SubReport Convert( PageReportModel.Subreport subReport )
        {
            // Model values are copied straight across, with no defaults filled in on this side.
            var result = new SubReport
            {
                ReportName = subReport.ReportName,
                InheritStyleSheet = subReport.InheritStyleSheet,
                MergeTransactions = subReport.MergeTransactions,
                NoRowsMessage = subReport.NoRows,
                SubstituteThemeOnSubreport = subReport.SubstituteThemeOnSubreport,
                Parameters = ReportItemConverter.ConvertParameter( subReport.Parameters ),
                OverflowName = subReport.OverflowName,
                PageName = subReport.PageName,
            };

            ReportItemConverter.ConvertReportItem( result, subReport );

            return result;
        }

        public static PageReportModel.Subreport Convert( SubReport subReport )
        {
            // Unset InheritStyleSheet, MergeTransactions and SubstituteThemeOnSubreport take their
            // ReportDefaults2 values, and a null PageName becomes an empty expression. ReportName,
            // NoRows and OverflowName pass through unchanged.
            var result = new PageReportModel.Subreport
            {
                ReportName = subReport.ReportName,
                InheritStyleSheet = subReport.InheritStyleSheet ?? ReportDefaults2.InheritStyleSheet,
                MergeTransactions = subReport.MergeTransactions ?? ReportDefaults2.MergeTransactions,
                NoRows = subReport.NoRowsMessage,
                SubstituteThemeOnSubreport = subReport.SubstituteThemeOnSubreport ?? ReportDefaults2.SubstituteThemeOnSubreport,
                OverflowName = subReport.OverflowName,
                PageName = subReport.PageName ?? ExpressionInfo.EmptyString
            };

            // The converted parameters are appended to the model's existing Parameters collection
            // rather than assigned to it.
            result.Parameters.AddRange( ReportItemConverter.ConvertParameter( subReport.Parameters ) );

            ReportItemConverter.ConvertReportItem( result, subReport );
            return result;
        }
    }
}
