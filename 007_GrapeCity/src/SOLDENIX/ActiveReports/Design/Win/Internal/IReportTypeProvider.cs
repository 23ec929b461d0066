using System.Collections.Generic;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace SOLDENIX.ActiveReports.Design.Win.Internal
{
	internal interface IReportTypeProvider
	{
		IEnumerable<DesignerReportType> GetDesignerReportTypes();

		IEnumerable<ReportTypes> GetReportTypes();
	}
}
