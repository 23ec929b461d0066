 /*
  * Converts a subreport between the page report model and the JSON design model, with one overload
  * per direction. Each overload copies the subreport fields into a new object and converts its
  * parameter list with ReportModelConverter.ConvertParameter. It then passes the result to
  * ReportModelConverter.ConvertReportItem for the properties shared by report items. The model's
  * NoRows field pairs with NoRowsMessage on the JSON side.
  */
 using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using ReportItem = GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class SubReportConverter
    {
        public static GrapeCity.ActiveReports.Rdl.Json.Design.SubReport Convert(GrapeCity.ActiveReports.PageReportModel.Subreport subReport)
        {
            var retValue = new GrapeCity.ActiveReports.Rdl.Json.Design.SubReport
                        {
                            ReportName = subReport.ReportName,
                            InheritStyleSheet = subReport.InheritStyleSheet,
                            MergeTransactions = subReport.MergeTransactions,
                            NoRowsMessage = subReport.NoRows,
                            SubstituteThemeOnSubreport = subReport.SubstituteThemeOnSubreport,
                            Parameters = ReportModelConverter.ConvertParameter(subReport.Parameters),
                            OverflowName = subReport.OverflowName,
                            PageName = subReport.PageName
                        };
            ReportModelConverter.ConvertReportItem(retValue, subReport);
            return retValue;
        }

        /// <summary>
        /// InheritStyleSheet, MergeTransactions and SubstituteThemeOnSubreport fall back to the
        /// matching ChartDefaults values when null, and a null PageName becomes an empty
        /// expression. ReportName, NoRows and OverflowName are copied as they are, even when null.
        /// </summary>
        public static GrapeCity.ActiveReports.PageReportModel.Subreport Convert(GrapeCity.ActiveReports.Rdl.Json.Design.SubReport subReport)
        {
            var retValue = new GrapeCity.ActiveReports.PageReportModel.Subreport
            {
                ReportName = subReport.ReportName,
                InheritStyleSheet = subReport.InheritStyleSheet ?? ChartDefaults.InheritStyleSheet,
                MergeTransactions = subReport.MergeTransactions ?? ChartDefaults.MergeTransactions,
                NoRows = subReport.NoRowsMessage,
                SubstituteThemeOnSubreport = subReport.SubstituteThemeOnSubreport ?? ChartDefaults.SubstituteThemeOnSubreport,
                OverflowName = subReport.OverflowName,
                PageName = subReport.PageName ?? ExpressionInfo.EmptyString
            };
            // The converted parameters are appended to the collection the new Subreport already
            // holds rather than assigned to it.
            retValue.Parameters.AddRange(ReportModelConverter.ConvertParameter(subReport.Parameters));
            ReportModelConverter.ConvertReportItem(retValue, subReport);
            return retValue;
        }
    }
}
