/*
 * Lists report types: designer report types with a default one, and the plain ReportTypes values.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Tools
{
    internal interface IReportTypesConfigurator
    {
        IEnumerable<DesignerReportType> GetDesignerReportTypes();
        DesignerReportType GetDefaultDesignerReportType();
        IEnumerable<ReportTypes> GetReportTypes();
    }
}
