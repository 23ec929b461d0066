/*
 * Report information: a settable execution time plus a read-only user ID, language, folder and
 * name.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface IReportInformationService
	{
		DateTime ExecutionTime { get; set; }

		string UserID { get; }

		string Language { get; }

		string ReportFolder { get; }

		string ReportName { get; }
	}
}
