/*
 * Wraps one PageReport in a public field so JSON serialization includes it.
 */
using GrapeCity.ActiveReports;

namespace RunTime_RDL_Report_in_Web.Reports
{
    public class ReportDefinition
    {
        public GrapeCity.ActiveReports.PageReport rdlReport;
    }
}
