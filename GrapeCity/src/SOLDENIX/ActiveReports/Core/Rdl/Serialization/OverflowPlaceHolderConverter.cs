/*
 * Converts an overflow placeholder in both directions between the design model and the page report
 * model. Each direction copies OverflowName itself and leaves the shared report item properties to
 * ReportModelConverter.ConvertReportItem.
 */
using System;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    static class OverflowPlaceHolderConverter
    {
        public static OverflowPlaceHolder Convert(PageReportModel.OverflowPlaceHolder oph)
        {
            var ophr = new OverflowPlaceHolder
            {
                OverflowName = oph.OverflowName
            };
            // Passes the new object first and the source second, the same order the reverse method
            // uses.
            ReportModelConverter.ConvertReportItem(ophr, oph);
            return ophr;
        }

        public static PageReportModel.OverflowPlaceHolder Convert(OverflowPlaceHolder oph)
        {
            var ophr = new PageReportModel.OverflowPlaceHolder
            {
                OverflowName = oph.OverflowName
            };
            ReportModelConverter.ConvertReportItem(ophr, oph);
            return ophr;
        }
    }
}
