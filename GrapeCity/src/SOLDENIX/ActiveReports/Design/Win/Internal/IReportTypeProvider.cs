/*
 * Returns both the designer report types and the report types that are available.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IReportTypeProvider
	{
		IEnumerable<DesignerReportType> GetDesignerReportTypes();

		IEnumerable<ReportTypes> GetReportTypes();
	}
}
