using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
	/// <summary>
	/// Tells whether the designed report can hold report parts (be a library): a multi-section
	/// page report that is no fixed-page layout, no master and has no master report, as the
	/// designer's report parts command checks.
	/// </summary>
	internal static class ReportLibraryHelper
	{
		public static bool CanReportBeLibrary(this IDesignerHost host)
		{
			var pageReport = host?.RootComponent as PageReport;
			if (pageReport == null || !(host.GetDesigner(pageReport) is ReportDefinitionDesigner designer))
				return false;
			if (designer.Mode != DesignMode.MultiSection || DesignerUtilities.IsFplReport(pageReport))
				return false;
			return string.IsNullOrEmpty(pageReport.Report.MasterReport) && !pageReport.Report.IsMaster;
		}
	}
}
